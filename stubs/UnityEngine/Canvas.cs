// Stands in for Unity's UI Canvas.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public bool pixelPerfect;
    }
}
