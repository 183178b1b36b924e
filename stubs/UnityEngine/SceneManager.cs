// Stand-in for UnityEngine (not the engine): scenes registered by index/name, loaded at the end of the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scenes are looked up among the registered entries, and LoadScene only queues a build for the
	/// engine loop, which destroys the roots not marked to persist and then makes the new scene's
	/// roots.
	/// </summary>
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int m_Index;
		internal string m_Name;
		public string name => m_Name;
		public int buildIndex => m_Name == null ? -1 : m_Index;
		public string path => m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity";
		public bool isLoaded => m_Name != null;
		public bool IsValid() => m_Name != null;
		public GameObject[] GetRootGameObjects() => m_Name == null ? new GameObject[0] : EngineLoop.Roots().Where(g => !g.m_DontDestroy).ToArray();
	}

	public static class SceneManager
	{
		sealed class Entry { public int index; public string name, file; public Func<IEnumerable<GameObject>> build; }
		static readonly List<Entry> s_Scenes = new List<Entry>();
		internal static Scene s_Active;


		// A scene file is a JSON array of root objects in the plain form.
		public static void RegisterScene(int index, string name, string sceneFilePath) => Register(new Entry { index = index, name = name, file = sceneFilePath });
		// build makes the roots in code; objects created meanwhile stay out of the world until the scene enters it.
		public static void RegisterScene(int index, string name, Func<IEnumerable<GameObject>> build) => Register(new Entry { index = index, name = name, build = build });
		static void Register(Entry e) { EngineLoop.Install(); s_Scenes.RemoveAll(x => x.index == e.index || x.name == e.name); s_Scenes.Add(e); }

		public static Scene GetActiveScene() => s_Active;

		public static void LoadScene(int sceneBuildIndex) => Schedule(s_Scenes.Find(x => x.index == sceneBuildIndex), sceneBuildIndex.ToString());
		public static void LoadScene(string sceneName) => Schedule(s_Scenes.Find(x => x.name == sceneName || Path.GetFileNameWithoutExtension(x.name) == sceneName), sceneName);
		/// <summary>
		/// The mode is dropped, so an Additive load also clears the current scene, unlike Unity,
		/// which keeps the loaded scenes and adds the new one.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);

		static void Schedule(Entry e, string asked)
		{
			if (e == null) { Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings"); return; }
			EngineLoop.s_SceneLoad = () => Load(e);
		}
		static void Load(Entry e)
		{
			foreach (var g in EngineLoop.Roots()) if (!g.m_DontDestroy) EngineLoop.DestroyNow(g);
			s_Active = new Scene { m_Index = e.index, m_Name = e.name };
			List<GameObject> roots;
			if (e.file != null) roots = PlainForm.BuildScene((JArray)PlainForm.Read(e.file));
			else
			{
				EngineLoop.s_Building++;
				try { roots = e.build().ToList(); foreach (var r in roots) Serial.FillTree(r); }
				finally { EngineLoop.s_Building--; }
			}
			foreach (var r in roots) if (!r.m_InWorld) EngineLoop.EnterWorld(r);
		}
	}
}
