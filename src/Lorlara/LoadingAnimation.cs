/*
 * Bobs the object up and down around its starting local position along a sine wave of 7.4 units.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    Vector2 startPos;

    private void Awake()
    {
        startPos = transform.localPosition;
    }

    private void Update()
    {
        Vector2 position = startPos;

        position.y += Mathf.Sin(Time.time * 3) * 7.4f;

        transform.localPosition = position;
    }
}
