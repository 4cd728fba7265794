/*
 * Menu cases for the Steam sign-in message, playing offline, hosting and joining by IP, the
 * dropdown sample, and hosting and browsing Steam lobbies. Without SignIn, Steam counts as
 * unavailable, as the first case shows; the lobby cases sign in first and make lobbies through
 * SteamMatchmaking.
 */
using System.IO;
using System.Linq;
using Netcode.Transports.Facepunch;
using Steamworks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void StartWithoutSteamShowsTheFailText()
    {
        // Without a signed-in user the start logs the Steam error, shows the fail text and stays
        // in scene 0.
        Assert.Contains("Error connecting to Steam", Log);
        Assert.True(SteamManager.Instance.steamFailText.enabled);
        Assert.Equal(0, Engine.activeScene);
    }

    [Fact]
    public void StartWithSteamHidesTheFailText()
    {
        SignIn("Alice");
        Assert.Contains("Steam initialized: Alice", Log);
        Assert.False(SteamManager.Instance.steamFailText.enabled);
    }

    [Fact]
    public void PlayOfflineLoadsTheGame()
    {
        Do("click MainMenuManager GoToGame", "wait 0.1");
        Assert.Equal(1, Engine.activeScene);
        Assert.NotNull(Game);
    }

    [Fact]
    public void HostByIpSpawnsThePlayerAndRunsTheMatch()
    {
        Do("click MainMenuManager HostServer", "wait 1.2", "key H", "wait 0.2");
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Equal(new[] { "Pistol", "Rifle", "Shotgun" }, Me.weapons.Select(w => w.weaponName));
        Assert.Equal("Player_0 | 0 kills | 0 Gold | 0 ms \n", Text("Leaderboard"));
        Assert.Equal("Wave: 1/5", Text("WaveCounter"));
        Assert.Equal(2, Enemies.Length);
        Assert.Equal("Match Time Remaining: 300", Text("MatchTimer"));
    }

    [Fact]
    public void JoinByIpStartsAClientToThatAddress()
    {
        Do("set IPField 127.0.0.2", "click MainMenuManager JoinServer", "wait 0.9");
        // The client has not started 0.9 s after the click but has by 1.1 s, connecting to the
        // typed address on port 7777 as client 1.
        Assert.False(NetworkManager.Singleton.IsClient);
        Do("wait 0.2");
        var transport = (UnityTransport)NetworkManager.Singleton.NetworkConfig.NetworkTransport;
        Assert.Equal(("127.0.0.2", (ushort)7777), (transport.ConnectionData.Address, transport.ConnectionData.Port));
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
        Assert.Equal(1ul, Me.OwnerClientId);
        Assert.Equal(Game.starterWeapons, Me.weapons);

        Program.Start();
        Do("click MainMenuManager GoToGame", "wait 0.1", "key J", "wait 0.1");
        Assert.Equal("127.0.0.1", Game.transport.ConnectionData.Address);
        Assert.True(Me.IsLocalPlayer);
        Do("key J", "wait 0.1");
        Assert.Contains("Cannot start", Log);
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrAsksForOne()
    {
        Do("click DropdownSample OnButtonClick");
        Assert.Equal("Error: Please make a selection", Text("DropdownText"));
        // The text shows the dropdown value and then the placeholder value, here 1 - 2.
        Do("set Dropdown 1", "set DropdownPlaceholder 2", "click DropdownSample OnButtonClick");
        Assert.Equal("Selected values:\n1 - 2", Text("DropdownText"));
    }

    [Fact]
    public void HostASteamLobby()
    {
        SignIn("Alice");
        Do("click SteamManager TryCreateLobby", "wait 0.1");
        var lobby = SteamManager.Instance.curLobby;
        Assert.Equal("Alice's lobby", lobby.GetData("lobby_name"));
        Assert.StartsWith("Started at ", lobby.GetData("lobby_desc"));
        // The hosted lobby holds up to 10 members with the host as its only one, and it is the
        // single lobby listed.
        Assert.Equal((10, 1), (lobby.MaxMembers, lobby.MemberCount));
        Assert.Single(SteamMatchmaking.LobbyList.RequestAsync().Result);
        Assert.Equal(1, Engine.activeScene);
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.IsType<FacepunchTransport>(NetworkManager.Singleton.NetworkConfig.NetworkTransport);
        Do("wait 0.1");
        Assert.Equal("Player_0 | 0 kills | 0 Gold | 0 ms \n", Text("Leaderboard"));
    }

    static Steamworks.Data.Lobby Lobby(string name, bool isPublic = true)
    {
        // Creates a lobby for up to 4 members, made public unless isPublic is false, with a name
        // and a description built from it.
        var lobby = SteamMatchmaking.CreateLobbyAsync(4).Result.Value;
        if (isPublic)
            lobby.SetPublic();
        lobby.SetData("lobby_name", name);
        lobby.SetData("lobby_desc", name + " description");
        return lobby;
    }

    [Fact]
    public void BrowseAndPreviewLobbies()
    {
        SignIn("Alice");
        Lobby("first");
        Lobby("second");
        Lobby("hidden", false);
        // Refreshing twice still gives two rows, one per public lobby, and the private one is not
        // listed; rows are sorted because FindObjectsOfType gives no fixed order.
        Do("click ServerBrowser RefreshLobbyList", "wait 0.1", "click ServerBrowser RefreshLobbyList", "wait 0.1");
        var rows = Object.FindObjectsOfType<ServerListUIElement>();
        Assert.Equal(new[] { "first 1/4", "second 1/4" }, rows.Select(r => r.serverTitle.text + " " + r.serverPlayerCount.text).OrderBy(s => s));
        // The click takes the index of the second lobby's row in the order FindObjectsOfType
        // returned them.
        Do($"click ServerListUIElement SelectThis {rows.ToList().FindIndex(r => r.serverTitle.text == "second")}");
        Assert.Equal(("second", "second description"), (Text("LobbyTitle"), Text("LobbyDescription")));
    }

    [Fact]
    public void BrowserListsAtMostTwentyLobbies()
    {
        SignIn("Alice");
        for (int i = 0; i < 21; i++)
            Lobby("lobby " + i);
        // 21 public lobbies exist, but the browser shows 20 rows.
        Do("click ServerBrowser RefreshLobbyList", "wait 0.1");
        Assert.Equal(20, Object.FindObjectsOfType<ServerListUIElement>().Length);
    }
}
