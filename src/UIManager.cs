/*
 * Refreshes the in-match HUD each frame from GameManager state: the match timer, a leaderboard
 * with per-player round-trip time, and the health and stamina bars. Once the match has started it
 * also updates the wave and magazine counters. It opens and closes the escape menu and the shop.
 * Opening freezes the local player, unlocks the cursor and hides the HUD, and closing restores all
 * three. Closing the escape menu also saves settings, and opening the shop refreshes its listings.
 */
using JetBrains.Annotations;
using TMPro;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;


public class UIManager : MonoBehaviour
{
    public TextMeshProUGUI leaderboard;
    public TextMeshProUGUI matchTimerUI;
    public TextMeshProUGUI waveCounterUI;
    public TextMeshProUGUI magCounter;
    public GameObject winText;
    public RectTransform playerHealthbar;
    public Image deathOverlayUI;
    public GameObject hudParent;
    public GameObject shopUI;
    public RectTransform playerStaminabar;
    public CrosshairController crosshairController;
    [Header("Game Settings UI")]
    public Slider lookSensitivitySlider;
    public GameObject escapeMenuParent;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        

        // The int cast truncates, so 12.9 seconds remaining shows as 12.
        matchTimerUI.text = "Match Time Remaining: " + ((int)GameManager.instance.curMatchTime.Value).ToString();
        LeaderboardUpdate();
        PlayerHealthbarUpdate();
        if (GameManager.instance.matchHasStarted.Value)
        {
            // Shows the current wave against the victory wave, such as "Wave: 3/10".
            waveCounterUI.text = "Wave: " + GameManager.instance.currentWave.Value.ToString() + "/" + GameManager.instance.victoryWave.ToString();
            // The magazine text changes only while a gun is held. Otherwise the last text stays.
            if(GameManager.instance.localPC.curGun != null)
            {
                magCounter.text = GameManager.instance.localPC.curGun.curMagazineCount.ToString()+"/"+ GameManager.instance.localPC.curGun.magazineCount.ToString();
            }
        }
    }
    public void LeaderboardUpdate()
    {
        string leaderboardStr = "";

        for (int i = 0; i < GameManager.instance.playerMatchInfos.Count; i++)
        {
            float disp = -1;
            // The round-trip time comes from fpTransport when Steam is in use and from transport
            // otherwise, keyed by the player's client id.
            if(GameManager.instance.isUsingSteam)
            {
                disp = GameManager.instance.fpTransport.GetCurrentRtt((ulong)GameManager.instance.playerMatchInfos[i].clientID);
            }
            else
            {
                disp = GameManager.instance.transport.GetCurrentRtt((ulong)GameManager.instance.playerMatchInfos[i].clientID);
            }
            // Produces one line per player, such as "Player_2 | 5 kills | 300 Gold | 42 ms".
            leaderboardStr += "Player_" + GameManager.instance.playerMatchInfos[i].clientID + " | " + GameManager.instance.playerMatchInfos[i].score + " kills | " + GameManager.instance.playerMatchInfos[i].gold + " Gold | " +disp+" ms \n";
        }
        leaderboard.text = leaderboardStr;
    }
    public void PlayerHealthbarUpdate()
    {
        if(GameManager.instance.localPC != null)
        {
            // Width is the percentage of the maximum, so 75 of 100 health gives width 75. Height
            // stays at 100.
            playerHealthbar.sizeDelta = new Vector2(100f * GameManager.instance.localPC.health.Value / GameManager.instance.localPC.maxHealth,100);
            playerStaminabar.sizeDelta = new Vector2(100f * GameManager.instance.localPC.curStamina / GameManager.instance.localPC.maxStamina, 100);
        }
    }
    public void SetDeathOverlay(Color color)
    {
        deathOverlayUI.color = color;
    }
    public void SetWinText(string x)
    {
        winText.SetActive(true);
        winText.GetComponent<TextMeshProUGUI>().text = x;
    }
    /// <summary>
    /// The open and close methods mirror each other: each sets the freeze flag, the cursor lock and
    /// the GameManager open flag, and swaps the HUD with the panel.
    /// </summary>
    public void OpenEscapeMenu()
    {
        GameManager.instance.localPC.isFrozen = true;
        Cursor.lockState =CursorLockMode.None;
        GameManager.instance.isEscapeMenuOpen= true;
        escapeMenuParent.SetActive(true);
        hudParent.SetActive(false);
    }
    public void CloseEscapeMenu()
    {
        GameManager.instance.localPC.isFrozen = false;
        Cursor.lockState = CursorLockMode.Locked;
        GameManager.instance.isEscapeMenuOpen = false;
        escapeMenuParent.SetActive(false);
        // Saves whatever the settings object holds when the menu closes.
        GameManager.instance.settingsManager.SaveSettings();
        hudParent.SetActive(true);
    }
    public void CloseShop()
    {
        GameManager.instance.localPC.isFrozen = false;
        Cursor.lockState = CursorLockMode.Locked;
        GameManager.instance.isShopOpen= false;
        shopUI.SetActive(false);
        hudParent.SetActive(true);
    }
    public void OpenShop()
    {
        GameManager.instance.localPC.isFrozen = true;
        Cursor.lockState = CursorLockMode.None;
        GameManager.instance.isShopOpen = true;
        shopUI.SetActive(true);
        hudParent.SetActive(false);
        // Refreshes listings on open so the affordability indicators match current gold.
        GameManager.instance.shopManager.UpdateShop();
    }
}
