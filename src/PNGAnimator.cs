using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

/// <summary> A simple UGUI animation solution</summary>
public class PNGAnimator : MonoBehaviour {

	public Sprite[] sprites;	// Every frame of the animation
	public int FPS;				// Frames per second
	
	public bool playOnStart;	// Whether to start playing automatically or to do so manually
	public bool repeat;			// Whether to play once and destroy/hide the object or to repeat the animation
	public bool destroyOnStop;	// Destroy or hide the object when the animation ends
	public bool hideOnStop;
	
	public int startFrame;			// The frame to start playing from
	public bool startFromRandomFrame;	// Play from a random frame
	
	public bool pauseWhenInvisible;
	
	private bool wasPaused;
	
	private int currentFrame;	// The currently rendered frame
	
	private void Awake() {
		playing = false;
	}
	private void Start() {
		if (playOnStart) Play();
	}
	
    public event System.Action<PNGAnimator> evPNGAnimatorStopped;

    public bool playing { get; private set; }
	
	public void OnEnable() {
		// Restarts playback from currentFrame after disabling, which stops every coroutine.
		if (playing) StartCoroutine("PlaySequence");
	}
	
	public void Play() {
		// With an empty sprites array this returns silently and fires no stop event.
		if (sprites.Length == 0) return;
		if (playing) return;
		if (startFromRandomFrame) startFrame = UnityEngine.Random.Range(0, sprites.Length);
		currentFrame = startFrame;
		// The object is activated first because coroutines cannot start on an inactive object.
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		StartCoroutine("PlaySequence");
	}
	
    public void Stop() {
        if (playing) {
			StopCoroutine("PlaySequence");
			playing = false;
        }

        if (evPNGAnimatorStopped != null) {
            evPNGAnimatorStopped(this);
        }

        if (destroyOnStop) {
            Destroy(gameObject);
        } else if (hideOnStop) {
            gameObject.SetActive(false);
        }
    }
	
	public void Pause() {
		if (!playing) return;
		// playing stays true, so Resume and OnEnable can continue from currentFrame.
		StopCoroutine("PlaySequence");
		wasPaused = true;
	}
	
	public void Resume() {
		if (!playing) return;
		if (!wasPaused) return;
		// Cleared so a second Resume without a Pause starts no second copy of the sequence.
		wasPaused = false;
		StartCoroutine("PlaySequence");
	}
	
	private IEnumerator PlaySequence() {
		playing = true;
		// All this spaghetti code in a do-while loop is done because the repeat flag can change at any time
		do {
			while (currentFrame < sprites.Length) {
				Image img = GetComponent<Image>();
				if (img != null) {
					img.sprite = sprites[currentFrame];
					img.enabled = img.sprite != null;
				}
				else {
					SpriteRenderer r = GetComponent<SpriteRenderer>();
					if (r != null) {
						r.sprite = sprites[currentFrame];
					}
				}
				// Real time is used, so the animation keeps running when Time.timeScale is 0.
				float nextFrameTime = Time.realtimeSinceStartup + (1f / FPS);
				while (Time.realtimeSinceStartup < nextFrameTime) {
					yield return new WaitForEndOfFrame();
				}
				currentFrame++;
			}
			// repeat is read after every full pass, so clearing it lets the current loop finish
			// before stopping.
			currentFrame = 0;
		} while (repeat);
		Stop();
	}
	
	public void OnBecameInvisible() {
		if (pauseWhenInvisible) Pause();
	}
	
	public void OnBecameVisible() {
		if (pauseWhenInvisible) Resume();
	}
}
