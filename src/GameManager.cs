/*
 * Runs the match for every peer. It starts networking over a Steam lobby through the Facepunch
 * transport, or directly over Unity Transport. It keeps a replicated per-client list of score and
 * gold, plus server-side lists of player objects. On the server it drives either a timed score
 * match or a wave-based round. Awake creates the network state and hooks NetworkManager callbacks.
 * Start picks host or client from lobby ownership, and Update polls keys and advances the match.
 * Sounds and effects play locally first, then travel through a server RPC that fans out to the
 * other clients.
 */
using System.Collections.Generic;
using System.Linq;
using Netcode.Transports.Facepunch;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : NetworkBehaviour
{
    /// <summary>
    /// Assigned by the first GameManager to run Awake; other code reaches the manager through this
    /// static.
    /// </summary>
    public static GameManager instance;
    
    [Header("Player Settings")]
    public List<GameObject> players;
    public List<PlayerController> pcs;
    public GameObject localPlayer;
    public PlayerController localPC;

    [Header("Sound Effect Settings")] 
    public SoundManager soundManager;

    [Header("Particle Effect Settings")] 
    public VFXManager vfxManager;
    
    [Header("Wave Settings")] 
    public WaveManager waveManager;
    /// <summary>
    /// Counts waves started since the last reset; it is created in Awake together with
    /// playerMatchInfos.
    /// </summary>
    public NetworkVariable<int> currentWave;
    /// <summary>
    /// When currentWave reaches this value, the round is won instead of spawning a wave; with 5,
    /// waves 1 to 4 spawn and the fifth increment wins.
    /// </summary>
    public int victoryWave = 5;
    /// <summary>
    /// Server countdown in seconds; StartNextWave sets it to 1, so the next wave waits at least one
    /// second even if every enemy dies at once.
    /// </summary>
    public float waveDelayTimer;
    /// <summary>
    /// Selects the mode in Update: true runs the timed score match, false runs wave progression.
    /// </summary>
    public bool disableWaveSpawning;
    private bool isGameFinished;
    
    [Header("Respawn Settings")] 
    public Transform[] respawnPoints;

    [Header("Multiplayer Settings")] 
    public NetworkList<PlayerMatchInfo> playerMatchInfos;
    public float matchTime = 300f;
    /// <summary>
    /// Seconds left in a timed match; only the server decrements it.
    /// </summary>
    public NetworkVariable<float> curMatchTime = new NetworkVariable<float>(0f);
    public NetworkVariable<bool> matchHasStarted;
    public NetworkVariable<bool> matchOver;

    [Header("UI Settings")] 
    public UIManager uiManager;

    [Header("IngameSettings")] 
    public SettingsManager settingsManager;
    public bool isEscapeMenuOpen;
    
    [Header("Weapon Settings")] 
    public List<WeaponScriptableObject> starterWeapons;
    public List<WeaponScriptableObject> allWeapons;
    
    [Header("Utility Settings")] 
    public List<UtilityItemSO> allUtilityItems;
    
    [Header("Deployable Settings")] 
    public List<DeployableSO> allDeployables;
    
    [Header("General Settings")] 
    public LayerMask levelLayermask;
    public LayerMask targetEnemiesLayerMask;
    public LayerMask targetPlayerLayerMask;
    
    [Header("Shop Settings")] 
    public bool isShopOpen;
    public ShopManager shopManager;
    
    
    [Header("Networking Settings")] 
    public bool isUsingSteam;
    public UnityTransport transport;
    public FacepunchTransport fpTransport;
    
    private void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
        
        playerMatchInfos = new NetworkList<PlayerMatchInfo>();
        currentWave = new NetworkVariable<int>(0);
        
        transport = FindObjectOfType<UnityTransport>();
        
        // Subscribed on every peer; each handler checks IsServer before doing server-only work.
        NetworkManager.Singleton.OnClientConnectedCallback += ClientStart;
        NetworkManager.Singleton.OnServerStarted += ServerStarted;
        NetworkManager.Singleton.OnClientDisconnectCallback += ClientDisconnected;
    }

    public struct PlayerMatchInfo : INetworkSerializable, System.IEquatable<PlayerMatchInfo>
    {
        public int nicknameCode;
        public int score;
        public int clientID;
        public float gold;
        
        /// <summary>
        /// The order of these calls is the wire format, so reading and writing both depend on it
        /// staying the same.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref nicknameCode);
            serializer.SerializeValue(ref score);
            serializer.SerializeValue(ref clientID);
            serializer.SerializeValue(ref gold);
        }

        /// <summary>
        /// Compares all four fields by value; NetworkList Remove and IndexOf use this, so they
        /// match the first entry equal in every field.
        /// </summary>
        public bool Equals(PlayerMatchInfo other)
        {
            return nicknameCode == other.nicknameCode && score == other.score && clientID == other.clientID && gold == other.gold;
        }

        public override bool Equals(object obj)
        {
            return obj is PlayerMatchInfo other && Equals(other);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(nicknameCode, score, clientID, gold);
        }
    }

    /// <summary>
    /// Returns a default struct with every field zero when the local client has no entry yet.
    /// </summary>
    public PlayerMatchInfo FetchLocalPlayerMatchInfo()
    {
        int index = GetLocalPlayerMatchInfoIndex();
        return index < 0 ? new PlayerMatchInfo() : playerMatchInfos[index];
    }

    /// <summary>
    /// Matches on clientID, not list position, and adds one to every matching entry. The log line
    /// prints every entry's score, not only the changed one.
    /// </summary>
    public void IncrementScore(int playerIndex)
    {
        for (int i = 0; i < playerMatchInfos.Count; i++)
        {
            if (playerMatchInfos[i].clientID == playerIndex)
            {
                PlayerMatchInfo pMI = playerMatchInfos[i];
                pMI.score += 1;
                playerMatchInfos[i] = pMI;
            }
            
            Debug.Log(playerMatchInfos[i].clientID + "'s score is: " + playerMatchInfos[i].score);
        }
    }

    /// <summary>
    /// Adds the amount with no clamp, so a negative value lowers gold; for example, 10 plus 2.5
    /// gives 12.5.
    /// </summary>
    public void AddGold(int playerIndex, float gold)
    {
        for (int i = 0; i < playerMatchInfos.Count; i++)
        {
            if (playerMatchInfos[i].clientID == playerIndex)
            {
                PlayerMatchInfo pMI = playerMatchInfos[i];
                pMI.gold += gold;
                playerMatchInfos[i] = pMI;
                Debug.Log(playerMatchInfos[i].clientID + "'s gold is: " + playerMatchInfos[i].gold);
            }
        }
    }

    /// <summary>
    /// RequireOwnership is false, so any client can ask the server to add gold for any clientID.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void AddGoldServerRPC(int playerIndex, float gold)
    {
        AddGold(playerIndex, gold);
    }

    /// <summary>
    /// On the server, each connection appends a zeroed entry with nicknameCode -1 and records the
    /// player's object and controller. On every peer, the first call caches the peer's own player.
    /// </summary>
    void ClientStart(ulong playerID)
    {
        if (IsServer)
        {
            PlayerMatchInfo pMI = new PlayerMatchInfo();
            pMI.score = 0;
            pMI.clientID = (int)playerID;
            pMI.nicknameCode = -1;
            playerMatchInfos.Add(pMI);
            players.Add(NetworkManager.Singleton.ConnectedClients[playerID].PlayerObject.gameObject);
            pcs.Add(NetworkManager.Singleton.ConnectedClients[playerID].PlayerObject.GetComponent<PlayerController>());
        }

        if (localPlayer == null)
        {
            localPC = NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<PlayerController>();
            localPlayer = localPC.gameObject;
            // ToList gives the player its own list, so later weapon changes leave starterWeapons
            // untouched.
            localPC.weapons = starterWeapons.ToList();
        }
    }

    /// <summary>
    /// Destroyed objects are purged first, then the first entry owned by the departed client is
    /// removed from each list. The break is needed because changing a collection inside its foreach
    /// throws on the next step.
    /// </summary>
    void ClientDisconnected(ulong playerID)
    {
        if (IsServer)
        {
            pcs.RemoveAll(item => item == null);
            foreach (PlayerController pc in pcs)
            {
                if (pc.OwnerClientId == playerID)
                {
                    pcs.Remove(pc);
                    break;
                }
            }

            players.RemoveAll(item => item == null);
            foreach (GameObject player in players)
            {
                if (player.GetComponent<NetworkObject>().OwnerClientId == playerID)
                {
                    players.Remove(player);
                    break;
                }
            }

            foreach (PlayerMatchInfo pMI in playerMatchInfos)
            {
                if (pMI.clientID == (int)playerID)
                {
                    // Removal by value goes through PlayerMatchInfo.Equals.
                    playerMatchInfos.Remove(pMI);
                    break;
                }
            }
        }
    }
    [ClientRpc]
    void CloseMatchClientRPC(string winnerText)
    {
        uiManager.SetWinText(winnerText);
    }

    /// <summary>
    /// Each client respawns its own local player and hides the win banner.
    /// </summary>
    [ClientRpc]
    void StartMatchClientRPC()
    {
        RespawnPlayer();
        uiManager.winText.SetActive(false);
    }
    /// <summary>
    /// Server-only, since it writes network state; PlayerWins and MatchOver schedule it 4 seconds
    /// later. With currentWave back at 0, Update starts wave 1 once no enemies remain.
    /// </summary>
    public void ResetMatch()
    {
        curMatchTime.Value = matchTime;
        currentWave.Value = 0;
        matchOver.Value = false;
        matchHasStarted.Value = true;
        for (int i = 0; i < playerMatchInfos.Count; i++)
        {
            PlayerMatchInfo pMI = playerMatchInfos[i];
            pMI.score = 0;
            pMI.gold = 0f;
            playerMatchInfos[i] = pMI;
        }
        StartMatchClientRPC();
    }
    
    /// <summary>
    /// Sets the same timer and flags as ResetMatch, but leaves scores and player positions alone.
    /// </summary>
    void ServerStarted()
    {
        curMatchTime.Value = matchTime;
        matchOver.Value = false;
        matchHasStarted.Value = true;
        
    }
    
    /// <summary>
    /// The echo path calls back with propagate false, so a sound is relayed once and does not loop.
    /// </summary>
    public void PlaySound(string soundID, Vector3 pos, bool propagate = true)
    {
        soundManager.PlaySound(soundID, pos);
        if (propagate)
        {
            SpawnSoundServerRPC( soundID, pos, NetworkManager.Singleton.LocalClientId);
        }
    }
    
    
    [ServerRpc(RequireOwnership = false)]
    void SpawnSoundServerRPC(string effectIndex, Vector3 pos, ulong originID)
    {
        SpawnSoundClientRPC(effectIndex, pos, originID);
    }

    /// <summary>
    /// The client that started the sound skips it, because it already played locally before
    /// relaying.
    /// </summary>
    [ClientRpc]
    void SpawnSoundClientRPC(string effectIndex, Vector3 pos, ulong originID)
    {
        if (originID == NetworkManager.Singleton.LocalClientId)
        {
            return;
        }

        PlaySound(effectIndex, pos, false);
    }
    
    /// <summary>
    /// Plays only on the client whose id equals targetID; every other client returns at once.
    /// </summary>
    [ClientRpc]
    public void SpawnSoundTargetedClientRPC(string effectIndex, Vector3 pos, ulong targetID)
    {
        if (targetID != NetworkManager.Singleton.LocalClientId)
        {
            return;
        }

        PlaySound(effectIndex, pos, false);
    }

    /// <summary>
    /// Uses the same local-then-relay pattern as PlaySound, with the origin skipping the echo.
    /// </summary>
    public void SpawnEffect(string vfxId, Vector3 pos, bool propagate = true)
    {
        
        vfxManager.SpawnEffect(vfxId, pos);
        if (propagate)
        {
            SpawnEffectServerRPC(vfxId, pos, NetworkManager.Singleton.LocalClientId);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void SpawnEffectServerRPC(string vfxId, Vector3 pos, ulong originID)
    {
        SpawnEffectClientRPC(vfxId, pos, originID);
    }

    [ClientRpc]
    void SpawnEffectClientRPC(string vfxId, Vector3 pos, ulong originID)
    {
        if (originID == NetworkManager.Singleton.LocalClientId)
        {
            return;
        }

        SpawnEffect(vfxId, pos, false);
    }
    
    [ClientRpc]
    public void SpawnEffectTargetedClientRPC(string vfxId, Vector3 pos, ulong targetID)
    {
        if (targetID != NetworkManager.Singleton.LocalClientId)
        {
            return;
        }

        SpawnEffect(vfxId, pos, false);
    }

    /// <summary>
    /// Runs on the server from Update. For example, with victoryWave 5, a value of 3 resets the
    /// delay and spawns wave 3, while 5 clears the server's wave text and calls PlayerWins.
    /// </summary>
    void StartNextWave()
    {
        currentWave.Value += 1;
        if (currentWave.Value == victoryWave)
        {
            uiManager.waveCounterUI.text = "";
            PlayerWins();
            return;
        }
        waveDelayTimer = 1f;
        SpawnWave();
        
    }

    /// <summary>
    /// Marks the match over, which halts wave checks, shows the text on clients, and schedules
    /// ResetMatch by name after 4 seconds.
    /// </summary>
    void PlayerWins()
    {
        uiManager.SetWinText("You Win!");
        matchOver.Value = true;
        CloseMatchClientRPC("You Win!");
        Invoke(nameof(ResetMatch), 4);
    }
    
    void GoToMenu()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The strict less-than means a tie goes to the earliest entry; for example, scores 3, 5, 5
    /// pick the second entry. An empty list leaves highestPlayer at -1.
    /// </summary>
    void MatchOver()
    {
        matchOver.Value = true;

        int highestscore = -1;
        int highestPlayer = -1;
        for (int i = 0; i < playerMatchInfos.Count; i++)
        {
            if (highestscore < playerMatchInfos[i].score)
            {
                highestscore = playerMatchInfos[i].score;
                highestPlayer = playerMatchInfos[i].clientID;
            }
        }
        CloseMatchClientRPC("Player_" + highestPlayer.ToString() + " Wins!");
        Invoke(nameof(ResetMatch), 4);
    }

    /// <summary>
    /// Only when the Steam client is valid: the lobby owner hosts and every other member joins the
    /// owner. Otherwise no connection starts here.
    /// </summary>
    void Start()
    {
        settingsManager.LoadSettings();

        if (Steamworks.SteamClient.IsValid)
        {
            if ((ulong)SteamManager.Instance.curLobby.Owner.Id == Steamworks.SteamClient.SteamId)
            {
                StartSteamHost();
            }
            else
            {
                StartSteamClient();
            }
        }
    }

    /// <summary>
    /// Runs on every peer. The open flags decide whether each key closes or opens its UIManager
    /// panel.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isEscapeMenuOpen)
            {
                uiManager.CloseEscapeMenu();
            }
            else
            {
                uiManager.OpenEscapeMenu();
            }
            
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            if (isShopOpen)
            {
                uiManager.CloseShop();
            }
            else
            {
                uiManager.OpenShop();
            }
            
        }
        
        // H hosts and J joins at a fixed address, both over Unity Transport and at any time.
        if(Input.GetKeyDown(KeyCode.H))
        {
            HostGame();
        }
        if(Input.GetKeyDown(KeyCode.J))
        {
            JoinGame("127.0.0.1");
        }

        // Timed mode counts down every server frame. MatchOver fires once, because it sets
        // matchOver, and the timer then keeps falling below zero.
        if (IsServer && disableWaveSpawning)
        {
            curMatchTime.Value -= Time.deltaTime;
            if (curMatchTime.Value <= 0f && matchHasStarted.Value && !matchOver.Value)
            {
                MatchOver();
            }
        }
        // In wave mode, FindObjectOfType scans the scene each frame; a null result means no
        // EnemyController is left alive.
        if (IsServer && !disableWaveSpawning)
        {
            waveDelayTimer -= Time.deltaTime;
            if (FindObjectOfType<EnemyController>() == null && waveDelayTimer < 0f && !matchOver.Value && matchHasStarted.Value)
            {
                StartNextWave();
            }
        }
        
    }

    /// <summary>
    /// Replaces whatever transport NetworkConfig held before starting as host.
    /// </summary>
    public void HostGame()
    {
        isUsingSteam = false;
        NetworkManager.Singleton.NetworkConfig.NetworkTransport = FindObjectOfType<UnityTransport>();
        NetworkManager.Singleton.StartHost();
    }

    public void JoinGame(string ip)
    {
        isUsingSteam = false;
        // Uses the transport found in Awake with the fixed port 7777.
        instance.transport.SetConnectionData(ip, 7777);
        NetworkManager.Singleton.NetworkConfig.NetworkTransport = FindObjectOfType<UnityTransport>();
        NetworkManager.Singleton.StartClient();
    }

    public void StartSteamHost()
    {
        isUsingSteam = true;
        fpTransport = FindObjectOfType<FacepunchTransport>(); 
        NetworkManager.Singleton.NetworkConfig.NetworkTransport = fpTransport;
        NetworkManager.Singleton.StartHost();
    }

    public void StartSteamClient()
    {
        isUsingSteam = true;
        fpTransport = FindObjectOfType<FacepunchTransport>(); 
        // Targets the lobby owner's SteamId, the same peer that Start makes the host.
        fpTransport.targetSteamId = (ulong)SteamManager.Instance.curLobby.Owner.Id;
        NetworkManager.Singleton.NetworkConfig.NetworkTransport = fpTransport;
        NetworkManager.Singleton.StartClient();
    }

    /// <summary>
    /// The foreach finds the entry, then IndexOf searches again by value equality; -1 means the
    /// local client has no entry.
    /// </summary>
    public int GetLocalPlayerMatchInfoIndex()
    {
        foreach (PlayerMatchInfo pMI in playerMatchInfos)
        {
            if (pMI.clientID == (int)NetworkManager.Singleton.LocalClientId)
            {
                return playerMatchInfos.IndexOf(pMI);
            }
        }
        return -1;
    }

    void SpawnWave()
    {
        waveManager.SpawnWave(currentWave.Value);
    }

    /// <summary>
    /// Called on each client for its own player. Random.Range over ints excludes the upper bound,
    /// so any index from 0 to Length-1 can be chosen, and at least one respawn point must exist.
    /// </summary>
    public void RespawnPlayer()
    {
        localPC.transform.position = respawnPoints[Random.Range(0, respawnPoints.Length)].position;
        localPC.weapons = starterWeapons.ToList();
        RespawnPlayerServerRPC(localPC.OwnerClientId);
    }

    [ServerRpc(RequireOwnership = false)]
    void RespawnPlayerServerRPC(ulong playerID)
    {
        // The server restores health and halves the client's gold, for example from 30 to 15.
        PlayerController pc = NetworkManager.Singleton.ConnectedClients[playerID].PlayerObject.GetComponent<PlayerController>();
        pc.health.Value = pc.maxHealth;
        for (int i = 0; i < playerMatchInfos.Count; i++)
        {
            if (playerMatchInfos[i].clientID == (int)playerID)
            {
                PlayerMatchInfo pMI = playerMatchInfos[i];
                pMI.gold /= 2f;
                playerMatchInfos[i] = pMI;
            }
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shuts down networking before loading scene 0.
    /// </summary>
    public void LeaveMatch()
    {
        NetworkManager.Singleton.Shutdown();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Sends the list index instead of the asset, so the deployable must be in allDeployables on
    /// the server.
    /// </summary>
    public void DeployDeployable(DeployableSO deployable, Vector3 pos)
    {
        DeployDeployableServerRPC(allDeployables.IndexOf(deployable), pos);
    }
    
    [ServerRpc(RequireOwnership=false)]
    void DeployDeployableServerRPC(int deployableIndex, Vector3 pos)
    {
        // The server instantiates the prefab with no rotation and spawns it, so it appears on
        // every client.
        Instantiate(allDeployables[deployableIndex].deployablePrefab, pos, Quaternion.identity)
            .GetComponent<NetworkObject>().Spawn();
    }
}
