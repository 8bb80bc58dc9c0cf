/*
 * On each physics step, places the camera at a fixed angled offset from the followed object, or
 * blends it to and from a view behind the player while the player slides down. The player's slide
 * start and stop events set the switching flags and record the start time, position and rotation.
 * SyncWithPlayer checks the back view first, then the timed return to the angled view, and
 * otherwise follows the player. prevPosition holds the player's last synced position, so steps
 * where the player did not move leave the camera where it is.
 */
using UnityEngine;

public class MainCameraScript : MonoBehaviour
{
    public Transform objectToFollow;
    /// <summary>
    /// Fixed offset from the player for the angled view.
    /// </summary>
    private float dx = -3.57f;
    private float dz = -3.75f;
    private float dy = 5.5f;

    /// <summary>
    /// Player position at the last sync. Matching positions mean the follow step is skipped.
    /// </summary>
    Vector3 prevPosition = Vector3.zero;
    float speed = 0.7f;
    float zcoeff = 0.5f;
    bool switchingToBackMode;
    bool switchingToNormalMode;

    /// <summary>
    /// Fixed time at which the current blend began; the blends run over switchingDuration seconds.
    /// </summary>
    float switchingStartTime;
    public float switchingDuration;
    public float distanceInBackMode;
    public float cameraElevation;

    public float pathPercentage;

    Vector3 switchingStartPosition;
    Quaternion switchingStartRotation;
    
    /// <summary>
    /// Drift values that build toward ±2 along the dominant axis of travel while the other one
    /// decays toward 0.
    /// </summary>
    float ddx = 0;
    float ddz = 0;

    // Use this for initialization
    void Start()
    {
        // objectToFollow is read here without a null check, so it must be assigned before Start.
        // The events are only hooked when it carries a Player component.
        Player p = objectToFollow.gameObject.GetComponent<Player>();
        if (p != null)
        {
            p.evPlayerStartedSlidingDown += OnPlayerBeginSlidingDown;
            p.evPlayerStoppedSlidingDown += OnPlayerEndSlidingDown;
        }
        SyncWithPlayer();
    }

    void FixedUpdate()
    {
        // Runs on the physics step, so every timing check uses Time.fixedTime.
        SyncWithPlayer();
    }
    
    void SyncWithPlayer() {
        if (objectToFollow != null)
        {
            Vector3 playerPosition = objectToFollow.transform.position;

            if (switchingToBackMode)
            {
                float dist = distanceInBackMode;
                // Unity's vector equality tolerates tiny float errors. Facing -X or -Z flips the
                // distance and doubles it. With distanceInBackMode 3 and forward (-1,0,0), dist
                // becomes -6, and the camera lands 6 units ahead of the player on the lower-x
                // side.
                if (objectToFollow.transform.forward == new Vector3(-1, 0, 0))
                {
                    dist *= -2;
                }
                if (objectToFollow.transform.forward == new Vector3(0, 0, -1))
                {
                    dist *= -2;
                }
                // Converting to Vector2 keeps the first two components, so the world x and z are
                // packed into x and y here.
                Vector2 flatPlayerPosition = new Vector3(objectToFollow.transform.position.x, objectToFollow.transform.position.z, 0);
                Vector2 flatPlayerDirection = new Vector3(objectToFollow.transform.forward.x, objectToFollow.transform.forward.z, 0);
                Vector2 newCamPos = flatPlayerPosition - dist*flatPlayerDirection;

                Vector3 pathEndPos = new Vector3(newCamPos.x, objectToFollow.transform.position.y + 0.5f, newCamPos.y);
                // Values below 1 stop the path short of the target. For example, 0.5 ends halfway
                // between the starting camera position and the point behind the player.
                if (pathPercentage < 1)
                {
                    pathEndPos = Vector3.Lerp(switchingStartPosition, pathEndPos, pathPercentage);
                }

                if (Time.fixedTime > switchingStartTime + switchingDuration)
                {
                    transform.position = pathEndPos;
                }
                else
                {
                    float elapsed = (Time.fixedTime - switchingStartTime) / switchingDuration;
                    // Sine easing starts fast and slows at the end: a time fraction of 0.5 gives
                    // 0.707 of the path.
                    elapsed = Mathf.Sin(elapsed * Mathf.PI * 0.5f);
                    transform.position = Vector3.Lerp(switchingStartPosition, pathEndPos, elapsed);
                }

                transform.LookAt(objectToFollow.transform.position);
                prevPosition = playerPosition;
                return;
            }
            if (switchingToNormalMode)
            {
                Vector3 pos = new Vector3(objectToFollow.transform.position.x + this.dx, objectToFollow.transform.position.y + dy,objectToFollow.transform.position.z + this.dz);
                // The angled view always returns to a fixed 45° pitch and 45° yaw. The flag clears
                // once the blend time has passed.
                Quaternion rot =  Quaternion.Euler(new Vector3(45, 45, 0));
                if (Time.fixedTime > switchingStartTime + switchingDuration)
                {
                    transform.position = pos;
                    transform.localRotation = rot;
                    prevPosition = playerPosition;
                    switchingToNormalMode = false;
                }
                else
                {
                    float elapsed = (Time.fixedTime - switchingStartTime) / switchingDuration;
                    elapsed = Mathf.Sin(elapsed * Mathf.PI * 0.5f);
                    transform.position = Vector3.Lerp(switchingStartPosition, pos, elapsed);
                    transform.localRotation = Quaternion.Lerp(switchingStartRotation, rot, elapsed);
                }
                return;
            }

            // Skips the update when the player has not moved since the last sync.
            if (prevPosition == objectToFollow.transform.position)
                return;

            float moveX = playerPosition.x - prevPosition.x;
            float moveZ = playerPosition.z - prevPosition.z;

            // The axis with the larger movement on this step decides which drift grows. At speed
            // 0.7 and a 0.02 s step, each step adds 0.014, so ddx needs about 143 steps to reach
            // its limit of 2.
            if (Mathf.Abs(moveX) > Mathf.Abs(moveZ))
            {
                if (moveX < 0)
                {
                    ddx += speed * Time.fixedDeltaTime;
                    if (ddx > 2)
                    {
                        ddx = 2;
                    }
                }
                else
                {
                    ddx -= speed * Time.fixedDeltaTime;
                    if (ddx < -2)
                    {
                        ddx = -2;
                    }
                }

                if (ddz > 0)
                {
                    ddz -= speed * Time.fixedDeltaTime;
                    if (ddz < 0)
                    {
                        ddz = 0;
                    }
                }
                else if (ddz < 0)
                {
                    ddz += speed * Time.fixedDeltaTime;
                    if (ddz > 0)
                    {
                        ddz = 0;
                    }
                }
            }
            else
            {
                // Drift along z grows at half the x rate (zcoeff) and is capped at ±1.
                if (moveZ < 0)
                {
                    ddz += speed * Time.fixedDeltaTime * zcoeff;
                    if (ddz > 1)
                    {
                        ddz = 1;
                    }
                }
                else
                {
                    ddz -= speed * Time.fixedDeltaTime * zcoeff;
                    if (ddz < -1)
                    {
                        ddz = -1;
                    }
                }

                if (ddx > 0)
                {
                    ddx -= speed * Time.fixedDeltaTime;
                    if (ddx < 0)
                    {
                        ddx = 0;
                    }
                }
                else if (ddx < 0)
                {
                    ddx += speed * Time.fixedDeltaTime;
                    if (ddx > 0)
                    {
                        ddx = 0;
                    }
                }
            }
            
            // camera moves through a little hump
            float mn = 1;
            float mx = 1.6f;
            // The offset grows with the player's height. At y = 0.25 it is 1, at 1.5 it is 1.3,
            // and at 2.75 it is 1.6, so the camera pulls back as the player rises.
            float p = mn + (objectToFollow.transform.position.y - 0.25f)*(mx - mn)/(2.5f);
            transform.position = new Vector3(playerPosition.x + this.dx * p, playerPosition.y + this.dy * p, playerPosition.z + this.dz * p);

            prevPosition = playerPosition;
        }
    }

    void FollowPlayerBack()
    {
        float dist = 10;

        Vector3 flatPlayerPosition = new Vector3(objectToFollow.transform.position.x, objectToFollow.transform.position.z, 0);
        Vector3 newCamPos = flatPlayerPosition - dist*objectToFollow.transform.forward;



        transform.position = new Vector3(newCamPos.x, objectToFollow.transform.position.y + 1.5f, newCamPos.y);
        
        transform.LookAt(objectToFollow.transform.position);
    }

    void OnPlayerBeginSlidingDown(Player p)
    {
        // A new slide overrides any return blend still running, which then continues from the
        // camera's current pose.
        switchingStartTime = Time.fixedTime;
        switchingToBackMode = true;
        switchingToNormalMode = false;
        switchingStartPosition = transform.position;
        switchingStartRotation = transform.rotation;
    }

    void OnPlayerEndSlidingDown(Player p)
    {
        switchingStartTime = Time.fixedTime;
        switchingToBackMode = false;
        switchingToNormalMode = true;
        switchingStartPosition = transform.position;
        switchingStartRotation = transform.rotation;
    }
}
