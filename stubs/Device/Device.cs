// Stand-in for the Android device side of UnityEngine (AndroidJavaObject, AndroidJavaClass, Handheld): each call is logged and does nothing.
using System;

namespace UnityEngine
{
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0 }

	public static class Handheld
	{
		static AndroidActivityIndicatorStyle style = AndroidActivityIndicatorStyle.DontShow;
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { style = s; Debug.Log("[Device] activity indicator style " + s); }
		public static void StartActivityIndicator() { Debug.Log("[Device] activity indicator started (" + style + ")"); }
		public static void StopActivityIndicator() { Debug.Log("[Device] activity indicator stopped"); }
	}

	/// <summary>A Java object on the device; there is no Java here, so calls are logged only.</summary>
	public class AndroidJavaObject
	{
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) : this(className, true) { Debug.Log("[Device] new " + className + "(" + Args(args) + ")"); }
		protected AndroidJavaObject(string className, bool quiet) { this.className = className; }
		public void CallStatic(string methodName, params object[] args) { Debug.Log("[Device] " + className + "." + methodName + "(" + Args(args) + ")"); }
		public override string ToString() { return className; }
		static string Args(object[] args) { return args == null ? "" : string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString())); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
