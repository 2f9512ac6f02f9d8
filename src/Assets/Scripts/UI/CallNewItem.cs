using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    /// <summary>
    /// The first instance is kept as the shared one; later ones do not replace it.
    /// </summary>
    public class CallNewItem : MonoBehaviour
    {
        public static CallNewItem instance;
        public GameObject root;
        public Image background;
        public Text title;
        public Image iconDisplay;
        private WaitForSeconds timer;
        private bool show;

        private void Awake()
        {
            //Set the instance of the script to this object if there is no other instance set already.
            if(instance ==null)
            {
                instance = this;
            }
            // Call does nothing for the first second after Awake, because show stays false until
            // Timer has waited.
            timer = new WaitForSeconds(1f);
            StartCoroutine(Timer());
        }

        public void Call(Sprite icon, string name)
        {
            if (!show)
            {
                return;
            }
            //Turn on the root so the call new item ui is visible to the player.
            root.SetActive(true);
            //Close tabs 
            GameManager.Instance.GetUserInterface().CloseTabs();
            iconDisplay.sprite = icon;
            title.text = name;
        }

        public void Recall()
        {
            //Turn off the root so the new item call ui is not visible to the player.
            root.SetActive(false);
            // Hiding this window always reopens the designer.
            GameManager.Instance.GetUserInterface().OpenDesigner();
        }

        IEnumerator Timer()
        {
            yield return timer;
            show = true;
        }
    }

}
