// Scene and prefab builders: the objects, names, paths, tags, components, field values and button
// wiring that the game's scripts look up. Blank objects stand in for art. No game rules here.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static partial class Scenes {
	/// <summary>ConfigManager.absoluteConfigPath given to the Preloader's ConfigManager (host option --config).</summary>
	public static string configUrl = string.Empty;

	/// <summary>Registers every scene and every bundle asset with the engine stand-in.</summary>
	public static void RegisterAll() {
		RegisterBoot();
		RegisterLevel();
		RegisterMap();
		RegisterEditor();
		RegisterDialogs();
	}

	static GameObject Go(string name, GameObject parent = null, params Type[] components) {
		GameObject go = new GameObject(name, components);
		if (parent != null) {
			go.transform.SetParent(parent.transform, false);
		}
		return go;
	}

	static GameObject UI(string name, GameObject parent, params Type[] components) {
		Type[] all = new Type[components.Length + 1];
		all[0] = typeof(RectTransform);
		components.CopyTo(all, 1);
		return Go(name, parent, all);
	}

	static GameObject Inactive(GameObject go) {
		go.SetActive(false);
		return go;
	}

	static Text Label(string name, GameObject parent, string text = "", string key = null) {
		Text t = UI(name, parent, typeof(Text)).GetComponent<Text>();
		t.text = text;
		if (key != null) {
			t.gameObject.AddComponent<LocalizedText>().key = key;
		}
		return t;
	}

	static Image Img(string name, GameObject parent) {
		return UI(name, parent, typeof(Image)).GetComponent<Image>();
	}

	/// <summary>A button with a child "Text"; onClick, when given, is a persistent (scene-stored) listener.</summary>
	static Button Btn(string name, GameObject parent, UnityAction onClick = null, string key = null) {
		Button b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
		Label("Text", b.gameObject, name, key);
		if (onClick != null) {
			b.onClick.AddPersistentListener(onClick);
		}
		return b;
	}

	static GameObject Canvas(string name, GameObject parent) {
		return UI(name, parent, typeof(Canvas));
	}

	static void UICamera(GameObject parent) {
		Go("UI Camera", parent, typeof(Camera)).tag = "UI Camera";
	}

	static Sprite Spr(string name) {
		Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	static Sprite[] Sprites(string name, int n) {
		Sprite[] r = new Sprite[n];
		for (int i = 0; i < n; i++) {
			r[i] = Spr(name + i);
		}
		return r;
	}

	/// <summary>A PNG frame animation with a few blank frames.</summary>
	static PNGAnimator Anim(string name, GameObject parent) {
		return Frames(UI(name, parent, typeof(Image), typeof(PNGAnimator)).GetComponent<PNGAnimator>());
	}

	static PNGAnimator Frames(PNGAnimator a) {
		a.sprites = Sprites(a.name, 4);
		a.FPS = 20;
		return a;
	}

	static ParticleSystem Fx(string name, GameObject parent) {
		return Go(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size) {
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.center = center;
		c.size = size;
		return c;
	}

	static GameObject Prefab(string name, Action<GameObject> build) {
		return Engine.Prefab(name, build);
	}

	/// <summary>A prefab of one UI object (a RectTransform) with these components.</summary>
	static GameObject UIPrefab(string name, params Type[] components) {
		return Prefab(name, go => {
			go.AddComponent<RectTransform>();
			foreach (Type t in components) {
				go.AddComponent(t);
			}
		});
	}
}
