/*
 * Tests lobby browsing and joining between this test process and a second program started as
 * another user. Both processes are given the same lobbies folder and data path, so a lobby created
 * by one appears in the other's list. The second program is scripted through its standard input
 * with the same command lines the tests use, and its standard output is read once it quits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Netcode.Transports.Facepunch;
using Steamworks;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class SteamLobbyTests : Play
{
    /// <summary>A second program, signed in as another user, hosting a lobby from the menu.</summary>
    Process Owner(string user)
    {
        // Input and output are redirected so the test can script the child process and read what
        // it printed.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
        };
        start.Environment["STEAM_USER"] = user;
        start.Environment["STEAM_LOBBY_DIR"] = Path.Combine(folder, "lobbies");
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = folder;
        var owner = Process.Start(start);
        owner.StandardInput.WriteLine("click SteamManager TryCreateLobby");
        owner.StandardInput.WriteLine("wait 0.1");
        owner.StandardInput.Flush();
        return owner;
    }

    [Fact]
    public void JoinAnotherUsersLobby()
    {
        SignIn("Bob");
        using var owner = Owner("Alice");
        // Polls up to 200 times, 100 ms apart, until the first listed lobby has a non-empty
        // lobby_name, meaning the owner's lobby is visible.
        for (int i = 0; i < 200 && SteamMatchmaking.LobbyList.RequestAsync().Result.FirstOrDefault().GetData("lobby_name") == ""; i++)
            System.Threading.Thread.Sleep(100);
        Do("click ServerBrowser RefreshLobbyList", "wait 0.1", "click ServerListUIElement SelectThis 0");
        Assert.Equal("Alice's lobby", Text("LobbyTitle"));
        Do("click ServerBrowser JoinSelectedLobby", "wait 1.9");
        // 1.9 seconds after the join click the menu scene is still active; 0.2 seconds later the
        // game scene has loaded.
        Assert.Equal(0, Engine.activeScene);
        Do("wait 0.2");
        Assert.Equal(1, Engine.activeScene);
        var transport = (FacepunchTransport)NetworkManager.Singleton.NetworkConfig.NetworkTransport;
        // The transport must connect to the lobby owner's Steam id, not to this user's own id.
        Assert.Equal((ulong)SteamManager.Instance.curLobby.Owner.Id, transport.targetSteamId);
        Assert.NotEqual((ulong)SteamClient.SteamId, transport.targetSteamId);
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
        Assert.Equal(2, SteamManager.Instance.curLobby.MemberCount);

        owner.StandardInput.WriteLine("wait 0.1");
        owner.StandardInput.WriteLine("quit");
        // Output is read to its end before WaitForExit, so a full output pipe cannot block the
        // child from exiting.
        string said = owner.StandardOutput.ReadToEnd();
        owner.WaitForExit();
        Assert.Contains("someone joined lobby", said);
        // Once the owner has quit, its lobby no longer appears in the list.
        Assert.Empty(SteamMatchmaking.LobbyList.RequestAsync().Result);
    }

    [Fact]
    public void JoiningAFullLobbyStaysInTheMenu()
    {
        SignIn("Alice");
        // A lobby with room for one member, already taken by its creator, so joining it fails as
        // full.
        var lobby = SteamMatchmaking.CreateLobbyAsync(1).Result.Value;
        lobby.SetPublic();
        Do("click ServerBrowser RefreshLobbyList", "wait 0.1", "click ServerListUIElement SelectThis 0", "click ServerBrowser JoinSelectedLobby", "wait 2.1");
        Assert.Equal(0, Engine.activeScene);
        Assert.Contains("Failed to join lobby: Full", Log);
    }

    [Fact]
    public void ClientStartFailsWithoutAnOpenLobby()
    {
        SignIn("Bob");
        // With no open lobby, starting as a client fails and the log names Steam id 0.
        Do("click MainMenuManager GoToGame", "wait 0.1");
        Assert.False(NetworkManager.Singleton.IsClient);
        Assert.Contains("No open lobby is owned by Steam id 0", Log);
    }
}
