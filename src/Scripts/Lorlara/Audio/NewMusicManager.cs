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

    int i;
    void PlayNextClip()
    {
        audioSource.Stop();
        audioSource.clip = musicClips[i];
        audioSource.Play();
        Invoke("PlayNextClip", musicClips[i].length);
        i++;
        if (i >= musicClips.Length)
        {
            i = 0;
        }
    }
}
