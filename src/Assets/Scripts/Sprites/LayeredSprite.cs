/*
 * Simple sprite that can draw a second, smaller sprite over its base one, using the SpriteRenderer
 * on its first child if there is one.
 */
using UnityEngine;

namespace Lorlara.Sprites {
    public class LayeredSprite : SimpleSprite {
        [SerializeField]
        float layerScale = 0.4f;
        [SerializeField]
        SpriteType spriteType;
        SpriteRenderer secondLayer;

        protected override void Setup() {
            base.Setup();
            // Replaces the inherited type with the serialized spriteType, which SpriteManager
            // matches on.
            type = spriteType;
            // check for second layer
            if (transform.childCount > 0) {
                secondLayer = transform.GetChild(0).GetComponent<SpriteRenderer>();
                if (secondLayer) {
                    // One sorting order above the base, so the second layer draws on top.
                    secondLayer.sortingOrder = baseLayer.sortingOrder + 1;
                }
            }
        }
        protected override void Begin() {
            base.Begin();
            if (secondLayer) {
                secondLayer.transform.localScale = new Vector3(layerScale, layerScale, layerScale);
            }
        }
        public void SetSecondLayer(Sprite sprite = null) {
            if (!secondLayer) {
                return;
            }
            // A null sprite converts to false, so calling this with no argument hides the layer.
            secondLayer.enabled = sprite;
            secondLayer.sprite = sprite;
        }
    }
}
