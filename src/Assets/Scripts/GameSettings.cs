/*
 * Holds tunable values for new games, currency display, data references and timings as a
 * ScriptableObject asset. GameScene loads the asset named GameSettings and sets it on GameManager.
 */
using UnityEngine;

namespace Lorlara
{
    public class GameSettings : ScriptableObject
    {
        [Header("New Game")]
        public long StartingCoins;
        public int StartingButtons;
        public int StartingWool;
        public bool SkipStartingTutorial;
        public bool SkipFineWoolTutorial;

        [Header("Currency")]
        public float CoinLoadTime;
        public Color DefualtCoinTextColour;
        public Color PositiveCoinTextColour;
        public Color NegativeCoinTextColour;
        public long CoinsPerButton;

        [Header("Data")]
        public Ranges Ranges;
        public Designs Designs;
        public Levels Levels;
        public int DesignsPerLevel;

        [Header("Timing")]
        public float ItemThrowTime;
        public float StationFreeCheckDelay;
        public float StationAnimationPlayTime;
        public float GrandpaYieldBetweenWork;
        public float CharacterTapCooldown;
        public float SpeechBubbleAnimateSpeed;
        public float ProgressSliderProgressSpeed;
        public float CameraAutoMoveSpeed;
    }
}
