/*
 * Plain data holder pairing a SortingGroup with a float distance, both public and set by the
 * constructor.
 */
using UnityEngine.Rendering;

namespace Lorlara.Sprites
{
    public class SortingGroupWithDistance
    {
        public float Distance;
        public SortingGroup SortGroup;

        public SortingGroupWithDistance(float distance, SortingGroup sortGroup)
        {
            Distance = distance;
            SortGroup = sortGroup;
        }
    }
}
