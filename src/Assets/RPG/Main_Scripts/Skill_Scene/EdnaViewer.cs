/*
 * Plays the caster's effects on request: it shows and starts a flame, spawns a pyro storm prefab
 * at this object's position, and plays indexed sound clips.
 */
using UnityEngine;

public class EdnaViewer : MonoBehaviour
{
    public ParticleSystem flame;
    public GameObject pyroStorm;
    public AudioClip[] clips;

    private AudioSource m_audio;

    #region BUILT_IN_MEMBER

    void Start()
    {
        m_audio = gameObject.AddComponent<AudioSource>();
    }

    #endregion


    #region EXTERNAL

    public void Lit ()
    {
        if (flame)
        {
            flame.gameObject.SetActive(true);
            flame.Play();
        }
    }

    public void PyroStorm()
    {
        if (pyroStorm)
        {
            Instantiate(pyroStorm, transform.position, pyroStorm.transform.rotation);
        }
    }

    public void PlaySound (int index)
    {
        // Start must have run first, because m_audio is created there, and index must fall within
        // the clips array.
        m_audio.PlayOneShot(clips[index]);
    }

    #endregion
}
