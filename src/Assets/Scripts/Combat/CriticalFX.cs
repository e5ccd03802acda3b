/*
 * Plays critical-hit feedback: a slash line on the UI overlay, a blinking flash and, when
 * timeBreak is on, a camera shake and a slowdown to time scale 0.1. Crit starts these and sets
 * flags, and Update counts deltaTime to restore the base time scale after duration and to clear
 * the shake flag after shakeTime. The last instance to wake is kept in the static field.
 */
using UnityEngine;
using System.Collections;

public class CriticalFX : MonoBehaviour {

    public static CriticalFX instance;

    public bool disableFx;

    public GameObject m_parent;
    public GameObject critFlash;
    public GameObject critLinePrefab;

    [Header("Time Break")]
    public bool timeBreak;
    public float duration;
    [Header("Cam Shake")]
    public float magnitude;
    public float shakeTime;
    [Header("Flash")]
    public int loopCount;
    public float delay;

    private float count;
    private float shakeCount;

    private bool seqOn;
    private bool isShaking;
    private bool isFlashing;

    private GameManager manager;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
	    manager = GameManager.instance;
    }
	
	// Update is called once per frame
	void Update () {
        // With timeBreak off the counters never advance, and Crit never sets seqOn or isShaking
        // then.
        if (!timeBreak) return;

        if (seqOn)
        {
            count += Time.deltaTime;
            // A further Crit during the slowdown sets seqOn again but doesn't reset count, so the
            // slowdown still ends duration after the first hit.
            if (count >= duration)
            {
                manager.SetTimeScale(manager.baseTimeScale, true);
                count = 0;
                seqOn = false;
            }
        }

        if (isShaking)
        {
            shakeCount += Time.deltaTime;
            if (shakeCount >= shakeTime)
            {
                shakeCount = 0f;
                isShaking = false;
            }
        }
	}

    public void Crit(Vector3 pos, bool overrideTimeBreak, AttackType type)
    {
        if (disableFx) return;
        //init flash anim
        switch (type)
        {
            case AttackType.slash:
                Transform flash;
                flash = NGUITools.AddChild(m_parent, critLinePrefab).transform;
                NGUIMath.OverlayPosition(flash.transform, pos, Camera.main, UICamera.mainCamera);
                // Integer Random.Range excludes 360, giving a z rotation of 0 to 359 degrees.
                flash.transform.localRotation = Quaternion.Euler(Vector3.forward * Random.Range(0, 360));
                break;
            case AttackType.blow:
                break;
            default:
                break;
        }

        // A running blink cycle is not restarted, so overlapping crits share it.
        if (!isFlashing) StartCoroutine(this.Flashes());

        //cam shake and time break
        if (timeBreak && !overrideTimeBreak)
        {

            // A shake starts only when none is counted as running.
            if (magnitude > 0 && !isShaking)
            {
                CamShaker.instance.ShakeWithParam(magnitude, shakeTime);
                isShaking = true;
            }
            manager.SetTimeScale(0.1f, true);
            seqOn = true;
        }
    }

    /// <summary>
    /// Each loop shows then hides critFlash for delay seconds of scaled time each, so loopCount 3
    /// and delay 0.05 take 0.3 seconds.
    /// </summary>
    IEnumerator Flashes()
    {
        isFlashing = true;
        for (int i = 0; i < loopCount; i++)
        {
            critFlash.SetActive(true);
            yield return new WaitForSeconds(delay);
            critFlash.SetActive(false);
            yield return new WaitForSeconds(delay);
        }
        isFlashing = false;
       
    }
}
