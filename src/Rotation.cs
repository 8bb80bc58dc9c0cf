/*
 * Spins the object's local rotation at speed degrees per second on each axis. Awake disables it,
 * so FixedUpdate runs only while visibility callbacks keep it enabled. Start, and with it the
 * optional random starting angle, runs on the first enable.
 */
using UnityEngine;

public class Rotation : MonoBehaviour {

	public Vector3 speed = Vector3.zero;

	public bool initialRandomAngle = false;

	// The angles are kept here, since Euler angles read back from the rotation fold at 90 degrees on X.
	Vector3 angles;

	void Awake()
	{
		enabled = false;
	}

	void Start()
	{
		if (initialRandomAngle)
		{
			int randomX = 0;
			int randomY = 0;
			int randomZ = 0;
			
			// Only axes with a positive speed get an offset, a whole number of degrees from 0 to
			// 179.
			if (speed.x > 0)
			{
				randomX = Random.Range(0, 180);
			}
			
			if (speed.y > 0)
			{
				randomY = Random.Range(0, 180);
			}
			
			if (speed.z > 0)
			{
				randomZ = Random.Range(0, 180);
			}
			
			transform.localRotation = Quaternion.Euler(new Vector3(transform.localRotation.eulerAngles.x + randomX,
			                                                       transform.localRotation.eulerAngles.y + randomY,
			                                                       transform.localRotation.eulerAngles.z + randomZ));
		}
		angles = transform.localRotation.eulerAngles;
	}

	void FixedUpdate(){
		// With speed.y 90 and a 0.02 s step, the angle grows by 1.8 degrees each step.
		Vector3 newSpeed = Time.fixedDeltaTime * speed;
		angles += newSpeed;
		
		transform.localRotation = Quaternion.Euler(angles);

	}

	public void OnBecameInvisible()
	{
		enabled = false;
	}

	public void OnBecameVisible()
	{
		enabled = true;
	}
}
