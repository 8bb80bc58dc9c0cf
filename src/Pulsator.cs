/*
 * Makes an object pulse its scale out to a multiple of its resting scale and back, in groups of
 * pulsations with optional delays. Pulsate captures the resting scale and arms the counters, and
 * FixedUpdate then moves the scale on each physics step. Delays work by putting pulsationStartTime
 * in the future, and FixedUpdate waits until it arrives. After the last pulsation of a group, the
 * next group starts, or pulsing stops once every group has run.
 */
using UnityEngine;

public class Pulsator : MonoBehaviour {

    // Public
    public int numberOfPulsations;
    public float speedOfPulsation;
    public float delayBetweenPulsations = 0.0f;

    public int numberOfSequences = 0;
    public float delayBetweenSequences = 0.0f;

    public Vector3 pulsationAxes;

    public bool playOnStart = false;

    // Private
    Vector3 initialScale;
    Vector3 scaleFrom;
    Vector3 scaleTo;
    float pulsationStartTime;

    int sequencesLeft;
    int pulsationsLeft;

    bool pulsating = false;

    void Start()
    {
        pulsating = false;

        if (playOnStart)
        {
            Pulsate();
        }
    }

    public void Pulsate()
    {
        // A call during a pulse keeps the resting scale, not the enlarged one it is passing through.
        if (!pulsating)
        {
            initialScale = transform.localScale;
        }

        scaleFrom = initialScale;
        // The pulse target is the resting scale multiplied per axis, e.g. resting (1,1,1) with
        // axes (1.2,1.2,1) gives (1.2,1.2,1).
        scaleTo = new Vector3(initialScale.x * pulsationAxes.x, initialScale.y * pulsationAxes.y, initialScale.z * pulsationAxes.z);

        // A count of 0 leaves sequencesLeft untouched, because 0 means groups repeat forever.
        if (numberOfSequences > 0)
        {
            sequencesLeft = numberOfSequences;
        }

        pulsationsLeft = numberOfPulsations;

        pulsationStartTime = Time.fixedTime;

        pulsating = true;
    }

    void FixedUpdate()
    {
        if (pulsating)
        {
            // Waits out a delay that was set in the future.
            if (Time.fixedTime < pulsationStartTime)
            {
                return;
            }

            // Vector3.Lerp clamps the factor at 1, so each half-pulse takes 1/speedOfPulsation
            // seconds; speed 4 gives 0.25 s out and 0.25 s back.
            Vector3 newScale = Vector3.Lerp(scaleFrom, scaleTo, (Time.fixedTime - pulsationStartTime) * speedOfPulsation);
            transform.localScale = newScale;

            if (newScale == scaleTo)
            {
                // If scaleFrom is still the resting scale, the outward half has just ended, and
                // the return half starts at once with no delay.
                if (initialScale == scaleFrom)
                {
                    pulsationStartTime = Time.fixedTime;
                    scaleFrom = newScale;
                    scaleTo = initialScale;
                }
                else
                {
                    scaleFrom = initialScale;
                    scaleTo = new Vector3(initialScale.x * pulsationAxes.x, initialScale.y * pulsationAxes.y, initialScale.z * pulsationAxes.z);

                    --pulsationsLeft;

                    if (pulsationsLeft > 0)
                    {
                        pulsationStartTime = Time.fixedTime + delayBetweenPulsations;
                    }
                    else
                    {
                        // With 0 groups the decrement is skipped, so it loops forever; with 3, the
                        // count goes 3→2 and 2→1 with restarts, and 1→0 stops.
                        if ((numberOfSequences == 0) || (--sequencesLeft > 0))
                        {
                            pulsationsLeft = numberOfPulsations;
                            pulsationStartTime = Time.fixedTime + delayBetweenSequences;
                        }
                        else
                        {
                            pulsating = false;
                        }
                    }
                }
            }
        }
    }
}
