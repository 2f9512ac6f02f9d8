/*
 * Shows one randomly chosen sprite from images when the object wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomImage : MonoBehaviour
{
    [SerializeField] Sprite[] images;

    private void Awake()
    {
        GetComponent<Image>().sprite = images[UnityEngine.Random.Range(0, images.Length)];
    }
}
