/*
 * Describes one priced item by its title, id and stats; the constructor copies the values and
 * loads the sprite whose resource name equals the id.
 */
using UnityEngine;

namespace Lorlara
{
    public class InventoryItem
    {
        public string title;
        public string id;
        public float speed;
        public float quality;
        public float time;
        public int price;
        public Sprite sprite;

        public InventoryItem(string title, string id, float speed, float quality, float time, int price)
        {
            this.title = title;
            this.id = id;
            this.speed = speed;
            this.quality = quality;
            this.time = time;
            this.price = price;
            // If no resource has this id, sprite stays null.
            sprite = Resources.Load<Sprite>(id);
        }
    }
}
