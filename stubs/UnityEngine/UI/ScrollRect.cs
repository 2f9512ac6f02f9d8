// Stands in for Unity UI's ScrollRect (no scrolling; keeps its content).
namespace UnityEngine.UI
{
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }
}
