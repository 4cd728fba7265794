/*
 * Interface cases for the shop, the escape menu with saved settings, targeted sounds and effects,
 * leaving and quitting, time scale steps and mouse look. They act through Do commands such as key,
 * click and set, then read UI state, the cursor lock, files in folder and the log.
 */
using System.IO;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class InterfaceTests : Play
{
    /// <summary>
    /// Listings of one shop column; the five columns hold 1, 2, 1, 1 and 1.
    /// </summary>
    static ShopListingUI[] Listings(int column) => Game.shopManager.weaponCategoryParents[column].GetComponentsInChildren<ShopListingUI>();

    [Fact]
    public void ShopSellsWithEnoughGoldOnly()
    {
        Host();
        Do("input WeaponSwap2", "key B", "wait 0.1");
        Assert.True(Game.isShopOpen && Me.isFrozen);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(Game.uiManager.hudParent.activeInHierarchy);
        Assert.Equal(new[] { 1, 2, 1, 1, 1 }, Enumerable.Range(0, 5).Select(c => Listings(c).Length));
        var marksman = Listings(1)[1];
        Assert.Equal(("Marksman Rifle", "$100"), (marksman.weaponName.text, marksman.price.text));
        // Gold starts at 0, so the $100 Marksman Rifle shows the can't-buy mark, while the first
        // listing of column 0 does not.
        Assert.True(marksman.noBuyIndicator.enabled);
        Assert.False(Listings(0)[0].noBuyIndicator.enabled);

        Do("click ShopListingUI Buy 3");
        Assert.Contains("Not enough gold to buy!", Log);
        Assert.Equal("Rifle", Me.weapons[1].weaponName);
        Game.AddGold(0, 150);
        Do("click ShopListingUI Buy 3", "wait 0.1");
        // 150 gold less the 100 price leaves 50; buying a weapon also closes the shop and
        // unfreezes the player.
        Assert.Equal(50, Gold(0));
        Assert.Equal("Marksman Rifle", Me.curGun.weaponName);
        Assert.False(Game.isShopOpen || Me.isFrozen);
        Assert.Equal("Marksman RifleModel(Clone)", Me.gunHolder.GetChild(0).name);

        // The utility item costs 25 (50 to 25) and closes the shop too, so the second key B
        // reopens it, as the next assert shows.
        Do("key B", "wait 0.1", "click ShopListingUI Buy 4", "key B", "wait 0.1");
        Assert.Equal(25, Gold(0));
        Assert.Single(Me.utilityItems);
        Assert.True(Game.isShopOpen);
        Do("key B", "wait 0.1");
        Assert.False(Game.isShopOpen);
        Assert.True(Game.uiManager.hudParent.activeInHierarchy);
    }

    [Fact]
    public void SettingsLoadIntoTheSliderAndSaveWhenTheEscapeMenuCloses()
    {
        File.WriteAllText(Path.Combine(folder, "GameSettings.json"), "{\"lookSensitivity\": 2.5}");
        Host();
        Assert.Equal(2.5f, Game.uiManager.lookSensitivitySlider.value);
        Do("key Escape", "wait 0.1");
        Assert.True(Game.isEscapeMenuOpen && Me.isFrozen && Game.uiManager.escapeMenuParent.activeInHierarchy);
        Assert.False(Game.uiManager.hudParent.activeInHierarchy);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Closing the escape menu saves the slider value 3 to GameSettings.json, which is read
        // back from disk below.
        Do("set SensitivitySlider 3", "key Escape", "wait 0.1");
        Assert.Equal(3, Game.settingsManager.gameSettings.lookSensitivity);
        Assert.False(Game.isEscapeMenuOpen || Me.isFrozen);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(3, JsonUtility.FromJson<SettingsManager.GameSettings>(File.ReadAllText(Path.Combine(folder, "GameSettings.json"))).lookSensitivity);

        File.Delete(Path.Combine(folder, "GameSettings.json"));
        Program.Start();
        Host();
        // With the file deleted, a fresh start gives the default sensitivity of 1.
        Assert.Equal(1, Game.uiManager.lookSensitivitySlider.value);
    }

    [Fact]
    public void SoundsAndEffectsPlayHereAndForTheirTarget()
    {
        Host();
        string[] Sounds() => Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name).ToArray();
        Game.PlaySound("hit", Vector3.one);
        Assert.Equal(new[] { "hit" }, Sounds());
        Assert.Equal(Vector3.one, Object.FindObjectOfType<AudioSource>().transform.position);
        // A targeted sound plays only on the client it names: target 1 adds nothing on the host,
        // client 0, and target 0 adds the gold clip; the targeted effect to client 1 likewise
        // spawns nothing here.
        Game.SpawnSoundTargetedClientRPC("gold", Vector3.zero, 1);
        Assert.Equal(new[] { "hit" }, Sounds());
        Game.SpawnSoundTargetedClientRPC("gold", Vector3.zero, 0);
        Assert.Equal(new[] { "hit", "gold" }, Sounds());
        Game.SpawnEffect("explosion", Vector3.one);
        Game.SpawnEffectTargetedClientRPC("impact", Vector3.zero, 1);
        Assert.Equal(new[] { "FX_explosion(Clone)" }, Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("FX_")).Select(t => t.name));
        Do("wait 0.7");
        Assert.Empty(Sounds());
    }

    [Fact]
    public void LeaveReturnsToTheMenuAndQuitEndsTheProgram()
    {
        Host();
        Do("click GameManager LeaveMatch", "wait 0.1");
        Assert.False(NetworkManager.Singleton.IsClient);
        Assert.Equal(0, Engine.activeScene);
        Do("click MainMenuManager GoToGame", "wait 0.1", "click GameManager QuitGame");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void ScrollWheelStepsTheTimeScale()
    {
        // Each scroll step of -1 lowers the scale by 0.1, from 1 to 0.9; twelve more steps would
        // reach -0.3 but stop at 0.1, where fixedDeltaTime is 0.002, a tenth of the default 0.02.
        Do("click MainMenuManager GoToGame", "wait 0.1", "axis Mouse ScrollWheel -1", "wait 0.02");
        Assert.Equal("Time Scale : 0.9", Text("TimeScaleText"));
        for (int i = 0; i < 12; i++)
            Do("axis Mouse ScrollWheel -1", "wait 0.02");
        Assert.Equal("Time Scale : 0.1", Text("TimeScaleText"));
        Assert.Equal(0.002f, Time.fixedDeltaTime, 4);
        Do("axis Mouse ScrollWheel 1", "wait 0.02");
        Assert.Equal("Time Scale : 0.2", Text("TimeScaleText"));
        Do("quit");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void MouseLookTurnsTheBodyAndClampsThePitch()
    {
        // Mouse X 10 turns the body to 20 degrees of yaw, and Mouse Y 100 is clamped so the pitch
        // reads 270, that is -90.
        Do("click MainMenuManager GoToGame", "wait 0.1", "axis Mouse X 10", "axis Mouse Y 100", "wait 0.02");
        var look = Object.FindObjectOfType<MouseLook>();
        Assert.Equal(20, look.playerBody.rotation.eulerAngles.y, 2);
        Assert.Equal(270, look.transform.localRotation.eulerAngles.x, 0);
    }
}
