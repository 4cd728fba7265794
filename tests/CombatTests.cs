/*
 * Combat cases that start a hosted game, drive it with scripted Do commands and then read health,
 * the magazine text, the log, playing audio clips and spawned effects. Each case calls Host first,
 * and each wait advances the game by that many seconds before the asserts run.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class CombatTests : Play
{
    [Fact]
    public void ShotsDamageHeadshotsDoubleAndTheMagazineCountsDown()
    {
        Host();
        var crawler = Spawn<EnemyController>(Crawler, new Vector3(0, 0, 6));
        // Speed 0 keeps the crawler where it spawned, so the shot aimed by Look still reaches it.
        crawler.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 0;
        Look(0, -2);
        Do("input Fire 1", "input Fire 0", "wait 0.1");
        // A crawler starts at 20 health, as the untouched one in EnemyTests shows, so one body
        // shot takes 10, and the pistol's 12 rounds drop to 11.
        Assert.Equal(10, crawler.health.Value);
        Assert.Equal("11/12", Game.uiManager.magCounter.text);
        Assert.Contains("Hit Crawler(Clone)", Log);
        var sounds = Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name).ToList();
        Assert.Contains("hit", sounds);
        Assert.Contains("p1", sounds);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "FX_impact(Clone)");

        var devil = Spawn<EnemyController>(Devil, new Vector3(0, 0, 6));
        crawler.health.Value = 0;
        Look(0, 4.5f);
        Do("wait 1", "input Fire 1", "input Fire 0", "wait 0.1");
        Assert.Equal(80, devil.health.Value);
        Assert.Contains("headshot", Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name));
    }

    [Fact]
    public void AutomaticGunsFireWhileHeldAndReloadWhenEmpty()
    {
        Host();
        Do("input WeaponSwap2", "wait 0.1", "input Fire 1", "wait 0.5");
        Assert.Equal("Rifle", Me.curGun.weaponName);
        // The rifle holds 30 rounds, so 24 to 26 left after 0.5 s of held fire allows 4 to 6
        // shots, depending on frame timing.
        Assert.InRange(Me.curGun.curMagazineCount, 24, 26);
        Do("wait 3");
        Assert.True(Me.anim.GetCurrentAnimatorStateInfo(0).IsTag("Reloading"));
        Assert.True(Me.curGun.curMagazineCount > 20);
        Do("input Fire 0", "wait 1", "input Reload", "wait 0.1");
        Assert.Equal(30, Me.curGun.curMagazineCount);
        Assert.True(Me.anim.GetCurrentAnimatorStateInfo(0).IsTag("Reloading"));
    }

    [Fact]
    public void ScopeNarrowsTheViewAndAddsRecoil()
    {
        Host();
        var camera = Me.GetComponentInChildren<Camera>();
        Do("input WeaponSwap2", "wait 0.1", "input Scope 1", "wait 0.5");
        // Scoped, the view is 60; unscoped it is 110, each read 0.5 s after the input.
        Assert.Equal(60, camera.fieldOfView);
        float pitch = Me.cameraHolder.localRotation.eulerAngles.x;
        Do("input Fire 1", "wait 0.1", "input Fire 0", "wait 0.3");
        Assert.NotEqual(pitch, Me.cameraHolder.localRotation.eulerAngles.x);
        Do("input Scope 0", "wait 0.5");
        Assert.Equal(110, camera.fieldOfView);
    }

    [Fact]
    public void SwapChangesTheGunAndRemakesItsModel()
    {
        Host();
        Do("input WeaponSwap3", "wait 0.1");
        Assert.Equal("Shotgun", Me.curGun.weaponName);
        Assert.Equal(2, Me.curWeaponIndex.Value);
        Assert.Equal("ShotgunModel(Clone)", Me.gunHolder.GetChild(0).name);
        // A single child shows the previous model was removed from gunHolder when the shotgun's
        // model was made.
        Assert.Equal(1, Me.gunHolder.childCount);
    }

    [Fact]
    public void AKilledEnemyRagdollsPaysItsKillerAndDespawns()
    {
        Host();
        var crawler = Spawn<EnemyController>(Crawler, new Vector3(0, 0, 20));
        Do("wait 0.1");
        // 25 exceeds the crawler's 20 health, so one call kills it, and the kill is paid to client
        // 0, whose gold goes from 0 to 10.
        crawler.TakeDamage(25, 0, true);
        Do("wait 0.1");
        Assert.Equal(10, Gold(0));
        Assert.False(crawler.GetComponent<Animator>().enabled);
        Assert.All(crawler.GetComponentsInChildren<Collider>(), c => Assert.Equal(2, c.gameObject.layer));
        Assert.Contains("gold", Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name));
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "FX_gold(Clone)");
        Do("wait 2");
        Assert.True(crawler == null);
    }

    [Fact]
    public void KillingARemotePlayerTakesItsGold()
    {
        Host();
        // Peers join as clients 1 and 2 and client 1 leaves, so Game.pcs[1] is client 2's player;
        // all 40 of its gold passes to client 0 on the kill.
        Do("peer join", "peer join", "wait 0.2", "peer leave 1");
        var victim = Game.pcs[1];
        Game.AddGold(2, 40);
        victim.transform.position = Me.transform.position + new Vector3(0, 0, 5);
        Look(0, -1.5f);
        for (int i = 0; i < 3 && victim.health.Value > 0; i++)
            Do("input Fire 1", "input Fire 0", "wait 0.3");
        Do("wait 0.1");
        Assert.True(victim.health.Value <= 0);
        Assert.Equal(1, Game.playerMatchInfos[0].score);
        Assert.Equal(40, Gold(0));
        Assert.Contains("kill_player", Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name));
        Assert.False(victim.thirdPersonParent.GetComponent<Animator>().enabled);
    }
}
