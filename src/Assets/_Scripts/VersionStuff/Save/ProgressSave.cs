/*
 * Serializable snapshot of player progress for saving. It holds currencies and wool stocks, stats,
 * decorations, boosts, inventory, bought packs, timers, the active order and progression data,
 * along with time, version and checksum fields.
 */
using System;
using System.Collections.Generic;

namespace Lorlara
{
    [Serializable]
    public class ProgressSave
    {
        public string time;
        public DateTime dateTime;
        public string version;
        public string checksum;

        public int coins;
        public long longCoins;
        public int buttons;
        public int exp;
        public int wool;
        public int fineWool;
        public int superFineWool;
        public int silk;

        public StatObject stats;
        /// <summary>
        /// These collections start empty, not null, when the object is constructed.
        /// </summary>
        public List<DecorationManager.DecLocData> decorationData = new List<DecorationManager.DecLocData>();
        public List<SavedBoost> activeBoosts = new List<SavedBoost>();
        public List<string> inventory = new List<string>();
        public List<int> purchasedPacks = new List<int>();

        public bool x2Coins;
        public float remainingDoubleCoinsBoostTime;
        public float totalGameTime;
        /// <summary>
        /// The default is 86400 seconds, which is one day.
        /// </summary>
        public float timeLeftToBuyLtiap = 24 * 60 * 60;
        public int adBank = -1;

        public Order activeOrder;
        public float timeUntilNextOrder;

        public bool forceAllClothingUnlocks;
        public bool hasRequestedNotificationAccess;

        public ProgressionData progressSave;
    }
}
