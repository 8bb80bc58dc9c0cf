/*
 * Shakes an object around the pose it has when Shake is called. Each frame moves the position to a
 * random point within a sphere whose radius is the intensity, jitters the rotation, and lowers the
 * intensity by a fixed step. When the intensity runs out, the captured pose is restored.
 */
using UnityEngine;

public class Shaker : MonoBehaviour {
	
	private bool Shaking;
    private float ShakeDecay;
    private float ShakeIntensity;
	private Vector3 OriginalPos;
	private Quaternion OriginalRot;

    private float ShakeDelay = 0f;

    // Use this for initialization
	void Start ()
    {
		Shaking = false;
	}
	
    // Update is called once per frame
    void Update()
    {
        // Intensity falls per frame, not per second: from 0.1 in steps of 0.02 it lasts about five
        // frames, however long those frames are.
        if (ShakeIntensity > 0)
        {
            ShakeDelay -= Time.deltaTime;
            if (ShakeDelay > 0)
                return;

            transform.position = OriginalPos + Random.insideUnitSphere * ShakeIntensity;
            // Each quaternion component moves by up to a fifth of the intensity, so by at most
            // ±0.02 at the start.
            transform.rotation = new Quaternion(
            OriginalRot.x + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f,
            OriginalRot.y + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f,
            OriginalRot.z + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f,
            OriginalRot.w + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f);
            ShakeIntensity -= ShakeDecay;
        }
        else if (Shaking)
        {
            // The shake ends on the captured pose.
            transform.position = OriginalPos;
            transform.rotation = OriginalRot;
            Shaking = false;
        }
    }

    public void Shake()
    {
        // Capturing the pose here is what lets the shake end exactly where it began.
        OriginalPos = transform.position;
        OriginalRot = transform.rotation;
        ShakeIntensity = .1f;
        ShakeDecay = 0.02f;
        ShakeDelay = 0f;
        Shaking = true;
    }
}
