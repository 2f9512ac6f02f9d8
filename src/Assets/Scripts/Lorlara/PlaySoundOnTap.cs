/*
 * Plays one configured effect clip through the shared AudioManager on each interaction, but only
 * when timeSinceTap exceeds coolDown; a play resets the timer.
 */
using UnityEngine;

public class PlaySoundOnTap : MonoBehaviour ,IInteractable
{
    [SerializeField]
    Lorlara.FxClips audioClip;

    TimeSince timeSinceTap;

    [SerializeField]
    float coolDown = 1.5f;

    void Awake()
    {
        timeSinceTap = 0;
    }

    public void Interact()
    {
        if (timeSinceTap > coolDown)
        {
            Lorlara.AudioManager.instance.PlaySound(audioClip);
            timeSinceTap = 0;
        }
    }
}
