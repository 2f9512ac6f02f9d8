// Stands in for the UnityEngine.Sprites namespace (nothing in it is used).
namespace UnityEngine.Sprites
{
    internal class Placeholder
    {
    }
}
