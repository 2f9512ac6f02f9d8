/*
 * Gives this object's AudioSource one clip, picked at random from clips in Awake, and plays it
 * after delay seconds each time the renderer comes into view. The play is subject to a percentage
 * roll, and the source stops when the renderer leaves view.
 */
using UnityEngine;

public class PlayWhileOnScreen : MonoBehaviour
{
    [SerializeField]
    AudioClip[] clips;

    [SerializeField]
    float chance = 100;

    [SerializeField]
    float delay;

    AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        source.clip = clips[Random.Range(0, clips.Length)];
    }

    void OnBecameInvisible()
    {
        source.Stop();
    }

    void OnBecameVisible()
    {

        Invoke("Play", delay);
    }

    void Play()
    {
        // The integer Random.Range gives 0 to 99, so the clip plays when the roll is at most
        // chance. A chance of 100 always plays, and a chance of 30 plays on 31 of 100 rolls.
        if(Random.Range(0,100) > chance)
        {
            return;
        }

        // Visibility is checked again because the delayed Invoke can fire after the object has
        // already left the screen.
        if (GetComponent<Renderer>().isVisible)
        {
            source.Play();
        }
    }
}
