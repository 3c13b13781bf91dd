// Stand-in for the Xam.Plugins.Settings package, which no registry here serves: the values live in
// a JSON file in the personal folder, so they survive a restart as the platform's preferences do.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> settings = new Lazy<ISettings>(() => new SettingsImplementation());

        public static ISettings Current { get { return settings.Value; } }
    }

    /// <summary>
    /// Each value is kept as its own JSON text, so it comes back as the type it is asked for (a
    /// DateTime with every tick); every change is written to the file at once.
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        // On .NET (Unix) the personal folder is $HOME/Documents, returned only once it exists.
        readonly string path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "Plugin.Settings.json");
        readonly Dictionary<string, string> values;

        public SettingsImplementation()
        {
            values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            string json;
            return values.TryGetValue(key, out json) ? JsonConvert.DeserializeObject<T>(json) : defaultValue;
        }

        public void AddOrUpdateValue<T>(string key, T value)
        {
            values[key] = JsonConvert.SerializeObject(value);
            Save();
        }

        public void Remove(string key)
        {
            if (values.Remove(key)) Save();
        }

        public void Clear()
        {
            values.Clear();
            Save();
        }

        void Save()
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(values));
        }
    }
}
