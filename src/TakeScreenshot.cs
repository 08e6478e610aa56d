/*
 * Saves a screenshot whenever L is pressed, into a Screenshots folder created on Awake. The scale
 * field sets the capture size multiplier.
 */
using System;
using System.IO;
using UnityEngine;

public class TakeScreenshot : MonoBehaviour
{
    public int scale = 1;
    private string customPath = "Screenshots/";

    void Awake()
    {
        if (customPath != System.String.Empty)
        {
            if (!Directory.Exists(customPath))
            {
                Directory.CreateDirectory(customPath);
            }
        }
    }

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            string name = ScreenShotName(Screen.width * scale, Screen.height * scale);
            // The file name reports the multiplied size, which matches the enlarged capture.
            Application.CaptureScreenshot(name, scale);
            Debug.Log("Screenshot saved: " + name);
        }
    }

    public string ScreenShotName(int width, int height)
    {
        // A timestamp to the second keeps file names distinct for captures taken in different
        // seconds.
        string name = String.Format("{0}/screen_{1}x{2}_{3}.png", customPath, width, height, System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
        return name;
    }
}
