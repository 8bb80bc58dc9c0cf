// Test helper: each test gets a fresh engine world with the game's scenes, a persistent-data folder
// of its own and the game's static state as it was at start, and drives it with the host's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	static List<KeyValuePair<FieldInfo, object>> initialStatics;
	protected readonly string data;

	protected GameTest() {
		data = Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));
		Engine.ScreenDpi = 320;
		Restart();
	}

	/// <summary>A new process over the same persistent data: statics as at start, a fresh world.</summary>
	protected void Restart() {
		RestoreStatics();
		Engine.Reset(Root, data);
		Scenes.configUrl = string.Empty;
		Scenes.RegisterAll();
	}

	public static string Root {
		get {
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
				if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) {
					return d.FullName;
				}
			}
			throw new DirectoryNotFoundException("Assets/Resources");
		}
	}

	/// <summary>Game and plug-in statics (singletons, store events, transition flags) go back to their first values.</summary>
	static void RestoreStatics() {
		if (initialStatics == null) {
			initialStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Assembly a in new Assembly[] { typeof(LevelScript).Assembly, typeof(Soomla.Store.StoreInventory).Assembly }) {
				foreach (Type t in a.GetTypes()) {
					if (t.IsGenericTypeDefinition) continue;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!f.IsLiteral && !f.IsInitOnly) initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> p in initialStatics) {
			if (p.Value is IList) ((IList)p.Value).Clear();
			if (p.Value is IDictionary) ((IDictionary)p.Value).Clear();
			p.Key.SetValue(null, p.Value);
		}
	}

	/// <summary>Opens a scene the way the host does.</summary>
	protected void Open(string scene) {
		Engine.LoadScene(scene, false);
		Engine.RunFrames(1);
	}

	/// <summary>Host commands: "wait 2", "tap", "swipe left", "click Path/To/Button", ...</summary>
	protected void Do(params string[] commands) {
		foreach (string c in commands) {
			Program.Run(c);
		}
	}

	/// <summary>Runs frames until the condition holds; false after the time limit (simulated seconds).</summary>
	protected bool RunUntil(Func<bool> condition, float seconds = 20f) {
		for (int frames = (int)(seconds * 60); frames > 0; frames--) {
			if (condition()) return true;
			Engine.RunFrames(1);
		}
		return condition();
	}

	protected static GameObject Find(string path) {
		return Program.Find(path);
	}

	public void Dispose() {
		try {
			Directory.Delete(data, true);
		} catch (IOException) {
		}
	}
}
