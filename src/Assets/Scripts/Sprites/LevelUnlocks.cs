/*
 * Serializable pair of object lists, unlocks and removals, exposed read-only; the getters return
 * the stored arrays, so their elements can still be changed.
 */
using UnityEngine;


namespace Lorlara.Sprites
{
    [System.Serializable]
    public struct LevelUnlocks
    {
        [SerializeField] GameObject[] unlocks;
        [SerializeField] GameObject[] removals;

        public GameObject[] Unlocks { get { return unlocks; } }
        public GameObject[] Removals { get { return removals; } }

    }
}
