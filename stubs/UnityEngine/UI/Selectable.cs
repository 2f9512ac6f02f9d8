// Stands in for Unity UI's Selectable, Button and Slider.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Slider clamps to a fixed 0..1, Unity's default range, which cannot be changed here.
    /// </summary>
    public class Selectable : Behaviour
    {
        public bool interactable = true;

        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, 0f, 1f);
                if (value == m_Value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
