// Stand-in for UnityEngine (not the engine): JsonUtility with Unity's field rules, handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Public and [SerializeField] fields of serializable types; no properties, no Object references. Null strings/arrays/lists write as ""/[].
		sealed class UnityRules : DefaultContractResolver
		{
			public UnityRules() { IgnoreSerializableAttribute = true; IgnoreSerializableInterface = true; }
			protected override List<MemberInfo> GetSerializableMembers(Type t) =>
				Serial.Fields(t).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				var ft = ((FieldInfo)member).FieldType;
				if (ft == typeof(string) || ft.IsArray || Serial.IsList(ft)) p.ValueProvider = new NotNull(p.ValueProvider, ft);
				return p;
			}
		}
		sealed class NotNull : IValueProvider
		{
			readonly IValueProvider m_Inner;
			readonly Type m_Type;
			public NotNull(IValueProvider inner, Type type) { m_Inner = inner; m_Type = type; }
			public object GetValue(object target) => m_Inner.GetValue(target) ?? (m_Type == typeof(string) ? "" : m_Type.IsArray ? Array.CreateInstance(m_Type.GetElementType(), 0) : Activator.CreateInstance(m_Type));
			public void SetValue(object target, object value) => m_Inner.SetValue(target, value);
		}
		/// <summary>
		/// Bad JSON or a value that does not fit is logged as a warning and skipped rather than
		/// thrown; Unity throws an ArgumentException on malformed JSON.
		/// </summary>
		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityRules(),
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None,
			Error = (s, e) => { Debug.LogWarning("JsonUtility: " + e.ErrorContext.Error.Message); e.ErrorContext.Handled = true; },
		};

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			var o = JsonConvert.DeserializeObject(json, type, s_Settings) ?? Serial.New(type);
			Serial.Fill(o, null, 0, new List<Type> { type });
			return o;
		}
	}
}
