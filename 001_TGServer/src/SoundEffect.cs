/*
 * Plays a positioned sound each time the object is enabled, including each reuse from a pool, but
 * only while the saved sound setting is on.
 */
using UnityEngine;
using Lean;

public class SoundEffect : MonoBehaviour
{
    /// <summary>
    /// 출력할 오디오 ID
    /// </summary>
    public int audioID = 0;
    /// <summary>
    /// 트랜스폼
    /// </summary>
    private Transform thisTransform;

	private void Awake()
	{
        thisTransform = transform;
	}

    void OnEnable ()
    {
        // 설정이 켜져 있을 경우만 출력
        if (GameData.instance.userData.LastSoundSetting)
            SoundManager.Instance.PlaySFX3D(thisTransform.position, audioID);
    }
}
