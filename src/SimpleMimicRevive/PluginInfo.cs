/*
 * Constant identity strings. The GUID keys the plugin, the Harmony instance, the synced config and
 * the network prefab.
 */
using System.Runtime.CompilerServices;

namespace SimpleMimicRevive;

internal class PluginInfo
{
    public const string modGUID = "VelneVex.SimpleMimicRevive";
    public const string modName = "SimpleMimicRevive";
    public const string modVersion = "0.0.2";
}
