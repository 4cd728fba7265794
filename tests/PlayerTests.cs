/*
 * Each test hosts a game and plays the local player through typed input and timed waits, then
 * checks position, rotation, camera, stamina, health, gold and inventories, and the door's state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : Play
{
    [Fact]
    public void MoveLookJumpDashAndSlide()
    {
        Host();
        Vector3 start = Me.transform.position;
        Do("input Move 0 1", "wait 1", "input Move 0 0", "wait 0.1");
        // One second of forward input should move the player 5 to 7 units along z.
        Assert.InRange(Me.transform.position.z - start.z, 5, 7);
        Look(15, 0);
        // At default sensitivity a Look of 15 turns the player to 90 degrees.
        Assert.Equal(90, Me.transform.rotation.eulerAngles.y, 1);
        Do("set SensitivitySlider 2");
        Look(15, 0);
        // With sensitivity 2 the same Look adds 180 degrees, so 90 becomes 270.
        Assert.Equal(270, Me.transform.rotation.eulerAngles.y, 1);

        Do("input Jump", "wait 0.3");
        Assert.True(Me.transform.position.y > 1);
        // Waits for the jump to finish before measuring the dash.
        Do("wait 1.5");
        var camera = Me.GetComponentInChildren<Camera>();
        Vector3 before = Me.transform.position;
        Do("input Dash", "wait 0.2");
        Assert.True((Me.transform.position - before).magnitude > 3);
        // During a dash the camera's field of view widens above 110.
        Assert.True(camera.fieldOfView > 110);
        Assert.InRange(Me.curStamina, 70, 73);
        Assert.Contains("dash_whoosh", Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name));
        Do("wait 2", "input Slide 1", "wait 0.2");
        Assert.Equal(1, Me.cameraHolder.localPosition.y, 2);
        // After Escape, the test expects that neither Move nor Look changes the player's position.
        Do("input Slide 0", "key Escape", "wait 0.1", "input Move 1 0", "wait 0.5");
        before = Me.transform.position;
        Look(10, 0);
        Do("wait 0.5");
        Assert.Equal(before, Me.transform.position);
    }

    [Fact]
    public void HurtFlashesDeathGreysAndRespawnHalvesTheGold()
    {
        Host();
        Game.AddGold(0, 30);
        // Moves the player away from where it started, so the final check shows that respawning
        // placed it on a respawn point.
        Me.transform.position += new Vector3(0, 0, 20);
        Me.TakeDamage(5, 0, false);
        Assert.Equal(new Color(1, 0, 0, 0.1f), Game.uiManager.deathOverlayUI.color);
        Do("wait 0.5");
        // Together with the earlier 5, this 15 damage is enough to kill the player.
        Me.TakeDamage(15, 0, false);
        Do("wait 0.2");
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.8f), Game.uiManager.deathOverlayUI.color);
        Assert.True(Me.isDead);
        Assert.Equal(0, Game.playerMatchInfos[0].score);
        Do("wait 3.1");
        Assert.False(Me.isDead);
        Assert.Equal(20, Me.health.Value);
        // The 30 gold added at the start is halved to 15 on respawn.
        Assert.Equal(15, Gold(0));
        Assert.Contains(Game.respawnPoints, p => p.position == Me.transform.position);
        Assert.Equal(Game.starterWeapons, Me.weapons);
    }

    [Fact]
    public void MedkitHealsOnceInFifteenSeconds()
    {
        Host();
        // Two copies of the first utility item are added; the test expects WeaponSwap4 to use them
        // as medkits.
        Me.utilityItems.AddRange(new[] { Game.allUtilityItems[0], Game.allUtilityItems[0] });
        Me.TakeDamage(15, 0, false);
        Do("input WeaponSwap4", "wait 0.1");
        // The first use heals the player from the 15 damage up to 15 health.
        Assert.Equal(15, Me.health.Value);
        Assert.Contains("heal", Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name));
        Do("input WeaponSwap4", "wait 0.1");
        // A second use right away changes nothing because the heal is still cooling down.
        Assert.Equal(15, Me.health.Value);
        Do("wait 15", "input WeaponSwap4", "wait 0.1");
        // After 15 seconds the second medkit brings health to 20, and with both used the list is
        // empty.
        Assert.Equal(20, Me.health.Value);
        Assert.Empty(Me.utilityItems);
    }

    [Fact]
    public void DeployPlacesTheTowerOneMetreAhead()
    {
        Host();
        Me.deployables.Add(Game.allDeployables[0]);
        // Taken before deploying, so the tower must land exactly one forward step from where the
        // player stood.
        Vector3 ahead = Me.transform.position + Me.transform.forward;
        Do("input Deploy", "wait 0.1");
        var tower = Object.FindObjectOfType<Tower>();
        Assert.Equal(ahead, tower.transform.position);
        Assert.True(tower.GetComponent<Unity.Netcode.NetworkObject>().IsSpawned);
        Assert.Empty(Me.deployables);
    }

    [Fact]
    public void InteractTogglesTheDoor()
    {
        Host();
        var door = Object.FindObjectOfType<Door>();
        // Facing the starting direction, Interact leaves the door shut.
        Do("input Interact", "wait 0.1");
        Assert.False(door.isOpen.Value);
        Look(30, 0);
        Do("input Interact", "wait 0.5");
        Assert.True(door.isOpen.Value);
        // When open, the hinge turns to -110 degrees about y, and a further Interact turns it back
        // to identity.
        Assert.Equal(Quaternion.Euler(0, -110, 0), door.doorHinge.localRotation);
        Do("input Interact", "wait 0.5");
        Assert.Equal(Quaternion.identity, door.doorHinge.localRotation);
    }
}
