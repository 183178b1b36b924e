// Stand-in for UnityEngine (not the engine): Unity's serialized-field rules, Instantiate's deep copy, placeholder filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serial
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] s_Bases = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

		// Fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
		// Fields declared in this assembly (built-in components) count whatever their visibility.
		internal static FieldInfo[] Fields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out var r)) return r;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && Array.IndexOf(s_Bases, t) < 0; t = t.BaseType)
				{
					bool builtin = t.Assembly == typeof(Object).Assembly;
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (builtin || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
							list.Add(f);
				}
				return s_Fields[type] = list.ToArray();
			}
		}
		static bool IsUserField(FieldInfo f, bool scene) => f.DeclaringType.Assembly != typeof(Object).Assembly && !(scene && f.IsDefined(typeof(HideInInspector), false));

		internal static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
			return IsElement(t);
		}
		static bool IsElement(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
			((t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsArray && !t.IsGenericType && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true);
		internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		internal static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !IsList(t) && !typeof(Object).IsAssignableFrom(t) && IsElement(t);
		internal static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract &&
			!typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(TextAsset);
		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Deep copy by Unity's rules: Object references remapped through map (kept when outside it), plain objects, arrays and lists copied.
		internal static object Clone(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			// A struct is returned as it stands, so Object references inside it are not remapped
			// to the clone, unlike Unity's Instantiate, which remaps references held in serialized
			// structs too.
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (depth > 10) return null;
			if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (IsList(t))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) n.Add(Clone(e, map, depth + 1));
				return n;
			}
			var c = New(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, Clone(f.GetValue(src), map, depth));
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = original.ShallowCopy();
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var src = original as GameObject ?? ((Component)original).gameObject;
			GameObject root;
			EngineLoop.s_Building++;
			try
			{
				root = CopyTree(src, map);
				foreach (var kv in map.ToArray()) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map);
			}
			finally { EngineLoop.s_Building--; }
			root.name = src.name + "(Clone)";
			var t = root.transform;
			if (parent == null || worldStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
			if (parent != null) t.SetParent(parent, worldStays);
			if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
			if (!EngineLoop.Building && (parent == null || parent.m_GameObject.m_InWorld)) EngineLoop.EnterWorld(root);
			return original is Component oc ? map[oc] : root;
		}
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer };
			map[src] = g;
			foreach (var c in src.m_Components)
			{
				if (c is Transform st)
				{
					if (st is RectTransform) g.AddComponent<RectTransform>();
					g.transform.CopyFrom(st);
					map[st] = g.transform;
					continue;
				}
				var nc = (Component)New(c.GetType());
				nc.m_GameObject = g;
				g.m_Components.Add(nc);
				if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				map[c] = nc;
			}
			foreach (var ch in src.transform.m_Children)
			{
				var cc = CopyTree(ch.m_GameObject, map).transform;
				cc.m_Parent = g.transform;
				g.transform.m_Children.Add(cc);
			}
			return g;
		}

		// The stand-in's fill rule for objects built from scene/prefab files: null Component/GameObject fields get a blank child
		// (named after the field) carrying that component, art gets a placeholder, arrays/lists/strings/plain classes are made.
		// With owner == null (data assets, JsonUtility) only arrays, lists, strings and plain classes are made.
		internal static void Fill(object obj, GameObject owner, int depth, List<Type> ancestry)
		{
			foreach (var f in Fields(obj.GetType()))
			{
				if (!IsUserField(f, owner != null)) continue;
				var ft = f.FieldType;
				object v = f.GetValue(obj);
				if (ft.IsArray || IsList(ft))
				{
					var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
					if (v == null) f.SetValue(obj, v = ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft));
					var list = (IList)v;
					for (int i = 0; i < list.Count; i++)
					{
						object e = list[i];
						if (e == null || e is Object eo && Object.IsNull(eo)) list[i] = Make(et, f.Name + i, owner, depth, ancestry);
						else if (IsPlainClass(e.GetType())) Fill(e, owner, depth + 1, ancestry);
					}
				}
				else if (v == null || v is Object vo && Object.IsNull(vo)) f.SetValue(obj, Make(ft, f.Name, owner, depth, ancestry));
				else if (IsPlainClass(ft)) Fill(v, owner, depth + 1, ancestry);
			}
		}
		static object Make(Type t, string name, GameObject owner, int depth, List<Type> ancestry)
		{
			if (t == typeof(string)) return "";
			if (IsArt(t)) return owner == null ? null : Resources.Placeholder(t, name);
			if (IsPlainClass(t))
			{
				if (depth >= 7 || ancestry.Contains(t)) return null;
				var o = New(t);
				ancestry.Add(t);
				Fill(o, owner, depth + 1, ancestry);
				ancestry.RemoveAt(ancestry.Count - 1);
				return o;
			}
			// Unity leaves an unassigned Component or GameObject reference null; here a blank
			// child is built instead, except at depth 3 or deeper or when that type is already
			// being built higher up.
			bool isGo = t == typeof(GameObject);
			if (owner == null || (!isGo && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) || depth >= 3 || ancestry.Contains(t)) return null;
			var child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			if (isGo) return child;
			var c = child.AddComponent(t);
			ancestry.Add(t);
			if (!(c is Transform)) Fill(c, child, depth + 1, ancestry);
			ancestry.RemoveAt(ancestry.Count - 1);
			return c;
		}
		internal static void FillTree(GameObject root)
		{
			foreach (var t in root.transform.GetComponentsInChildren<Transform>(true))
				foreach (var c in t.m_GameObject.m_Components.ToArray())
					if (!(c is Transform)) Fill(c, c.m_GameObject, 0, new List<Type> { c.GetType() });
		}

		// Types named in plain-form files and "$type": simple or full name, searched in all loaded assemblies.
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			lock (s_Types)
			{
				if (s_Types.TryGetValue(name, out var t)) return t;
				for (int pass = 0; pass < 2 && t == null; pass++)
				{
					if (pass == 1) LoadReferencedAssemblies();
					var found = new List<Type>();
					foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
					{
						Type[] types;
						try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
						found.AddRange(types.Where(x => x.FullName == name || x.Name == name));
					}
					t = found.FirstOrDefault(x => x.FullName == name) ?? found.FirstOrDefault(x => typeof(Object).IsAssignableFrom(x)) ?? found.FirstOrDefault();
				}
				if (t != null) s_Types[name] = t;
				return t;
			}
		}
		// Referenced assemblies and those beside the program (the compiler drops references that no code uses).
		static void LoadReferencedAssemblies()
		{
			var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			foreach (var f in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
				if (seen.Add(System.IO.Path.GetFileNameWithoutExtension(f)))
					try { queue.Enqueue(Assembly.LoadFrom(f)); } catch { }
			while (queue.Count > 0)
				foreach (var r in queue.Dequeue().GetReferencedAssemblies())
					if (seen.Add(r.Name))
						try { queue.Enqueue(Assembly.Load(r)); } catch { }
		}
	}
}
