/*
 * Shows one of the main screen's ground sets. The chosen index is kept in PlayerPrefs.
 */
using UnityEngine;

public class GroundChanger : MonoBehaviour
{
    public GameObject[] groundSets;
    static int groundCount = 1;

    public static int LastGroundIdx
    {
        get { return PlayerPrefs.GetInt("LASTGROUNDIDX", 0); }
        set { PlayerPrefs.SetInt("LASTGROUNDIDX", value); }
    }

    public static void SetNextGroundSet()
    {
        LastGroundIdx = (LastGroundIdx + 1) % groundCount;
    }

    void Awake()
    {
        groundCount = Mathf.Max(1, groundSets.Length);
        SetGround();
    }

    public void SetGround()
    {
        for (int i = 0; i < groundSets.Length; i++)
        {
            groundSets[i].SetActive(i == LastGroundIdx);
        }
    }
}
