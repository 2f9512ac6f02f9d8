/*
 * Lists sprite states; Worker and Sheep switch among Normal, Default and InUse.
 */
namespace Lorlara.Sprites
{
    public enum SpriteState
    {
        Normal,
        Default,
        InUse
    }
}
