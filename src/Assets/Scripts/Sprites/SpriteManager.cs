/*
 * Scene-wide registry of enabled SimpleSprite components, reached through the static Instance set
 * in Awake. Sprites add and remove themselves as they are enabled and disabled. ChangeSpriteState
 * walks the list to switch the state of every sprite of a given type, or just the first one.
 * Update binds F1 and F2 to switching SpinningWall sprites between InUse and Default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara.Sprites
{
    public class SpriteManager : MonoBehaviour
    {
        public static SpriteManager Instance { get; private set; }
        List<SimpleSprite> sprites = new List<SimpleSprite>();

        private void Awake()
        {
            // The most recent manager to wake becomes the instance.
            Instance = this;
        }
        public void Register(SimpleSprite sprite)
        {
            if (sprite != null)
            {
                // There is no duplicate check here; SimpleSprite pairs each register with an
                // unregister on disable, and Remove takes out one entry.
                sprites.Add(sprite);
            }
        }
        public void UnRegister(SimpleSprite sprite)
        {
            if (sprites.Contains(sprite))
            {
                sprites.Remove(sprite);
            }
        }
        public void ShowSprite(SpriteType type, bool allInstances = true)
        {
        }
        public void HideSprite(SpriteType type, bool allInstances = true)
        {
        }
        public void LayerSprite(SpriteType type, Sprite sprite)
        {
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                ChangeSpriteState(SpriteType.SpinningWall, SpriteState.InUse);
            }
            if (Input.GetKeyDown(KeyCode.F2))
            {
                ChangeSpriteState(SpriteType.SpinningWall, SpriteState.Default);
            }
        }

        /// <summary>
        /// A matching sprite that is not an AdvancedSprite only logs an error. With allInstances
        /// false the method returns after the first sprite of that type, even when the cast failed.
        /// </summary>
        public void ChangeSpriteState(SpriteType type, SpriteState state, bool allInstances = true)
        {
            for (int a = 0; a < sprites.Count; a++)
            {
                if (type == sprites[a].SpriteType)
                {
                    AdvancedSprite advanced = sprites[a] as AdvancedSprite;
                    if (advanced != null)
                    {
                        Debug.Log(string.Format("Updating sprite {0} to state {1}.", type, state));
                        advanced.ChangeState(state);
                    }
                    else
                    {
                        Debug.LogError(string.Format("Can't cast sprite {0} (type: {1}) to Advanced Sprite.", sprites[a].gameObject.name, type));
                    }

                    if (!allInstances)
                    {
                        return;
                    }
                }
            }
        }
    }
}
