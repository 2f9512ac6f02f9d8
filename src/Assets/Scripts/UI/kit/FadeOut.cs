/*
 * Tints an image with fadeOutColor as soon as FadeOut is called, then restores the colour it had
 * at Awake after fadeTime seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeOutOnPress : MonoBehaviour
{
    Image img;
    Coroutine fadeRoutine;

    [SerializeField] Color fadeOutColor;
    Color originalColor;

    [SerializeField] float fadeTime = 2;

    private void Awake()
    {
        img = GetComponent<Image>();
        originalColor = img.color;
    }

    public void FadeOut ()
    {
        if(fadeRoutine != null)
        Lorlara.GameManager.Instance.StopCoroutine(fadeRoutine);

        // Restarting restarts the wait; running on GameManager lets the colour be restored even if
        // this object is disabled.
        fadeRoutine = Lorlara.GameManager.Instance.StartCoroutine(Fade(fadeTime));
    }

    IEnumerator Fade (float fadeTime)
    {
        //Set the new color
        img.color = fadeOutColor;

        yield return new WaitForSeconds(fadeTime);

        //Reset to the old color
        img.color = originalColor;
    }
}
