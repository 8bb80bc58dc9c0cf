/*
 * Each frame, eases the camera toward a point above and behind the target in the target's own
 * space, and turns it to look forward past the target, either smoothly or at once.
 */
using UnityEngine;

public class ClassicModeCamera : MonoBehaviour {

	public Transform objectToFollow;
	public float distance = 3F;
	public float height = 3F;
	public float damping = 5F;
	public bool smoothRotation = true;
	public float rotationDamping = 10F;

	void Update () {

		Vector3 targetPosition = 
			objectToFollow.TransformPoint(0, height, -distance);
		// The camera closes a fixed share of the gap each frame. At 60 fps with damping 5, that is
		// about 8% of the gap. Lerp clamps the factor at 1 on long frames.
		transform.position = Vector3.Lerp (transform.position, targetPosition, Time.deltaTime * damping);

		// Always look at the target
		Vector3 targetLookAt =
			objectToFollow.TransformPoint(0, height, -2.7f * distance);
		
		// The look point sits 2.7 × distance behind and height above the target, so the view
		// direction runs forward and down through the target's origin. With the defaults, that
		// point is 8.1 back and 3 up.
		if (smoothRotation) {
			Quaternion wantedRotation = Quaternion.LookRotation(objectToFollow.position - targetLookAt, 
			                                                    objectToFollow.up);
			transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, 
			                                       Time.deltaTime * rotationDamping);
		} else {
			transform.LookAt (objectToFollow, objectToFollow.up);
		}
		
	}
}
