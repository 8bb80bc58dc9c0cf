// Stands in for Unity's Android Java bridge (AndroidJavaClass, AndroidJavaObject), answering only the
// display-metrics calls that Bootstrap makes: UnityPlayer.currentActivity -> getWindowManager ->
// getDefaultDisplay -> getMetrics(DisplayMetrics), from Engine.ScreenDpi and the Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		readonly string className;
		readonly Dictionary<string, object> fields = new Dictionary<string, object> ();

		/// <summary>
		/// Only the class name is kept here; Unity would construct a Java instance of that class.
		/// </summary>
		public AndroidJavaObject (string className)
		{
			this.className = className;
		}

		public T Get<T> (string fieldName)
		{
			// Only fields that getMetrics stored exist, so any other name throws
			// KeyNotFoundException instead of reading a Java field as Unity does.
			return (T)fields[fieldName];
		}

		public T GetStatic<T> (string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") {
				return (T)(object)new AndroidJavaObject ("android.app.Activity");
			}
			throw new NotSupportedException ("AndroidJavaObject stand-in: no static field " + className + "." + fieldName);
		}

		public T Call<T> (string methodName)
		{
			if (className == "android.app.Activity" && methodName == "getWindowManager") {
				return (T)(object)new AndroidJavaObject ("android.view.WindowManager");
			}
			if (className == "android.view.WindowManager" && methodName == "getDefaultDisplay") {
				return (T)(object)new AndroidJavaObject ("android.view.Display");
			}
			throw new NotSupportedException ("AndroidJavaObject stand-in: no method " + className + "." + methodName);
		}

		public void Call (string methodName, params object[] args)
		{
			if (className == "android.view.Display" && methodName == "getMetrics") {
				var metrics = (AndroidJavaObject)args[0];
				int dpi = Engine.ScreenDpi;
				metrics.fields["densityDpi"] = dpi;
				metrics.fields["density"] = dpi / 160f;
				metrics.fields["scaledDensity"] = dpi / 160f;
				metrics.fields["xdpi"] = (float)dpi;
				metrics.fields["ydpi"] = (float)dpi;
				metrics.fields["widthPixels"] = Screen.width;
				metrics.fields["heightPixels"] = Screen.height;
				return;
			}
			throw new NotSupportedException ("AndroidJavaObject stand-in: no method " + className + "." + methodName);
		}

		public void Dispose ()
		{
		}
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string className)
			: base (className)
		{
		}
	}
}
