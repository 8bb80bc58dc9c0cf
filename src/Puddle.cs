/*
 * Shrinks the puddle's scale to zero through an added Lerper and destroys its GameObject when that
 * lerp finishes; Update carries a second, flag-driven shrink toward a flat scale.
 */
using UnityEngine;


public class Puddle : MapObject
{
	private bool shrinking = false;
	private float shrinkingStartTime = 0f;
	private Vector3 startScale;

	// Update is called once per frame
	void Update () 
	{
		if (shrinking)
		{
			Vector3 targetScale = new Vector3(0f, 1f, 0f);
			transform.localScale = Vector3.Lerp(startScale, targetScale, 3.5f * (Time.time - shrinkingStartTime));
			if (transform.localScale == targetScale)
			{
				DestroyObject(gameObject);
			}
		}
	}
    public void ShrinkAndDestory()
    {
        Lerper lerper = gameObject.AddComponent<Lerper>();
        lerper.realTimeMode = true;
        // Each value the Lerper reports becomes the scale, and the GameObject is destroyed only
        // when the callback is told the lerp has finished.
        lerper.Lerp(transform.localScale, new Vector3(0, 0, 0), 1.0f, (val, finished) =>
        {
            transform.localScale = val;

            if (finished)
            {
                DestroyObject(gameObject);
            }
        });
    }
}
