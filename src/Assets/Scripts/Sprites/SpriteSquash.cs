/*
 * Pulses an object's scale with a sine wave around the scale it had at Awake.
 */
using UnityEngine;

namespace Lorlara.Sprites
{
    public class SpriteSquash : MonoBehaviour
    {
        [SerializeField]
        float amount = .5f;
        [SerializeField]
        float speed = 1f;
        Vector3 offset = new Vector2();
        Vector3 scale = new Vector2();

        private void Awake()
        {
            offset = transform.localScale;
        }

        private void Update()
        {

            scale = offset;
            // Height swings between the base height minus amount and plus amount, e.g. 0.5 to 1.5
            // for a base of 1. Width is set equal to height, so the base width is ignored, while z
            // keeps its base value.
            scale.y += Mathf.Sin(Time.fixedTime * Mathf.PI * speed) * amount;
            scale.x = scale.y;
            transform.localScale = scale;
        }
    }
}
