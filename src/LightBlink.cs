/*
 * Briefly overrides a light's intensity and range with the configured values for duration seconds,
 * then restores what the light had before. All of this happens inside one coroutine that Blink
 * starts by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightBlink : MonoBehaviour {
    public Light lightToBlink;
    public float intensity;
    public float range;
    public float duration;

    public void Blink() {
        StartCoroutine("BlinkCoroutine");
    }

    IEnumerator BlinkCoroutine() {
        var oldIntensity = lightToBlink.intensity;
        var oldRange = lightToBlink.range;
        lightToBlink.intensity = intensity;
        lightToBlink.range = range;
        yield return new WaitForSeconds(duration);
        lightToBlink.intensity = oldIntensity;
        lightToBlink.range = oldRange;
    }
}
