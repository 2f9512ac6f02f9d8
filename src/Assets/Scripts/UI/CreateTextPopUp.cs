using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Lorlara.UI
{   
    /// <summary>
    /// This class handles the instiantion of a pop-up panelup with a message passed to it.
    /// How the panelup animates is controlled by the parameters given in the CreatePopUp method.
    /// This script is only placed within the heirrachy of a certain canvas during play so
    /// all panelup messages can use on gameobject to act from.
    /// </summary>
    public class CreateTextPopUp : MonoBehaviour
    {
        public static CreateTextPopUp instance;
        public GameObject template;
        [SerializeField] private float leftRightOffset = 0.3f;

        /// <summary>
        /// Awake is called right as the scene is initialized. 
        /// This method caches the references of the needed scripts and components.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }
        

        #region Public Methods
        /// <summary>
        /// Call this method to create a panelup instance from anywhere in the code
        /// to have a panelup message with a background image.
        /// </summary>
        /// 
        /// <param name="startPos">World position where the message will start popping up.</param>
        /// <param name="decayTime">Time in seconds that the message will take to fade.</param>
        /// <param name="message">Message that will be displayed in the pop up.</param>
        /// <param name="direction">This is the direction that the message 
        /// will travel from the start to destination.</param>
        /// <param name="distance">This is the length of distance the message will travel.</param>
        /// <param name="textSize">This is the numeric value that the normal font 
        /// size will be multiplied by. A value of 1. equals no change to the size.</param>
        /// <param name="addOutline">True to add a outline to the message.</param>
        /// <param name="outlineColor">What colour the outine is if it is enabled.</param>
        /// <param name="outLineSize">How much the outline distances itself
        /// from the message.</param>
        public void CreateInstance(Vector3 startPos, float decayTime, string message,
            Vector3 direction, float distance, Color textColour, float textSize, bool addOutline = false, Color outlineColor = default, float outLineSize = 0)
        {
            // The pop-up runs on GameManager, so it finishes even if this object is disabled.
            GameManager.Instance.StartCoroutine(StartPopUp(startPos, decayTime, message, direction, distance, textColour, textSize, addOutline, outlineColor, outLineSize));
        }

        #endregion

        #region Private Methods

        IEnumerator StartPopUp(Vector3 startPos, float decayTime, string message,
            Vector3 direction, float distance, Color textColour, float textSize, bool addOutline, Color outlineColor, float outLineSize)
        {
            //Create an instance of the pop up and parent it to
            //this script gameobject to keep the heirrachy clean after play.
            GameObject clone = Instantiate(template);
            // SetParent keeps the world position here, so the scale is reset right after.
            clone.transform.SetParent(transform);
            //Set the scale so this pop up is shown correctly.
            clone.transform.localScale = new Vector3(1, 1, 1);

            // Random horizontal jitter within ±leftRightOffset; with 0.3 the text starts anywhere
            // from 0.3 left to 0.3 right of startPos.
            float offset = Random.Range(-leftRightOffset * 100, leftRightOffset * 100) / 100;
            clone.transform.position = startPos + new Vector3(offset, 0, 0);
                
            // The travel path starts from the jittered position, not from the position passed in.
            startPos = clone.transform.position;
            //Set the text on the instance.
            Text textDisplay = clone.GetComponent<Text>();

            textDisplay.text = message;
            textDisplay.color = textColour;
            // Scales the template's font size and rounds it; for example 14 × 1.5 gives 21.
            // SetNativeSize then fits the rect to the new text.
            textDisplay.fontSize = Mathf.RoundToInt(textDisplay.fontSize * textSize);
            textDisplay.SetNativeSize();

            if (addOutline)
            {
                Outline outline = clone.AddComponent<Outline>();
                outline.effectColor = outlineColor;
                // The outline is offset by the same amount on both axes.
                outline.effectDistance = new Vector2(outLineSize, outLineSize);
            }

            float range = 0;            
            // direction is not normalized, so its length multiplies distance.
            Vector3 targetPos = startPos + direction * distance;

            Color textEndColour = textColour;
            textEndColour.a = 0;

            //While the the range for the lerp hasn't reached the end...
            while(range < 1)
            {               
                //increment the range of the lerp depending on the time of the last frame and the decay time.
                range += Time.deltaTime / decayTime;

                //Lerp the colour of the panelup.
                textDisplay.color = Vector4.Lerp(textColour, textEndColour, range);
                //Lerp the position of the pop up between the start to its destination.
                clone.transform.position = Vector3.Lerp(startPos, targetPos, range);
                yield return null;
            }
            // The clone is removed as soon as it has fully faded.
            Destroy(clone);
        }
        #endregion
    }
}
