// The start: does the host's part that the game and its mod loader would, on the stand-ins of
// stubs/, and runs the plug-in through one round under the weather given as the first argument.
using System;
using System.Linq;
using GameNetcodeStuff;
using SimpleMimicRevive;
using Unity.Netcode;
using UnityEngine;
using WeatherRegistry;

// The plug-in goes in before the NetworkManager so that its patches are in place when that
// manager's Awake calls SetSingleton. The tests show that call registering the hidden prefab.
new GameObject("BepInEx Manager").AddComponent<MyPlugin>();

var network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
// Only a host spawns; the tests show no spawn after StartClient.
network.StartHost();

foreach (var name in new[] { "None", "Rainy", "Stormy", "Foggy", "Flooded", "Eclipsed" })
    WeatherManager.Weathers.Add(new Weather(name));
var prefab = new GameObject("MaskedPlayerEnemy");
prefab.AddComponent<NetworkObject>();
var level = new SelectableLevel();
level.Enemies.Add(new SpawnableEnemyWithRarity { enemyType = new EnemyType { enemyName = "Masked", enemyPrefab = prefab } });
// The weathers must be added before this lookup, which trims and ignores case. An argument
// matching none gives an empty list, and [0] then throws.
WeatherManager.CurrentWeathers[level] = ConfigHelper.ResolveStringToWeathers(args.FirstOrDefault() ?? "None")[0];
// The tests show a spawn moved straight down from the death point onto this floor.
Physics.floorHeights.Add(0);
new GameObject("RoundManager").AddComponent<RoundManager>().currentLevel = level;
var round = new GameObject("StartOfRound").AddComponent<StartOfRound>();
round.StartGame();

var players = new[] { new Vector3(2, 1.5f, 7), new Vector3(-4, 12, 3), new Vector3(10, 0.5f, -6) }.Select((position, id) =>
{
    var player = new GameObject("Player " + id).AddComponent<PlayerControllerB>();
    player.playerClientId = (ulong)id;
    player.transform.position = position;
    return player;
}).ToArray();
var deaths = 0;
void Kill(PlayerControllerB player)
{
    deaths++;
    player.KillPlayerClientRpc((int)player.playerClientId, true, default);
}

foreach (var player in players) Kill(player);
// deaths counts all five calls, but the tests show one spawn per round until StartGame or
// ReviveDeadPlayers resets it, and the weather chance can skip any spawn.
Kill(players[1]);
round.ReviveDeadPlayers();
Kill(players[2]);

foreach (var (hash, registered) in network.PrefabHandler.Prefabs)
    Console.WriteLine($"Prefab: {registered.name} (hash {hash})");
foreach (var spawned in network.SpawnedObjects)
    Console.WriteLine($"Spawned: {spawned.gameObject.name} at {spawned.transform.position}");
Console.WriteLine($"{network.SpawnedObjects.Count} spawned for {deaths} deaths");
