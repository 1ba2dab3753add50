// Stands in for the Unity engine's AndroidJavaObject, AndroidJavaClass and AndroidJavaRunnable: there is no Java here; a Java class with a C# stand-in of the same full name (stubs/Sdk) runs it, any other answers nothing, and a static member (the activity, a default...) is a plain object.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		readonly object standIn;

		public AndroidJavaObject(string className, params object[] args)
		{
			Type type = typeof(AndroidJavaObject).Assembly.GetType(className);
			if (type != null)
			{
				standIn = Activator.CreateInstance(type);
			}
		}

		object Run(string methodName, object[] args)
		{
			if (standIn == null)
			{
				return null;
			}
			return standIn.GetType().GetMethod(methodName).Invoke(standIn, args);
		}

		public void Call(string methodName, params object[] args)
		{
			Run(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			object result = Run(methodName, args);
			return result == null ? default(T) : (T)result;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Run(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return GetStatic<T>(methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(fieldName);
			}
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}
}
