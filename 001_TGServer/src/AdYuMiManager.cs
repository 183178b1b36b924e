/*
 * Turns plugin callback methods into static C# events that any script can subscribe to. Awake
 * renames the object to the class name and keeps it alive across scene loads.
 */
using System;
using UnityEngine;

public class AdYuMiManager : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public static event Action viewControllerForPresentingVideoModalViewEvent;
	public static event Action didCompleteVideoEvent;
	public static event Action rewardsVideoEvent;

	private void Awake()
	{
		base.gameObject.name = base.GetType().ToString();
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	public void viewControllerForPresentingVideoModalView()
	{
		// Skips raising the event when no handler is subscribed.
		if (AdYuMiManager.viewControllerForPresentingVideoModalViewEvent != null)
		{
			AdYuMiManager.viewControllerForPresentingVideoModalViewEvent();
		}
	}

	public void didCompleteVideo()
	{
		if (AdYuMiManager.didCompleteVideoEvent != null)
		{
			AdYuMiManager.didCompleteVideoEvent();
		}
	}

	public void rewardsVideo()
	{
		if (AdYuMiManager.rewardsVideoEvent != null)
		{
			AdYuMiManager.rewardsVideoEvent();
		}
	}
}
