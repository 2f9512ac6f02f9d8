/*
 * Draws a coloured outline around a sprite by adding a child renderer that shows a shared outline
 * sprite. That child is enlarged by outlineSize and cut to the parent's silhouette with a
 * SpriteMask. Init builds the child once; OnEnable calls it when initOnEnable is set, and
 * EnableOutLine and SetSprite call it themselves, but ChangeOutlineSize needs Init to have run
 * already. CleanUp destroys the child and this component.
 */
using UnityEngine;

namespace Lorlara
{
    public class SpriteOutline : MonoBehaviour
    {
        public float outlineSize = 0.1f;
        public Color outlineColour = Color.cyan;

        /// <summary>
        /// Loaded from Resources once and then shared by every outline.
        /// </summary>
        static Sprite outlineTexture;
        SpriteRenderer sprite, outLineSprite;
        Vector3 startingScale;
        SpriteMask mask;
        bool init;

        [SerializeField]
        bool initOnEnable;

        private void OnEnable()
        {
            if (initOnEnable && !init)
            {
                Init();
            }
        }

        public void Init()
        {
            if (init)
            {
                return;
            }
            // Set before any other work, so every later call returns at once.
            init = true;
            startingScale = transform.localScale;
            sprite = GetComponent<SpriteRenderer>();
            outLineSprite = new GameObject("Outline").AddComponent<SpriteRenderer>();
            outLineSprite.transform.parent = transform;
            // The scale is 1 + outlineSize, so 0.1 gives 1.1 and the mask copy of the sprite comes
            // out 10% larger than the original.
            float startingScaleValue = (1 + outlineSize);
            outLineSprite.transform.localScale = new Vector3(startingScaleValue, startingScaleValue, startingScaleValue);
            outLineSprite.transform.localPosition = Vector3.zero;
            if (outlineTexture == null)
            {
                outlineTexture = Resources.Load<Sprite>("Outline");
            }
            outLineSprite.sprite = outlineTexture;
            outLineSprite.color = outlineColour;
            // The outline draws only inside the enlarged mask and one sorting order below the
            // parent, so the parent covers the middle and only the enlarged rim shows.
            outLineSprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            outLineSprite.sortingOrder = sprite.sortingOrder - 1;
            mask = outLineSprite.gameObject.AddComponent<SpriteMask>();
            mask.sprite = sprite.sprite;
            mask.alphaCutoff = 0.5f;

            ChangeOutlineSize(outlineSize);
        }

        /// <summary>
        /// Needs Init first, since outLineSprite is null until then; a newSize of 0.25 gives a
        /// scale of 1.25.
        /// </summary>
        public void ChangeOutlineSize(float newSize)
        {
            outLineSprite.transform.localScale = (new Vector3(1, 1, 1) * (1 + newSize));
        }
        public void EnableOutLine(bool enable = true)
        {
            Init();
            outLineSprite.gameObject.SetActive(enable);
        }
        /// <summary>
        /// Changes only the mask shape, not the parent's own sprite; call it when the parent's
        /// sprite changes so the outline follows.
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            Init();
            mask.sprite = sprite;
        }
        public void CleanUp()
        {
            Destroy(outLineSprite.gameObject);
            Destroy(this);
        }
    }

}
