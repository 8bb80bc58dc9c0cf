/*
 * Moves a UI element round an ellipse centred on its starting anchored position, with width and
 * height as radii, and pauses while invisible.
 */
using UnityEngine;


public class Oscillator : MonoBehaviour {
    private float timeCounter;
    public float width;
    public float height;
    public float speed;

    private Vector2 initialPosition;

	// Use this for initialization
	public void Start () {
        initialPosition = transform.GetComponent<RectTransform>().anchoredPosition;
        // A random starting angle keeps several oscillators out of step.
        timeCounter = Random.Range(0f, 1000f);
	}
	
	public void FixedUpdate () {
        timeCounter += Time.fixedDeltaTime * speed;

        // With width 10, height 5 and an angle of π/2, the offset is (0, 5).
        var x = Mathf.Cos(timeCounter)*width;
        var y = Mathf.Sin(timeCounter) * height;

        transform.GetComponent<RectTransform>().anchoredPosition = initialPosition + new Vector2(x, y);
	}

    public void OnBecameInvisible()
    {
        this.enabled = false;
    }

    public void OnBecameVisible()
    {
        this.enabled = true;
    }
}
