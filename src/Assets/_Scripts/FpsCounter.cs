/*
 * Keeps one persistent counter that measures frames over each one-second window and draws the rate
 * near the top-right corner of the screen.
 */
using UnityEngine;
using System.Collections;

public class FpsCounter : MonoBehaviour
{
    public static FpsCounter instance;
    int FramesPerSec;
    string fps;
    float frequency = 1.0f;

    void Awake()
    {
        // Only the first instance survives scene loads; later ones destroy their object.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }

        StartCoroutine(FPS());
    }

    IEnumerator FPS()
    {
        for (; ; )
        {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Elapsed time is measured in real time; example: 58 frames over 0.97 s rounds to 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            fps = string.Format("FPS: {0}",
                 Mathf.RoundToInt(frameCount / timeSpan));
        }

    }

    void OnGUI()
    {
        GUI.Label(new Rect(Screen.width - 100, 10, 150, 100), fps);
    }

}
