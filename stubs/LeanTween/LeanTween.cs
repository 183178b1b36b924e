// Stands in for LeanTween (Russell Savage): delayed calls and position tweens driven by the frame loop. Called members only.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only three of LeanTween's many ease types exist here, and only easeOutSine curves a move; linear
/// and notUsed both move the object in a straight line at even speed.
/// </summary>
public enum LeanTweenType
{
	notUsed, linear, easeOutSine
}

public class LTDescr
{
	internal GameObject target;
	internal Vector3 from, to;
	internal float time, passed;
	internal bool started;
	internal Action onComplete;
	internal LeanTweenType ease = LeanTweenType.linear;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	// Returns true when finished.
	internal bool Update(float dt)
	{
		if (target != null && !started)
		{
			from = target.transform.position;
			started = true;
		}
		passed += dt;
		float t = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
		if (target != null)
		{
			float k = ease == LeanTweenType.easeOutSine ? Mathf.Sin(t * Mathf.PI * 0.5f) : t;
			target.transform.position = from + (to - from) * k;
		}
		return t >= 1f;
	}
}

public class LeanTween : MonoBehaviour
{
	static LeanTween driver;
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(new LTDescr { time = delayTime, onComplete = callback });
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr { target = gameObject, to = to, time = time });
	}

	static LTDescr Add(LTDescr d)
	{
		if (driver == null)
		{
			tweens.Clear();
			var go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			driver = go.AddComponent<LeanTween>();
		}
		tweens.Add(d);
		return d;
	}

	// A tween whose object was destroyed is dropped.
	void Update()
	{
		foreach (var d in tweens.ToArray())
		{
			if (!ReferenceEquals(d.target, null) && d.target == null)
				tweens.Remove(d);
			else if (d.Update(Time.deltaTime))
			{
				tweens.Remove(d);
				if (d.onComplete != null)
					d.onComplete();
			}
		}
	}
}
