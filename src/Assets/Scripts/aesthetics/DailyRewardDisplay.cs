using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    //Inherits from panel so the display will transition in with the other panels in an animated style.
    public class DailyRewardDisplay : Panel
    {
        public CharacterTab characterTab;

        public Text rewardTextDisplay;
        public GameObject rewardIconRoot;

        private const string earlyMessage = "Back so soon? Always nice to see a familiar face.";
        private const string onTimeMessage = "Welcome Back. We got you a gift while you were gone!";
        private const string lateMessage = "Welcome Back! We did have a gift for you but you just missed it.";
        private const string defualtMessage = "Welcome Back!";
        

        //Called from event on UI to reward the player for logging in and open user interface.
        public void RewardPlayerForLoginBonus()
        {
            // This always shows the on-time message.
            rewardTextDisplay.text = onTimeMessage;
            GiveRandomBoost();           
        }

        /// <summary>
        /// The int Random.Range excludes its max, so any item can be picked. An empty items list
        /// fails on indexing.
        /// </summary>
        void GiveRandomBoost()
        {
            //Get a random item from the collection of fancy items.
            InventoryItem rewardItem = characterTab.items[Random.Range(0, characterTab.items.Count)];

            //Debug message.
            Debug.Log("Rewarding the player with the item: " + rewardItem.title);

            //Add it to the inventory.
            characterTab.AddItemToInventory(rewardItem.id);

            //Update the reward icons with one item: the reward.
            UpdateRewardIcons(new Sprite[] { rewardItem.sprite });
        }

        /// <summary>
        /// Icons are appended under rewardIconRoot; earlier ones are not removed.
        /// </summary>
        public void UpdateRewardIcons(Sprite[] newIcons)
        {
            for (int i = 0; i < newIcons.Length; i++)
            {
                GameObject root = new GameObject("Reward Icon");
                // Assigning parent keeps the world position, so the scale is reset to 1 next.
                root.transform.parent = rewardIconRoot.transform;
                root.transform.localScale = new Vector3(1, 1, 1);

                Image image = root.AddComponent<Image>();
                image.sprite = newIcons[i];
            }
        }
    }
}
