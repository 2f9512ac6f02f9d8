/*
 * Lists sprite types, of which SpinningWall is the only one.
 */
namespace Lorlara.Sprites
{
    public enum SpriteType
    {
        SpinningWall
    }
}
