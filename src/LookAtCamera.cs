/*
 * Keeps an object turned away from the main camera about its vertical axis only, and updates only
 * while the object is visible.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
    Camera cam;

    // Use this for initialization
    void Awake() {
        this.enabled = false;
    }

    // Update is called once per frame
    void LateUpdate() {
        if (cam == null)
            cam = Camera.main;
        
        if (cam != null) {
            // Zeroing x and z leaves just the height difference, so the target is level with the
            // object: object (0,0,0) and camera (3,5,4) give target (3,0,4). The 180° turn then
            // points the object's back at the camera.
            Vector3 v = cam.transform.position - transform.position;
            v.x = v.z = 0.0f;
            transform.LookAt(cam.transform.position - v);
            transform.Rotate(Vector3.up * 180.0f);
        }
	}

    public void OnBecameInvisible() {
        this.enabled = false;
    }

    public void OnBecameVisible() {
        this.enabled = true;
    }
}
