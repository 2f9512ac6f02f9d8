/*
 * Lists three run types for sprites: Toggle, Timed and OneShot.
 */
namespace Lorlara.Sprites
{
    public enum SpriteRunType
    {
        Toggle,
        Timed,
        OneShot
    }
}
