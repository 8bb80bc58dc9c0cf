// The start: plays the Unity player's part. Points the engine stand-in at the data folders, opens
// a scene (Bootstrap unless --scene), runs frames and carries out commands, one per argument or
// standard-input line. The game's log and the answers of show/prefs/balance go to standard output.
// Options: --data DIR (persistent data), --dpi N, --config URL, --scene NAME, --root DIR (the folder
// holding Assets/; by default the project root found above the working or program folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class Program {
	public static int Main(string[] args) {
		string data = Path.Combine(Path.GetTempPath(), "runner-data");
		string scene = "Bootstrap";
		string root = null;
		List<string> commands = new List<string>();
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--data": data = args[++i]; break;
			case "--dpi": Engine.ScreenDpi = int.Parse(args[++i]); break;
			case "--config": Scenes.configUrl = args[++i]; break;
			case "--scene": scene = args[++i]; break;
			case "--root": root = Path.GetFullPath(args[++i]); break;
			default: commands.Add(args[i]); break;
			}
		}
		Engine.Reset(root ?? FindProjectRoot(), Path.GetFullPath(data));
		Scenes.RegisterAll();
		Engine.LoadScene(scene, false);
		Engine.RunFrames(1);
		foreach (string c in commands) {
			Run(c);
		}
		if (Console.IsInputRedirected) {
			string line;
			while ((line = Console.ReadLine()) != null) {
				Run(line);
			}
		}
		PlayerPrefs.Save();
		return 0;
	}

	static string FindProjectRoot() {
		foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }) {
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
				if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) {
					return d.FullName;
				}
			}
		}
		throw new DirectoryNotFoundException("No Assets/Resources above " + Directory.GetCurrentDirectory());
	}

	public static void Run(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) {
			return;
		}
		string[] parts = line.Split(new char[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		Console.WriteLine("> " + line);
		try {
			Command(parts[0], arg, line);
		} catch (Exception e) {
			Console.WriteLine("error: " + e.Message);
		}
	}

	static void Command(string name, string arg, string line) {
		switch (name) {
		case "wait": Engine.RunSeconds(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
		case "tap": Tap(); break;
		case "swipe": Swipe(arg); break;
		case "click": Click(arg); break;
		case "drag": Drag(arg); break;
		case "type": Type(arg); break;
		case "back": Engine.PressKey(KeyCode.Escape); Engine.RunFrames(1); break;
		case "pause": Engine.SetApplicationPaused(true); Engine.RunFrames(1); break;
		case "resume": Engine.SetApplicationPaused(false); Engine.RunFrames(1); break;
		case "show": Show(arg); break;
		case "prefs": if (arg.Length > 0) SetPref(arg.Split(' ')); else Prefs(); break;
		case "balance": Console.WriteLine(arg + " = " + Soomla.Store.StoreInventory.GetItemBalance(arg)); break;
		case "scene": Engine.LoadScene(arg, false); Engine.RunFrames(1); break;
		default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	static Vector2 Center { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

	static void Tap() {
		Engine.Touch(Center, true);
		Engine.RunFrames(2);
		Engine.Touch(Center, false);
		Engine.RunFrames(1);
	}

	/// <summary>A touch moving 400 pixels across the screen over six frames.</summary>
	static void Swipe(string dir) {
		Vector2 d = Vector2.zero;
		foreach (string part in dir.Split('-')) {
			if (part == "left") d.x -= 1f;
			else if (part == "right") d.x += 1f;
			else if (part == "up") d.y += 1f;
			else if (part == "down") d.y -= 1f;
			else { Console.WriteLine("unknown direction: " + dir); return; }
		}
		d = d.normalized * 400f;
		Engine.Touch(Center, true);
		Engine.RunFrames(1);
		for (int i = 1; i <= 6; i++) {
			Engine.Touch(Center + d * (i / 6f), true);
			Engine.RunFrames(1);
		}
		Engine.Touch(Center + d, false);
		Engine.RunFrames(1);
	}

	/// <summary>A touch on the button at PATH; without such an object, on the GUI.Button labelled PATH.</summary>
	static void Click(string path) {
		GameObject go = Lookup(path);
		if (go != null) {
			Console.WriteLine(Engine.Click(go) ? "clicked " + path : "not clickable " + path);
		} else {
			Engine.ClickGUI(path);
			Console.WriteLine("GUI button " + path);
		}
		Engine.RunFrames(1);
	}

	public static GameObject Find(string path) {
		GameObject go = Lookup(path);
		if (go == null) {
			Console.WriteLine("not found: " + path);
		}
		return go;
	}

	static GameObject Lookup(string path) {
		GameObject go = GameObject.Find(path);
		int slash = path.IndexOf('/');
		if (go == null && slash > 0) {
			// Transform.Find also reaches inactive objects under an active root.
			GameObject root = GameObject.Find(path.Substring(0, slash));
			Transform t = root == null ? null : root.transform.Find(path.Substring(slash + 1));
			go = t == null ? null : t.gameObject;
		}
		return go;
	}

	/// <summary>Drags the object at PATH onto the object at TARGET through the drag-and-drop handlers.</summary>
	static void Drag(string arg) {
		// Paths may hold spaces: the split is the first space where both sides name an object.
		GameObject item = null, target = null;
		for (int i = arg.IndexOf(' '); i > 0 && target == null; i = arg.IndexOf(' ', i + 1)) {
			item = Lookup(arg.Substring(0, i));
			target = item == null ? null : Lookup(arg.Substring(i + 1));
		}
		if (item == null || target == null) {
			Console.WriteLine("not found: " + arg);
			return;
		}
		PointerEventData e = new PointerEventData(null);
		e.pointerDrag = item;
		e.position = Center;
		foreach (IBeginDragHandler h in Enabled<IBeginDragHandler>(item)) h.OnBeginDrag(e);
		Engine.RunFrames(1);
		e.position = target.transform.position;
		foreach (IDragHandler h in Enabled<IDragHandler>(item)) h.OnDrag(e);
		Engine.RunFrames(1);
		foreach (IDropHandler h in Enabled<IDropHandler>(target)) h.OnDrop(e);
		foreach (IEndDragHandler h in Enabled<IEndDragHandler>(item)) h.OnEndDrag(e);
		Engine.RunFrames(1);
	}

	/// <summary>The handlers of enabled behaviours only, as the event system calls them.</summary>
	static List<T> Enabled<T>(GameObject go) {
		List<T> handlers = new List<T>(go.GetComponents<T>());
		handlers.RemoveAll(h => !((Behaviour)(object)h).isActiveAndEnabled);
		return handlers;
	}

	/// <summary>"type PATH TEXT": PATH may hold spaces; it is the longest start of the argument that names an object.</summary>
	static void Type(string arg) {
		int cut = arg.Length;
		GameObject go = Lookup(arg);
		while (go == null && (cut = arg.LastIndexOf(' ', cut - 1)) > 0) {
			go = Lookup(arg.Substring(0, cut));
		}
		if (go == null) {
			Find(arg);
			return;
		}
		InputField field = go.GetComponent<InputField>();
		field.text = cut < arg.Length ? arg.Substring(cut + 1) : string.Empty;
		field.onEndEdit.Invoke(field.text);
		Engine.RunFrames(1);
	}

	static void Show(string path) {
		GameObject go = Find(path);
		if (go == null) {
			return;
		}
		string s = path + ": active=" + go.activeInHierarchy;
		s += go.transform is RectTransform ? " localPosition=" + go.transform.localPosition : " position=" + go.transform.position;
		Text text = go.GetComponent<Text>() ?? go.GetComponentInChildren<Text>();
		if (text != null) s += " text=\"" + text.text + "\"";
		InputField field = go.GetComponent<InputField>();
		if (field != null) s += " input=\"" + field.text + "\"";
		Selectable sel = go.GetComponent<Selectable>();
		if (sel != null) s += " interactable=" + sel.interactable;
		Image img = go.GetComponent<Image>();
		if (img != null) s += " fill=" + img.fillAmount + " alpha=" + img.color.a;
		Renderer renderer = go.GetComponent<Renderer>();
		if (renderer != null) s += " rendered=" + renderer.enabled;
		LineRenderer line = go.GetComponent<LineRenderer>();
		if (line != null) s += " line=" + line.GetPosition(0) + "-" + line.GetPosition(line.positionCount - 1);
		Toggle toggle = go.GetComponent<Toggle>();
		if (toggle != null) s += " toggle=" + toggle.isOn;
		if (go.transform.childCount > 0) {
			List<string> names = new List<string>();
			foreach (Transform c in go.transform) names.Add(c.name);
			s += " children=[" + string.Join(", ", names) + "]";
		}
		Console.WriteLine(s);
	}

	/// <summary>"prefs KEY int|float|string VALUE" sets a pref, e.g. to start play from a given state.
	/// The store's own keys are refused: balances come only from play and the store.</summary>
	static void SetPref(string[] p) {
		if (p[0].StartsWith("soomla.")) {
			Console.WriteLine("refused: " + p[0] + " belongs to the store");
			return;
		}
		if (p[1] == "int") PlayerPrefs.SetInt(p[0], int.Parse(p[2]));
		else if (p[1] == "float") PlayerPrefs.SetFloat(p[0], float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture));
		else PlayerPrefs.SetString(p[0], p[2]);
		PlayerPrefs.Save();
	}

	static void Prefs() {
		PlayerPrefs.Save();
		string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		if (!File.Exists(file)) {
			Console.WriteLine("(no prefs)");
			return;
		}
		Dictionary<string, string[]> all = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
		List<string> keys = new List<string>(all.Keys);
		keys.Sort(StringComparer.Ordinal);
		foreach (string k in keys) {
			Console.WriteLine(k + " = " + (Decoded(all[k]) ?? string.Join(" ", all[k])));
		}
	}

	/// <summary>The game keeps objects in prefs as base64 BinaryFormatter strings: these are shown as JSON.</summary>
	static string Decoded(string[] value) {
		if (value.Length < 2 || value[0] != "string" || !value[1].StartsWith("AAEAAAD/////")) {
			return null;
		}
		using (MemoryStream m = new MemoryStream(Convert.FromBase64String(value[1]))) {
#pragma warning disable SYSLIB0011
			object o = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(m);
#pragma warning restore SYSLIB0011
			return o.GetType().Name + " " + JsonSerializer.Serialize(o, new JsonSerializerOptions { IncludeFields = true });
		}
	}
}
