// Stands in for the TalkingData analytics plugin: calls are recorded in Events and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class TalkingDataPlugin
{
	public static readonly List<string> Events = new List<string>();

	static void Record(string e)
	{
		Events.Add(e);
		Debug.Log("TalkingData: " + e);
	}

	public static void SessionStarted(string appKey, string channelId) { Record("session " + channelId); }
	public static void SetExceptionReportEnabled(bool enable) { Record("exceptions " + enable); }

	public static void TrackEventWithParameters(string eventId, string eventLabel, Dictionary<string, object> parameters)
	{
		Record("event " + eventId + "/" + eventLabel + (parameters == null ? "" : " " + string.Join(",", parameters)));
	}
}
