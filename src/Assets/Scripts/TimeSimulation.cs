/*
 * Restores saved station and queue designs after a load, then fast-forwards worker progress for
 * the time the player was away. SetData stores the login gap, copies the saved lists and arms a
 * one-shot flag. SimulateTime consumes that data, pushes the designs back through the Designer,
 * snapshots the designs now active and starts Simulate. Simulate spends each station's away time
 * over frames through Station.AutoProgressWork, then may show a popup summarising finished jobs
 * and extra order output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    public class TimeSimulation : MonoBehaviour
    {
        [SerializeField] private GameObject awayPopup;
        [SerializeField] private Text awayText;

        /// <summary>
        /// Setting this suppresses the next away popup. Simulate clears it when it skips the popup,
        /// so it is false once the coroutine ends.
        /// </summary>
        [HideInInspector] public bool holdOffPopup;

        /// <summary>
        /// This is true between SetData and the next SimulateTime, so one saved data set is
        /// restored only once.
        /// </summary>
        private bool hasData;
        private bool simulateWork;
        private float timeAway;
        private List<SavedActiveDesign> savedActiveDesigns = new List<SavedActiveDesign>();
        private List<string> savedQueue = new List<string>();
        private Order activeOrder;
        /// <summary>
        /// This is the order progress at save time; the popup reports activeOrder.amountMade minus
        /// this value as the extra output.
        /// </summary>
        private int orderMadeBefore;

        public void SetData(TimeSpan loginDifference, List<SavedActiveDesign> savedActiveDesigns, List<string> queue, Order activeOrder, bool simulateWork)
        {
            hasData = true;
            this.simulateWork = simulateWork;
            timeAway = (float)loginDifference.TotalSeconds;
            // The lists are copied so that later changes to the caller's lists do not alter what
            // gets restored.
            this.savedActiveDesigns = new List<SavedActiveDesign>(savedActiveDesigns);
            savedQueue = new List<string>(queue);
            this.activeOrder = activeOrder;
            orderMadeBefore = activeOrder != null ? activeOrder.amountMade : 0;
        }

        public void SimulateTime(bool showPopup)
        {
            if (!hasData)
            {
                return;
            }
            // The flag is cleared before restoring, so a repeated call without a new SetData
            // returns at once.
            hasData = false;

            Designer designer = GameManager.Instance.GetUserInterface().GetDesigner();

            // Stations first, so the spinning wheel takes its own design back before the queue is refilled.
            foreach (SavedActiveDesign saved in savedActiveDesigns)
            {
                if (saved.station != StationType.None)
                {
                    designer.ForceNewDesignToStation(saved.id, saved.station, saved.works);
                }
            }
            foreach (string designId in savedQueue)
            {
                designer.ForceDesignToQueue(designId);
            }

            Debug.Log(string.Format("Restored {0} designs at stations and {1} in the queue, simulating {2} seconds away.", savedActiveDesigns.Count, savedQueue.Count, timeAway));

            // Restoring has already happened at this point; only the work simulation depends on
            // simulateWork and a positive time away.
            if (simulateWork && timeAway > 0)
            {
                // Taking the snapshot here, right after restoring, is what keeps work started
                // later out of the simulation.
                StartCoroutine(Simulate(timeAway, new HashSet<ActiveDesign>(ActiveDesign.GetActiveDesigns()), showPopup));
            }
        }

        // Each worker works the restored designs (all that are active right after the load) for the time away at its Wps;
        // hand-overs between stations run as in play. Work started after the load is left to play.
        private IEnumerator Simulate(float seconds, HashSet<ActiveDesign> restoredDesigns, bool showPopup)
        {
            GameSettings settings = GameManager.Instance.Settings;
            // A pass with no progress may only mean an item is still being handed to the next
            // station. The loop therefore waits out the sum of these delays before deciding the
            // chain has stopped.
            float idleLimit = settings.ItemThrowTime + settings.StationFreeCheckDelay + settings.StationAnimationPlayTime + settings.GrandpaYieldBetweenWork;
            // This holds each station's remaining time budget for the away period.
            Dictionary<Station, float> timeLeft = new Dictionary<Station, float>();
            float idleTime = 0;
            int jobsDone = 0;

            while (idleTime <= idleLimit)
            {
                bool progressed = false;
                foreach (List<Station> stations in Station.stations.Values)
                {
                    foreach (Station station in stations)
                    {
                        Worker worker = station.GetWorker();
                        // Skips Sell stations, stations without a worker or with no speed,
                        // stations that are not working, and designs that were not restored.
                        if (station.GetStationType() == StationType.Sell || worker == null || worker.Wps <= 0 || !station.IsWorking() || !restoredDesigns.Contains(station.CurrentDesign))
                        {
                            continue;
                        }

                        if (!timeLeft.ContainsKey(station))
                        {
                            // On its first visit a station gets the full away time; later designs
                            // at the same station use whatever is left.
                            timeLeft[station] = seconds;
                        }

                        int tapsLeft = station.GetTargetTaps() - station.GetCurrentTaps();
                        if (tapsLeft <= 0 || timeLeft[station] <= 0)
                        {
                            continue;
                        }

                        // For example, with Wps 2, 100 seconds left and 50 taps to go, it sends 50
                        // taps and leaves 75 seconds. With 300 taps to go, it sends 200 taps and
                        // the budget reaches 0.
                        int taps = Math.Min(tapsLeft, (int)(worker.Wps * timeLeft[station]));
                        if (taps <= 0)
                        {
                            // With less than one tap's worth of time left (for example Wps 0.5
                            // with 1.5 seconds), the budget is zeroed so the station is not
                            // revisited.
                            timeLeft[station] = 0;
                            continue;
                        }

                        timeLeft[station] -= taps / worker.Wps;
                        station.AutoProgressWork(taps);
                        progressed = true;
                        if (taps == tapsLeft)
                        {
                            // A job is counted only when this batch reaches the target; partial
                            // progress on a design is not counted.
                            jobsDone++;
                        }
                    }
                }

                // Idle time builds only across consecutive passes without progress, at one pass
                // per frame.
                idleTime = progressed ? 0 : idleTime + Time.deltaTime;
                yield return null;
            }

            Debug.Log("Time away simulated: " + jobsDone + " jobs finished.");

            // No popup is shown when it was not requested, when it is held off, or when no job
            // finished. Clearing holdOffPopup here means it suppresses only one popup.
            if (!showPopup || holdOffPopup || jobsDone == 0)
            {
                holdOffPopup = false;
                yield break;
            }

            string message = "You were away for " + NumberDisplay.GetTimeFormat(seconds) + ".\nYour family finished " + jobsDone + (jobsDone == 1 ? " job" : " jobs") + " while you were gone!";
            // The order is mentioned only when it gained output since SetData.
            if (activeOrder != null && activeOrder.amountMade > orderMadeBefore)
            {
                message += "\n" + (activeOrder.amountMade - orderMadeBefore) + " more made for your order.";
            }
            awayText.text = message;
            awayPopup.SetActive(true);
        }
    }
}
