// Stand-in for the Xam.Plugins.Settings package, which no registry here serves: only the calls
// SolneVo.Helpers.Settings makes.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        void AddOrUpdateValue<T>(string key, T value);
        void Remove(string key);
        void Clear();
    }
}
