using UnityEngine;

/// <summary>
/// Jitters the camera around its local position while shake, the remaining time, is above zero.
/// </summary>
public class CamShaker : MonoBehaviour {

    public static CamShaker instance;
    //Add this script to a camera.
    //Take camera's transform.
    public Transform camTransform;


    //Shake = How long camera shakes.
    public float shake;

    // Larger number means how intense the camera shakes.
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    //Originalpos = Original position of camera.
    Vector3 originalPos;

    private void Awake()
    {
        instance = this;

        //If camTransform is null, set it default to
        //current object's transform. AKA, camera
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }
    /// <summary>
    /// This is the rest position, and the camera is put back there when shake runs out.
    /// </summary>
    private void OnEnable()
    {
        //Sets starting position immediately when game starts.
        originalPos = camTransform.localPosition;
    }

    void LateUpdate()
    {
        if (shake > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            // decreaseFactor scales the countdown. At 2, a 1 s shake lasts half a second.
            shake -= Time.deltaTime * decreaseFactor;
            if (shake <= 0f)
            {
                camTransform.localPosition = originalPos;
            }

            if (shakeAmount > 0)
            {
                // Intensity fades by 0.3 per second, so 0.7 drops to about 0.4 after one second.
                shakeAmount -= Time.deltaTime*0.3f;
            }
            else
            {
                shakeAmount = 0f;
            }
        }
        //If shake's value is under 0, values are reset below.
        else
        {
            shake = 0f;
        }
    }

    public void Shake(float magnitude, float duration)
    {
        shake = 0.1f;
        shakeAmount = 0.2f;
    }

    public void ShakeWithParam(float magnitude, float duration)
    {
        // Replaces any shake already running.
        shake = duration;
        shakeAmount = magnitude;
    }

    public void EarthQuake(float magnitude, float duration)
    {
        // Adds to the remaining time, so back-to-back quakes lengthen one another.
        shake += duration;
        shakeAmount = magnitude;
    }
}
