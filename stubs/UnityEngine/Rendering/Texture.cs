// Stand-in of the Unity engine for headless runs: Texture, Texture2D (RGBA32 pixels kept in memory), Sprite.
namespace UnityEngine
{
	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			pixels[y * width + x] = color;
		}

		// Uploads to the graphics card in Unity; the pixels already live in memory here.
		public void Apply() { }
	}

	public partial class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		// Nothing reads a sprite's rect or pivot headless.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture };
		}
	}
}
