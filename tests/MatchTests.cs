/*
 * Match cases for wave spawning and wave sizes, wins by reaching the victory wave or by score when
 * time runs out, the reset after a win, the HUD rows and bars, and a player leaving. They change
 * match state directly through Game, then step time with Do and read values and UI texts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests : Play
{
    [Fact]
    public void WavesSpawnAroundEverySpawnerWhenNoEnemyIsLeft()
    {
        Do("click MainMenuManager HostServer", "wait 1.2", "key H", "wait 0.1");
        Assert.Equal(2, Enemies.Length);
        var spawners = Game.waveManager.enemySpawners;
        // Every wave 1 enemy must lie within spawnRadius plus 0.5 of some spawner.
        Assert.All(Enemies, e => Assert.Contains(spawners, s => Vector3.Distance(s.transform.position, e.transform.position) < s.spawnRadius + 0.5f));
        foreach (var enemy in Enemies)
            enemy.health.Value = 0;
        // After the last enemy dies, the next wave has not started 1.9 s later but has 3 s after
        // that, with 4 enemies against 2 in wave 1.
        Do("wait 1.9");
        Assert.Equal(1, Game.currentWave.Value);
        Do("wait 3");
        Assert.Equal(2, Game.currentWave.Value);
        Assert.Equal(4, Enemies.Length);
        Assert.Equal("Wave: 2/5", Text("WaveCounter"));
    }

    [Fact]
    public void WaveCountsGrowFromTheirStartWave()
    {
        Host();
        // The first enemy type's count equals the wave number, and the second type starts with 1
        // at wave 4.
        int[] Counts(int wave) => Game.waveManager.GenerateWave(wave).enemies.Select(e => e.unitCount).ToArray();
        Assert.Equal(new[] { 0, 0 }, Counts(0));
        Assert.Equal(new[] { 1, 0 }, Counts(1));
        Assert.Equal(new[] { 3, 0 }, Counts(3));
        Assert.Equal(new[] { 4, 1 }, Counts(4));
    }

    [Fact]
    public void ReachingTheVictoryWaveWinsThenResets()
    {
        Host();
        Game.AddGold(0, 30);
        Game.IncrementScore(0);
        // Moving the player 10 away makes the later respawn-point check prove the reset moved it
        // back.
        Me.transform.position += new Vector3(0, 0, 10);
        Game.currentWave.Value = Game.victoryWave - 1;
        Game.disableWaveSpawning = false;
        Do("wait 0.1");
        Assert.Equal("You Win!", Text("WinText"));
        Assert.True(Game.matchOver.Value);
        Assert.Empty(Enemies);
        Do("wait 4");
        Assert.False(Game.uiManager.winText.activeInHierarchy);
        Assert.Equal((0, 0f), (Game.playerMatchInfos[0].score, Gold(0)));
        Assert.Contains(Game.respawnPoints, p => p.position == Me.transform.position);
        Assert.Equal(1, Game.currentWave.Value);
    }

    [Fact]
    public void TimedMatchGoesToTheHighestScore()
    {
        Host();
        Do("peer join", "wait 0.1");
        Game.IncrementScore(1);
        Game.curMatchTime.Value = 1;
        // With 1 s left, no winner shows at 0.9 s but one does at 1.1 s, and Player_1 wins with
        // the only kill.
        Do("wait 0.9");
        Assert.False(Game.uiManager.winText.activeInHierarchy);
        Do("wait 0.2");
        Assert.Equal("Player_1 Wins!", Text("WinText"));
        Do("wait 4");
        Assert.False(Game.uiManager.winText.activeInHierarchy);
        Assert.InRange(Game.curMatchTime.Value, 299, 300);
        Assert.Equal(0, Game.playerMatchInfos[1].score);
    }

    [Fact]
    public void HudShowsARowPerPlayerAndTheLocalBars()
    {
        Host();
        Do("peer join", "peer join");
        Game.AddGold(2, 5);
        Game.IncrementScore(1);
        Me.TakeDamage(5, 1, false);
        Do("input Dash", "wait 0.1");
        Assert.Equal("Player_0 | 0 kills | 0 Gold | 0 ms \nPlayer_1 | 1 kills | 0 Gold | 0 ms \nPlayer_2 | 0 kills | 5 Gold | 0 ms \n", Text("Leaderboard"));
        Assert.Equal("Match Time Remaining: 299", Text("MatchTimer"));
        Assert.Equal("12/12", Text("MagCounter"));
        Assert.Equal(75, Game.uiManager.playerHealthbar.sizeDelta.x);
        // After the Dash input the stamina bar reads 70 to 72 at the 0.1 s check.
        Assert.InRange(Game.uiManager.playerStaminabar.sizeDelta.x, 70, 72);
        Do("input Fire 1", "input Fire 0", "wait 0.02");
        Assert.True(Game.uiManager.crosshairController.crosshairParts[0].localPosition.y > 3 + 5 * 1);
        Me.curGun.baseSpread = 0;
        Do("wait 1");
        // With baseSpread set to 0, the crosshair part settles back to its resting offset of 3
        // within 1 s.
        Assert.Equal(3, Game.uiManager.crosshairController.crosshairParts[0].localPosition.y);
    }

    [Fact]
    public void ADisconnectedPlayerLeavesTheMatch()
    {
        Host();
        Do("peer join", "peer join", "wait 0.1", "peer leave 1", "wait 0.1");
        // Client 1's match info, controller and player entry are removed, while 0 and 2 stay in
        // order.
        Assert.Equal(new[] { 0, 2 }, Game.playerMatchInfos.Select(p => p.clientID));
        Assert.Equal(new ulong[] { 0, 2 }, Game.pcs.Select(p => p.OwnerClientId));
        Assert.Equal(2, Game.players.Count);
        Assert.Equal(2, Object.FindObjectsOfType<PlayerController>().Length);
        Assert.DoesNotContain("Player_1", Text("Leaderboard"));
    }
}
