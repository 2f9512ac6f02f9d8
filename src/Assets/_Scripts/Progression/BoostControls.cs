/*
 * Defines SavedBoost, a serializable value that records which character type holds a named boost
 * and its timeToEnd, for storing active boosts.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorlara.UI;

namespace Lorlara
{
    [System.Serializable]
    public struct SavedBoost
    {
        public CharacterType characterType;
        public string boost;
        public float timeToEnd;

        public SavedBoost(CharacterType characterType, string boost, float timeToEnd)
        {
            this.characterType = characterType;
            this.boost = boost;
            this.timeToEnd = timeToEnd;
        }
    }
}
