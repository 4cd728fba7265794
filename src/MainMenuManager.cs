/*
 * Menu buttons that load scene 1. The host and join buttons then schedule TryHost or TryJoin one
 * second later. TryJoin passes the stored IP to GameManager, and both destroy the menu object.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
public class MainMenuManager : MonoBehaviour
{
    public TMP_InputField ipField;
    public TMP_InputField nicknameField;
    private string ip;
    private string nickname;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GoToGame()
    {
        SceneManager.LoadScene(1);
    }
    public void JoinServer()
    {
        // Reads both fields before the scene loads and keeps them in fields for the delayed
        // TryJoin.
        ip = ipField.text;
        nickname = nicknameField.text;
        SceneManager.LoadScene(1);
        // Invoke looks the method up by name, so renaming TryJoin breaks this call without a
        // compile error.
        Invoke("TryJoin", 1);
    }
    public void HostServer()
    {
        SceneManager.LoadScene(1);
        Invoke("TryHost",1);
    }
    void TryHost()
    {
        Destroy(gameObject);
    }
    void TryJoin()
    {

        GameManager.instance.JoinGame(ip);
        Destroy(gameObject);
    }
}
