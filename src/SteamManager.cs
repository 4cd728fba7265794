/*
 * Keeps one persistent Steam connection alive across scenes and handles lobby creation, listing
 * and joining. Awake makes the first instance the singleton and starts the Steam client, Update
 * pumps Steam callbacks each frame, and the async lobby methods store the lobby they act on in
 * curLobby before loading scene 1. RefreshMultiplayerLobbies fills the shared lobbies list, which
 * TryRefreshLobbies passes to the server browser. Shutdown goes through gameCleanup, which a flag
 * keeps to a single run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SteamManager : MonoBehaviour
{
    private static uint gameAppId = 480;

    public TMPro.TextMeshProUGUI steamFailText;

    public static SteamManager Instance;

    public bool isInitialised;



    public List<Steamworks.Data.Lobby> lobbies;

    public Steamworks.Data.Lobby curLobby; //current lobby that you're hosting OR in

    private Steamworks.Data.Lobby hostedMultiplayerLobby; //current lobby that you're hosting

    private bool applicationHasQuit;
    /// <summary>
    /// Cleanup in OnDisable, OnDestroy and OnApplicationQuit runs only when this flag is true.
    /// </summary>
    private bool daRealOne;

    public void Awake()
    {
        // The first instance survives scene loads; any later copy is destroyed, so Instance keeps
        // pointing at the original.
        if(Instance == null)
        {
            DontDestroyOnLoad(gameObject);

            Instance = this;
            try
            {
                SteamClient.Init(gameAppId, true);

                if(!SteamClient.IsValid)
                {
                    Debug.Log("Steam client not valid");
                    // Throwing sends an invalid client into the same catch as a failed Init, so
                    // isInitialised stays false and the fail text stays visible.
                    throw new System.Exception();
                }

                isInitialised = true;

                lobbies = new List<Steamworks.Data.Lobby>();

                Debug.Log("Steam initialized: " + SteamClient.Name);

                steamFailText.enabled = false;
            }
            catch(System.Exception e)
            {
                Debug.Log("Error connecting to Steam");
                Debug.Log(e);
            }


        }
        //If a steam manager exists, but this is a different one, destroy it. This is so when we reopen main menu scene using disconnect button, new instance is not created but the old one is preserved
        else if(Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {

    }

    private void Start()
    {
        // Handlers attached here only fire while Update keeps calling RunCallbacks.
        SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoinedCallback;


    }

    public void TryCreateLobby()
    {
        CreateLobby();
    }

    //create a public steam lobby and load the game scene
    public async Task<bool> CreateLobby()
    {
        try
        {
            Lobby? lobby = await SteamMatchmaking.CreateLobbyAsync(2);
            if(!lobby.HasValue)
            {
                Debug.Log("Lobby created but not correctly instantiated");
                throw new System.Exception();
            }

            // The HasValue check above guarantees this cast has a lobby to unwrap.
            hostedMultiplayerLobby = (Lobby)lobby; //save the lobby we just made

            hostedMultiplayerLobby.SetPublic();
            hostedMultiplayerLobby.SetJoinable(true);
            hostedMultiplayerLobby.MaxMembers = 10;

            //add metadata
            hostedMultiplayerLobby.SetData("lobby_name", SteamClient.Name + "'s lobby");
            hostedMultiplayerLobby.SetData("lobby_desc", "Started at " + System.DateTime.Now.ToString());

            curLobby = hostedMultiplayerLobby;

            Debug.Log("Successfully made lobby " + curLobby.Id);

            // Scene 1 loads only after the lobby is set up; any exception before this returns
            // false and no scene changes.
            SceneManager.LoadScene(1);

            return true;
        }
        catch(System.Exception e)
        {
            Debug.Log("Failed to create multiplayer lobby");
            Debug.Log(e.ToString());

            return false;
        }
    }

    public async void TryRefreshLobbies()
    {
        // The server browser list is redrawn only when the refresh reports true.
        if(await RefreshMultiplayerLobbies())
        {
            ServerBrowser.instance.UpdateLobbyListUI(lobbies);
        }
    }

    public async void JoinLobby(Steamworks.Data.Lobby lobby)
    {

        RoomEnter result = await lobby.Join();
        // On any result other than Success, curLobby keeps its previous value and no scene is
        // loaded.
        if (result != RoomEnter.Success)
        {
            Debug.Log("Failed to join lobby: " + result);
            return;
        }

        curLobby = lobby;

        //delay waiting for steamworks to do it's thing
        Invoke(nameof(TryJoinGame), 2);

    }

    //we need a delay for steamworks to do it's thing
    private void TryJoinGame()
    {

        Debug.Log(curLobby.Owner.Id);

        SceneManager.LoadScene(1);

    }

    public async Task<bool> RefreshMultiplayerLobbies()
    {
        try
        {
            // Clearing first means a failed or empty request leaves no stale lobbies from an
            // earlier refresh.
            lobbies.Clear();

            // Asks Steam for at most 20 lobbies; a null result leaves the list empty and still
            // returns true.
            var lobbyList = await SteamMatchmaking.LobbyList.WithMaxResults(20).RequestAsync();
            if(lobbyList != null)
            {
                //loop through and add every lobby found
                foreach(Lobby lobby in lobbyList.ToList())
                {
                    lobbies.Add(lobby);

                    string lobby_name = lobby.GetData("lobby_name");
                    Debug.Log("Found " + lobby_name + " with " + lobby.MemberCount + " people present");
                }
            }

            return true;
        }
        catch(System.Exception e)
        {
            Debug.Log(e.ToString());

            Debug.Log("Error fetching multiplayer lobbies");

            return true;
        }
    }

    //checks if a member joins your user lobby
    private void OnLobbyMemberJoinedCallback(Lobby lobby, Friend friend)
    {
        Debug.Log("someone joined lobby");
    }

    private void Update()
    {
        // Pumps queued Steam events every frame, which is how OnLobbyMemberJoinedCallback gets
        // called.
        SteamClient.RunCallbacks();
    }


    private void OnDisable()
    {
        if(daRealOne == true)
        {
            gameCleanup();
        }
    }

    private void OnDestroy()
    {
        if(daRealOne == true)
        {
            gameCleanup();
        }
    }

    private void OnApplicationQuit()
    {
        if(daRealOne == true)
        {
            gameCleanup();
        } 
    }

    private void gameCleanup()
    {
        // The applicationHasQuit flag lets Shutdown and the sceneLoaded unsubscribe run only once,
        // even though three Unity events can call this.
        if(!applicationHasQuit)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            applicationHasQuit = true;
            SteamClient.Shutdown();
        }
    }
}
