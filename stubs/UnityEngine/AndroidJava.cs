// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass (headless): a device on which no other
// app is installed. Each call is logged; asking the package manager for an app's launch intent
// answers null, as Android does for an app that is not installed.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
			if (!(this is AndroidJavaClass)) Log("new " + className, args);
		}

		static void Log(string what, object[] args)
		{
			Debug.Log("AndroidJava: " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")");
		}

		static T Answer<T>(string className, string method)
		{
			if (method == "getLaunchIntentForPackage") return default(T);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + method + "()", true);
			return default(T);
		}
		AndroidJavaObject(string result, bool _) { _className = result; }

		public void Call(string methodName, params object[] args) { Log(_className + "." + methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Log(_className + "." + methodName, args); return Answer<T>(_className, methodName); }
		public void CallStatic(string methodName, params object[] args) { Log(_className + "." + methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Log(_className + "." + methodName, args); return Answer<T>(_className, methodName); }
		public T Get<T>(string fieldName) { return Answer<T>(_className, fieldName); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(_className, fieldName); }
		public override string ToString() { return _className; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
