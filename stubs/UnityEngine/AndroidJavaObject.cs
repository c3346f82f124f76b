// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass, the bridge to the phone's Java side. There is no Java side here: calls are logged and answer nothing, static fields read as stand-in objects; a "Pay" call is answered unpaid ("index|0" to OnBillingResult, "|0" for a call with no index), as the phone's billing answers a purchase that was not made; a "CallExit" call is answered as the phone's exit dialog when the player confirms it (ExitForDianXin).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal string m_strName;

		internal AndroidJavaObject(string name)
		{
			m_strName = name;
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + m_strName + "." + methodName + "(" + string.Join(", ", args) + "): no Java side");
			if (methodName == "Pay")
			{
				Engine.SendToAwake("OnBillingResult", (args.Length > 0 ? args[0] : "") + "|0");
			}
			else if (methodName == "CallExit")
			{
				Engine.SendToAwake("ExitForDianXin", "");
			}
		}

		// A Java object field reads as a stand-in object of that name; other fields read as their default.
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (typeof(FieldType) == typeof(AndroidJavaObject))
			{
				return (FieldType)(object)new AndroidJavaObject(m_strName + "." + fieldName);
			}
			return default(FieldType);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
