/*
 * Lists eight directions clockwise, starting from Up.
 */
namespace Lorlara.FX {
    public enum OctDir {
        Up,
        UpRight,
        Right,
        DownRight,
        Down,
        DownLeft,
        Left,
        UpLeft
    }
}
