/*
 * Interpolates a Vector3 between two values over time and reports each step to one callback,
 * optionally running forward, pausing, and then back. In normal mode FixedUpdate drives the steps
 * with Time.time; with realTimeMode on, a coroutine drives them about 60 times a second from
 * Time.realtimeSinceStartup, which timeScale does not affect. Both paths pass elapsed seconds to
 * DoTheJob, which computes the value and decides when to finish or reverse.
 */
using UnityEngine;
using System;
using System.Collections;

public class Lerper : MonoBehaviour 
{    
    float lerpStartTime;
    Vector3 startValue;
    Vector3 endValue;  
    Action<Vector3, bool> evLerpValue;
    bool lerping;
    bool bounce;
    float bounceDelay;
    float speed;
    bool bouncingBack;

    public bool realTimeMode = false;
    
    /// <summary>
    /// Without bounce, delay moves the start time forward so nothing is reported until it passes;
    /// with bounce, delay is instead the pause before the return leg.
    /// </summary>
    public void Lerp(Vector3 from, Vector3 to, float speed, bool bounce, float delay, Action<Vector3, bool> handler)
    {
        this.startValue = from;
        this.endValue = to;
        this.speed = speed;

        // Clearing first means only this handler is called, dropping any from an earlier Lerp.
        evLerpValue = null;
        evLerpValue += handler;
        if (realTimeMode)
        {
            lerpStartTime = Time.realtimeSinceStartup;
        }
        else
        {
            lerpStartTime = Time.time;
        }
        lerping = true;
        this.bounce = bounce;
        bounceDelay = delay;
        if (!bounce)
        {
            lerpStartTime += delay;
        }
        bouncingBack = false;

        // Restarting the coroutine keeps a single loop running when Lerp is called again.
        if (realTimeMode)
        {
            StopCoroutine("RealTimeClockUpdate");
            StartCoroutine("RealTimeClockUpdate");
        }
    }

    public void Lerp(Vector3 from, Vector3 to, float speed, Action<Vector3, bool> handler)
    {
        this.startValue = from;
        this.endValue = to;
        this.speed = speed;

        evLerpValue = null;
        evLerpValue += handler;
        if (realTimeMode)
        {
            lerpStartTime = Time.realtimeSinceStartup;
        }
        else
        {
            lerpStartTime = Time.time;
        }
        lerping = true;

        bounce = false;

        if (realTimeMode)
        {
            StopCoroutine("RealTimeClockUpdate");
            StartCoroutine("RealTimeClockUpdate");
        }
    }

    void FixedUpdate()
    {
        if (realTimeMode)
        {
            return;
        }

        // Runs every fixed step even when idle; DoTheJob returns at once when not lerping.
        DoTheJob(Time.time - lerpStartTime);
    }

    IEnumerator RealTimeClockUpdate()
    {
        while (realTimeMode)
        {
            DoTheJob(Time.realtimeSinceStartup - lerpStartTime);
            // Waits frames until at least 1/60 s of real time has passed, so steps are not tied to
            // the frame rate.
            float nextFrameTime = Time.realtimeSinceStartup + 1f / 60f;
            while (Time.realtimeSinceStartup < nextFrameTime)
            {
                yield return 0;
            }
        }
    }

    public void Stop()
    {
        lerping = false;
        evLerpValue = null;
        StopCoroutine("RealTimeClockUpdate");
    }

    private void DoTheJob(float timePassed)
    {
        if (!lerping)
        {
            return;
        }
        // Negative time means the start or bounce delay has not passed yet, so no callback is
        // made.
        if (timePassed < 0)
        {
            return;
        }
        
        // Vector3.Lerp clamps its factor to 0..1, so with speed 2 the end is reached after 0.5 s
        // and stays there.
        Vector3 res = Vector3.Lerp(startValue, endValue, timePassed * speed);
        bool done = false;

        // Vector3 == compares approximately, and the clamped Lerp reaches endValue exactly at
        // factor 1.
        if (res == endValue)
        {
            if (bounce && !bouncingBack)
            {
                // Swaps the ends and restarts the clock after bounceDelay; this end point is still
                // reported with done false.
                bouncingBack = true;
                var t = endValue;
                endValue = startValue;
                startValue = t;
                if (realTimeMode)
                {
                    lerpStartTime = Time.realtimeSinceStartup + bounceDelay;
                }
                else
                {
                    lerpStartTime = Time.time + bounceDelay;
                }
            }
            else
            {
                done = true;
            }
        }
        
        if (done)
        {
            lerping = false;            
        }
        if (evLerpValue != null)
        {
            evLerpValue(res, done);
        }        

        // The handler is dropped after being told done, unless it started a new Lerp inside the
        // callback, which sets lerping back to true.
        if (done && lerping == false)
        {
            evLerpValue = null;
        }
    }
}
