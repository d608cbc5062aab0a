// Stand-in for CSync, the config syncing library: with one process there is no client to sync to,
// so a synced entry gives the value bound in the local config file.
using BepInEx.Configuration;

namespace CSync.Lib
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncedEntryField : Attribute;

    public class SyncedEntry<T>(ConfigEntry<T> entry)
    {
        public T Value => entry.Value;
    }

    public class SyncedConfig2<T>(string guid) where T : SyncedConfig2<T>
    {
        public string GUID => guid;
    }

    public static class ConfigManager
    {
        public static readonly Dictionary<string, object> Registered = new();
        public static void Register<T>(SyncedConfig2<T> config) where T : SyncedConfig2<T> => Registered[config.GUID] = config;
    }
}

namespace CSync.Extensions
{
    public static class SyncedBindingExtensions
    {
        public static Lib.SyncedEntry<T> BindSyncedEntry<T>(this ConfigFile cfg, string section, string key, T defaultValue, ConfigDescription description) =>
            new(cfg.Bind(section, key, defaultValue, description));
    }
}
