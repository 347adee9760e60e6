/*
 * Holds nullable access flags that are read from and written to JSON, and answers access checks
 * from them. The string constructor stores the JSON, lets Newtonsoft build a second instance from
 * it, and passes that instance to RecastUtil.Recast together with this one. Because the flag
 * setters are private, the flags are set from JSON rather than by callers. ViewAccess starts as
 * true and every other flag starts as null.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Models.Base
{
    public class UserPermissions
    {
        private enum AccessType
        {
            Admin,
            Full,
            Template,
            User,
            Store,
            Reporting
        }
        /// <summary>
        /// The JsonProperty attributes let Newtonsoft assign these flags despite their private
        /// setters.
        /// </summary>
        [JsonProperty]
        public bool? ViewAccess { get; private set; } =  true;
        [JsonProperty]
        public bool? AdminAccess { get; private set; } = null;
        [JsonProperty]
        public bool? FullAccess { get; private set; } = null;
        [JsonProperty]
        public bool? TemplateAccess { get; private set; } = null;
        [JsonProperty]
        public bool? UserAccess { get; private set; } = null;
        [JsonProperty]
        public bool? StoreAccess { get; private set; } = null;
        [JsonProperty]
        public bool? ReportingAccess { get; private set; } = null;
        public string AllPermissions { get; set; }
        /// <summary>
        /// True when either FullAccess or AdminAccess is true, because HasAccess returns early for
        /// both; for example, AdminAccess true with FullAccess null still gives true.
        /// </summary>
        public bool HasFullAccess
        {
            get
            {
                return HasAccess(AccessType.Full);
            }
        }

        /// <summary>
        /// AllPermissions is always null while this constructor runs, so the JSON branch is never
        /// taken here; the string constructor reads the flags itself.
        /// </summary>
        public UserPermissions()
        {
            if (!string.IsNullOrEmpty(AllPermissions))
            {
                var temp = JsonConvert.DeserializeObject<UserPermissions>(AllPermissions);
                RecastUtil.Recast(this, temp, false);
            }
        }

        /// <summary>
        /// Stores the string and fills the flags it sets from it.
        /// </summary>
        public UserPermissions(string allPermissions) : this()
        {
            AllPermissions = allPermissions;
            var temp = JsonConvert.DeserializeObject<UserPermissions>(AllPermissions);
            RecastUtil.Recast(this, temp, false);
        }


        private bool HasAccess(AccessType type)
        {
            // Null counts as no access: only an explicit true grants it, so a flag that was never
            // set behaves like false.
            if (FullAccess == true || AdminAccess == true)
            {
                return true;
            }
            // Reached only when neither broad flag is true, so each case tests just its own flag.
            switch (type)
            {
                case AccessType.Admin:
                    return AdminAccess == true;
                case AccessType.Full:
                    return FullAccess == true;
                case AccessType.Reporting:
                    return ReportingAccess == true;
                case AccessType.Store:
                    return StoreAccess == true;
                case AccessType.Template:
                    return TemplateAccess == true;
                case AccessType.User:
                    return UserAccess == true;
                default:
                    return false;
            }
        }
    }
}
