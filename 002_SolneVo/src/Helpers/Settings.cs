using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace SolneVo.Helpers
{
    /// <summary>
    /// App settings kept by the platform's preferences, so they survive a restart.
    /// </summary>
    public static class Settings
    {
        private const string IsFirstAppstartKey = "IsFirstAppstart";
        private const string LastAppStreamClickKey = "LastAppStreamClick";

        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// True until set.
        /// </summary>
        public static bool IsFirstAppstart
        {
            get { return AppSettings.GetValueOrDefault(IsFirstAppstartKey, true); }
            set { AppSettings.AddOrUpdateValue(IsFirstAppstartKey, value); }
        }

        /// <summary>
        /// Null until set.
        /// </summary>
        public static DateTime? LastAppStreamClick
        {
            get { return AppSettings.GetValueOrDefault<DateTime?>(LastAppStreamClickKey, null); }
            set { AppSettings.AddOrUpdateValue(LastAppStreamClickKey, value); }
        }

        /// <summary>
        /// default(T) when the key is absent, e.g. 0 for a lock that never ran.
        /// </summary>
        public static T GetSetting<T>(string key)
        {
            return AppSettings.GetValueOrDefault(key, default(T));
        }

        public static void SetSetting<T>(string key, T value)
        {
            AppSettings.AddOrUpdateValue(key, value);
        }

        public static void RemoveSetting(string key)
        {
            AppSettings.Remove(key);
        }

        /// <summary>
        /// Removes every stored setting; IsFirstAppstart too only when removeFirstAppstart is true.
        /// </summary>
        public static void RemoveSettings(bool removeFirstAppstart)
        {
            bool isFirstAppstart = IsFirstAppstart;
            AppSettings.Clear();
            if (!removeFirstAppstart)
            {
                IsFirstAppstart = isFirstAppstart;
            }
        }
    }
}
