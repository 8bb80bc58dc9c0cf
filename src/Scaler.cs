/*
 * Moves the local scale from its current value to a target given to ScaleTo, then raises
 * evScalerStopped once the target is reached.
 */
using UnityEngine;
using System;

public class Scaler : MonoBehaviour {
    public event Action<Scaler> evScalerStopped;

    public float speed;
    private float scaleStartTime;
	
	Vector3 scaleFrom;
	Vector3 scaleTo;
	
	bool scaling = false;

    public void ScaleTo(Vector3 to)
    {
        scaleFrom = transform.localScale;
        scaleTo = to;
        scaleStartTime = Time.time;
        scaling = true;
    }
	
	void FixedUpdate()
    {
		if (scaling) {
			// The clamped factor is elapsed time times speed, so the scale arrives after 1/speed
			// seconds; speed 2 takes 0.5 s.
			transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, (Time.time - scaleStartTime)*speed);
			if (transform.localScale == scaleTo)
            {
				scaling = false;
				if (evScalerStopped != null)
                {
					evScalerStopped(this);
				}
			}
		}
	}
}
