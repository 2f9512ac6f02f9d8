/*
 * Tracks one design as it moves through production stations, holding its current station, its
 * accumulated quality bonus and a work count. Each new instance adds itself to a shared static
 * list. Selling or researching removes it from that list, and GetActiveDesigns also drops any sold
 * or researched entries before returning the list. Moving to a new station resets the work count
 * and saves the game.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Lorlara
{
    [Serializable]
    public class ActiveDesign
    {
        /// <summary>
        /// Shared registry filled by the constructor. GetActiveDesigns returns this list object
        /// itself, so callers see and can change the live registry.
        /// </summary>
        private static List<ActiveDesign> activeDesigns = new List<ActiveDesign>();

        /// <summary>
        /// Not serialized. designId keeps the design's identifier as a plain string instead.
        /// </summary>
        [NonSerialized]
        private Design design;
        private float qualityBonus;
        private StationType currentStation;

        private bool sold;
        private bool researched;
        public int works;



        [SerializeField]
        private bool markedForDestroy;

        private string designId = string.Empty;


        [NonSerialized]
        public Vector2 worldLocation = Vector2.zero;

        public ActiveDesign(Design design)
        {
            this.design = design;
            designId = design.Id;
            activeDesigns.Add(this);
        }


        public Design Design
        {
            get
            {
                return design;
            }
        }

        public float QualityBonus
        {
            get
            {
                return qualityBonus;
            }
        }
        public StationType CurrentStation
        {
            get
            {
                return currentStation;
            }
        }

        public void ProgressToStation(StationType newStation)
        {
            // The flag only causes a log message here. The station still changes and the game is
            // still saved.
            if (markedForDestroy)
            {
                Debug.Log("This should be destroyed!");
            }
            // Work from the previous station does not carry over, because works restarts at zero
            // at each station.
            currentStation = newStation;
            works = 0;
            GameManager.Instance.SaveGame();
        }

        public void AddQualityBonus(float qualityBonus)
        {
            this.qualityBonus += qualityBonus;
        }


        public void Researched()
        {
            researched = true;
            activeDesigns.Remove(this);
            GameStats.Set("researched_" + design.Id, 1);

        }

        public void Sold()
        {
            sold = true;
            Design.Sold();
            activeDesigns.Remove(this);
        }

        public static List<ActiveDesign> GetActiveDesigns()
        {
            // Walking backwards lets RemoveAt run without skipping the element that shifts into
            // the removed slot.
            for (int i = activeDesigns.Count - 1; i >= 0; i--)
            {
                if (activeDesigns[i].sold ||
                    activeDesigns[i].researched)
                {
                    activeDesigns.RemoveAt(i);
                }
            }

            return activeDesigns;
        }

        public static void DeleteAllActiveDesigns()
        {
            for (int i = activeDesigns.Count - 1; i >= 0; i--)
            {
                Debug.Log("Deleting design: " + activeDesigns[i].Design.Title);
                // Each entry is flagged before it leaves the list. Afterwards the registry is
                // empty.
                activeDesigns[i].Delete();
                activeDesigns.RemoveAt(i);
            }
        }

        public void Delete()
        {
            // Only sets the flag. The instance stays in the registry until it is sold, researched
            // or cleared by DeleteAllActiveDesigns.
            markedForDestroy = true;
        }
    }
}
