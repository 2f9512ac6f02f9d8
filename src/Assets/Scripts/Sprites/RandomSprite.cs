/*
 * Picks one sprite at random from selection each time the object is enabled.
 */
using UnityEngine;


namespace Lorlara.Sprites
{
    public class RandomSprite : SimpleSprite
    {
        [SerializeField] Sprite[] selection;
        protected override void Begin()
        {
            base.Begin();
            // An empty selection leaves the renderer's current sprite in place.
            if (selection.Length == 0)
            {
                return;
            }
            // The int overload excludes the upper bound, so the index stays between 0 and Length -
            // 1.
            baseLayer.sprite = selection[Random.Range(0, selection.Length)];
        }
    }
}
