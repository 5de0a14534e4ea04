/*
 * Pressing Space saves a screenshot as Screenshot.png in the data folder, replacing the previous
 * one.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour
{

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Application.CaptureScreenshot(Application.dataPath + "/Screenshot.png");
            Debug.Log("shot");
        }
    }
}
