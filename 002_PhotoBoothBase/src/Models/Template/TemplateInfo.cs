/*
 * Provides render-time context: the photos being placed into a template, plus navigation over them
 * or over the template's own photos through a PhotoLookup. Every lookup, including one that finds
 * nothing, is recorded on template.LastLookup. Next and previous moves change the given lookup's
 * Index in place. GetReplaceTokens builds token values from the first supplied photo, with
 * fallbacks when there is none.
 */
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Query;
using PhotoBooth.Base.Models.Store;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PhotoBooth.Base.Models.Template
{
    public class TemplateInfo
    {
        public List<Photo> Photos { get; set; }

        public Photo GetCurrentPhoto(PhotoTemplate template, PhotoLookup lookup)
        {
            Photo photo = null;
            switch (lookup.Type)
            {
                case PhotoLookupType.Dynamic:
                    // An index out of range, including -1, returns null instead of throwing.
                    // Photos must not be null, or reading Count throws.
                    if (Photos.Count > lookup.Index && lookup.Index > -1)
                    {
                        photo = Photos[lookup.Index];
                    }
                    break;
                case PhotoLookupType.Template:
                    // Applies the same range check against the template's own photo list.
                    if (template.TemplatePhotos.Count > lookup.Index && lookup.Index > -1)
                    {
                        photo = template.TemplatePhotos[lookup.Index];
                    }
                    break;
            }
            // Recorded even when no photo was found.
            template.LastLookup = lookup;

            return photo;
        }

        public Photo GetNextPhoto(PhotoTemplate template, PhotoLookup lookup)
        {
            return ChangePhoto(template, lookup, 1);
        }

        public Photo GetPreviousPhoto(PhotoTemplate template, PhotoLookup lookup)
        {
            return ChangePhoto(template, lookup, -1);
        }

        private Photo ChangePhoto(PhotoTemplate template, PhotoLookup lookup, int changeBy)
        {
            // Changes the caller's lookup object. Stepping from index 0 to 1 with one photo
            // returns null, but Index stays at 1, so a following previous step returns photo 0
            // again.
            lookup.Index += changeBy;
            return GetCurrentPhoto(template, lookup);
        }

        public Dictionary<string, object> GetReplaceTokens(PhotoTemplate template)
        {
            // retrieve the objects used for replacement

            var photo = GetCurrentPhoto(template, PhotoLookup.FirstDynamic);


            // With no photo, the creation time is now, and the taken time falls back to the
            // creation time.
            var createdOn = photo?.DateCreated ?? System.DateTime.UtcNow;
            var takenOn = photo?.DateTaken ?? createdOn;

            // Utc to est
            TimeZoneInfo easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            // Converts to US Eastern time the same way as ReplaceTokens.GetEST.
            createdOn = TimeZoneInfo.ConvertTimeFromUtc(createdOn.ToUniversalTime(), easternZone);
            takenOn = TimeZoneInfo.ConvertTimeFromUtc(takenOn.ToUniversalTime(), easternZone);
            var now = TimeZoneInfo.ConvertTimeFromUtc(System.DateTime.UtcNow, easternZone);

            // photo?.ID.ToString() is null without a photo, so "12345" is used and SHORT_ID
            // becomes "345".
            string fullID = photo?.ID.ToString() ?? "12345";

            // Keys match the Token strings in ReplaceTokens. GUID, NAME, WIDTH and HEIGHT are null
            // without a photo, while the dates and IDs get fallback values.
            return new Dictionary<string, object>
            {
                { "NOW_DATE", now.ToShortDateString() },
                { "NOW_TIME", now.ToShortTimeString() },
                { "CREATED_DATE", createdOn.ToShortDateString() },
                { "CREATED_TIME", createdOn.ToShortTimeString() },
                { "TAKEN_DATE", takenOn.ToShortDateString() },
                { "TAKEN_TIME", takenOn.ToShortTimeString() },
                { "ID", fullID },
                { "SHORT_ID", fullID.Length > 3 ? fullID.Substring(fullID.Length - 3, 3) : fullID },
                { "GUID", photo?.GUID },
                { "NAME", photo?.FileName },
                { "WIDTH", photo?.WidthInPx },
                { "HEIGHT", photo?.HeightInPx }
            };
        }
    }
}
