/*
 * Holds the app's persisted settings and sign-in state and maps them to a config.json file in the
 * working directory through Newtonsoft.Json. Load first creates that file from defaults if it is
 * absent, then reads it back, so new and existing installs take the same path. Save overwrites the
 * whole file with the current object. Several properties are computed from stored fields to report
 * configuration and login status, and the setup and log forms change fields and call Save
 * directly.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotoBooth.ImageProcessor
{
    public class LocalConfig
    {

        /// <summary>
        /// Captured once when the class is first used, so later changes to the working directory do
        /// not move the config file.
        /// </summary>
        private static readonly string _localPath = Directory.GetCurrentDirectory();
        private static readonly string _configPath = Path.Combine(_localPath, "config.json");

        [JsonProperty("locationID")]
        public Guid? LocationID { get; set; }
        [JsonProperty("accountID")]
        public Guid? AccountID { get; set; }
        [JsonProperty("locationName")]
        public string LocationName { get; set; }
        [JsonProperty("accountName")]
        public string AccountName { get; set; }
        [JsonProperty("userID")]
        public Guid? UserID { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("tokenExpires")]
        public DateTime? TokenExpires { get; set; }

        [JsonProperty("userToken")]
        public string UserToken { get; set; }
        [JsonProperty("userEmail")]
        public string UserEmail { get; set; }
        [JsonProperty("userTokenExpires")]
        public DateTime? UserTokenExpires { get; set; }
        [JsonProperty("printerID")]
        public Guid? PrinterID { get; set; }
        [JsonProperty("processDir")]
        public string ProcessingDirectory { get; set; }

        [JsonProperty("monitorDirs")]
        public List<string> MonitorDirectories { get; set; } = new List<string>();

        [JsonProperty("agents")]
        public List<AgentType> Agents { get; set; } = new List<AgentType>();
        
        [JsonProperty("printers")]
        public List<Guid> Printers = new List<Guid>();

        [JsonProperty("tags")]
        public List<string> Tags { get; set; } = new List<string>();

        [JsonProperty("uploadStrategy")]
        public UploadStrategy Strategy { get; set; }

        [JsonProperty("autostart")]
        public bool AutoStartOnLoad { get; set; } = true;

        [JsonProperty("autorestart")]
        public Dictionary<AgentType, bool> AutoRestartOnLoad { get; set; } = new Dictionary<AgentType, bool>() {
                { AgentType.Upload, true},
                { AgentType.Print, true},
                { AgentType.Move, true},
            }; 
        [JsonProperty("savelogs")]
        public bool SaveLogs { get; set; }
        public bool InUse { get; set; }

        [JsonProperty("configured")]
        public bool IsConfigured { get => LocationID.HasValue && AccountID.HasValue; }
        [JsonProperty("appLoggedIn")]
        public bool AppLoggedIn { get => !string.IsNullOrEmpty(Token) && TokenExpires > DateTime.UtcNow; }
        [JsonProperty("userLoggedIn")]
        public bool UserLoggedIn { get => !string.IsNullOrEmpty(UserToken) && UserTokenExpires > DateTime.UtcNow; }

        /// <summary>
        /// Example: a token that expires in three days is logged in and is earlier than now plus
        /// seven days, so this is true. The user login uses a one-hour window instead.
        /// </summary>
        [JsonProperty("appExpiresSoon")]
        public bool AppLoginExpiresSoon { get => AppLoggedIn && TokenExpires < DateTime.UtcNow.AddDays(7);  }
        [JsonProperty("userExpiresSoon")]
        public bool UserLoginExpiresSoon { get => UserLoggedIn && UserTokenExpires < DateTime.UtcNow.AddHours(1); }

        [JsonIgnore]
        public bool ExpiresSoon { get => AppLoginExpiresSoon || UserLoginExpiresSoon; }

        /// <summary>
        /// A missing file is first written from a default instance, so the read below always finds
        /// a file. Defaults such as AutoStartOnLoad being true come from the initializers when the
        /// file omits a key.
        /// </summary>
        public static LocalConfig Load()
        {
            var cfg = new LocalConfig();

            if (!File.Exists(_configPath))
            {
                File.WriteAllText(_configPath, JsonConvert.SerializeObject(cfg));
            }

            return JsonConvert.DeserializeObject<LocalConfig>(File.ReadAllText(_configPath));
        }

        public void Save()
        {
            File.WriteAllText(_configPath, JsonConvert.SerializeObject(this));
        }
    }
}
