// Stands in for the Google Analytics v4 Unity plugin (the project's edited copy: getInstance and the s_* statics):
// hits are recorded in Hits and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static string s_bundleIdentifier, s_bundleVersion, s_androidTrackingCode;
	public static readonly List<string> Hits = new List<string>();
	static GoogleAnalyticsV4 instance;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// the instance from the "GAv4" prefab, or one made here when there is none
	public static GoogleAnalyticsV4 getInstance()
	{
		if (instance == null) instance = new GameObject("GAv4").AddComponent<GoogleAnalyticsV4>();
		return instance;
	}

	void Hit(string hit)
	{
		Hits.Add(hit);
		Debug.Log("GoogleAnalyticsV4 (" + s_androidTrackingCode + "): " + hit);
	}

	public void LogScreen(string title) { Hit("screen " + title); }
	public void LogEvent(EventHitBuilder builder) { Hit("event " + builder); }
	public void LogTiming(TimingHitBuilder builder) { Hit("timing " + builder); }
}

public class EventHitBuilder
{
	string category, action, label;
	long value;

	public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
	public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
	public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
	public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }
	public override string ToString() { return category + "/" + action + "/" + label + "/" + value; }
}

public class TimingHitBuilder
{
	string category, name, label;
	long interval;

	public TimingHitBuilder SetTimingCategory(string timingCategory) { category = timingCategory; return this; }
	public TimingHitBuilder SetTimingName(string timingName) { name = timingName; return this; }
	public TimingHitBuilder SetTimingLabel(string timingLabel) { label = timingLabel; return this; }
	public TimingHitBuilder SetTimingInterval(long timingInterval) { interval = timingInterval; return this; }
	public override string ToString() { return category + "/" + name + "/" + label + "/" + interval; }
}
