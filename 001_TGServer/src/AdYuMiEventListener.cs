/*
 * While enabled, subscribes two handlers that only log to the ad manager's static video events,
 * and removes them on disable.
 */
using System;
using UnityEngine;

public class AdYuMiEventListener : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		AdYuMiManager.didCompleteVideoEvent += new Action(this.didCompleteVideoEvent);
		AdYuMiManager.rewardsVideoEvent += new Action(this.rewardsVideoEvent);
	}

	private void OnDisable()
	{
		// A fresh delegate still unsubscribes, because removal matches delegates by target and
		// method.
		AdYuMiManager.didCompleteVideoEvent -= new Action(this.didCompleteVideoEvent);
		AdYuMiManager.rewardsVideoEvent -= new Action(this.rewardsVideoEvent);
	}

	private void didCompleteVideoEvent()
	{
		Debug.Log("video, shutDown");
	}

	private void rewardsVideoEvent()
	{
		Debug.Log("video, reward");
	}
}
