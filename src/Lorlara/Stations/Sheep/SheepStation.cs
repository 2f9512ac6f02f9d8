/*
 * Holds a SheepManager reference; GrowTime returns zero for every wool type.
 */
using UnityEngine;

namespace Lorlara.Stations
{
    public class SheepStation : MonoBehaviour
    {
        public SheepManager manager;
        public void SheepShawn()
        {
        }
        public float GrowTime(WoolType woolType)
        {
            return 0;
        }
    }
}
