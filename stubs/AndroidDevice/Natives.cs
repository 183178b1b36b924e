// Stands in for the iOS player's statically linked natives: [DllImport("__Internal")] resolves to libtgnatives.so
// (built from stubs/AndroidDevice, stubs/WelsaLia and stubs/AlvaraPromo *.c, copied next to the app), whose
// UnitySendMessage reaches AndroidDevice.SendMessage.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace UnityEngine
{
	static class Natives
	{
		delegate void SendFn(string obj, string method, string msg);
		delegate void InitFn(SendFn send);
		static readonly SendFn s_Send = (obj, method, msg) => AndroidDevice.SendMessage(obj, method, msg);
		static IntPtr s_Handle;

#pragma warning disable CA2255 // the resolver must be in place before any script's first native call
		[ModuleInitializer]
		internal static void Register()
		{
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) => name == "__Internal" ? Load() : IntPtr.Zero;
		}

		static IntPtr Load()
		{
			if (s_Handle == IntPtr.Zero && NativeLibrary.TryLoad(Path.Combine(AppContext.BaseDirectory, "libtgnatives.so"), out s_Handle))
				Marshal.GetDelegateForFunctionPointer<InitFn>(NativeLibrary.GetExport(s_Handle, "tg_natives_init"))(s_Send);
			return s_Handle;
		}
	}
}
