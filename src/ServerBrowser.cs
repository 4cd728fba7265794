/*
 * Singleton controller for a Steam lobby browser. It rebuilds one list entry per lobby and shows
 * the selected lobby's name and description. Refresh and join requests go to SteamManager. List
 * entries call back into the shared instance to select a lobby, and JoinSelectedLobby later uses
 * that stored lobby.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ServerBrowser : MonoBehaviour
{
    public static ServerBrowser instance;
    private List<GameObject> serverListElements = new List<GameObject>();
    public TextMeshProUGUI lobbyTitleText;
    public TextMeshProUGUI lobbyDescriptionText;
    public Transform serverListParent;
    public GameObject serverListElement;
    Steamworks.Data.Lobby selectedLobby;
    void Awake()
    {
        if (instance == null)
            instance = this;
        else
        {
           
            // The first instance wins. A later copy removes only this component, not its
            // GameObject.
            Destroy(this);
        }
    }

    void Start()
    {

    }
    void Update()
    {
        
    }

    public void UpdateLobbyPreview(Steamworks.Data.Lobby lobby)
    {
        selectedLobby = lobby;

        // The fallback shows an empty label when the lobby has no value for the key.
        lobbyTitleText.text = lobby.GetData("lobby_name") ?? "";
        lobbyDescriptionText.text = lobby.GetData("lobby_desc") ?? "";
    }

    public void RefreshLobbyList()
    {
        SteamManager.Instance.TryRefreshLobbies();
    }

    public void JoinSelectedLobby()
    {

        Debug.Log("Trying to join " + selectedLobby.GetData("lobby_name"));
        SteamManager.Instance.JoinLobby(selectedLobby);
    }

    public void UpdateLobbyListUI(List<Steamworks.Data.Lobby> lobbies)
    {
        // Old rows are destroyed and the list is cleared before rebuilding, so repeated refreshes
        // do not stack rows.
        foreach (GameObject e in serverListElements)
        {
            Destroy(e);
        }
        serverListElements.Clear();
        foreach (Steamworks.Data.Lobby lobby in lobbies)
        {
            GameObject newElement = Instantiate(serverListElement, serverListParent);
            // Each entry gets the lobby, its name and an "members/max" string such as "3/8".
            newElement.GetComponent<ServerListUIElement>().Init(lobby, lobby.GetData("lobby_name"),
                lobby.MemberCount + "/" + lobby.MaxMembers);
            serverListElements.Add(newElement);

        }
    }


}
