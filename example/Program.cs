// The start of the program, doing Unity's part only: registers the two scenes, loads scene 0 and runs the frame loop
// until Application.Quit or the limit given: example [--frames N] [--seconds S] [--scenes folder] [--hierarchy depth]
// (--hierarchy: at the end, list the active scene's active objects down to that depth).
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
			int depth = 0;
			string folder = Scenes.Folder;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--frames") frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (args[i] == "--seconds") seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (args[i] == "--scenes") folder = args[++i];
				else if (args[i] == "--hierarchy") depth = int.Parse(args[++i], CultureInfo.InvariantCulture);
			}
			Scenes.Register(folder);
			SceneManager.LoadScene(0);
			int n = EngineLoop.Run(frames, seconds);
			Console.WriteLine("example: stopped after " + n + " frames in scene '" + SceneManager.GetActiveScene().name + "'");
			if (depth > 0)
				foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) Print(root.transform, 0, depth);
			return 0;
		}

		static void Print(Transform t, int level, int depth)
		{
			if (!t.gameObject.activeSelf || level >= depth) return;
			Console.WriteLine(new string(' ', 2 * level) + t.name);
			foreach (Transform child in t) Print(child, level + 1, depth);
		}
	}
}
