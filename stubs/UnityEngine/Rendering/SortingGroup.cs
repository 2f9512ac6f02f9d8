// Stands in for Unity's SortingGroup (draw order only; nothing is drawn).
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
    }
}
