/*
 * Makes a group of toggles behave like exclusive tabs. Every live Toggle is kept in one static
 * list, and toggling one switches every registered target off before it sets its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara
{
    public class Toggle : MonoBehaviour
    {
        static readonly List<Toggle> toggles = new List<Toggle>();

        [SerializeField]
        GameObject target;

        void Awake()
        {
            toggles.Add(this);
        }

        void OnDestroy()
        {
            toggles.Remove(this);
        }

        public void ToggleState()
        {
            // This is read before DisableOthers(false) turns this target off too. Reading it
            // afterwards would always give false, so the toggle could never close.
            bool show = !target.activeSelf;
            DisableOthers(false);
            target.SetActive(show);
        }

        public void DisableOthers(bool keepThis)
        {
            foreach (Toggle toggle in toggles)
            {
                // The Unity object test skips entries that are already destroyed. When keepThis is
                // true, this toggle's own target is left as it is.
                if (toggle && (toggle != this || !keepThis))
                {
                    toggle.target.SetActive(false);
                }
            }
        }
    }
}
