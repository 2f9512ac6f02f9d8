/*
 * Shows decorations as one character levels up: Awake subscribes to that character's level-change
 * event, and each change turns on every decor root whose levelToLoad is at or below the current
 * level. Roots are never switched back off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara.UI
{
    public class DecorationLeveling : MonoBehaviour
    {
        public CharacterTab characterTab = null;
        public int characterId = 0;

        public List<Decor> decorLevels = new List<Decor>();
        private void Awake()
        {
            characterTab.characters[characterId].onLevelChange += CheckForLevelChange;
        }

        private void CheckForLevelChange()
        {
            for (int i = 0; i < decorLevels.Count; i++)
            {
                if (characterTab.characters[characterId].level >= decorLevels[i].levelToLoad)
                {
                    decorLevels[i].decorRoot.SetActive(true);
                }
            }
        }
    }
}
