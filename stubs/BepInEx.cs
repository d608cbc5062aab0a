// Stand-in for the BepInEx mod loader (not rebuilt): the plug-in attributes, the base class that
// gives a plug-in its logger and config file, and a config file of "[Section]" and "Key = Value" lines.
using System.Globalization;
using System.Reflection;

namespace BepInEx
{
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID = GUID, Name = Name, Version = Version;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }
        /// <summary>
        /// The arguments are ignored here. BepInEx's chainloader instead skips a plug-in whose hard
        /// dependency is missing.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags = DependencyFlags.HardDependency) { }
        public BepInDependency(string guid, string minimumVersion) { }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; }
        protected Configuration.ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new Logging.ManualLogSource(info.Name);
            Config = new Configuration.ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        void Log(string level, object data) => Console.WriteLine($"[{level,-7}: {sourceName}] {data}");
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogDebug(object data) => Log("Debug", data);
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// The description and acceptable range are dropped in this stub, so a value outside the range
    /// is kept as read. BepInEx clamps it into the range and writes the description into the file.
    /// </summary>
    public class ConfigDescription(string description, AcceptableValueBase acceptableValues = null);
    public abstract class AcceptableValueBase;
    public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase;
    public class ConfigEntry<T> { public T Value; }

    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string Section, string Key), string> values = new();

        public ConfigFile(string path)
        {
            this.path = path;
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : [])
            {
                var parts = line.Split('=', 2);
                if (line.StartsWith('[')) section = line.Trim().Trim('[', ']');
                else if (parts.Length == 2 && !line.StartsWith('#')) values[(section, parts[0].Trim())] = parts[1].Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (values.TryGetValue((section, key), out var text))
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            values[(section, key)] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.GroupBy(v => v.Key.Section)
                .SelectMany(g => g.Select(v => $"{v.Key.Key} = {v.Value}").Prepend($"[{g.Key}]")));
            return entry;
        }
    }
}
