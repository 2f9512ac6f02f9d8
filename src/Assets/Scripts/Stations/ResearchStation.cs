/*
 * Station that turns queued designs into completed research. Interact handles a tap in priority
 * order: speed up work in progress, else pull the next job from the queue, else open the designer,
 * each with its own cooldown. When work finishes, FinishWork marks the design researched, updates
 * the designer, notifies the player and runs the ad, order and tutorial checks.
 */
using UnityEngine;
using UnityEngine.Events;
using Lorlara.FX;

namespace Lorlara 
{
    public class ResearchStation : Station
    {
        [SerializeField]
        AdCanvas adCavnas;

        float cooldownOnDesignerTap = 1;
        TimeSince lastDesignerTap;

        // Use this for initialization
        void Start()
        {
            // Caches the waits from the game settings once, at start.
            waitForThrow = new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
            waitForCheckDelay = new WaitForSeconds(GameManager.Instance.Settings.StationFreeCheckDelay);
            waitForAnim = new WaitForSeconds(GameManager.Instance.Settings.StationAnimationPlayTime);
            // Starts the designer-tap cooldown, so the designer cannot be opened during the first
            // second.
            lastDesignerTap = 0;
        }

        public override void Interact()
        {
            // A tap on active work counts only after CharacterTapCooldown has passed since the
            // last counted tap.
            if (working && timeSinceLastTap >= GameManager.Instance.Settings.CharacterTapCooldown)
            {

                TapWork();
                if (currentTaps < neededTaps)
                {
                    // The tap effect shows only while more taps are still needed.
                    FXPooling.CallFX(FXID.Tap, activeWorker.transform.position, null); 
                }
                timeSinceLastTap = 0;
                activeWorker.Tapped();
                AchievementManager.instance.UpdatedValues(AchievementValues.Taps, 1, true);
            }
            else if (IsIdle() && StationQueue(stationType).Count >= 1)
            {
                TakeWorkFromQueue(); 
            }
            else if(IsIdle() && lastDesignerTap > cooldownOnDesignerTap)
            {
                // The cooldown restarts even when opening the designer is not allowed.
                if (PlayerProgression.instance.AllowPressingOnMother)
                {
                    GameManager.Instance.OpenDesigner();
                }
                lastDesignerTap = 0;
            }
        }

        /// <summary>
        /// The base work finish runs first, and the research is recorded before the designer is
        /// refreshed.
        /// </summary>
        protected override void FinishWork(ActiveDesign design)
        {
            base.FinishWork(design);
            design.Design.CompleteResearch();
            GameManager.Instance.RefreshDesigner();

            // Clicking the notification opens the designer through the user interface.
            NotificationsManager.instance.CallNotification(design.Design.Icon, "Researched " + design.Design.Title).onClick.AddListener(delegate
            {
                GameManager.Instance.GetUserInterface().OpenDesigner();
            });

            if (tapPromptFx != null)
            {
                tapPromptFx.Stop(); tapPromptFx = null;
            }

            AudioManager.instance.PlaySound(FxClips.ResearchComplete, 0, 1, 1);
            design.Researched();
            // Restarts the designer cooldown, so a tap just after completion does not open the
            // designer.
            lastDesignerTap = 0;
            if (adCavnas)
            {
                adCavnas.CheckCondition(); 
            }
            Orders.instance.CheckIfCanTakeOrders();

            PlayerProgression.instance.CheckForFineWoolTutorial();
        }

        protected override void ShowTapNotification()
        {
            // Passes 3 seconds to the base class's InternalShowTapNotification coroutine.
            StartCoroutine(InternalShowTapNotification(3f));
        }
    }
}
