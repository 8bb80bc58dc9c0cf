using UnityEngine;

public class AnimatedTexture : MonoBehaviour {

	//True if the Texture is Animating
	public bool animating { get; private set; }
	
	public Renderer animatedTextureRenderer;
	public Material animatedTextureMaterial;

	//how many Columns and Rows are there in sprite
	public int uvAnimationTileX = 24;
	public int uvAnimationTileY = 1;
	//How many Frames in the Animations per second 
	public float framesPerSecond = 10.0f;

	[Tooltip("Показывает последний кадр или скрывает объект в конце")]
	public bool stopOnLastFrame;
	public bool repeat;

	public bool animateOnAwake;

	private Material savedMaterial;
	private float startTime;

	void Awake() {
		savedMaterial = null;
		animating = false;

		if (animateOnAwake) {
			AnimateTexture ();
		}
	}

	//Used to start and stop the animations 
	public void AnimateTexture () {

		// A second call while running would overwrite savedMaterial with the animation material,
		// so it is ignored.
		if (animating) {
			return;
		}

		// The current material is kept so StopAnimating can put it back.
		savedMaterial = animatedTextureRenderer.material;

		animatedTextureRenderer.material = animatedTextureMaterial;
		animatedTextureRenderer.enabled = true;

		animating = true;
		startTime = Time.time;
		// Called directly so the first frame's offset applies now rather than at the next physics
		// step.
		FixedUpdate ();
	}

	//Stop animating
	public void StopAnimating () {
		if (!animating) {
			return;
		}

		animating = false;

		RestoreMaterial ();
	}

	//The Update to the Script is called here that controls the Animations
	void FixedUpdate () {
		//If the Texture is Not Animating the Update function is exited and the Texute remains the same until the Update Function runs again
		if (!animating) {
			return;
		}

		//The Index is calculated using a Modulo Function
		//Whenever the Index becomes greater than our Maximum texture Count the Index Starts from 0 again
		int index = (int) ((Time.time - startTime) * framesPerSecond);
		// Both tile counts must be nonzero, or the integer modulo throws. Example: 24x1 tiles at
		// 10 fps after 3.5 s gives 35 % 24 = frame 11.
		index = index % (uvAnimationTileX * uvAnimationTileY);

		Vector2 size = new Vector2 (1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

		//Split into Horizontal and Vertical Index
		int uIndex = index % uvAnimationTileX;
		// Frame 11 in a 24-wide row gives uIndex 11, vIndex 0.
		int vIndex = index / uvAnimationTileX;

		// stop animating?
		if (uIndex >= uvAnimationTileX - 1 && vIndex >= uvAnimationTileY - 1 && !repeat) 
		{
			animating = false;
			// The renderer is hidden here, with its saved material back, unless stopOnLastFrame is
			// set. The offset stays at the last frame shown.
			if (!stopOnLastFrame) {
				animatedTextureRenderer.enabled = false;
				RestoreMaterial ();
			}
			return;
		}

		//Build Offset
		//v coordinate is the bottom of the image in opengl so we need to invert
		Vector2 offset = new Vector2 (uIndex * size.x, 1.0f - size.y - vIndex * size.y); 

		animatedTextureRenderer.material.SetTextureOffset ("_MainTex", offset);
		animatedTextureRenderer.material.SetTextureScale ("_MainTex", size);
	}

	public void RestoreMaterial () {
		animatedTextureRenderer.material = savedMaterial;
	}
}
