/*
 * Toggles the attached Light on or off, then holds that state for roughly `time` seconds of frame
 * time before toggling again.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour
{
	void Start()
	{
		timer = time;
		StartCoroutine("Flicker");
	}

	IEnumerator Flicker()
	{
		while (true)
		{
			GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
			do
			{
				timer -= Time.deltaTime;
				yield return null;
			}
			while (timer > 0);
			timer = time;
		}
	}

	float timer;
	public float time = 0.05f;
}
