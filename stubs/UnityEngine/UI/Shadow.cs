// Stands in for Unity UI's Shadow and Outline effects (values kept, nothing drawn).
namespace UnityEngine.UI
{
    public class Shadow : Behaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow
    {
    }
}
