/*
 * Names the music clips; Main is the only value.
 */
namespace Lorlara
{
    public enum MusicClips
    {
        Main
    }
}
