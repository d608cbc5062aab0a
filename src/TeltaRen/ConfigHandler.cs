/*
 * Binds the two spawn settings in the "Spawn Settings" config section as CSync synced entries and
 * registers the handler with CSync's ConfigManager.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using CSync.Extensions;
using CSync.Lib;
using SimpleMimicRevive;

namespace TeltaRen;

public class ConfigHandler : SyncedConfig2<ConfigHandler>
{
    [SyncedEntryField]
    public SyncedEntry<float> defaultSpawnChance;

    [SyncedEntryField]
    public SyncedEntry<string> weathersAndSpawnChances;
    
    /// <summary>
    /// The mod GUID is passed as the identifier for this synced config.
    /// </summary>
    public ConfigHandler(ConfigFile cfg) : base(PluginInfo.modGUID)
    {
        // The range attaches to the entry's description, and GetWeatherSpawnChance also clamps the
        // value itself.
        defaultSpawnChance = cfg.BindSyncedEntry(
            "Spawn Settings",
            "Default Spawn Chance",
            5f,
            new ConfigDescription("Default % chance a player will spawn a Masked on death.",
                new AcceptableValueRange<float>(0, 100))
        );
        
        // The raw string is split on ';' and '@' in GetWeatherSpawnChance each time the chance is
        // read.
        weathersAndSpawnChances = cfg.BindSyncedEntry(
            "Spawn Settings",
            "Weather Spawn Chances",
            "None@5;Eclipsed@50",
            new ConfigDescription(
                "List of weathers and Masked spawn chances, " +
                "in the format WeatherName1@SpawnChance;WeatherName2@SpawnChance; " +
                "E.g. None@5;Eclipsed@50;BloodMoon@100; " +
                "Make sure the spawn chances are between 0 and 100.")
        );
        
        // Registration comes last, after both entries are bound.
        ConfigManager.Register(this);
    }
}
