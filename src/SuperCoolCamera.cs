/*
 * Places the camera relative to the player on each physics step, in an isometric view or a
 * behind-the-player classic view, with timed blends between them. SyncWithPlayer checks its states
 * in a fixed order: sliding back view, return to the angled view, switch to classic, switch to
 * isometric, then the steady view for the current mode. The first active state handles the step
 * and returns. Slide events and the public Switch methods set those flags and start times. During
 * the boss cut scene, the Animator moves the camera, and LateUpdate shifts that motion onto the
 * last isometric position before raising evCameraFinishedSyncing.
 */
using UnityEngine;
using System;

public class SuperCoolCamera : MonoBehaviour
{
    public Player player;
    
    private float dx = -3.75f;
    private float dz = -3.75f;
    private float dy = 5.5f;

    /// <summary>
    /// Offsets for a 16:9 screen. Start adjusts dx, dy and dz from these to match the real aspect
    /// ratio.
    /// </summary>
    private Vector3 fullHDDeltas = new Vector3(-3.75f, 5.5f, -3.75f);
    private float koeff = 0.675f;

    private bool switchingToBackMode;
    private bool switchingToNormalMode;

    /// <summary>
    /// Counts overlapping slides, so only the first start and the matching last end change the
    /// view.
    /// </summary>
    private int slidesCount = 0;
    private float switchingStartTime;
    public float switchingDuration;
    public float distanceInBackMode;
    public float cameraElevation;

    public float pathPercentage;

    Vector3 switchingStartPosition;
    Quaternion switchingStartRotation;

    bool switchingToClassicMode;
    float switchingToClassicModeStartTime;
    float switchingToClassicModeDuration = 0.2f;

    bool switchingToIsometricMode;
    float switchingToIsometricModeStartTime;
    float switchingToIsometricModeDuration = 2f;

    /// <summary>
    /// Local position from the last steady isometric step. The boss cut scene plays relative to it.
    /// </summary>
    Vector3 lastSynchPos;

    public event Action<SuperCoolCamera> evCameraFinishedSyncing;

    private GameMode mode = GameMode.IsometricRunner;

    /// <summary>
    /// Only sets the flag and start time. The 0.2 s blend runs in SyncWithPlayer, and the steady
    /// classic view takes over after it.
    /// </summary>
    public void SwitchToClassicRunnerMode()
    {
        mode = GameMode.ClassicRunner;
        switchingToIsometricMode = false;
        switchingToClassicMode = true;
        switchingToClassicModeStartTime = Time.fixedTime;
    }
    public void SwitchToIsometricRunnerMode()
    {
        mode = GameMode.IsometricRunner;
        switchingToIsometricMode = true;
        switchingToIsometricModeStartTime = Time.fixedTime;
    }

    // Use this for initialization
    void Start()
    {
        // Narrower screens push the camera farther out and higher. At 4:3, ks = (1.778 − 1.333) ×
        // 0.675 ≈ 0.3, giving dx = dz ≈ -4.05 and dy ≈ 5.8. Screens wider than 16:9 make ks
        // negative and bring the camera closer.
        float ks = (16.0f / 9.0f - GetComponent<Camera>().aspect)*koeff;
        dx = fullHDDeltas.x - ks;
        dy = fullHDDeltas.y + ks;
        dz = fullHDDeltas.z - ks;
        if (player != null)
        {
            player.evPlayerStartedSlidingDown += OnPlayerBeginSlidingDown;
            player.evPlayerStoppedSlidingDown += OnPlayerEndSlidingDown;
        }
        SyncWithPlayer();
    }

    /// <summary>
    /// When false, FixedUpdate leaves the camera alone, though SyncWithPlayer can still be called
    /// directly.
    /// </summary>
    public bool chasing = true;
    
    void FixedUpdate()
    {
        if(chasing)
            SyncWithPlayer();
    }

    public void SyncWithPlayer()
    {
        if (player != null)
        {
            Vector3 playerPosition = player.transform.position;

            if (switchingToBackMode)
            {
                float dist = distanceInBackMode;
                // Facing -X or -Z flips the distance and doubles it. With distanceInBackMode 3 and
                // forward (0,0,-1), dist is -6, and the camera sits 6 units ahead of the player on
                // the lower-z side.
                if (player.transform.forward == new Vector3(-1, 0, 0))
                {
                    dist *= -2;
                }
                if (player.transform.forward == new Vector3(0, 0, -1))
                {
                    dist *= -2;
                }
                // Converting to Vector2 keeps the first two components, which here are the world x
                // and z.
                Vector2 flatPlayerPosition = new Vector3(player.transform.position.x, player.transform.position.z, 0);
                Vector2 flatPlayerDirection = new Vector3(player.transform.forward.x, player.transform.forward.z, 0);
                Vector2 newCamPos = flatPlayerPosition - dist * flatPlayerDirection;

                Vector3 pathEndPos = new Vector3(newCamPos.x, player.transform.position.y + 0.5f, newCamPos.y);
                // Values below 1 shorten the path toward the point behind the player. For example,
                // 0.5 stops halfway.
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
                    // Sine easing: a time fraction of 0.5 gives 0.707 of the way.
                    elapsed = Mathf.Sin(elapsed * Mathf.PI * 0.5f);
                    transform.position = Vector3.Lerp(switchingStartPosition, pathEndPos, elapsed);
                }

                transform.LookAt(player.transform.position);
                return;
            }
            if (switchingToNormalMode)
            {
                Vector3 pos = new Vector3(player.transform.position.x + dx, player.transform.position.y + dy, player.transform.position.z + dz);
                Quaternion rot = Quaternion.Euler(new Vector3(45, 45, 0));
                if (Time.fixedTime > switchingStartTime + switchingDuration)
                {
                    transform.position = pos;
                    transform.localRotation = rot;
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
            
            if(switchingToClassicMode)
            {
                float height = 1.3f;
                float distance = 5;
                float damping = 3;
                float rotationDamping = 5;
                
                Vector3 targetPosition = player.transform.TransformPoint(0, height, -distance);
                // The blend factor grows from 0 to 1 over 0.2 s, and Lerp clamps it past that.
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the rotation eases
                // by a steady share on each step.
                transform.position = Vector3.Lerp(transform.position, targetPosition, (Time.fixedTime - switchingToClassicModeStartTime)/switchingToClassicModeDuration);
                
                // Always look at the target
                Vector3 targetLookAt = player.transform.TransformPoint(0, height, -2.7f * distance);
                
                Quaternion wantedRotation = Quaternion.LookRotation(player.transform.position - targetLookAt, 
                                                                    player.transform.up);
                transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, 
                                                       Time.deltaTime * rotationDamping);

                // Afterwards the steady ClassicRunner branch takes over, with a height of 4
                // instead of 1.3, so the camera then eases upward.
                if (Time.fixedTime - switchingToClassicModeStartTime > switchingToClassicModeDuration)
                {
                    switchingToClassicMode = false;
                }

                return;
            }


            if (switchingToIsometricMode)
            {
                // camera moves through a little hump
                float mn = 1;
                float mx = 1.6f;
                // Height-based scale. At y = 1.5, p = 1 + 1.25 × 0.24 = 1.3.
                float p = mn + (player.transform.position.y - 0.25f)*(mx - mn)/(2.5f);
                // The lerp factor reaches 1 after 2 s, and then the plain isometric branch takes over.
                transform.position = Vector3.Lerp(transform.position, new Vector3(playerPosition.x + this.dx * p, playerPosition.y + this.dy * p, playerPosition.z + this.dz * p), (Time.fixedTime - switchingToIsometricModeStartTime)/switchingToIsometricModeDuration);
                transform.LookAt(playerPosition);

                // Clearing the flag hands each later step to the steady isometric branch.
                if (Time.fixedTime - switchingToIsometricModeStartTime > switchingToIsometricModeDuration)
                {
                    switchingToIsometricMode = false;
                }
                
                return;
            }
            
            if(mode == GameMode.IsometricRunner) {
                // camera moves through a little hump
                float mn = 1;
                float mx = 1.6f;
                float p = mn + (player.transform.position.y - 0.25f)*(mx - mn)/(2.5f);
                p = 1;
                transform.position = new Vector3(playerPosition.x + this.dx * p, playerPosition.y + this.dy * p, playerPosition.z + this.dz * p);
                transform.LookAt(playerPosition);
                // Stored for the boss cut scene offset in LateUpdate.
                lastSynchPos = transform.localPosition;

            } else if(mode == GameMode.ClassicRunner) {
                float height = 4;
                float distance = 5;
                float damping = 3;
                float rotationDamping = 5;
                
                Vector3 targetPosition = player.transform.TransformPoint(0, height, -distance);
                // Closes a fixed share of the gap each step: 3 × 0.02 = 6% at a 0.02 s step.
                transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * damping);
                
                // Always look at the target
                Vector3 targetLookAt = player.transform.TransformPoint(0, height, -2.7f * distance);
                
                Quaternion wantedRotation = Quaternion.LookRotation(player.transform.position - targetLookAt, 
                                                                    player.transform.up);
                transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, 
                                                       Time.deltaTime * rotationDamping);
            }
        }
    }

    void FollowPlayerBack()
    {
        float dist = 10;

        Vector3 flatPlayerPosition = new Vector3(player.transform.position.x, player.transform.position.z, 0);
        Vector3 newCamPos = flatPlayerPosition - dist * player.transform.forward;



        transform.position = new Vector3(newCamPos.x, player.transform.position.y + 1.5f, newCamPos.y);
        
        transform.LookAt(player.transform.position);
    }

    void OnPlayerBeginSlidingDown(Player p) {
        // Nested slides only raise the count. With two overlapping slides, the count goes 1, 2, 1,
        // 0, and only the first start and the final end change the view.
        slidesCount++;
        if(slidesCount > 1)
            return;
        
        switchingStartTime = Time.fixedTime;
        switchingToBackMode = true;
        switchingToNormalMode = false;
        switchingStartPosition = transform.position;
        switchingStartRotation = transform.rotation;
    }

    void OnPlayerEndSlidingDown(Player p) {
        // Only the end of the last counted slide returns to the angled view.
        slidesCount--;
        if (slidesCount > 0)
            return;
        switchingStartTime = Time.fixedTime;
        switchingToBackMode = false;
        switchingToNormalMode = true;
        switchingStartPosition = transform.position;
        switchingStartRotation = transform.rotation;
    }

    public void LaunchBossCutSceneAnimation() {
        // While the Animator is enabled, LateUpdate turns its motion into an offset.
        // BossCutSceneAnimationFinished disables it again.
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetTrigger("boss");
    }

    public void BossCutSceneAnimationFinished() {
        GetComponent<Animator>().enabled = false;
    }

    void LateUpdate() {
        if (GetComponent<Animator>().enabled) {
            // The animated position is taken relative to this point and added to the last
            // isometric position. An animated position of (-9.75, 5.5, -3.75) gives an offset of
            // (1, 0, 0).
            Vector3 initialPosition = new Vector3(-10.75f, 5.5f, -3.75f);
            Vector3 currentDisp = transform.position - initialPosition;
            transform.localPosition = lastSynchPos + currentDisp;
        }
        // Raised after each frame's camera update whenever there are subscribers, including
        // outside the cut scene.
        if (evCameraFinishedSyncing != null) {
            evCameraFinishedSyncing(this);
        }
    }
}
