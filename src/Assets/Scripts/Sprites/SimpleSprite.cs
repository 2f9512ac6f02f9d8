/*
 * Base for the sprite components: Awake runs Setup to find the SpriteRenderer, and each enable
 * runs Begin, which registers the sprite with SpriteManager until the next disable unregisters it.
 * The subclasses shown override Setup and Begin and call the base versions.
 */
using UnityEngine;


namespace Lorlara.Sprites
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SimpleSprite : MonoBehaviour
    {
        protected SpriteType type;
        public SpriteType SpriteType { get { return type; } }
        protected SpriteRenderer baseLayer;

        private void Awake()
        {
            Setup();
        }
        private void OnEnable()
        {
            // Setup disables the component when no renderer is found, and this check keeps such a
            // sprite from registering.
            if (enabled)
            {
                Begin();
            }
        }
        protected virtual void Setup()
        {
            baseLayer = GetComponent<SpriteRenderer>();
            if (!baseLayer)
            {
                Debug.LogError("Base Layer not found.");
                enabled = false;
            }
        }
        protected virtual void Begin()
        {
            // A sprite enabled before the manager's Awake is not registered until it is enabled
            // again.
            if (SpriteManager.Instance != null)
            {
                SpriteManager.Instance.Register(this);
            }
        }
        private void OnDisable()
        {
            if (SpriteManager.Instance != null)
            {
                SpriteManager.Instance.UnRegister(this);
            }
        }

     }
}
