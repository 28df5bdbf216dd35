using System;
using System.Configuration;

namespace eu.stork.sp
{
    public static class ConfigurationSettingsHelper
    {
        /// <summary>
        /// Returns the value of an appSetting that the site cannot work without.
        /// </summary>
        public static string GetCriticalConfigSetting(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (String.IsNullOrEmpty(value))
                throw new ConfigurationErrorsException("Missing configuration setting: " + key);
            return value;
        }
    }
}
