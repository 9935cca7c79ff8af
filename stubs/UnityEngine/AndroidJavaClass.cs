// Stand-in for Unity's bridge to Android Java classes: a call reaches the C# class of the same full name
// in this assembly (the device's platform services are stand-ins too).
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		readonly Type m_Type;

		public AndroidJavaClass(string className)
		{
			m_Type = typeof(AndroidJavaClass).Assembly.GetType(className);
			if (m_Type == null)
				throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		object Call(string methodName, object[] args)
		{
			MethodInfo mi = m_Type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public);
			if (mi == null)
				throw new Exception("java.lang.NoSuchMethodError: " + methodName);
			return mi.Invoke(null, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Call(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)Call(methodName, args);
		}

		public void Dispose()
		{
		}
	}
}
