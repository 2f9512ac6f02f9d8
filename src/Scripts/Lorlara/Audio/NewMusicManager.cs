/*
 * Plays musicClips in order on this object's AudioSource, starting in Start. Each clip schedules
 * the next through Invoke after its own length, wrapping back to the first.
 */
using UnityEngine;

public class NewMusicManager : MonoBehaviour
{
    [SerializeField]
    AudioClip[] musicClips;

    AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        PlayNextClip();
    }

    int clipIndex;
    void PlayNextClip()
    {
        audioSource.Stop();
        audioSource.clip = musicClips[clipIndex];
        audioSource.Play();
        // The delay uses the clip just started, before clipIndex advances to the next one.
        Invoke("PlayNextClip", musicClips[clipIndex].length);
        clipIndex++;
        if (clipIndex >= musicClips.Length)
        {
            clipIndex = 0;
        }
    }
}
