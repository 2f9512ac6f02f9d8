/*
 * Spin station variant that is fed from GameManager's production queue instead of its own station
 * queue. A tap while working adds the tap boost. A tap while idle either starts the next
 * production item or, with nothing to start, can open the designer. After each finished item the
 * station pauses for GrandpaYieldBetweenWork seconds and ignores taps. It then pulls the next item
 * on its own through AutoInteract.
 */
using UnityEngine;
using Lorlara.UI;
using Lorlara.FX;
using System.Collections;

namespace Lorlara
{
    public class SpinStation : Station
    {
        /// <summary>
        /// Reset to 0 on each qualifying tap, so comparing it with cooldownOnDesignerTap measures
        /// one second from that tap.
        /// </summary>
        TimeSince lastDesignerTap;
        float cooldownOnDesignerTap = 1;

        WaitForSeconds grampsYield;
        /// <summary>
        /// True during the pause after a finished job; every Interact branch is skipped while it
        /// holds.
        /// </summary>
        bool yielding;

        void Start()
        {
            waitForThrow = new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
            waitForCheckDelay = new WaitForSeconds(GameManager.Instance.Settings.StationFreeCheckDelay);
            waitForAnim = new WaitForSeconds(GameManager.Instance.Settings.StationAnimationPlayTime);
            lastDesignerTap = 0;
            
            grampsYield = new WaitForSeconds(GameManager.Instance.Settings.GrandpaYieldBetweenWork);
        }

        public override void Interact()
        {
            // A tap while working adds the tap boost through TapWork, restarts both timers and
            // counts toward the Taps achievement.
            if (working && timeSinceLastTap >= GameManager.Instance.Settings.CharacterTapCooldown && !yielding)
            {
                TapWork();
                timeSinceLastTap = 0;
                lastDesignerTap = 0;

                activeWorker.Tapped();
                FXPooling.CallFX(FXID.Tap, activeWorker.transform.position);
                AchievementManager.instance.UpdatedValues(AchievementValues.Taps, 1, true);
            }
            else if (IsIdle() && GameManager.Instance.ProductionQueue.Count > 0 && !yielding)
            {
                 // Idle with items in the production queue: the tap starts the next item, and the
                 // tap-boost value is shown as a popup.
                 activeWorker.Tapped();
                TakeWorkFromQueue();
                int tap = GameManager.Instance.GetTapBoost();

                CreateTextPopUp.instance.CreateInstance(workerSpawnpoint.transform.position, 2.5f,tap.ToString(), Vector3.up * 2, 1,Color.green, 3.5f, true, Color.black, 0.1f);
            }
            else
            {
                if(yielding)
                {
                    return;
                }

                // Idle with nothing to spin: a tap opens the designer at most once per second, and
                // only when progression allows it. The timer restarts even when opening is not
                // allowed.
                if (IsIdle() && lastDesignerTap > cooldownOnDesignerTap)
                {
                    if(PlayerProgression.instance.AllowPressingOnGrandad)
                    {
                        GameManager.Instance.OpenDesigner();

                    }
                    lastDesignerTap = 0;
                }
            }
        }
        /// <summary>
        /// Used after the pause; it progresses by 1 or pulls the next production item, with no
        /// yielding check and no tap effects.
        /// </summary>
        protected override void AutoInteract()
        {
            if (working && timeSinceLastTap >= GameManager.Instance.Settings.CharacterTapCooldown)
            {
                ProgressWork(1);
                timeSinceLastTap = 0;
                lastDesignerTap = 0;
            }
            else if (IsIdle() && GameManager.Instance.ProductionQueue.Count > 0)
            {
                TakeWorkFromQueue();
            }
        }

        /// <summary>
        /// Draws from GameManager's production queue rather than the Spin station queue, and starts
        /// Work without waiting for a thrown item.
        /// </summary>
        protected override void TakeWorkFromQueue()
        {
            if (!IsIdle() || GameManager.Instance.ProductionQueue.Count == 0)
            {
                Debug.LogError("Can't take from queue.");
                return;
            }
            ActiveDesign design = GameManager.Instance.RequestProductionItemFromQueue();

            if (design == null)
            {
                Debug.LogError("Design is null.");
                return;
            }

            design.ProgressToStation(stationType);
            design.worldLocation = activeWorker.transform.position;
            design.ProgressToStation(StationType.Spin);

            StartCoroutine(Work(design, false));
            ShowTapNotifications(stationType);
        }


        protected override void ShowTapNotification()
        {
            bool showPrompt = IsIdle() && GameManager.Instance.ProductionQueue.Count > 0;

            if (showPrompt)
            {
                StartCoroutine(InternalShowTapNotification(0));
            }
        }

        /// <summary>
        /// Unlike the base, this does not pull from the station queue directly. It sets yielding
        /// and resumes through AutoInteract after GrandpaYieldBetweenWork seconds.
        /// </summary>
        protected override void FinishWork(ActiveDesign design)
        {
            working = false;
            StopPlayingAudio();

            design.AddQualityBonus(activeWorker.QualityModifer);

            progressedWork = null;
            tapWork = null;
            activeWorker.StopTalking();
            activeWorker.FinishWork();

            PlayerProgression.instance.grandadHasCompletedWork = true;
            StartCoroutine(WaitBeforeWorkingAgain());
        }
        IEnumerator WaitBeforeWorkingAgain()
        {
            yielding = true;
            yield return grampsYield;

            yielding = false;
            AutoInteract();
        }
    }
}
