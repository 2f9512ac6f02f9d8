/*
 * Hides its own object on enable unless the condition stat exists and is at least 1.
 */
using UnityEngine;
using Lorlara;

public class BoostBackupCheck : MonoBehaviour
{
    //Basic version.
    private string condition = "de_woolunderwear";

    void OnEnable()
    {
        if(!GameStats.ContainsInt(condition) || GameStats.GetInt(condition) < 1)
        {
            gameObject.SetActive(false);
        }
    }
}
