/*
 * Serializable entry tying a SpriteState to the frames for the base layer and for the second
 * layer, read through get-only properties.
 */
using UnityEngine;


namespace Lorlara.Sprites
{
    [System.Serializable]
    public struct SpriteStage
    {
        [SerializeField]
        SpriteState state;
        public SpriteState State { get { return state; } }
        [SerializeField]
        Sprite[] baseLayerFrames;
        public Sprite[] BaseLayerFrames { get { return baseLayerFrames; } }
        [SerializeField]
        Sprite[] secondLayerFrames;
        public Sprite[] SecondLayerFrames { get { return secondLayerFrames; } }
    }
}
