namespace Tests
{
	public class SdkProbe
	{
		[Xunit.Fact]
		public void SdkProbeCn()
		{
			var c = System.Diagnostics.Stopwatch.StartNew();
			using var w = new System.IO.StreamWriter("/tmp/probe.txt");
			SdkAdTests.ToMenu("cn"); w.WriteLine("menu " + c.Elapsed + " frame " + UnityEngine.Time.frameCount);
			MainUI.instance.uiGamePlayInfo.btnPlaySingle.onClick.Invoke();
			Game.RunUntil(() => TankClient3.instance.myTank != null, 60, "own tank");
			w.WriteLine("tank " + c.Elapsed + " frame " + UnityEngine.Time.frameCount);
			var room = ServerManager.currentServer.Room;
			room.AddDeadCommand(new TGServer.Server.Commands.DeadCommand(ServerManager.currentServer.NetServer.Connections[0], room));
			Game.RunUntil(() => Game.Find<UIResultPopup>() != null, 60, "result popup");
			w.WriteLine("dead " + c.Elapsed + " frame " + UnityEngine.Time.frameCount);
		}
	}
}
