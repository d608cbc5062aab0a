/*
 * Loads the config, applies the Harmony patches and, on the server, may spawn a Masked enemy where
 * a player died. A postfix on the player's kill RPC checks round state and remembers which players
 * have already been handled. It then rolls against a chance chosen from the current weather
 * through WeatherRegistry and spawns a networked Masked at the death point. The set of handled
 * deaths is cleared when dead players are revived and when a game starts, so each player can
 * trigger at most one roll per round.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;

using Unity.Netcode;

namespace SimpleMimicRevive;

[BepInPlugin(PluginInfo.modGUID, PluginInfo.modName, PluginInfo.modVersion)]
[BepInDependency("mrov.WeatherRegistry", BepInDependency.DependencyFlags.HardDependency)]
[BepInDependency("com.sigurd.csync", "5.0.1")]
public class MyPlugin : BaseUnityPlugin
{
    private Harmony harmony = new Harmony(PluginInfo.modGUID);
    public static ManualLogSource Logger;
    internal static TeltaRen.ConfigHandler Config;
    public static MyPlugin Instance;
    
    void Awake()
    {
        // Only the first plugin instance is kept as Instance.
        if (Instance == null) {
            Instance = this;
        }
        
        Logger = base.Logger;

        // The config must exist before PatchAll, because the patched methods read it.
        Config = new TeltaRen.ConfigHandler(base.Config);
        
        harmony.PatchAll();
        Logger.LogInfo("Plugin is loaded!");
    }
    
    
    /// <summary>
    /// Reviving players starts a new round, so earlier deaths must be able to trigger a spawn
    /// again.
    /// </summary>
    [HarmonyPatch(typeof(StartOfRound), "ReviveDeadPlayers")]
    internal static class PlayerRevivePatch
    {
        [HarmonyPostfix]
        static void Postfix()
        {
            PlayerDeathPatch.ResetDeaths();
        }
    }
    
    [HarmonyPatch(typeof(StartOfRound), "StartGame")]
    internal static class RoundStartPatch
    {
        [HarmonyPostfix]
        static void Postfix()
        {
            PlayerDeathPatch.ResetDeaths();
        }
    }
    
    [HarmonyPatch(typeof(PlayerControllerB), "KillPlayerClientRpc")]
    internal static class PlayerDeathPatch
    {
        /// <summary>
        /// Client IDs of players whose death has already been handled since the last reset.
        /// </summary>
        private static readonly HashSet<ulong> processedDeaths = new HashSet<ulong>();

        [HarmonyPrefix]
        static void Prefix(PlayerControllerB __instance, out Vector3 __state)
        {
            __state = __instance.transform.position;
        }

        [HarmonyPostfix]
        static void Postfix(PlayerControllerB __instance, Vector3 __state)
        {
            // Only the server spawns enemies, and deaths while the ship is leaving or in the ship
            // phase are ignored.
            if (StartOfRound.Instance == null || !StartOfRound.Instance.IsServer)
                return;
            if (StartOfRound.Instance.shipIsLeaving)
                return;
            if (StartOfRound.Instance.inShipPhase)
                return;
            
            ulong id = __instance.playerClientId;
            
            // Prevent double spawn
            if (!processedDeaths.Add(id))
                return;
            
            float spawnChance = GetWeatherSpawnChance();
            
            // The roll must fall below the chance. For example, a chance of 5 spawns on rolls from
            // 0 up to 5, and a chance of 0 never spawns.
            if (UnityEngine.Random.Range(0f, 100f) >= spawnChance)
                return;

            SpawnMasked(__state);
        }
        
        internal static void ResetDeaths()
        {
            processedDeaths.Clear();
        }
    }


    /// <summary>
    /// Spawns a Masked at the given point, using the enemy type taken from the current level's
    /// enemy list.
    /// </summary>
    private static void SpawnMasked(Vector3 spawnPosition)
    {
        // Only the host/server should spawn
        if (!StartOfRound.Instance.IsServer) return;
        
        
        // The first entry named exactly "Masked" is used. If the level lists none, nothing spawns.
        EnemyType type = null;
        foreach (var enemy in RoundManager.Instance.currentLevel.Enemies)
        {
            if (enemy.enemyType.enemyName == "Masked")
            {
                type = enemy.enemyType;
                break;
            }
        }

        if (type == null)
        {
            Logger.LogWarning("Could not find Masked EnemyType??");
            return;
        }
        
        RaycastHit hit;
        // A raycast up to 100 units straight down moves the spawn point to the ground. If it hits
        // nothing, the death position is used as is.
        if (Physics.Raycast(spawnPosition, Vector3.down, out hit, 100f, StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore))
        {
            spawnPosition = hit.point;
        }
        
        // Spawn enemy
        GameObject enemyObject = GameObject.Instantiate(
            type.enemyPrefab,
            spawnPosition,
            Quaternion.identity
        );
        
        var networkObject = enemyObject.GetComponent<NetworkObject>();
        // Spawning through Netcode replicates the enemy to clients, and it is destroyed when the
        // scene unloads.
        networkObject.Spawn(destroyWithScene: true);
    }

    /// <summary>
    /// Returns a chance from 0 to 100. The first config entry whose resolved weathers include the
    /// current weather wins; otherwise the clamped default is used.
    /// </summary>
    private static float GetWeatherSpawnChance()
    {
        var defaultSpawnChance = Mathf.Clamp(Config.defaultSpawnChance.Value, 0, 100);
        
        if (RoundManager.Instance?.currentLevel == null)
            return defaultSpawnChance;

        var level = RoundManager.Instance.currentLevel;
        var weather = WeatherRegistry.WeatherManager.GetCurrentWeather(level);
        if (weather == null)
        {
            Logger.LogWarning("Could not get current weather!");
            return defaultSpawnChance;
        }

        // For example, with "None@5;Eclipsed@50" and Eclipsed weather, the None entry finds no
        // match, so the Eclipsed entry returns 50.
        string[] weatherEntries = Config.weathersAndSpawnChances.Value.Split(
            new[] { ';' },
            StringSplitOptions.RemoveEmptyEntries
        );

        foreach (string weatherEntry in weatherEntries)
        {
            // Entries that do not split into exactly one name and one value are skipped.
            string[] parts = weatherEntry.Split('@');

            if (parts.Length != 2)
                continue;

            string weatherName = parts[0].Trim();

            // Parsing uses the invariant culture, so "2.5" reads the same on any locale.
            if (!float.TryParse(
                parts[1].Trim(),
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture,
                out float spawnChance))
            {
                Logger.LogWarning(
                    $"Invalid spawn chance for {weatherName}: {parts[1]}"
                );
                continue;
            }

            List<WeatherRegistry.Weather> foundWeathers;

            // A name that fails to resolve only skips this entry and does not abort the lookup.
            try
            {
                foundWeathers =
                    WeatherRegistry.ConfigHelper.ResolveStringToWeathers(weatherName);
            }
            catch (Exception e)
            {
                Logger.LogWarning(
                    $"Could not resolve weather '{weatherName}': {e.Message}"
                );
                continue;
            }

            foreach (var foundWeather in foundWeathers)
            {
                // Weather names are compared ordinally, ignoring case.
                if (!string.Equals(
                        foundWeather.Name,
                        weather.Name,
                        StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Logger.LogDebug(
                    $"Weather: {weather.Name}, " +
                    $"Masked spawn chance: {spawnChance}%"
                );

                return Mathf.Clamp(spawnChance, 0, 100);
            }
        }
        
        Logger.LogInfo($"No chance set for {weather.Name}. " +
                       $"Using default: {defaultSpawnChance}%");
        
        return defaultSpawnChance;
    }
}
