// Stand-in for UnityEngine (not the engine): AndroidJavaClass/AndroidJavaObject. There is no JVM: every call and
// field read goes to the device stand-in (UnityEngine.AndroidDevice), which answers by Java class and member name.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public string JavaClass;
		public object Native; // free for the device stand-in

		public AndroidJavaObject(string className, params object[] args) { JavaClass = className; }

		static T As<T>(object r)
		{
			if (r == null) return default(T);
			if (r is T t) return t;
			return (T)Convert.ChangeType(r, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		public void Call(string methodName, params object[] args) { AndroidDevice.Call(JavaClass, this, methodName, typeof(void), args); }
		public T Call<T>(string methodName, params object[] args) { return As<T>(AndroidDevice.Call(JavaClass, this, methodName, typeof(T), args)); }
		public void CallStatic(string methodName, params object[] args) { AndroidDevice.Call(JavaClass, null, methodName, typeof(void), args); }
		public T CallStatic<T>(string methodName, params object[] args) { return As<T>(AndroidDevice.Call(JavaClass, null, methodName, typeof(T), args)); }
		public T Get<T>(string fieldName) { return As<T>(AndroidDevice.Get(JavaClass, this, fieldName, typeof(T))); }
		public T GetStatic<T>(string fieldName) { return As<T>(AndroidDevice.Get(JavaClass, null, fieldName, typeof(T))); }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
