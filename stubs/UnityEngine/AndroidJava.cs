// Stand-in for the engine (UnityEngine): the Java bridge of the Android player. This is not an
// Android player, so, as on the engine's other players, the bridge reaches nothing: objects hold
// no fields and calls answer nothing.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return Reach<T>(fieldName); }
		public T Call<T>(string methodName, params object[] args) { return Reach<T>(methodName); }
		public void Call(string methodName, params object[] args) { }
		public void Dispose() { }

		static T Reach<T>(string name)
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
