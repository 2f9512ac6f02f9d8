/*
 * Keeps a bank of available video ads that refills one slot per cooldown, stored in the save data
 * through GameManager. PlayVideoAd logs and spends a slot, and PlayRewardedVideoAd calls the
 * reward callback at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour 
{
    public static AdManager Instance { get { return instance; } }
    private static AdManager instance;
    private System.Action rewardedVideoAdCallback;

    WaitForSeconds waitForCoolDown;

    /// <summary>
    /// Backed by the save data, so the count survives restarts.
    /// </summary>
    private int adBank { get { return Lorlara.GameManager.Instance.Persistence.Save.adBank; } set { Lorlara.GameManager.Instance.Persistence.Save.adBank = value; } }
    [SerializeField] private int maxAdBank = 4;
    [SerializeField] private float cooldownTime = 90f;

    private string rewardedVideoAd = "rewardedVideo";
    private string gameID = "YOUR_GAME_ID";

    void Awake()
    {
        instance = this;

        waitForCoolDown = new WaitForSeconds(cooldownTime);
    }

    private void Start()
    {
        // A stored -1 means the save has no bank yet, so it starts full. Otherwise one refill
        // coroutine starts per missing slot: a bank of 1 out of 4 starts three.
        if (adBank==-1) { adBank = maxAdBank; }
        for (int i = adBank; i < maxAdBank; i++)
        {
            StartCoroutine(RemoveAdFromBank(false));
        }
    }


    IEnumerator Init()
    {
        yield return null;
    }

    /// <summary>
    /// Spends a slot first when asked to, then adds one back after cooldownTime. With false it only
    /// schedules the refill.
    /// </summary>
    IEnumerator RemoveAdFromBank(bool removeAdBankPoint)
    {
        adBank = (removeAdBankPoint) ? adBank-1 : adBank;
        Debug.Log("One ad removed from bank, it will come back in " + cooldownTime + " seconds.");
        yield return waitForCoolDown;
        Debug.Log("1 Ad has been added to the bank.");
        adBank++;
    }

    public bool CanPlayVideoAd()
    {
        return (adBank > 0);
    }

    public bool PlayVideoAd()
    {
        if (adBank < 1)
        {
            Debug.LogWarning("Can't play video ad, ad bank is empty.");
            return false;
        }
        Debug.Log("This is where a video ad would play");
        StartCoroutine(RemoveAdFromBank(true));
        return true;
    }

    public bool PlayRewardedVideoAd(System.Action adCompleted, bool overrideAdBank=false)
    {
        Debug.Log("Skipping ad in editor mode.");
        // Passing overrideAdBank as true leaves the bank untouched.
        if (!overrideAdBank)
        {
            StartCoroutine(RemoveAdFromBank(true));
        }
        adCompleted.Invoke();
        return true;
    }
}
