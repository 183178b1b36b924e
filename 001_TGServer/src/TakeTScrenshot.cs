/*
 * When keypad 9 is pressed, waits for the end of the frame, then saves screenshot.png through
 * zzTransparencyCapture.
 */
using UnityEngine;


using System.Collections;

public class TakeTScrenshot : MonoBehaviour
{
    void Start()
    {

    }
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Keypad9)) {
            StartCoroutine(captureEditor());
        }

    }

    IEnumerator captureEditor()
    {
        yield return new WaitForEndOfFrame();

        zzTransparencyCapture.captureScreenshot("screenshot.png");

    }
}
