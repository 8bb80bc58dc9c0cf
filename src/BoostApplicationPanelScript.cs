/*
 * Shows boost and elixir animations one at a time over an animated background panel. Each request
 * instantiates a prefab at once. If another animation is already showing, the new instance waits
 * in a first-in, first-out queue. Otherwise GoWithAnimation parents it under the background's
 * Panel child, flashes the stripe image, starts the background and scales the animation up. When
 * the scale tween finishes, the animation and its lerper are destroyed, and either the next queued
 * instance starts or the background is stopped and hidden. A non-null currentAnimation is what
 * marks the panel as busy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BoostApplicationPanelScript : MonoBehaviour {
    public PNGAnimator backgroundAnimator;
    public GameObject elixirAnimation;
    public Image stripeImage;

    private GameObject currentAnimation;
    private Lerper _stripeLerper;
    private Queue<GameObject> pendingAnimations;

    /// <summary>
    /// Created on first use and then reused, so BounceStripe's Stop always targets the one stripe
    /// tween that may still be running.
    /// </summary>
    private Lerper stripeLerper {
        get {
            if (_stripeLerper == null) {
                _stripeLerper = this.gameObject.AddComponent<Lerper>();
            }
            return _stripeLerper;
        }
    }

    public void PlayAnimationForBoost(Boost.Type btype) {
        // The enum value indexes the animations array, so the array order must follow Boost.Type.
        // The instance exists at the world origin from this point, even while it waits in the
        // queue.
        GameObject anim = Instantiate(InventoryScript.instance.animations[(int)btype], Vector3.zero, Quaternion.identity) as GameObject;

        if (currentAnimation != null) {
            pendingAnimations.Enqueue(anim);
        } else {
            GoWithAnimation(anim);
        }
    }

    public void PlayAnimationForElixir() {
        GameObject anim = Instantiate(elixirAnimation, Vector3.zero, Quaternion.identity) as GameObject;

        if (currentAnimation != null) {
            pendingAnimations.Enqueue(anim);
        } else {
            GoWithAnimation(anim);
        }
    }

    public void Awake() {
        stripeImage.gameObject.SetActive(false);
        backgroundAnimator.gameObject.SetActive(false);

        // The queue is only created here, so neither Play method may run before Awake.
        pendingAnimations = new Queue<GameObject>();
    }

    private void GoWithAnimation(GameObject anim) {
        currentAnimation = anim;

        RectTransform animRT = currentAnimation.transform as RectTransform;
        animRT.SetParent(backgroundAnimator.transform.Find("Panel"));
        animRT.localScale = Vector3.one;
        animRT.offsetMin = Vector3.zero;
        animRT.offsetMax = Vector3.zero;
        animRT.localPosition = Vector3.zero;

        // The stripe starts before the background is shown, and the scale tween starts last, once
        // the background is playing.
        BounceStripe();
        backgroundAnimator.gameObject.SetActive(true);
        backgroundAnimator.Play();

        BounceAnimation();
    }

    private void BounceAnimation() {
        // Each shown animation gets its own lerper, which the finish callback destroys along with
        // the animation.
        Lerper animationLerper = this.gameObject.AddComponent<Lerper>();
        currentAnimation.GetComponent<PNGAnimator>().Play();

        animationLerper.Lerp(Vector3.zero, Vector3.one, 5.0f, true, 0.35f, 
            delegate(Vector3 scale, bool finished) {
                currentAnimation.transform.localScale = scale;
                if (finished) {
                    Destroy(currentAnimation);
                    currentAnimation = null;
                    Destroy(animationLerper);
                    // Stopping the background first lets GoWithAnimation's Play restart it from
                    // the beginning for the next queued animation.
                    if (pendingAnimations.Count > 0) {
                        backgroundAnimator.Stop();
                        GoWithAnimation(pendingAnimations.Dequeue());
                    } else {
                        backgroundAnimator.Stop();
                        backgroundAnimator.gameObject.SetActive(false);
                    }

                }
            }
        );
    }

    private void BounceStripe() {
        // Stopping first cuts off a stripe fade left over from the previous animation, so the new
        // fade starts from zero.
        stripeLerper.Stop();
        stripeImage.gameObject.SetActive(true);
        stripeLerper.Lerp(Vector3.zero, new Vector3(0xff, 0xff, 0xff), 5.0f, true, 0.25f, 
            delegate(Vector3 value, bool finished) {
                // Grey level and alpha both follow value.x, so the stripe goes from clear black to
                // opaque white. The byte cast truncates, so for example 127.9 becomes 127.
                stripeImage.color = new Color32((byte)value.x, (byte)value.x, (byte)value.x, (byte)value.x);
                    
                if (finished) {
                    stripeImage.gameObject.SetActive(false);
                }
            }
        );
    }
}
