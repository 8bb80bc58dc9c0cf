/*
 * Scripted boss animation: the coroutine triggers the hand's spawn animation, spawns a bubble
 * effect on the hand joint and pauses its drop particles. It then frees the bubbles from the hand,
 * sends them flying, and lets every particle system finish. It does nothing unless run with
 * StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainBoss : MapObject {

    public Transform handJoint;
    public Animator handAnimator;

    public GameObject plopBirthFXPrefab;

    public IEnumerator StartPlayingAnimationsSequence() {
        handAnimator.SetTrigger("spawn");
        yield return new WaitForSeconds(1.5f);
        var bubbles = Instantiate(plopBirthFXPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        bubbles.transform.SetParent(handJoint);
        bubbles.transform.localPosition = Vector3.zero;
        bubbles.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.1f);
        bubbles.transform.Find("plop_drop").GetComponent<ParticleSystem>().Pause();
        yield return new WaitForSeconds(0.75f);

        // Parenting to the hand, zeroing the position, then unparenting leaves the container at
        // the joint's current world position but no longer following the hand.
        var movingObject = new GameObject();
        movingObject.transform.SetParent(handJoint);
        movingObject.transform.localPosition = Vector3.zero;
        movingObject.transform.SetParent(null);
        movingObject.name = "Bubbles Container";

        bubbles.transform.SetParent(movingObject.transform);

        bubbles.GetComponent<Animator>().SetTrigger("fly");

        yield return new WaitForSeconds(1f);
        foreach (var ps in bubbles.GetComponentsInChildren<ParticleSystem>())
        {
            // Turning looping off before the final Play makes each system stop after one cycle.
            ps.loop = false;
        }
        bubbles.GetComponent<ParticleSystem>().Play();
    }
}
