/*
 * Flies a reward icon along an arc from one local position to another, reporting the progress
 * (0..1) every frame; the curves give the icon's alpha and scale for that progress.
 */
using System;
using System.Collections;
using UnityEngine;

public class CommonObtainDirector : MonoBehaviour
{
    /// <summary>
    /// Created on first use on a new GameObject; Unity's null test also builds a new one after that
    /// object is destroyed.
    /// </summary>
    static CommonObtainDirector instance;
    public static CommonObtainDirector Instance
    {
        get
        {
            if (!instance)
            {
                instance = new GameObject("_CommonObtainDirector").AddComponent<CommonObtainDirector>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Alpha rises from 0 to full by progress 0.2 and then holds; scale shrinks linearly from 1 to
    /// 0.5.
    /// </summary>
    public AnimationCurve OptAlphaCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(1f, 1f));
    public AnimationCurve OptScaleCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f));

    /// <summary>
    /// Each call starts its own coroutine on this object, so several icons can fly at once.
    /// </summary>
    public void StartGeneral(Transform target, Vector2 from, Vector2 to, float duration, float height, Action onComplete, Action<float> onUpdate)
    {
        StartCoroutine(Fly(target, from, to, duration, height, onComplete, onUpdate));
    }

    IEnumerator Fly(Transform target, Vector2 from, Vector2 to, float duration, float height, Action onComplete, Action<float> onUpdate)
    {
        float time = 0f;
        while (true)
        {
            // Example: with duration 0.5, after 0.25 s the progress is 0.5.
            float norm = Mathf.Clamp01(time / duration);
            Vector2 pos = Vector2.Lerp(from, to, norm);
            // Sin(norm·π) is 0 at both ends and 1 midway, so the arc peaks at height above the
            // straight line when progress is 0.5.
            pos.y += Mathf.Sin(norm * Mathf.PI) * height;
            target.localPosition = pos;
            if (onUpdate != null) onUpdate(norm);
            // The loop still runs the frame that reaches 1, so the icon lands exactly on `to` and
            // onUpdate sees 1 before onComplete.
            if (norm >= 1f) break;
            yield return null;
            time += Time.deltaTime;
        }
        if (onComplete != null) onComplete();
    }
}
