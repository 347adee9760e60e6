/*
 * Provides a static catalog of replaceable tokens, each a public static ReplaceToken field whose
 * delegate computes a value from an optional Photo. Times are shown in US Eastern time.
 * GetAllTokens collects the fields by reflection into a dictionary keyed by Token text and caches
 * it in _allTokens. Sample values are computed once, when the class initializes, so the date and
 * time samples reflect that moment rather than when they are displayed.
 */
using PhotoBooth.Base.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace PhotoBooth.Base.Models.Template
{
    public sealed class ReplaceTokens
    {
        #region Helper Methods

        /// <summary>
        /// Current time in Eastern, like the photo tokens.
        /// </summary>
        static DateTime GetNow()
        {
            // Always has a value, because a non-null UtcNow is passed in.
            return GetEST(DateTime.UtcNow).Value;
        }

        static DateTime? GetEST(DateTime? date)
        {
            if (date.HasValue)
            {
                // Utc to est
                TimeZoneInfo easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
                // ToUniversalTime leaves Utc-kind values unchanged and converts Local or
                // Unspecified ones as server-local time. The "Eastern Standard Time" id covers
                // daylight saving and throws TimeZoneNotFoundException on hosts that do not define
                // it.
                return TimeZoneInfo.ConvertTimeFromUtc(date.Value.ToUniversalTime(), easternZone);                
            }
            else
            {
                return null;
            }
        }

        static Photo ToPhoto(object obj)
        {
            if (obj != null )
            {
                // Any non-Photo context, including null, yields null, so the photo-based tokens
                // produce null values.
                if (obj is Photo){ return (Photo)obj; }                
            }
            return null;
        }
        #endregion

        #region All tokens

        /// <summary>
        /// The cache check has no lock, so concurrent first calls may each fill a dictionary; only
        /// a full one is published. Duplicate Token strings throw.
        /// </summary>
        public static Dictionary<string, ReplaceToken> GetAllTokens()
        {
            // only want to do this via reflection once per server instance (token data is static)

            if (_allTokens != null) { return _allTokens; }

            // Only public static fields are read. _allTokens is also one, but the type check on
            // the next line filters it out.
            FieldInfo[] fields = typeof(ReplaceTokens).GetFields(BindingFlags.Static | BindingFlags.Public);
            var allTokens = new Dictionary<string, ReplaceToken>();
            var tokens = fields.Where(f => f.FieldType == typeof(ReplaceToken));
            foreach (var tf in tokens)
            {
                var t = (ReplaceToken)tf.GetValue(null);
                // Keyed by the token text, such as "NOW_DATE". Two fields with the same Token make
                // Add throw.
                allTokens.Add(t.Token, t);
            }
            // The dictionary is published only after it is complete.
            return _allTokens = allTokens;
        }

        #endregion

        #region Individual tokens

        /// <summary>
        /// The delegate ignores its argument and always uses the current Eastern time.
        /// </summary>
        public static ReplaceToken NowDate = new ReplaceToken("NOW_DATE", "Current Date", "The current date", (object _) => GetNow().ToShortDateString(), GetNow().ToShortDateString());

        public static ReplaceToken NowTime = new ReplaceToken("NOW_TIME", "Current Time", "The current time", (object _) => GetNow().ToShortTimeString(), GetNow().ToShortTimeString());

        /// <summary>
        /// Without a Photo, the null-conditional chain returns null instead of a date.
        /// </summary>
        public static ReplaceToken CreatedDate = new ReplaceToken("CREATED_DATE", "Date Uploaded", "The date the photo was uploaded", (object p) => GetEST(ToPhoto(p)?.DateCreated)?.ToShortDateString(), GetNow().ToShortDateString());

        public static ReplaceToken CreatedTime = new ReplaceToken("CREATED_TIME", "Time Uploaded", "The time the photo was uploaded", (object p) => GetEST(ToPhoto(p)?.DateCreated)?.ToShortTimeString(), GetNow().ToShortTimeString());

        public static ReplaceToken TakenDate = new ReplaceToken("TAKEN_DATE", "Date Taken", "The date the photo was taken", (object p) => GetEST(ToPhoto(p)?.DateTaken)?.ToShortDateString(), GetNow().ToShortDateString());

        public static ReplaceToken TakenTime = new ReplaceToken("TAKEN_TIME", "Time Taken", "The time the photo was taken", (object p) => GetEST(ToPhoto(p)?.DateTaken)?.ToShortTimeString(), GetNow().ToShortTimeString());

        public static ReplaceToken ShortID = new ReplaceToken("SHORT_ID", "Short ID", "3 digit ID code instead of long id",
            (p =>
            {
                // Falls back to 12345 when there is no photo, and keeps the last three digits. For
                // example, 12345678 becomes "678", while IDs of three digits or fewer pass through
                // unchanged.
                var id = (ToPhoto(p)?.ID ?? 12345).ToString();
                return id.Length > 3 ? id.Substring(id.Length - 3, 3) : id;
            }), "678");

        public static ReplaceToken FullID = new ReplaceToken("ID", "ID", "The full system id number", (p => ToPhoto(p)?.ID), "12345678");

        /// <summary>
        /// The sample is a random GUID generated once when the class initializes.
        /// </summary>
        public static ReplaceToken GUID = new ReplaceToken("GUID", "GUID", "The system globally unique id", (p => ToPhoto(p)?.GUID), System.Guid.NewGuid().ToString());

        public static ReplaceToken FileName = new ReplaceToken("NAME", "File name", "The name of the file uploaded", (p => ToPhoto(p)?.FileName), "IMG_123.JPG");

        public static ReplaceToken WidthPX = new ReplaceToken("WIDTH", "Width (Pixels)", "The width of the image in pixels", (p => ToPhoto(p)?.WidthInPx), "1200");

        public static ReplaceToken HeightPX = new ReplaceToken("HEIGHT", "Height (Pixels)", "The height of the image in pixels", (p => ToPhoto(p)?.HeightInPx), "800");

        #endregion

        #region Private Variables
        /// <summary>
        /// Null until the first GetAllTokens call fills it. Setting it back to null makes the next
        /// call rebuild the dictionary.
        /// </summary>
        public static Dictionary<string, ReplaceToken> _allTokens = null; // store the result of reflection to put all the tokens in a dictionary
        #endregion
    }
}
