// Stand-in for the Unity engine (host): Android Java bridge. Not on this platform: calls do nothing and return default.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public struct jvalue
	{
		public int i;
		public long j;
		public IntPtr l;
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default;
		public T Get<T>(string fieldName) => default;
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public T GetStatic<T>(string fieldName) => default;
		/// <summary>
		/// Both give zero handles here, where Unity gives the JNI references to the Java object and
		/// its class.
		/// </summary>
		public IntPtr GetRawObject() => IntPtr.Zero;
		public IntPtr GetRawClass() => IntPtr.Zero;
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) => IntPtr.Zero;
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
		public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => 0;
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => null;
		public static IntPtr ExceptionOccurred() => IntPtr.Zero;
		public static void ExceptionClear() { }
		public static void DeleteLocalRef(IntPtr obj) { }
		public static IntPtr NewByteArray(int size) => IntPtr.Zero;
		public static byte[] FromByteArray(IntPtr array) => new byte[0];
	}
}
