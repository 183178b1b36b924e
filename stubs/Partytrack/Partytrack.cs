// Stands in for the Partytrack attribution SDK: calls are recorded in Events and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class Partytrack
{
	public static readonly List<string> Events = new List<string>();

	static void Record(string e)
	{
		Events.Add(e);
		Debug.Log("Partytrack: " + e);
	}

	public static void start(int appId, string appKey) { Record("start " + appId); }

	public static void sendPayment(string itemName, int itemNum, string currency, double price)
	{
		Record("payment " + itemName + " x" + itemNum + " " + price + " " + currency);
	}
}
