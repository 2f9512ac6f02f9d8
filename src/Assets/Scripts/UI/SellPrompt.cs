using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara.UI
{
    /// <summary>
    /// Shows up to display.maxStackSize sprites scattered like a pile.
    /// </summary>
    public class SellPrompt : MonoBehaviour
    {
        public GameObject root;
        public Display display;

        public float offset, rot;
        public Transform spriteRoot;

        public float scaleFactor = 0.7f;

        List<SpriteRenderer> sprites = new List<SpriteRenderer>();

        /// <summary>
        /// Enables the prompt and sets the images shown by the prompt using the array provided.
        /// </summary>
        /// <param name="newSprites">The new images to apply to the prompt.</param>
        public void EnablePrompt(Sprite[] newSprites)
        {
            // During the tutorial nothing changes, including any prompt already showing.
            if (GameManager.Instance.InTutorial)
            {
                return;
            }

            //Ensure we aren't looking at a new "image collection".
            DisablePrompt();

            //Create a loop to ensure we are only adding the 
            for (int i = 0; i < newSprites.Length; i++)
            {
                // If there are more sprites than pooled renderers, the method returns here, before
                // the shuffle and before the root is shown.
                if (i >= sprites.Count)
                    return;

                sprites[i].sprite = newSprites[i];
                sprites[i].enabled = true;
            }

            // Only the renderers just filled get scattered.
            ShuffleObject(newSprites.Length);

            root.SetActive(true);
        }

        /// <summary>
        /// Turns off the prompt and sets the images used by the prompt to empty.
        /// </summary>
        public void DisablePrompt()
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].sprite = null;
                sprites[i].enabled = false;
            }

            root.SetActive(false);
        }

        #region Sprite Management
        private void Awake()
        {
            //Add sprite objects until we have the max number of items we can show.
            for (int i = 0; i < display.maxStackSize; i++)
            {
                // The pool size is fixed from display.maxStackSize at Awake time.
                AddSprite(i);
            }
        }

        /// <summary>
        /// Adds a spriterenderer to the existing collection.
        /// </summary>
        void AddSprite(int i)
        {
            //Create a spigh game object
            GameObject go = new GameObject("Shop Sprite");
            // Assigning parent keeps the world position, so the local scale is set explicitly
            // next.
            go.transform.parent = spriteRoot;
            //Enforce the scale.
            go.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

            //Add the sprite component to the gameObject.
            SpriteRenderer rend = go.AddComponent<SpriteRenderer>();
            //Add the sprite to the stored list so we can enabled it on demand.
            sprites.Add(rend);
            //Add this sprite to the UI sorting layer.
            rend.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            // The sprites draw only inside a SpriteMask, on the "UI" sorting layer, which must
            // exist.
            rend.sortingLayerName = "UI";
            rend.enabled = false;
        }

        /// <summary>
        /// Adjusts the enabled objects transform to make them emulate a "stack" effect.
        /// </summary>
        /// <param name="count">The amount of objects to adjust.</param>
        void ShuffleObject(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each sprite lands within ±offset of the centre on x and y. Its z rotation is set
                // in world space, within ±rot degrees.
                sprites[i].transform.localPosition = Vector3.zero + new Vector3(Random.Range(-offset, offset), Random.Range(-offset, offset), 0);
                sprites[i].transform.eulerAngles = new Vector3(0, 0, Random.Range(-rot, rot));
            }
        }
        #endregion
    }
}
