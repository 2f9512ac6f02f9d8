/*
 * Makes an image loop between two colours, starting at lerpColor2 and reaching lerpColor after
 * time seconds, for a full cycle every 2 × time seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageColLerp : MonoBehaviour
{
    Image image;

    public Color lerpColor = Color.white;
    public Color lerpColor2 = new Color(0.9f, 0.1f, 0.2f, 1);
    public float time = 1;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        Color lerpedColor = Color.Lerp(lerpColor2, lerpColor, Mathf.PingPong(Time.time / time, 1));

        image.color = lerpedColor;
    }
}
