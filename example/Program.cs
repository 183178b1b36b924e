// The start of the program, doing Unity's part only: registers the two scenes, loads scene 0 and runs the frame loop
// until Application.Quit or the limit given: example [--frames N] [--seconds S] [--scenes folder].
// At the end it lists the objects that came into the last loaded scene, or left it, after it was loaded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
			Dictionary<Transform, string> loaded = null;
			string scene = null;
			EngineLoop.OnFrameStart += () =>
			{
				if (scene == SceneManager.GetActiveScene().name) return;
				scene = SceneManager.GetActiveScene().name;
				loaded = Objects();
			};
			int n = EngineLoop.Run(frames, seconds);
			Console.WriteLine("example: stopped after " + n + " frames in scene '" + scene + "'");
			if (loaded == null) return 0;
			Dictionary<Transform, string> now = Objects();
			Report("added  ", now, loaded);
			Report("removed", loaded, now);
			return 0;
		}

		// The objects of a missing from b, each subtree by its top.
		static void Report(string what, Dictionary<Transform, string> a, Dictionary<Transform, string> b)
		{
			var paths = new HashSet<string>(a.Where(o => !b.ContainsKey(o.Key)).Select(o => o.Value));
			foreach (string p in paths)
				if (!paths.Contains(p.Substring(0, Math.Max(0, p.LastIndexOf('/'))))) Console.WriteLine("example: " + what + " " + p);
		}

		// Every object of the active scene by its path.
		static Dictionary<Transform, string> Objects()
		{
			var all = new Dictionary<Transform, string>(ReferenceEqualityComparer.Instance);
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
				foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
					all[t] = t.parent == null ? t.name : all[t.parent] + "/" + t.name;
			return all;
		}
	}
}
