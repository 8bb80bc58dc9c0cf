// Stand-in of the Unity engine for headless runs: UnityEngine.UI Graphic, Text, Image, RawImage
// (state only; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract partial class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public partial class Text : Graphic
	{
		string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public partial class Image : Graphic
	{
		public enum Type { Simple = 0 }

		public Sprite sprite;
		public Type type = Type.Simple;
		public bool preserveAspect;
		float m_FillAmount = 1f;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public partial class RawImage : Graphic
	{
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	}
}
