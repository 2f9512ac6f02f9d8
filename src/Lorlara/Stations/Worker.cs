/*
 * Drives one character's work at a station, along with its on-screen feedback. Update turns the
 * Wps speed into whole taps over frames and passes them to Station.AutoProgressWork, the same call
 * TimeSimulation uses for time away; StartWork and FinishWork turn this on and off. Speed and
 * quality are base values plus boosts, recalculated whenever either changes. The progress bar and
 * speech bubble are created on demand. The bar's callbacks can skip work with buttons or an ad,
 * open this worker's character page, or check whether that character can level up.
 */
using System.Collections;
using UnityEngine;
using Lorlara.Alerts;
using Lorlara.Sprites;
using Lorlara.UI;

namespace Lorlara
{
    public class Worker : MonoBehaviour
    {
        [SerializeField] private AdvancedSprite sprite;

        private Station station;
        private TaskProgressBar progressBar;
        private SpeechBubble speechBubble;
        /// <summary>
        /// Holds the running timed animation so that a new timed call can stop it.
        /// </summary>
        private Coroutine timedAnimation;

        private float baseWps;
        private float baseQuality;
        private float speedBoost;
        private float qualityBoost;

        private bool working;
        /// <summary>
        /// The fraction of a tap carried over between frames.
        /// </summary>
        private float workDone;

        public AdvancedSprite Sprite
        {
            get { return sprite; }
        }

        public TaskProgressBar ProgressBar
        {
            get
            {
                if (progressBar == null)
                {
                    CreateProgressBar();
                }
                return progressBar;
            }
        }

        /// <summary>
        /// Base speed plus speed boost, in taps per second, as both Update and TimeSimulation use
        /// it.
        /// </summary>
        public float Wps { get; private set; }

        public float QualityModifer { get; private set; }

        /// <summary>
        /// The bubble is instantiated under this worker the first time it is used.
        /// </summary>
        private SpeechBubble Bubble
        {
            get
            {
                if (speechBubble == null)
                {
                    GameObject bubble = Instantiate(GameManager.Instance.SpeechBubble, transform);
                    bubble.SetActive(true);
                    speechBubble = bubble.GetComponent<SpeechBubble>();
                }
                return speechBubble;
            }
        }

        private void Start()
        {
            if (progressBar == null)
            {
                CreateProgressBar();
            }
        }

        private void CreateProgressBar()
        {
            GameObject bar = Instantiate(GameManager.Instance.ProgressBar, transform);
            bar.SetActive(true);
            progressBar = bar.GetComponent<TaskProgressBar>();
            progressBar.AssignCallback(SkipWithButtons, SkipWithAd, OpenCharacter, CanLevelUp);
        }

        private void Update()
        {
            if (!working || station == null || Wps <= 0)
            {
                return;
            }

            // For example, Wps 2.5 over a 0.5-second frame adds 1.25, so one tap is sent and 0.25
            // carries into the next frame.
            workDone += Wps * Time.deltaTime;
            if (workDone >= 1f)
            {
                int amount = (int)workDone;
                workDone -= amount;
                station.AutoProgressWork(amount);
            }
        }

        public void AssignStation(Station newStation)
        {
            station = newStation;
        }

        /// <summary>
        /// Sets base speed and base quality from the level's values; existing boosts stay and are
        /// added back in RecalculateStats.
        /// </summary>
        public void UpdateWorkStats(float wps, float priceIncrease, int level)
        {
            baseWps = wps;
            baseQuality = priceIncrease;
            ProgressBar.SetLevel(level);
            RecalculateStats();
        }

        public void UpdateBoostAmounts(float wps, float speedBoost, float qualityBoost)
        {
            // This also overwrites base speed, so the caller must pass the current base value
            // along with the boosts.
            baseWps = wps;
            this.speedBoost = speedBoost;
            this.qualityBoost = qualityBoost;
            RecalculateStats();
        }

        private void RecalculateStats()
        {
            Wps = baseWps + speedBoost;
            QualityModifer = baseQuality + qualityBoost;
        }

        public void StartWork()
        {
            working = true;
            // Reset so that no leftover fraction from a previous job counts toward this one.
            workDone = 0;
        }

        public void FinishWork()
        {
            working = false;
            workDone = 0;
            sprite.ChangeState(SpriteState.Normal);
        }

        public void HoldItem()
        {
            sprite.ChangeState(SpriteState.Default);
            sprite.PlayBounceEffect();
        }

        public void Tapped()
        {
            sprite.PlayBounceEffect();
            ProgressBar.Tapped();
        }

        public void Talk(Sprite hudIcon, Sprite itemIcon, bool cantContinue = false)
        {
            Bubble.StartSpeechBubble(hudIcon, itemIcon, cantContinue ? GameManager.Instance.CantContinueHudIcon : null);
        }

        public void StopTalking()
        {
            Bubble.StopSpeechBubble();
        }

        public void SetProgress(int current, int needed)
        {
            // Passes the current Wps along with the progress values.
            ProgressBar.SetProgress(current, needed, Wps);
        }

        public void PlayWorkAnimation(bool play)
        {
            sprite.ChangeState(play ? SpriteState.InUse : SpriteState.Normal);
        }

        public void PlayWorkAnimationForTime(float seconds)
        {
            // Stopping the previous run means the latest call's duration decides when the
            // animation ends.
            if (timedAnimation != null)
            {
                StopCoroutine(timedAnimation);
            }
            timedAnimation = StartCoroutine(WorkAnimationForTime(seconds));
        }

        private IEnumerator WorkAnimationForTime(float seconds)
        {
            PlayWorkAnimation(true);
            yield return new WaitForSeconds(seconds);
            PlayWorkAnimation(false);
            timedAnimation = null;
        }

        private Character GetCharacter()
        {
            foreach (Character character in GameManager.Instance.CharacterTab.characters)
            {
                // Characters are matched by reference; the result is null when no character in the
                // tab has this worker as its instance.
                if (character.charcterInstane == this)
                {
                    return character;
                }
            }
            return null;
        }

        private bool CanLevelUp()
        {
            Character character = GetCharacter();
            // Returns false when this worker has no character.
            return character != null && character.CanLevelUp() && GameManager.Instance.HasCoins(character.LevelUpCost);
        }

        private void OpenCharacter()
        {
            Character character = GetCharacter();
            if (character == null)
            {
                return;
            }

            UserInterface ui = GameManager.Instance.GetUserInterface();
            ui.OpenCharacters();
            ui.charTab.LoadCharacter(character);
        }

        private bool CanSkip()
        {
            // Skipping requires an active job with taps still to do.
            return PlayerProgression.instance.AllowSkipping && station != null && working && station.GetCurrentTaps() < station.GetTargetTaps();
        }

        private void SkipWithButtons()
        {
            // SpendButtons is evaluated last, so buttons are spent only when a skip can actually
            // happen.
            if (CanSkip() && GameManager.Instance.SpendButtons(ProgressBar.ButtonsNeededToSkipWork))
            {
                station.ForceCompleteWork();
            }
        }

        private void SkipWithAd()
        {
            if (CanSkip())
            {
                // The design is captured so the ad reward completes only the job it was watched
                // for; if the station has moved on by then, nothing is completed.
                ActiveDesign design = station.CurrentDesign;
                AdMobAdManager.Instance.PlayRewardedVideoAd(delegate
                {
                    if (station.CurrentDesign == design)
                    {
                        station.ForceCompleteWork();
                    }
                });
            }
        }
    }
}
