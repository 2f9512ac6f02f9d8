/*
 * Flashes a Text from white to red and back, each way taking one second; lerpedColor is
 * overwritten every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextColLerp : MonoBehaviour
{
    Text text;

    public Color lerpedColor = Color.white;

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        lerpedColor = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time, 1));

        text.color = lerpedColor;
    }
}
