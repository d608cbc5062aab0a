/*
 * Adds a hidden, scene-persistent GameObject with a NetworkObject to Unity Netcode's prefab list
 * each time the NetworkManager singleton is set. The object's private GlobalObjectIdHash is filled
 * from a hash of the mod GUID, so every game instance that runs this code computes the same hash.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
using Unity.Netcode;
using Object = UnityEngine.Object;


[HarmonyPatch(typeof(NetworkManager))]
internal static class NetworkPrefabPatch
{
    private static readonly string MOD_GUID = SimpleMimicRevive.PluginInfo.modGUID;

    [HarmonyPostfix]
    [HarmonyPatch(nameof(NetworkManager.SetSingleton))]
    private static void RegisterPrefab()
    {
        var prefab = new GameObject(MOD_GUID + " Prefab");
        prefab.hideFlags |= HideFlags.HideAndDontSave;
        Object.DontDestroyOnLoad(prefab);

        var networkObject = prefab.AddComponent<NetworkObject>();
        // GlobalObjectIdHash is non-public, so it can only be assigned through reflection.
        var hashField = typeof(NetworkObject).GetField("GlobalObjectIdHash", BindingFlags.NonPublic | BindingFlags.Instance);
        hashField.SetValue(networkObject, GetHash(MOD_GUID));

        NetworkManager.Singleton.PrefabHandler.AddNetworkPrefab(prefab);
    }


    internal static uint GetHash(string value)
    {
        // Null gives 0; otherwise the hash starts at 17 and, for each character, multiplies by 31
        // and then XORs in the character code, with int wraparound. For example, "A" gives 17*31 =
        // 527, then 527 ^ 65 = 590.
        return value == null ? 0 : (uint)value.Aggregate(17, (current, c) => current * 31 ^ c);
    }
}
