using System;
using System.Collections.Specialized;
using System.Configuration;

namespace PhotoBooth.Base.Utils
{
    /// <summary>
    /// Reads settings from the program's App.config: appSettings by default, or a named section of
    /// key/value pairs, where "DB:Connections" is the section Connections in the group DB.
    /// </summary>
    public static class ConfigUtil
    {
        public static string GetStringConfigValue(string key, bool required = false, string section = null)
        {
            var values = section == null || section.Equals("AppSettings", StringComparison.OrdinalIgnoreCase)
                ? ConfigurationManager.AppSettings
                : ConfigurationManager.GetSection(section.Replace(':', '/')) as NameValueCollection;
            var value = values?[key];

            if (required && string.IsNullOrEmpty(value))
            {
                throw new Exceptions.ConfigurationException($"The setting {key} is missing from {section ?? "AppSettings"}");
            }

            return value;
        }

        public static string GetConnectionString(string name, bool required, string section)
        {
            return GetStringConfigValue(name, required, section);
        }
    }
}
