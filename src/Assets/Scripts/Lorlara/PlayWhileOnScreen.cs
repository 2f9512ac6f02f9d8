using UnityEngine;

public class PlayWhileOnScreen : MonoBehaviour
{
    [SerializeField]
    AudioClip[] clips;

    [SerializeField]
    float chance = 100;

    [SerializeField]
    float delay;

    AudioSource a;

    void Awake()
    {
        a = GetComponent<AudioSource>();
        a.clip = clips[Random.Range(0, clips.Length)];
    }

    void OnBecameInvisible()
    {
        a.Stop();
    }

    void OnBecameVisible()
    {

        Invoke("Play", delay);
    }

    void Play()
    {
        if(Random.Range(0,100) > chance)
        {
            return;
        }

        if (GetComponent<Renderer>().isVisible)
        {
            a.Play();
        }
    }
}
