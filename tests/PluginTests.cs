/*
 * Loads the plug-in once, then checks the config it writes, the methods it patches, the hidden
 * prefab it registers, and when a player's death makes the host spawn a Masked enemy. Each test
 * builds a new host round through Round, whose config file replaces the plug-in's settings, and
 * counts spawns through Kill. All of this runs through static state: the network singleton, the
 * weather list, the floor heights and a shared config file. That is why the assembly runs its
 * tests one at a time.
 */
using BepInEx.Configuration;
using GameNetcodeStuff;
using HarmonyLib;
using SimpleMimicRevive;
using TeltaRen;
using Unity.Netcode;
using UnityEngine;
using WeatherRegistry;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    const string PluginConfig = "BepInEx/config/VelneVex.SimpleMimicRevive.cfg", TestConfig = "BepInEx/config/test.cfg";

    static PluginTests()
    {
        // The old folder is deleted first so that the plug-in writes its defaults rather than
        // reading an earlier run's file, which the first test relies on.
        if (Directory.Exists("BepInEx")) Directory.Delete("BepInEx", true);
        new GameObject("Plugin").AddComponent<MyPlugin>();
        WeatherManager.Weathers.AddRange([new Weather("None"), new Weather("Rainy"), new Weather("Eclipsed")]);
        Physics.floorHeights.Add(0);
    }

    // A host in a started round on a level whose current weather and enemy are given, with the chances read from a config file.
    static StartOfRound Round(string chances, float defaultChance = 0, string weather = "Eclipsed", string enemy = "Masked")
    {
        File.WriteAllText(TestConfig, $"[Spawn Settings]\nDefault Spawn Chance = {defaultChance}\nWeather Spawn Chances = {chances}\n");
        MyPlugin.Config = new ConfigHandler(new ConfigFile(TestConfig));
        // Each new NetworkManager becomes the Singleton in its Awake, so every round starts
        // counting spawns from zero.
        new GameObject("Network").AddComponent<NetworkManager>().StartHost();
        var prefab = new GameObject(enemy);
        prefab.AddComponent<NetworkObject>();
        var level = new SelectableLevel { Enemies = { new SpawnableEnemyWithRarity { enemyType = new EnemyType { enemyName = enemy, enemyPrefab = prefab } } } };
        // A null weather leaves the level without an entry, so GetCurrentWeather gives null for
        // it.
        if (weather != null) WeatherManager.CurrentWeathers[level] = ConfigHelper.ResolveStringToWeathers(weather)[0];
        new GameObject("Round").AddComponent<RoundManager>().currentLevel = level;
        var round = new GameObject("Ship").AddComponent<StartOfRound>();
        round.StartGame();
        return round;
    }

    // Kills a player standing at (3, 5, 4) and returns how many objects the host has spawned.
    static int Kill(ulong id)
    {
        var player = new GameObject("Player").AddComponent<PlayerControllerB>();
        player.playerClientId = id;
        player.transform.position = new Vector3(3, 5, 4);
        player.KillPlayerClientRpc((int)id, true, default);
        // The count covers every spawn since the last Round call, not just this kill.
        return NetworkManager.Singleton.SpawnedObjects.Count;
    }

    [Fact]
    public void LoadingWritesTheDefaultsAndAppliesThePatches()
    {
        var config = File.ReadAllLines(PluginConfig);
        Assert.Contains("Default Spawn Chance = 5", config);
        Assert.Contains("Weather Spawn Chances = None@5;Eclipsed@50", config);
        Assert.Equal(["KillPlayerClientRpc", "ReviveDeadPlayers", "SetSingleton", "StartGame"],
            Harmony.GetAllPatchedMethods().Select(m => m.Name).Order());
    }

    [Fact]
    public void TheSingletonRegistersTheHiddenPrefab()
    {
        new GameObject("Network").AddComponent<NetworkManager>();
        var prefab = Assert.Single(NetworkManager.Singleton.PrefabHandler.Prefabs, p => p.Key == 3675338082u).Value;
        Assert.Equal("VelneVex.SimpleMimicRevive Prefab", prefab.name);
        Assert.Equal(HideFlags.HideAndDontSave, prefab.hideFlags);
        Assert.True(prefab.keptOnLoad);
        // A null prefab gives hash 0 rather than throwing.
        Assert.Equal(0u, NetworkPrefabPatch.GetHash(null));
    }

    [Fact]
    public void ADeathSpawnsOneMaskedOnTheGroundOncePerRound()
    {
        var round = Round("Eclipsed@100");
        // The death is at y 5 and the only floor is at height 0, so the Masked lands at (3, 0, 4).
        // A second death in the same round adds nothing, while StartGame or ReviveDeadPlayers each
        // allow one more spawn.
        Assert.Equal(1, Kill(1));
        var masked = NetworkManager.Singleton.SpawnedObjects[0];
        Assert.Equal("Masked(Clone)", masked.gameObject.name);
        Assert.Equal(new Vector3(3, 0, 4), masked.transform.position);
        Assert.Equal(1, Kill(1));
        round.StartGame();
        Assert.Equal(2, Kill(1));
        round.ReviveDeadPlayers();
        Assert.Equal(3, Kill(1));
    }

    [Fact]
    public void NothingSpawnsWhereTheRulesForbidIt()
    {
        // In order, these rounds block the spawn by the ship leaving, the ship phase, a client
        // instead of a host, an Eclipsed chance of 0 that overrides the default of 100, and a
        // level whose enemy is not named Masked.
        Round("Eclipsed@100").shipIsLeaving = true;
        Assert.Equal(0, Kill(1));
        Round("Eclipsed@100").inShipPhase = true;
        Assert.Equal(0, Kill(1));
        Round("Eclipsed@100");
        NetworkManager.Singleton.StartClient();
        Assert.Equal(0, Kill(1));
        Round("Eclipsed@0", 100);
        Assert.Equal(0, Kill(1));
        Round("Eclipsed@100", 100, enemy: "Flowerman");
        Assert.Equal(0, Kill(1));
    }

    [Fact]
    public void TheFirstWellFormedMatchingEntryDecidesTheChance()
    {
        // "lots" and an entry without '@' are skipped, so Eclipsed@100 decides and the later
        // Eclipsed@0 is never read. An unmatched weather falls back to the default, and no weather
        // at all does not match None.
        Round("Eclipsed@lots;Eclipsed;Eclipsed@100;Eclipsed@0");
        Assert.Equal(1, Kill(1));
        Round("Rainy@0;Eclipsed@0", 100, weather: "Rainy");
        Assert.Equal(0, Kill(1));
        Round("Eclipsed@0", 100, weather: "Rainy");
        Assert.Equal(1, Kill(1));
        Round("None@0;Eclipsed@0", 100, weather: null);
        Assert.Equal(1, Kill(1));
    }
}
