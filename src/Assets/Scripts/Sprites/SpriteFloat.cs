/*
 * Bobs an object back and forth along a diagonal once StartMove is called, or from Start when
 * forceMove is set.
 */
using UnityEngine;


namespace Lorlara.Sprites
{
    public class SpriteFloat : MonoBehaviour
    {
        bool move;
        [SerializeField]
        bool forceMove;
        [SerializeField]
        float amount = .3f;
        [SerializeField]
        float speed = 1f;
        Vector2 offset = new Vector2();
        Vector2 position = new Vector2();

        private void Start()
        {
            if (forceMove)
            {
                StartMove();
            }
        }

        public void StartMove()
        {
            offset = Vector3.zero;
            move = true;
        }
        private void Update()
        {
            if (!move)
                return;

            // offset is zero after StartMove, so the object swings around its parent's origin
            // rather than its starting point, and z becomes 0.
            position = offset;
            // The same sine goes on both axes with opposite signs, so the object moves along the
            // line x = -y. amount is the amplitude, and one cycle takes 2 / speed seconds, e.g. 2
            // seconds at speed 1. Time.fixedTime changes only once per physics step.
            position.y += Mathf.Sin(Time.fixedTime * Mathf.PI * speed) * amount;
            position.x -= Mathf.Sin(Time.fixedTime * Mathf.PI * speed) * amount;
            transform.localPosition = position;
        }
    }
}
