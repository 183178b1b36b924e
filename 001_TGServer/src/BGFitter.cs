/*
 * Scales the attached RectTransform once at start so it fills screens wider than the ratio held in
 * WHRatio.
 */
using UnityEngine;

public class BGFitter : MonoBehaviour
{
    public BGFitter()
    {
    }

    void Start()
    {
        //adjust size of background image is necessary
        float WHRatio = 1.7777778f;
        // Ratios at or below WHRatio are clamped to 1, and a 2400x1080 screen gives 2.222/1.778 =
        // 1.25, so localScale becomes (2.0, 1.125, 1).
        float scale = Mathf.Max(((float)Screen.width / Screen.height) / WHRatio, 1.0f);
        Debug.Log("sacle " + scale);
        this.GetComponent<RectTransform>().localScale = new Vector3(1.6f * scale, 0.9f * scale, 1.0f);

    }
}
