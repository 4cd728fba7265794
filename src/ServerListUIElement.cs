using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ServerListUIElement : MonoBehaviour
{
    public TextMeshProUGUI serverTitle;
    public TextMeshProUGUI serverPlayerCount;

    Steamworks.Data.Lobby lobby;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(Steamworks.Data.Lobby _lobby, string serverName,string playerCount)
    {
        lobby = _lobby;
        serverTitle.text = serverName;
        serverPlayerCount.text = playerCount ?? "";
    }

    public void SelectThis()
    {
        ServerBrowser.instance.UpdateLobbyPreview(lobby);
    }
}
