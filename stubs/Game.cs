// Stand-in for the game's classes that the plug-in reads and patches (the game is not rebuilt).
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance;
    public bool shipIsLeaving, inShipPhase = true;
    public int collidersAndRoomMaskAndDefault = 1;

    void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartGame() => inShipPhase = false;

    /// <summary>
    /// This does nothing in the stub, while the game's method revives the dead players.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReviveDeadPlayers() { }
}

public class RoundManager : NetworkBehaviour
{
    public static RoundManager Instance;
    public SelectableLevel currentLevel;

    void Awake() => Instance = this;
}

public class SelectableLevel
{
    public List<SpawnableEnemyWithRarity> Enemies = new();
}

public class SpawnableEnemyWithRarity
{
    public EnemyType enemyType;
}

public class EnemyType
{
    public string enemyName;
    public GameObject enemyPrefab;
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public ulong playerClientId;
        public bool isPlayerDead;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillPlayerClientRpc(int playerId, bool spawnBody, Vector3 bodyVelocity) => isPlayerDead = true;
    }
}
