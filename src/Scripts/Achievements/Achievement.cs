/*
 * Serializable record of one achievement: its title and icon, the tracked value key with its
 * target, and the XP reward.
 */
using System;
using UnityEngine;

namespace Lorlara
{
    [Serializable]
    public class Achievement
    {
        public string id;
        public string title;
        public Sprite icon;
        public AchievementValues targetKey;
        public float targetFloat;
        public int xpReward;
    }
}
