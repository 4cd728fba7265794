/*
 * Lets the mouse wheel change game speed in steps of 0.1 while keeping the physics step in
 * proportion. The rounded scale is shown on a TextMeshPro label on the same object, if it has one.
 * Quitting restores normal speed.
 */
using System;
using TMPro;
using UnityEngine;


public class AdjustTimeScale : MonoBehaviour
{
    private TextMeshProUGUI textMesh;
    void Start()
    {
        textMesh = gameObject.GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
        {
            // Scrolling forward raises the scale only while it is below 1, so 0.5 becomes 0.6.
            if (Time.timeScale < 1f)
            {
             
                Time.timeScale += 0.1f;
            }
            // Scaling the 0.02 step keeps physics running every 0.02 real seconds. At scale 0.5
            // the step becomes 0.01 game seconds.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2).ToString();
            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
        {
            // Rounding first absorbs float drift from repeated 0.1 steps. A value like 0.19999
            // still passes as 0.2 and drops to about 0.1, which is the lowest reachable scale.
            if (Math.Round(Time.timeScale, 2) >= 0.2)
            {
               
                Time.timeScale -= 0.1f;
            }
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2).ToString();
            }
        }
    }
    private void OnApplicationQuit()
    {
        // Puts back scale 1 and the default 0.02 physics step when the application quits.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }
}
