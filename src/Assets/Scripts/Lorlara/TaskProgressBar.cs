/*
 * Shows a task's progress bar and animates a fill fraction toward full at the rate implied by work
 * per second. The bar displays either the remaining time or a "cur/max" count, and it hides once
 * the reported current work reaches the maximum. SetProgress supplies the numbers, and each Update
 * derives TimeLeft, the fill and the skip cost from the animated fraction. AssignCallback wires
 * the skip buttons and the level-icon callbacks, and it must run before the first Update, because
 * Update invokes canLevelUp every frame. The static showSkips flag, read by every bar, shows or
 * hides the level and skip roots.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorlara
{
    public class TaskProgressBar : MonoBehaviour
    {
        [SerializeField]
        GameObject bar;
        [SerializeField]
        Image fill;
        [SerializeField]
        float hideLvlIconTime = 2.0f;
        [SerializeField]
        GameObject levelRoot;
        [SerializeField]
        GameObject skipRoot;

        public Text levelDisplay;

        public Image arrow;

        /// <summary>
        /// curFill and maxFill are the work values last passed to SetProgress. moveSpeed is read
        /// from the game settings in Awake.
        /// </summary>
        float curFill, maxFill, moveSpeed;
        bool progressing, allowSkip = true;

        [SerializeField]
        Text progressBarText;

        [SerializeField]
        Toggle toggle;

        [SerializeField]
        GameObject skipWithVideoAdButton;

        [SerializeField]
        Text buttonsCostText;

        [SerializeField]
        UnityEngine.UI.Button levelIconButton;

        [SerializeField]
        UnityEngine.UI.Button displaySkipOptionsButton;

        [SerializeField]
        UnityEngine.UI.Button skipWithAdButton;

        [SerializeField]
        UnityEngine.UI.Button skipWithButtonsButton;

        int currentLevelDisplayed = -1;
        /// <summary>
        /// Animated fill fraction from 0 to 1. It drives the fill image and TimeLeft, and Update
        /// advances it.
        /// </summary>
        float progressBarRange;

        /// <summary>
        /// Seconds a full bar takes at the current rate, maxFill / workPerSec. For example, 120
        /// work at 4 per second gives 30.
        /// </summary>
        float timeToFill;

        float workPerSec;

        /// <summary>
        /// Whole seconds remaining, recomputed each progressing frame. For example, with timeToFill
        /// 30 and a fraction of 0.2, Lerp gives 24.
        /// </summary>
        public float TimeLeft { get; private set; }

        Color greenColor;

        /// <summary>
        /// Starts equal to the default of showSkips, so ShowSkips runs only after some code changes
        /// the static flag.
        /// </summary>
        bool showSkipLastFrame = true;

        /// <summary>
        /// Static, so setting it affects every bar instance on its next Update.
        /// </summary>
        public static bool showSkips = true;

        /// <summary>
        /// Converts TimeLeft into a button cost through GameManager. Update writes the result into
        /// buttonsCostText each progressing frame.
        /// </summary>
        public int ButtonsNeededToSkipWork
        {
            get
            {
                return GameManager.Instance.TimeToButtons(TimeLeft);
            }
        }

        UnityAction onSkipWithButtons;
        UnityAction onSkipWithAd;
        UnityAction onLevelIconTapped;
        System.Func<bool> canLevelUp;

        WaitForSeconds removeTimer;

        public void SetLevelPos(Vector3 newPos)
        {

        }
        void ShowSkips(bool show)
        {
            levelRoot.SetActive(show);
            skipRoot.SetActive(show);
        }

        public void ShowLevelIcon()
        {
            levelRoot.SetActive(true);
        }

        /// <summary>
        /// Caches the colour of the icon's second child so that ShowLevelIcon(true) can restore it
        /// later. The icon therefore needs an Image at child index 1.
        /// </summary>
        void Awake()
        {
            levelIconButton.onClick.AddListener(LevelIconTapped);
            displaySkipOptionsButton.onClick.AddListener(Toggle);

            moveSpeed = GameManager.Instance.Settings.ProgressSliderProgressSpeed;
            bar.SetActive(false);
            fill.fillAmount = 0;
            greenColor = levelIconButton.transform.GetChild(1).GetComponent<Image>().color;
        }

        private void OnEnable()
        {
            // The video-ad skip appears only when an ad can play and more than 30 seconds are
            // left. It uses TimeLeft from the last Update.
            skipWithVideoAdButton.SetActive(AdMobAdManager.Instance.CanPlayVideoAd() && TimeLeft > 30f);
        }

        void Start()
        {
            removeTimer = new WaitForSeconds(GameManager.Instance.Settings.ProgressSliderProgressSpeed * 5);
        }

        public void SetLevel(int level)
        {
            if (currentLevelDisplayed != level)
            {
                levelDisplay.text = level.ToString();
            }
        }

        public void ChangeArrowState(bool newState)
        {
            arrow.enabled = newState;
        }

        Coroutine tappedCoroutine;

        /// <summary>
        /// Runs the dimming coroutine on GameManager, so StopAllCoroutines in SetProgress does not
        /// cancel it. Stopping any earlier run restarts the hideLvlIconTime countdown on each tap.
        /// </summary>
        public void Tapped()
        {
            if (tappedCoroutine != null)
            {
                GameManager.Instance.StopCoroutine(tappedCoroutine);
            }
            tappedCoroutine = GameManager.Instance.StartCoroutine(HideLvlIcon());
        }

        IEnumerator HideLvlIcon()
        {
            ShowLevelIcon(false);
            yield return new WaitForSeconds(hideLvlIconTime);
            ShowLevelIcon(true);
        }

        /// <summary>
        /// Each call restarts the animation from the reported fraction cur/max. If wps is 0, the
        /// text shows "cur/max" instead of a time.
        /// </summary>
        public void SetProgress(float cur, float max, float wps)
        {
            if (!progressing)
            {
                curFill = 0;
            }
            progressing = true;

            // Stops only coroutines started on this component; the icon-dimming coroutine runs on
            // GameManager.
            StopAllCoroutines();
            bar.gameObject.SetActive(true);
            curFill = cur;
            maxFill = max;
            workPerSec = wps;
            timeToFill = maxFill / wps;
            // The animated fraction jumps to the reported value when that value is ahead or when
            // allowSkip is set. For example, cur 30 and max 120 gives 0.25.
            if (curFill / maxFill > progressBarRange || allowSkip)
            {
                progressBarRange = curFill / maxFill;
            }
        }

        private void Update()
        {
            // Applies the static flag only on the frame it changes, rather than toggling objects
            // every frame.
            if (showSkips != showSkipLastFrame)
            {
                ShowSkips(showSkips);
            }
            showSkipLastFrame = showSkips;

            // The arrow follows the canLevelUp callback on every frame, even when no task is
            // progressing.
            ChangeArrowState(canLevelUp.Invoke());

            if (!progressing)
            {
                return;
            }

            TimeLeft = Mathf.Lerp(timeToFill, 0, progressBarRange);
            TimeLeft = Mathf.RoundToInt(TimeLeft);

            string displayString = NumberDisplay.GetTimeFormat(TimeLeft, true);

            // The time text needs a positive work rate; otherwise the raw counts are shown.
            progressBarText.text = workPerSec > 0 ? displayString : curFill + "/" + maxFill;

            fill.fillAmount = progressBarRange;

            // Adding deltaTime / timeToFill each frame makes the fraction reach 1 after timeToFill
            // seconds. For example, with 30 seconds at 60 frames per second, each frame adds about
            // 0.00056.
            if(progressBarRange < 1f)
            {
                progressBarRange += Time.deltaTime / timeToFill;
            }
            else
            {
                allowSkip = true;
            }

            // Completion depends on the reported values, not on the animated fraction, so the bar
            // closes on the first Update after SetProgress reports cur at or above max.
            if (curFill >= maxFill)
            {
                progressing = false;
                bar.gameObject.SetActive(false);
                ShowLevelIcon(true);
            }

            buttonsCostText.text = ButtonsNeededToSkipWork.ToString();
        }

        /// <summary>
        /// RemoveAllListeners before AddListener makes repeated calls replace the skip handlers
        /// rather than stack them.
        /// </summary>
        public void AssignCallback(UnityAction skipUsingButtons, UnityAction skipUsingAd, UnityAction levelIconTapped, System.Func<bool> canLevelUp)
        {
            onSkipWithButtons = skipUsingButtons;
            skipWithButtonsButton.onClick.RemoveAllListeners();
            skipWithButtonsButton.onClick.AddListener(onSkipWithButtons);


            onSkipWithAd = skipUsingAd;
            skipWithAdButton.onClick.RemoveAllListeners();
            skipWithAdButton.onClick.AddListener(onSkipWithAd);

            onLevelIconTapped = levelIconTapped;

            this.canLevelUp = canLevelUp;
        }

        /// <summary>
        /// false dims the icon, its text and its second-child image to 20% alpha and makes the
        /// button non-interactive. true restores white, black and the cached greenColor.
        /// </summary>
        public void ShowLevelIcon(bool show)
        {
            levelIconButton.GetComponent<Image>().color = show ? Color.white : new Color(1, 1, 1, 0.2f);
            levelIconButton.GetComponent<UnityEngine.UI.Button>().interactable = show;
            levelIconButton.transform.GetChild(0).GetComponent<Text>().color = show ? Color.black : new Color(0, 0, 0, 0.2f);
            levelIconButton.transform.GetChild(1).GetComponent<Image>().color = show ? greenColor : new Color(1, 1, 1, 0.2f);
        }

        public void LevelIconTapped()
        {
            onLevelIconTapped();
        }

        /// <summary>
        /// The displaySkipOptionsButton is wired to this method in Awake.
        /// </summary>
        public void Toggle()
        {
            toggle.ToggleState();
        }

        public void DisableAllToggles()
        {
            toggle.DisableOthers(false);
        }

        public void ShowBar(bool show)
        {
            bar.SetActive(show);
        }
    }
}
