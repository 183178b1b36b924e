/*
 * Each test builds its own ClientTests, whose Dispose ends the match afterwards, opens a
 * single-player match through its helpers and presses an in-game button found by name, then waits
 * for the server's tank or the client's tank to react.
 */
using System;
using TGServer.Library;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// In-game controls that only the scene wires (persistent calls, or TankPlayer2 for dash), pressed as a player would.
	public class MainControlTests : IDisposable
	{
		/// <summary>
		/// Building it saves the single-server port that Menu replaces, so this Dispose restores it
		/// through the shared one.
		/// </summary>
		readonly ClientTests client = new ClientTests();
		public void Dispose() => client.Dispose();

		static TankClient3 TC => TankClient3.instance;
		/// <summary>
		/// A name missing under Ingame gives a null from Find and so a NullReferenceException here.
		/// </summary>
		static Button Control(string name) => TC.Ingame.transform.Find(name).GetComponent<Button>();

		[Fact]
		public void UpgradeButtonsRaiseTheServersCounters()
		{
			ClientTests.Menu();
			ClientTests.PlaySingle();
			ClientTests.LevelUp(TC.myTank.curLEVEL + 3);
			Tank me = ClientTests.ServerTank(TC.readyMyUID);
			var before = (me.curUpgradLevel_DMG, me.curUpgradLevel_RELOAD, me.curUpgradLevel_HP);
			foreach (string name in new[] { "UpgradeDMG", "UpgradeRELOAD", "UpgradeHP" })
				Control(name).onClick.Invoke();
			// me is the server's own tank object, read on each check of the wait, so each counter
			// must rise by exactly one from its value before the presses.
			Game.RunUntil(() => (me.curUpgradLevel_DMG, me.curUpgradLevel_RELOAD, me.curUpgradLevel_HP) == (before.Item1 + 1, before.Item2 + 1, before.Item3 + 1), 10, "upgrades on the server");
		}

		[Fact]
		public void DashButtonDashesTheTank()
		{
			ClientTests.Menu();
			ClientTests.PlaySingle();
			Control("DashBtn").onClick.Invoke();
			Game.RunUntil(() => TC.myTank.isDash, 10, "dash");
		}
	}
}
