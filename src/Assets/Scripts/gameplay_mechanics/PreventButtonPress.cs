using UnityEngine;

public class PromptForSteps : MonoBehaviour, IInteractable
{
    private GameObject activePrompt;

    /// <summary>
    /// Stays 5 until PromptForAnAmountOfTaps sets it.
    /// </summary>
    int tapsLeft = 5;

    public void Interact()
    {
        //Lower the amount of taps we need to do.
        tapsLeft -= 1;

        //If the poller has done all the taps....
        if (tapsLeft <= 0)
        {
            //Disable the intereaction prompt and this script.
            Destroy(activePrompt);
            // Removes only this component; the GameObject stays. A taps value of 0 or less
            // finishes on the first tap.
            Destroy(this);
        }
    }

    /// <summary>
    /// Prompts the player for a certain amount of taps, after the player does the taps this gets turned off.
    /// </summary>
    /// <param name="prompt">How the player gets promoted.</param>
    /// <param name="taps">The amount of taps target to get the player to do.</param>
    /// <param name="promptLocattion">Where the prompt will be located in world space.</param>
    public void PromptForAnAmountOfTaps(GameObject prompt, int taps, Vector3 promptLocattion)
    {
        //Create a instance of the prompt.
        activePrompt = Instantiate(prompt, promptLocattion, Quaternion.identity);
                     
        // The prompt prefab's first child must carry a SpriteFloat, or this line throws.
        activePrompt.transform.GetChild(0).GetComponent<Lorlara.Sprites.SpriteFloat>().StartMove();

        //Update target amount of taps.
        tapsLeft = taps;
        }
}
