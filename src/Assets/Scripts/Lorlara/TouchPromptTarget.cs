/*
 * Runs a callback once, after a set number of interactions, and then destroys this component.
 * Setup stores the callback and the tap count and, if a Button sits on the same object, routes its
 * clicks to Interact. Interact counts a tap only when interaction was not disabled, whereas Remove
 * counts one unconditionally.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Lorlara
{
    public class TouchPromptTarget : MonoBehaviour, IInteractable
    {
        System.Action interacted;
        bool tapped;
        bool isInteractDisabled;
        int tapsLeft;

        public void Setup(System.Action callback, bool disableInteract, int neededTaps = 1)
        {
            interacted = callback;
            isInteractDisabled = disableInteract;
            tapsLeft = neededTaps; 

            Button thisButton = GetComponent<Button>();

            if (thisButton)
            {
                thisButton.onClick.AddListener(Interact);
            }
        }

        public void Interact()
        {
            if (!isInteractDisabled)
            {
                Remove();
            }
        }

        public void Remove()
        {
            // Each call uses up one tap; for example, with neededTaps 3 the third call brings
            // tapsLeft to 0 and fires.
            tapsLeft--;

            if (tapsLeft > 0)
            {
                return;
            }

            // Destroy takes effect only at the end of the frame, so this flag stops further calls
            // in the same frame from firing the callback again.
            if (tapped)
            {
                return;
            }    
            tapped = true;

            if (interacted != null)
            {
                interacted();
            }
            // Removes only this component; the GameObject stays.
            Destroy(this);
        }
    }
}
