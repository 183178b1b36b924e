// Stand-in for UnityEngine (not the engine): Resources reading the plain-form files under TG_RESOURCES, ScriptableObject, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Resources.Load serves files found under the TG_RESOURCES folder, or a Resources folder
	/// beside the program, indexing them once by path without extension. Each loaded object is
	/// cached by file, so repeat loads give the same instance until Clear.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Serial.New(type);
			so.name = "";
			EngineLoop.Call(so, "Awake");
			EngineLoop.Call(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { var t = System.Text.Encoding.UTF8.GetString(m_Bytes); return t.Length > 0 && t[0] == '\uFEFF' ? t.Substring(1) : t; } }
		public byte[] bytes => m_Bytes;
		public override string ToString() => text;
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static Dictionary<string, List<string>> s_Index;
		static string s_IndexRoot;

		internal static void Clear() { lock (s_Cache) { s_Cache.Clear(); s_Index = null; } }
		internal static string Root
		{
			get
			{
				var r = Environment.GetEnvironmentVariable("TG_RESOURCES");
				return Path.GetFullPath(string.IsNullOrEmpty(r) ? Path.Combine(AppContext.BaseDirectory, "Resources") : r);
			}
		}
		static List<string> Files(string path)
		{
			string root = Root;
			lock (s_Cache)
			{
				if (s_Index == null || s_IndexRoot != root)
				{
					s_IndexRoot = root;
					s_Index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
					if (Directory.Exists(root))
						foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
						{
							if (f.EndsWith(".meta")) continue;
							string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
							string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
							if (!s_Index.TryGetValue(key, out var l)) s_Index[key] = l = new List<string>();
							l.Add(f);
						}
				}
				return s_Index.TryGetValue(path.Trim('/'), out var found) ? found : new List<string>();
			}
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			// Unity returns null when no asset exists at the path; here an art type always yields
			// a placeholder.
			if (Serial.IsArt(type)) return Placeholder(type, path);
			var asset = LoadFile(path, type);
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}
		static Object LoadFile(string path, Type type)
		{
			var files = Files(path);
			string Pick(params string[] ext) => files.FirstOrDefault(f => ext.Contains(Path.GetExtension(f).ToLowerInvariant()));
			string file = typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) ? Pick(".prefab")
				: typeof(ScriptableObject).IsAssignableFrom(type) ? Pick(".asset")
				: type == typeof(TextAsset) ? Pick(s_TextExt)
				: Pick(".prefab") ?? Pick(".asset") ?? Pick(s_TextExt);
			if (file == null) return null;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(file, out var cached) && !Object.IsNull(cached)) return cached;
				string name = Path.GetFileNameWithoutExtension(file);
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (ext == ".prefab") return PlainForm.LoadPrefab(file, root => s_Cache[file] = root);
				if (ext == ".asset") return s_Cache[file] = PlainForm.LoadAsset(file, type, name);
				return s_Cache[file] = new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
		}
		// Art with no file: a blank object of the asked type named after the path's last part, the same one each time.
		internal static Object Placeholder(Type type, string path)
		{
			lock (s_Cache)
			{
				string key = type.FullName + "|" + path.ToLowerInvariant();
				if (s_Cache.TryGetValue(key, out var o) && !Object.IsNull(o)) return o;
				o = (Object)Serial.New(type);
				o.name = path.Substring(path.LastIndexOf('/') + 1);
				return s_Cache[key] = o;
			}
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		/// <summary>
		/// Unity's request finishes over later frames; this one is already done when returned.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { m_Asset = Load(path, type) };
			r.Complete();
			return r;
		}
		public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);
		public static Object GetBuiltinResource(Type type, string path) => Placeholder(type, Path.GetFileNameWithoutExtension(path));
		/// <summary>
		/// Nothing is unloaded in this stub, unlike Unity, which frees assets no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}
}
