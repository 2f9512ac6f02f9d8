/*
 * Bobs a UI element up and down around the local position it had at Start. The peak offset is
 * amount; a speed of 1 gives sin(π·t), which completes one up-and-down cycle every 2 seconds.
 */
using UnityEngine;

namespace Lorlara.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class UIFloat : MonoBehaviour
    {
        RectTransform rect;

        [SerializeField]
        private float amount = 0.3f;

        [SerializeField]
        private float speed = 1;

        Vector3 offset = new Vector3(), position = new Vector3();

        bool move = true;

        public void Start()
        {
            rect = GetComponent<RectTransform>();
            offset = rect.localPosition;
            move = true;
        }

        void Update()
        {
            if (!move)
                return;

            position = offset;
            position.y += Mathf.Sin(Time.time * Mathf.PI * speed) * amount;

            rect.localPosition = position;
        }
    }
}
