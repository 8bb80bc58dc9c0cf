/*
 * Draws a full-screen veil texture on the attached Image, with round see-through holes around
 * chosen UI elements, and lets pointer events pass through inside those holes. Callers register
 * holes with AddHole and then call Redraw. The next OnGUI call rebuilds the texture once, first
 * projecting each hole's transform to a screen-pixel center. IsRaycastLocationValid later reuses
 * those stored centers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class VeilAndHole: MonoBehaviour, ICanvasRaycastFilter {

	/// <summary>
	/// One circular hole: the RectTransform it follows, its radius in screen pixels, and its center
	/// in screen pixels, which is filled in only when the veil is drawn.
	/// </summary>
	struct Hole {
		public RectTransform transform;
		public float radius;
		public Vector2 center;
	}

	List<Hole> holes = new List<Hole>();
	public Camera worldCamera;
	public Color32 holeColor;
	public Color32 veilColor;

	/// <summary>
	/// Blanks the Image to transparent white with no sprite, and clears veilDrawn so the first
	/// OnGUI call draws the veil.
	/// </summary>
	void Start () {
		veilDrawn = false;
		GetComponent<Image>().sprite = null;
		GetComponent<Image>().color = new Color32(255, 255, 255, 0);
	}
	
	/// <summary>
	/// Only registers the hole; nothing is redrawn until Redraw is called. Adding the same
	/// transform twice gives two entries.
	/// </summary>
	public void AddHole (RectTransform hole, float radius) {
		if (holes == null) {
			holes = new List<Hole>();
		}
		holes.Add(new Hole { transform = hole, radius = radius });
	}

	/// <summary>
	/// The texture keeps showing the old holes until the next Redraw, while raycasts stop treating
	/// them as holes at once, since the list is empty.
	/// </summary>
	public void Clear () {
		if (holes != null) {
			holes.Clear();
		}
	}
	
	/// <summary>
	/// Rebuilds a screen-sized texture pixel by pixel; with no holes yet the whole screen is veiled.
	/// The previous veil's sprite and texture are destroyed.
	/// </summary>
	private void DrawVeilAndHole () {
		for (int i = 0; i < holes.Count; i++) {
			// Hole is a struct, so the copy is updated and written back; a list element's field
			// cannot be assigned in place.
			Hole hole = holes[i];
			hole.center = RectTransformUtility.WorldToScreenPoint(worldCamera, holes[i].transform.position);
			holes[i] = hole;
		}
		Texture2D texture = new Texture2D(Screen.width, Screen.height);
		for (int x = 0; x < texture.width; x ++) { 
			for (int y = 0; y < texture.height; y ++) {
				bool inHole = false;
				for (int i = 0; i < holes.Count; i++) {
					Hole hole = holes[i];
					float d = Mathf.Sqrt(Mathf.Pow(x - hole.center.x, 2)
					                     + Mathf.Pow(y - hole.center.y, 2));
					// With step 2 and radius 20, d below 19 gets holeColor, d from 19 to 21 blends
					// with t = (d - 19) / 2 (0.5 at d = 20, 1 at 21), and beyond that the next
					// hole is tried. The first hole that claims a pixel decides it, so overlapping
					// holes follow list order.
					float step = 2f;
					if (d < hole.radius - 0.5f * step) {
						texture.SetPixel(x, y, holeColor);
						inHole = true;
						break;
					} else if (d <= hole.radius + 0.5f * step) {
						texture.SetPixel(x, y, Color32.Lerp (holeColor, veilColor, (d - hole.radius + 0.5f * step) / step));
						inHole = true;
						break;
					}
				}
				if (!inHole) {
					texture.SetPixel(x, y, veilColor);
				}
			}
		}
		texture.Apply();
		// Opaque white tint, so the texture's own colors show unchanged.
		GetComponent<Image>().color = new Color32(255,255,255,255);
		if (GetComponent<Image>().sprite != null) {
			Destroy(GetComponent<Image>().sprite.texture);
			Destroy(GetComponent<Image>().sprite);
		}
		GetComponent<Image>().sprite = Sprite.Create(texture, 
		                    new Rect(0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		GetComponent<Image>().type = Image.Type.Simple;
		GetComponent<Image>().preserveAspect = true;
	}

	/// <summary>
	/// Same drawing as DrawVeilAndHole, except that the sprite and texture already on the Image are
	/// left in place rather than destroyed.
	/// </summary>
	private void DrawVeilAndHole2 () {
		for (int i = 0; i < holes.Count; i++) {
			Hole hole = holes[i];
			hole.center = RectTransformUtility.WorldToScreenPoint(worldCamera, holes[i].transform.position);
			holes[i] = hole;
		}
		Texture2D texture = new Texture2D(Screen.width, Screen.height);
		for (int x = 0; x < texture.width; x ++) { 
			for (int y = 0; y < texture.height; y ++) {
				bool inHole = false;
				for (int i = 0; i < holes.Count; i++) {
					Hole hole = holes[i];
					float r = Mathf.Sqrt(Mathf.Pow(x - hole.center.x, 2) + Mathf.Pow(y - hole.center.y, 2));
					float step = 2f;
					if (r < hole.radius - 0.5f * step) {
						texture.SetPixel(x, y, holeColor);
						inHole = true;
						break;
					} else if (r <= hole.radius + 0.5f * step) {
						texture.SetPixel(x, y, Color32.Lerp (holeColor, veilColor, (r - hole.radius + 0.5f * step) / step));
						inHole = true;
						break;
					}
				}
				if (!inHole) {
					texture.SetPixel (x, y, veilColor);
				}
			}
		}
		texture.Apply();
		GetComponent<Image>().color = new Color32(255,255,255,255);
		GetComponent<Image>().sprite = Sprite.Create(texture, 
		                      new Rect(0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		GetComponent<Image>().type = Image.Type.Simple;
		GetComponent<Image>().preserveAspect = true;
	}

	private bool veilDrawn;
	public void Redraw () {
		veilDrawn = false;
	}
	/// <summary>
	/// OnGUI can run several times per frame; the flag limits the costly per-pixel rebuild to one
	/// per Redraw call, plus one after Start.
	/// </summary>
	public void OnGUI () {
		if (!veilDrawn) {
			veilDrawn = true;
			DrawVeilAndHole();
		}
	}

	/// <summary>
	/// Returning false lets the event reach whatever lies behind the veil. Centers come from the
	/// last draw, so targets that moved since then are tested at their old places. The test uses
	/// the bare radius: with radius 20, a point 20 px away is still blocked, though its pixel is
	/// half blended.
	/// </summary>
	public bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera) {
		if (holes == null) {
			return true;
		}
		for (int i = 0; i < holes.Count; i++) {
			Hole hole = holes[i];
			float distance = Mathf.Sqrt(Mathf.Pow(sp.x - hole.center.x, 2) + Mathf.Pow(sp.y - hole.center.y, 2));
			if (distance < hole.radius) {
				return false;
			}
		}
		return true;
	}
}
