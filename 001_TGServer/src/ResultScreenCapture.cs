/*
 * Saves a screenshot of the main screen as the photo UIZhShareMain shares.
 */
using System.Collections;
using UnityEngine;

public class ResultScreenCapture : MonoBehaviour
{
    public void CaptureMainShare()
    {
        StartCoroutine(Capture());
    }

    IEnumerator Capture()
    {
        yield return new WaitForEndOfFrame();
        zzTransparencyCapture.captureScreenshot(Application.persistentDataPath + UIZhShareMain.kPhotoFilename);
    }
}
