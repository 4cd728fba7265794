/*
 * Base class for the game tests: each instance points the program's persistent-data and lobby
 * paths at a new temporary folder, clears any signed-in Steam user, captures console output and
 * seeds the random generator, then starts the program. Tests drive it through Program.Do command
 * lines such as click, input, key, set and wait, and read results from the live game objects or
 * from Log. Dispose restores the real console and clears the user again.
 */
using System;
using System.IO;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test is a fresh start of the example, with its own settings folder and lobby folder.</summary>
public abstract class Play : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;
    /// <summary>
    /// A new temporary subdirectory per test instance, shared by the settings and the "lobbies"
    /// folder beneath it.
    /// </summary>
    protected readonly string folder = Directory.CreateTempSubdirectory("game-test").FullName;

    protected Play()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
        Environment.SetEnvironmentVariable("STEAM_LOBBY_DIR", Path.Combine(folder, "lobbies"));
        Environment.SetEnvironmentVariable("STEAM_USER", null);
        // Redirected before Program.Start so that startup output also lands in Log.
        Console.SetOut(log);
        // A fixed seed keeps random-driven behaviour the same on every run.
        UnityEngine.Random.InitState(7);
        Program.Start();
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        Environment.SetEnvironmentVariable("STEAM_USER", null);
    }

    protected string Log => log.ToString();

    protected void Do(params string[] lines) => Program.Do(lines);

    /// <summary>
    /// Restarts the program with STEAM_USER set, so it comes up signed in as that user.
    /// </summary>
    protected void SignIn(string user)
    {
        Environment.SetEnvironmentVariable("STEAM_USER", user);
        Program.Start();
    }

    protected void Host()
    {
        Do("click MainMenuManager HostServer", "wait 1.2");
        // Wave spawning is switched off after the host click and wait, so no enemies arrive during
        // the test.
        Game.disableWaveSpawning = true;
        Do("key H", "wait 0.1");
    }

    /// <summary>Turns the local player's view by typed Look input held for one frame.</summary>
    protected void Look(float x, float y) => Do($"input Look {x} {y}", "wait 0.02", "input Look 0 0");

    protected static GameManager Game => GameManager.instance;
    protected static PlayerController Me => Game.localPC;
    protected static string Text(string name) => Scenes.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;

    /// <summary>
    /// Places the prefab at the scene origin plus offset and network-spawns it before returning the
    /// requested component.
    /// </summary>
    protected static T Spawn<T>(GameObject prefab, Vector3 offset) where T : Component
    {
        var go = UnityEngine.Object.Instantiate(prefab, Scenes.Origin + offset, Quaternion.identity);
        go.GetComponent<NetworkObject>().Spawn();
        return go.GetComponent<T>();
    }

    /// <summary>
    /// The first and second enemy entries of the wave template.
    /// </summary>
    protected static GameObject Crawler => Game.waveManager.waveTemplate.enemies[0].enemyPrefab;
    protected static GameObject Devil => Game.waveManager.waveTemplate.enemies[1].enemyPrefab;
    protected static EnemyController[] Enemies => UnityEngine.Object.FindObjectsOfType<EnemyController>();
    /// <summary>
    /// First throws if no match info exists for that client id.
    /// </summary>
    protected static float Gold(int client) => Game.playerMatchInfos.First(p => p.clientID == client).gold;
}
