// The start of the program, doing Unity's part only: registers the two scenes, loads scene 0 and runs the frame loop
// until Application.Quit or the limit given: example [--frames N] [--seconds S] [--scenes folder].
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public static class Scenes
	{
		public static string Folder => Path.Combine(AppContext.BaseDirectory, "Scenes");

		// Build index 0: the splash (UISplash); 1 / "main": the main scene.
		public static void Register(string folder)
		{
			SceneManager.RegisterScene(0, "splash", Path.Combine(folder, "0-splash.scene.json"));
			SceneManager.RegisterScene(1, "main", Path.Combine(folder, "1-main.scene.json"));
		}
	}

	static class Program
	{
		static int Main(string[] args)
		{
			int frames = 0;
			double seconds = 0;
			string folder = Scenes.Folder;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--frames") frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (args[i] == "--seconds") seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (args[i] == "--scenes") folder = args[++i];
			}
			Scenes.Register(folder);
			SceneManager.LoadScene(0);
			int n = EngineLoop.Run(frames, seconds);
			Console.WriteLine("example: stopped after " + n + " frames");
			return 0;
		}
	}
}
