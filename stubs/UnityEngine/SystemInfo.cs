// Stand-in of the Unity engine for headless runs: UnityEngine.SystemInfo. The device identifier is
// made once and kept in the persistent data folder (file device_id).
using System;
using System.IO;

namespace UnityEngine
{
	public partial class SystemInfo
	{
		static string s_DeviceId;

		internal static void Reset()
		{
			s_DeviceId = null;
		}

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId != null) return s_DeviceId;
				if (string.IsNullOrEmpty(Application.persistentDataPath)) return s_DeviceId = Guid.NewGuid().ToString("N");
				string path = Path.Combine(Application.persistentDataPath, "device_id");
				if (File.Exists(path)) s_DeviceId = File.ReadAllText(path).Trim();
				else
				{
					s_DeviceId = Guid.NewGuid().ToString("N");
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(path, s_DeviceId);
				}
				return s_DeviceId;
			}
		}
	}
}
