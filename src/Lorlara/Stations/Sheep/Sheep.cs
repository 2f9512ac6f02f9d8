/*
 * Runs one sheep's grow-and-shear cycle. Start creates the progress bar and begins growing, using
 * the grow time and level that SheepManager reads for this wool type. Update adds frame time until
 * it reaches the grow time, then marks the sheep grown. Tapping a grown sheep, when shearing is
 * allowed, adds wool and starts the next cycle. The progress bar's callbacks let the player skip
 * growth with buttons or an ad, open the shop, or check whether the next level is affordable.
 */
using UnityEngine;
using Lorlara.Sprites;
using Lorlara.UI;

namespace Lorlara.Characters
{
    public class Sheep : MonoBehaviour, IInteractable
    {
        [SerializeField] private WoolType woolType;
        [SerializeField] private AdvancedSprite sprite;

        private TaskProgressBar progressBar;

        private float growTime;
        private float timeGrown;
        private bool grown;

        public AdvancedSprite Sprite
        {
            get { return sprite; }
        }

        /// <summary>
        /// The bar is created on first access, so SheepManager can call SetLevel on a sheep it has
        /// just activated, before that sheep's Start has run.
        /// </summary>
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

        private void Start()
        {
            if (progressBar == null)
            {
                CreateProgressBar();
            }
            StartGrowing();
        }

        private void CreateProgressBar()
        {
            GameObject bar = Instantiate(GameManager.Instance.ProgressBar, transform);
            bar.SetActive(true);
            progressBar = bar.GetComponent<TaskProgressBar>();
            progressBar.AssignCallback(SkipWithButtons, SkipWithAd, OpenShop, CanLevelUp);
        }

        private void Update()
        {
            if (grown)
            {
                return;
            }

            timeGrown += Time.deltaTime;
            // A grow time of 0, as when the level has no data row, finishes on the first Update.
            if (timeGrown >= growTime)
            {
                FinishGrowing();
            }
        }

        private void StartGrowing()
        {
            grown = false;
            timeGrown = 0;
            // This is read at the start of each cycle, so an upgrade bought mid-cycle changes the
            // grow time only from the next shear onward.
            growTime = SheepManager.instance.GetGrowTime(woolType);
            sprite.ChangeState(SpriteState.Normal);
            ProgressBar.SetLevel(SheepManager.instance.GetSheepLevel(woolType));
            ProgressBar.SetProgress(0, growTime, 1);
        }

        private void FinishGrowing()
        {
            grown = true;
            // Snapping to the full time leaves the bar full after a mid-cycle InstaGrow.
            timeGrown = growTime;
            ProgressBar.SetProgress(growTime, growTime, 1);
            sprite.ChangeState(SpriteState.Default);
        }

        public void InstaGrow()
        {
            if (!grown)
            {
                FinishGrowing();
            }
        }

        public void Interact()
        {
            if (!PlayerProgression.instance.AllowingSheeringOfSheep)
            {
                return;
            }

            // The bounce plays for ungrown sheep too, giving feedback even when no wool is given.
            sprite.PlayBounceEffect();

            if (!grown)
            {
                return;
            }

            GameManager.Instance.AddWool(woolType, SheepManager.instance.GetWoolPerShear(woolType));
            AudioManager.instance.PlaySound(FxClips.Sheep_Bleat);
            StartGrowing();
        }

        private bool CanLevelUp()
        {
            return SheepManager.instance.CanAffordNextLevel(woolType);
        }

        private void OpenShop()
        {
            UserInterface ui = GameManager.Instance.GetUserInterface();
            ui.OpenShop();
            ui.GetShop().ChangeTab(1);
        }

        private void SkipWithButtons()
        {
            // SpendButtons is evaluated last, so no buttons are taken when the sheep has already
            // grown or skipping is off.
            if (!grown && PlayerProgression.instance.AllowSkipping && GameManager.Instance.SpendButtons(ProgressBar.ButtonsNeededToSkipWork))
            {
                InstaGrow();
            }
        }

        private void SkipWithAd()
        {
            if (!grown && PlayerProgression.instance.AllowSkipping)
            {
                // InstaGrow checks grown again, so a reward that arrives after the sheep has
                // finished on its own does nothing more.
                AdMobAdManager.Instance.PlayRewardedVideoAd(InstaGrow);
            }
        }
    }
}
