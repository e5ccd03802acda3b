/*
 * Moves the camera to trail a target at a fixed offset, easing toward it every frame. It can also
 * hand the view to another transform and later bring it back. TransferTarget or BossDead store the
 * transform to return to and set returned to false. ReturnTarget, or the end of DeathTransition,
 * restores that transform. While enableFollow is false, LateUpdate stops moving the camera and the
 * coroutines move it instead.
 */
using UnityEngine;
using System.Collections;

public class CombatCamera : MonoBehaviour {

    public static CombatCamera instance;

    private Transform target;
    private Transform tempTarget;

    public Vector3 posOffset;
    public Vector3 lookOffset;
    public float smoothing;
    public Transform lookTarget;

    private bool enableFollow = true;
    /// <summary>
    /// False while the camera is showing a handed-over target. Each coroutine sets it to true as
    /// soon as it starts, so a ReturnTarget call made during a transition returns at once.
    /// </summary>
    private bool returned = true;

    private Vector3 oriPos;

    // Use this for initialization
    void Awake () {
        instance = this;
        // Saved so ReturnTarget can undo any AdjustOffsetY changes.
        oriPos = posOffset;
    }

    // Update is called once per frame
    void LateUpdate () {

        // The player is looked up lazily. If the lookup throws, the exception is swallowed and the
        // lookup runs again next frame. Rotation is set only here, when a target is first taken.
        if (target == null)        
            try{
                target = ActivePlayer.instance.transform;
                transform.position = target.position - posOffset;
                transform.LookAt(target.position - lookOffset);
            }catch{}

        if (target && enableFollow) {
            Vector3 tgtPos = target.position - posOffset;
            // Each frame moves a fraction smoothing*deltaTime of the remaining gap, so the camera
            // eases in. With smoothing 5 at 60 fps, it covers about 8% of the gap per frame.
            transform.position = Vector3.Lerp(transform.position, tgtPos, smoothing * Time.deltaTime);
        }
    }

    public void TransferTarget (Transform source, Transform newTarget) {
        tempTarget = source;
        target = newTarget;
        returned = false;
    }

    public void AdjustOffsetY (float newOffsetY) {
        posOffset = new Vector3(posOffset.x, newOffsetY, posOffset.z);
    }

    public void BossDead (Transform source, Transform newTarget, bool useTween, float time) {
        enableFollow = false;
        tempTarget = source;
        target = newTarget;
        returned = false;
        StartCoroutine(DeathTransition(time));
    }

    public void ReturnTarget () {
        if (returned) return;
        posOffset = oriPos;
        target = tempTarget;
        enableFollow = false;
        StartCoroutine(Transition(1f));
    }

    IEnumerator Transition (float time) {
        if (!returned)
        {
            returned = true;
            float t = 0;
            Vector3 startingPos = transform.position;
            // startingPos is refreshed every frame, so this eases exactly like LateUpdate for time
            // seconds rather than arriving exactly. Following resumes afterward.
            while (t < time)
            {
                startingPos = transform.position;
                t += Time.deltaTime;
                transform.position = Vector3.Lerp(startingPos, target.position - posOffset, Time.deltaTime * smoothing);
                yield return 0;
            }
            enableFollow = true;
        }
    }

    IEnumerator DeathTransition (float time) {
        if (!returned)
        {
            returned = true;
            float t = 0;
            Vector3 startingPos = transform.position;
            while (t < time)
            {
                t += Time.deltaTime;
                // t/time runs linearly from 0 to 1, so the camera reaches the new target in time
                // seconds. Lerp clamps values of t/time above 1.
                transform.position = Vector3.Lerp(startingPos, target.position - posOffset, t / time);
                yield return 0;
            }

            yield return new WaitForSeconds(0.5f);

            // After a half-second hold, the camera glides back to the stored transform over
            // another half second, and then following resumes.
            t = 0;
            startingPos = transform.position;
            target = tempTarget;
            while (t < 0.5f)
            {
                t += Time.deltaTime;
                transform.position = Vector3.Lerp(startingPos, target.position - posOffset, t / 0.5f);
                yield return 0;
            }
            enableFollow = true;
        }
    }
}
