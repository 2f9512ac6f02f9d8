/*
 * Lets the interaction system call the named method, via SendMessage, on triggerObject.
 */
using UnityEngine;

namespace Lorlara
{
    public class InteractCol : MonoBehaviour, IInteractable
    {
        public Collider2D trigger;
        public GameObject triggerObject;
        public string methodName;

        public void Interact()
        {
            triggerObject.SendMessage(methodName);
        }
    }
}
