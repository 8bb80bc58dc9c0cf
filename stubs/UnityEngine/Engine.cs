// Driver of the stand-in of the Unity engine for headless runs (not Unity's API): the host and
// the tests use it to reset the world, register scenes, prefabs and bundle assets, load scenes,
// run frames on the simulated clock and inject input.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly Dictionary<string, Func<Object>> s_AssetLoaders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		public static List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested;
		public static int ScreenDpi = 320;

		// A fresh world: no objects, scenes or assets, time 0, timeScale 1, input cleared;
		// PlayerPrefs reloaded from persistentDataPath. ScreenDpi is kept.
		public static void Reset(string dataRoot, string persistentDataPath)
		{
			Application.s_DataRoot = dataRoot ?? "";
			Application.s_PersistentDataPath = persistentDataPath ?? "";
			World.Reset();
			Scheduler.Reset();
			LifeCycle.Reset();
			Triggers.Reset();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			SystemInfo.Reset();
			Caching.compressionEnabled = true;
			s_AssetLoaders.Clear();
			s_Assets.Clear();
			OpenedURLs = new List<string>();
			QuitRequested = false;
			PlayerPrefs.Reload();
		}

		// ---- Registries ----

		public static void RegisterScene(string name, Action build)
		{
			World.Scenes[name] = build;
		}

		public static bool HasScene(string name)
		{
			return name != null && World.Scenes.ContainsKey(name);
		}

		public static void RegisterAsset(string bundle, string assetName, Func<Object> load)
		{
			string key = bundle + "/" + assetName;
			s_AssetLoaders[key] = load;
			s_Assets.Remove(key);
		}

		// The asset, made once by its loader; null when not registered.
		public static Object LoadAsset(string bundle, string assetName)
		{
			string key = bundle + "/" + assetName;
			Object asset;
			if (s_Assets.TryGetValue(key, out asset) && asset != null) return asset;
			Func<Object> load;
			if (!s_AssetLoaders.TryGetValue(key, out load)) return null;
			asset = load();
			s_Assets[key] = asset;
			return asset;
		}

		// An inert object tree outside the scene (no life cycle, not found by Find); everything
		// created inside build() belongs to it. Instantiate clones it.
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			World.BeginPrefab();
			try
			{
				GameObject go = new GameObject(name);
				if (build != null) build(go);
				return go;
			}
			finally
			{
				World.EndPrefab();
			}
		}

		// What Application.LoadLevel / LoadLevelAdditive do, at once.
		public static void LoadScene(string name, bool additive)
		{
			World.LoadScene(name, additive);
		}

		// ---- Frames ----

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static void RunSeconds(float s)
		{
			RunFrames((int)Math.Round(s * 60f));
		}

		static void RunFrame()
		{
			Time.s_FrameCount++;
			Time.s_DeltaTime = Time.FrameLength * Time.s_TimeScale;
			Time.s_Time += Time.s_DeltaTime;
			Time.s_Realtime += Time.FrameLength;
			Input.BeginFrame();

			LifeCycle.RunStarts();
			while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += Time.s_FixedDeltaTime;
				Time.s_InFixedStep = true;
				try
				{
					LifeCycle.Broadcast("FixedUpdate");
					Triggers.Step();
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
			}
			LifeCycle.Broadcast("Update");
			Scheduler.ResumeCoroutines(false);
			Scheduler.RunInvokes();
			LifeCycle.Broadcast("LateUpdate");
			GUI.BeginPass();
			LifeCycle.Broadcast("OnGUI");
			GUI.EndPass();
			Scheduler.ResumeCoroutines(true);
			World.ProcessDestroys();
			World.ProcessLoads();
		}

		// ---- Input ----

		// The pointer (mouse button 0 and touch 0) at a screen position, down or up; each queued
		// state is taken by one frame.
		public static void Touch(Vector2 screenPos, bool down)
		{
			Input.QueuePointer(screenPos, down);
		}

		// Input.GetKeyDown(key) is true during the next frame.
		public static void PressKey(KeyCode key)
		{
			Input.QueueKey(key);
		}

		// A touch on a UI Button (its onClick runs when it is active and interactable) or a Toggle (flips it).
		public static bool Click(GameObject buttonObject)
		{
			if (buttonObject == null || !buttonObject.activeInHierarchy) return false;
			Button button = buttonObject.GetComponent<Button>();
			Toggle toggle = buttonObject.GetComponent<Toggle>();
			if (button == null && toggle != null) {
				// A touch on a toggle flips it.
				if (!toggle.IsActive() || !toggle.IsInteractable()) return false;
				toggle.isOn = !toggle.isOn;
				return true;
			}
			if (button == null || !button.isActiveAndEnabled || !button.IsInteractable()) return false;
			button.onClick.Invoke();
			return true;
		}

		// GUI.Button(rect, text) returns true in the next OnGUI pass.
		public static void ClickGUI(string text)
		{
			GUI.QueueClick(text);
		}

		// OnApplicationPause(paused) to every script of an active object.
		public static void SetApplicationPaused(bool paused)
		{
			LifeCycle.BroadcastAll("OnApplicationPause", paused);
		}
	}
}
