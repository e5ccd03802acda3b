/*
 * Moves the sword between hand and belt by reparenting it, and plays the same optional clip
 * through the main camera's AudioSource each time.
 */
using UnityEngine;

public class AlasterDrawSword : MonoBehaviour
{
    public Transform sword, hand, belt;
    public AudioClip sfx;
    public void Draw()
    {
        // Assigning parent keeps the sword's world pose, so it does not snap to the hand here.
        sword.parent = hand;
        if (sfx)
            Camera.main.GetComponent<AudioSource>().PlayOneShot(sfx);
    }
    public void Sheathe()
    {
        sword.parent = belt;
        if (sfx)
            Camera.main.GetComponent<AudioSource>().PlayOneShot(sfx);
    }
}
