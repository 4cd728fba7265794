/*
 * Keeps the look sensitivity setting and stores it as indented JSON in GameSettings.json under the
 * persistent data path. Loading fills the UI slider from the file, or from a default of 1 when no
 * settings exist. UpdateGameSettings copies the slider value back. Start also sets a 165 FPS
 * target and locks the cursor.
 */
using UnityEngine;
using System.IO;


public class SettingsManager : MonoBehaviour
{
    public GameSettings gameSettings;
    [System.Serializable]
    public class GameSettings
    {
        public float lookSensitivity;
        public GameSettings(float lookSensitivity)
        {
            this.lookSensitivity = lookSensitivity;
        }
    }

    void Start()
    {
        // Unity ignores this target while vsync is on.
        Application.targetFrameRate = 165;
        Cursor.lockState = CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {
       
    }
    public void SetQuality()
    {

    }
    public void SaveSettings()
    {
        string dataPath = Application.persistentDataPath + "/GameSettings.json";
        // Passing true produces indented JSON.
        string jsonData = JsonUtility.ToJson(gameSettings,true);
        File.WriteAllText(dataPath, jsonData);
    }
    public void LoadSettings()
    {
        string dataPath = Application.persistentDataPath + "/GameSettings.json";
        // Without a saved file the current object is kept.
        if (File.Exists(dataPath))
        {
            gameSettings = JsonUtility.FromJson<GameSettings>(File.ReadAllText(dataPath));
        }
        UpdateGameSettingsUI();
    }
    void UpdateGameSettingsUI()
    {
        // Falls back to sensitivity 1 when no settings object exists, so the slider always has a
        // value to show.
        if(gameSettings == null)
        {
            gameSettings = new GameSettings(1);
        }
        GameManager.instance.uiManager.lookSensitivitySlider.value = gameSettings.lookSensitivity;
    }
    public void UpdateGameSettings()
    {
        gameSettings.lookSensitivity = GameManager.instance.uiManager.lookSensitivitySlider.value;
    }

}
