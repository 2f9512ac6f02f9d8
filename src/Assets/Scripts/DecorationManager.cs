/*
 * Runs the decoration feature: purchasable items grouped by location, a decoration mode that
 * darkens the scene and hides the normal UI, and a selector panel that lists each item at one
 * location. Setup copies names, prices and unlock items from data tables into the locations set up
 * in the inspector. NewGame or LoadDecorationProgress then marks owned items and places active
 * ones. saveData holds each location's owned ids and active id. BuyDecoration,
 * AddDecorationIntoWorld and RemoveDecorationFromTheWorld update it, and SaveDecorationProgress
 * hands it to persistence. Awake sets the static instance that DecorationUI calls back through.
 */
using System.Collections;
using System.Collections.Generic;
using Lorlara;
using UnityEngine;
using UnityEngine.UI;

public class DecorationManager : MonoBehaviour
{

    [System.Serializable]
    public class Decoration
    {
        public string name;
        public GameObject worldObject;
        /// <summary>
        /// DecorationUI passes this id to AddDecorationIntoWorld, which uses it as an index into
        /// the location's decorations list. It must therefore equal the item's position in that
        /// list.
        /// </summary>
        public int id;
        [HideInInspector]
        public bool owned;
        [HideInInspector]
        public bool active;
        public int coinPrice = 100;
        public int buttonPrice = 5;
    }

    [System.Serializable]
    public class DecorationLocation
    {
        public string name;
        public int id;
        public List<Decoration> decorations;
        /// <summary>
        /// Overwritten from the location data table in Setup. An empty value lets the location
        /// unlock the first time the icons are shown.
        /// </summary>
        public string unlockedBy;
        public Button button;
        [HideInInspector]
        public bool unlocked;
        [HideInInspector]
        public int activeDecoration = -1;
    }

    [SerializeField]
    SpriteRenderer[] spritesToDarken;
    [SerializeField]
    Color darkColor;

    [SerializeField]
    Sprite unlockedLocationIcon;
    [SerializeField]
    Sprite lockedLocationIcon;


    [SerializeField]
    Decorations decorationData;
    [SerializeField]
    DecorationLocations decorationLocationData;



    [SerializeField]
    List<DecorationLocation> decorationLocations = new List<DecorationLocation>();

    [SerializeField]
    GameObject decorationModeObjects;

    [SerializeField]
    GameObject decorationLocationIcons;

    [SerializeField]
    GameObject decorationSelectorPanel;


    /// <summary>
    /// Reads the static instance, so it only works after Awake has run.
    /// </summary>
    public static bool DecorationMode
    {
        get
        {
            return instance.decorationMode;
        }
    }

    bool decorationMode;

    [SerializeField]
    GameObject[] uiToHide;

    [SerializeField]
    GameObject decorationUI;

    [SerializeField]
    GameObject decorationUIHolder;

    /// <summary>
    /// Found by tag the first time decoration mode opens, then cached. CloseDecorationMode iterates
    /// it, so it relies on an earlier OpenDecorationMode having filled it.
    /// </summary>
    GameObject[] lvlIcons;

    [SerializeField]
    GameObject decorationButton;

    bool firstTime = true;

    [SerializeField]
    Text coinText;
    [SerializeField]
    Text buttonText;

    /// <summary>
    /// Name of a stat that must be above zero before the decoration button appears.
    /// </summary>
    [SerializeField]
    string unlockCondition = "de_woolunderwear";

    public void Setup()
    {
        SetupDecorationLocationData();
        SetupDecorationData();
    }



    private void SetupDecorationLocationData()
    {
        // Table rows are matched to decorationLocations by index. The list needs at least as many
        // entries as the table has rows.
        for (int i = 0; i < decorationLocationData.dataArray.Length; i++)
        {
            decorationLocations[i].unlockedBy = decorationLocationData.dataArray[i].Unlockitem;
        }
    }

    private void SetupDecorationData()
    {

        for (int i = 0; i < decorationData.dataArray.Length; i++)
        {
            // Position selects the location and Item selects the index in its decorations list.
            // Price[0] is the coin price and Price[1] is the button price.
            Decoration d = decorationLocations[decorationData.dataArray[i].Position].decorations[decorationData.dataArray[i].Item];
            d.name = decorationData.dataArray[i].Name;
            d.coinPrice = decorationData.dataArray[i].Price[0];
            d.buttonPrice = decorationData.dataArray[i].Price[1];
        }
    }

    public void NewGame()
    {
        // Creates one empty record per location. Location 4 then starts owning and showing item 0.
        // With six locations, newData[4] becomes active 0, owned [0], and the others stay active
        // -1, owned [].
        List<DecLocData> newData = new List<DecLocData>();
        for (int i = 0; i < decorationLocations.Count; i++)
        {
            newData.Add(new DecLocData());
        }
        newData[4].owned.Add(0);
        newData[4].active = 0;
        LoadDecorationProgress(newData);
    }


    [System.Serializable]
    public class DecLocData
    {
        /// <summary>
        /// -1 means no decoration is active at the location.
        /// </summary>
        public int active = -1;
        public List<int> owned = new List<int>();
    }

    List<DecLocData> saveData = new List<DecLocData>();

    public void LoadDecorationProgress(List<DecLocData> data)
    {
        // Keeps the caller's list object, so later purchases and placements edit that same list.
        saveData = data;
        for (int i = 0; i < data.Count; i++)
        {
            // An active id that is missing from owned gets added, so a placed item always counts
            // as owned.
            if (!data[i].owned.Contains(data[i].active) &&
                data[i].active != -1)
            {
                data[i].owned.Add(data[i].active);
            }

            if (data[i].active != -1)
            {
                decorationLocations[i].decorations[data[i].active].owned = true;
            }

            for (int o = 0; o < data[i].owned.Count; o++)
            {
                decorationLocations[i].decorations[data[i].owned[o]].owned = true;
            }

            if (data[i].active != -1)
            {
                // AddDecorationIntoWorld also writes saveData[i].active, which here is the same
                // value it already holds.
                AddDecorationIntoWorld(i, data[i].active);
            }

        }

        LockLocations();
    }

    /// <summary>
    /// Disables every location button and shows the locked icon. The unlocked flags are left
    /// unchanged.
    /// </summary>
    private void LockLocations()
    {
        for (int i = 0; i < decorationLocations.Count; i++)
        {
            decorationLocations[i].button.interactable = false;
            decorationLocations[i].button.GetComponent<Image>().sprite = lockedLocationIcon;
        }
    }
    public void DecorationButtonPressed()
    {
        if (!decorationMode)
        {
            OpenDecorationMode();
        }
        else
        {
            CloseDecorationMode();
        }
    }

    private void OpenDecorationMode()
    {
        decorationMode = true;
        decorationModeObjects.SetActive(true);

        SetDarknessOfAllSprites(true);

        for (int i = 0; i < uiToHide.Length; i++)
        {
            uiToHide[i].SetActive(false);
        }

        // A null or empty cache triggers a fresh tag search.
        if (lvlIcons == null || lvlIcons.Length == 0)
        {
            lvlIcons = GameObject.FindGameObjectsWithTag("LevelIcon");
        }

        for (int i = 0; i < lvlIcons.Length; i++)
        {
            lvlIcons[i].SetActive(false);
        }

        AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);
        ShowDecorationLocationIcons();
        // Also re-enables camera movement, hides the selector panel and plays the tab-close sound,
        // so the mode opens on the location overview.
        CloseDecorationLocation();
    }

    public void CloseDecorationMode()
    {
        decorationMode = false;
        SetDarknessOfAllSprites(false);
        CameraMovement.instance.AllowMovement(true);
        decorationModeObjects.SetActive(false);
        AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);
        for (int i = 0; i < uiToHide.Length; i++)
        {
            uiToHide[i].SetActive(true);
        }

        for (int i = 0; i < lvlIcons.Length; i++)
        {
            lvlIcons[i].SetActive(true);
        }
    }

    public void ShowDecorationLocationIcons()
    {
        decorationLocationIcons.SetActive(true);


        for (int i = 0; i < decorationLocations.Count; i++)
        {
            // Unlocks a location only while its unlocked flag is false, and only when unlockedBy
            // is empty or its stat is above zero. Once the flag is set, the location is not
            // handled here again.
            if (!decorationLocations[i].unlocked &&
                (string.IsNullOrEmpty(decorationLocations[i].unlockedBy) ||
                 (GameStats.ContainsInt(decorationLocations[i].unlockedBy) &&
                  GameStats.GetInt(decorationLocations[i].unlockedBy) > 0)))
            {
                decorationLocations[i].button.interactable = true;
                decorationLocations[i].button.GetComponent<Image>().sprite = unlockedLocationIcon;
                decorationLocations[i].unlocked = true;
            }
        }
    }

    public void HideDecorationLocationIcons()
    {

        decorationLocationIcons.SetActive(false);
    }

    public void OpenDecorationLocation(int id)
    {
        HideDecorationLocationIcons();

        AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);
        AudioManager.instance.PlaySound(FxClips.Tab_Open, 0, 1, 1);


        decorationSelectorPanel.SetActive(true);
        CameraMovement.instance.AllowMovement(false);
        // Targets a point 2 units below the location's button.
        CameraMovement.instance.MoveToTarget(decorationLocations[id].button.transform.position - new Vector3(0, 2, 0), 0.5f, false);

        // Clears old entries before building new ones. Destroy takes effect at the end of the
        // frame, so old and new children exist together briefly.
        foreach (Transform child in decorationUIHolder.transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < decorationLocations[id].decorations.Count; i++)
        {
            GameObject g = Instantiate(decorationUI, decorationUIHolder.transform);
            // Each entry receives the location index so its button can call back into this
            // manager.
            g.GetComponent<DecorationUI>().Setup(decorationLocations[id].decorations[i], id);
        }
    }

    public void CloseDecorationLocation()
    {
        ShowDecorationLocationIcons();
        CameraMovement.instance.AllowMovement(true);
        decorationSelectorPanel.SetActive(false);
        AudioManager.instance.PlaySound(FxClips.Tab_Close, 0, 1, 1);
    }


    /// <summary>
    /// Records ownership in saveData only. The Decoration's owned flag is set by the caller.
    /// </summary>
    public void BuyDecoration(int loc, int id)
    {
        if (!saveData[loc].owned.Contains(id))
        {
            saveData[loc].owned.Add(id);
        }
    }

    public void AddDecorationIntoWorld(int loc, int id)
    {

        // Fades out whatever was placed here first, which keeps at most one active item per
        // location.
        RemoveDecorationFromTheWorld(loc);
        decorationLocations[loc].activeDecoration = id;
        decorationLocations[loc].decorations[id].worldObject.SetActive(true);
        decorationLocations[loc].decorations[id].active = true;
        saveData[loc].active = id;

        // The coroutines are started on the GameManager instance rather than on this component.
        GameManager.Instance.StartCoroutine(AppearAnimation(decorationLocations[loc].decorations[id].worldObject));
        // Only the first child is animated, as a second layer.
        if(decorationLocations[loc].decorations[id].worldObject.transform.childCount > 0)
        {
            GameManager.Instance.StartCoroutine(AppearAnimation(decorationLocations[loc].decorations[id].worldObject.transform.GetChild(0).gameObject, true));
        }
    }




    /// <summary>
    /// The item starts 1 unit higher and fully transparent. Each frame alpha is t×4 and the item
    /// moves down 4 units per second. After 0.25 s it has faded in and fallen about 1 unit, then it
    /// is snapped to its exact start position. For a second layer, the offset is local to the
    /// parent, which is animating at the same time.
    /// </summary>
    IEnumerator AppearAnimation(GameObject item, bool secondLayer = false)
    {
        Vector3 originalPosition = item.transform.position;
        SpriteRenderer sr = item.GetComponent<SpriteRenderer>();
        if (!secondLayer)
        {
            item.transform.position = new Vector3(item.transform.position.x,
                                                    item.transform.position.y + 1,
                                                    item.transform.position.z);
        }
        else
        {
            item.transform.localPosition = new Vector3(0, 1, 0);
        }
       
        sr.color = new Color(1, 1, 1, 0);
        float t = 0;
        // 0.25 s at 4 units per second gives 1 unit of travel, which matches the starting offset.
        while (t < 0.25f)
        {
            sr.color = new Color(1, 1, 1, t * 4);
            item.transform.Translate(Vector2.down * (Time.deltaTime * 4));
            t += Time.deltaTime;
            yield return null;
        }
        item.transform.position = originalPosition;
        if (secondLayer)
        {
            item.transform.localPosition = Vector3.zero;
        }
        sr.color = new Color(1, 1, 1, 1);
    }

    public void RemoveDecorationFromTheWorld(int loc)
    {
        if (decorationLocations[loc].activeDecoration != -1)
        {
            // A copy of the active object is spawned at the same place and faded out. The original
            // is hidden at once and stays available to be placed again.
            GameObject g = Instantiate(decorationLocations[loc].decorations[decorationLocations[loc].activeDecoration].worldObject,
                                            decorationLocations[loc].decorations[decorationLocations[loc].activeDecoration].worldObject.transform.position,
                                            decorationLocations[loc].decorations[decorationLocations[loc].activeDecoration].worldObject.transform.rotation);

            GameManager.Instance.StartCoroutine(DisappearAnimation(g));
            if(g.transform.childCount > 0)
            {
                GameManager.Instance.StartCoroutine(DisappearAnimation(g.transform.GetChild(0).gameObject));
            }


            decorationLocations[loc].decorations[decorationLocations[loc].activeDecoration].active = false;
            decorationLocations[loc].decorations[decorationLocations[loc].activeDecoration].worldObject.SetActive(false);
        }
        // Reset even when nothing was placed.
        decorationLocations[loc].activeDecoration = -1;
        saveData[loc].active = -1;
    }

    /// <summary>
    /// Fades alpha from 1 to 0 while rising about 1 unit over 0.25 s, then destroys the object it
    /// was given.
    /// </summary>
    IEnumerator DisappearAnimation(GameObject item)
    {
        SpriteRenderer sr = item.GetComponent<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, 1);
        float t = 0;
        while (t < 0.25f)
        {
            sr.color = new Color(1, 1, 1, 1 - t * 4);
            item.transform.Translate(Vector2.up * (Time.deltaTime * 4));
            t += Time.deltaTime;
            yield return null;
        }
        Destroy(item);
    }

    public void SaveDecorationProgress()
    {
        // Hands over the same list object. It is not copied here.
        GameManager.Instance.Persistence.Save.decorationData = saveData;
    }

    public void CheckUnlockCondition()
    {
        // After the first unlock this returns before the firstTime block. Because the unlock
        // happens in the same call that clears firstTime, LockLocations runs only on the first
        // call.
        if (unlockedDecorating)
        {
            return;
        }

        if (GameStats.ContainsInt(unlockCondition) &&
            GameStats.GetInt(unlockCondition) > 0)
        {
            decorationButton.SetActive(true);
            unlockedDecorating = true;
        }

        if (firstTime)
        {
            LockLocations();
            firstTime = false;
        }
    }

    bool unlockedDecorating;

    /// <summary>
    /// Switches every listed sprite between darkColor and white.
    /// </summary>
    private void SetDarknessOfAllSprites(bool dark)
    {
        for (int i = 0; i < spritesToDarken.Length; i++)
        {
            spritesToDarken[i].color = dark ? darkColor : Color.white;
        }
    }

    private void Awake()
    {
        // Starts with the button and panels hidden. CheckUnlockCondition reveals the button later.
        decorationButton.SetActive(false);
        decorationModeObjects.SetActive(false);
        decorationSelectorPanel.SetActive(false);
        instance = this;
    }

    private void Update()
    {
        // Refreshes both currency readouts every frame.
        coinText.text = NumberDisplay.GetDisplay(GameManager.Instance.Coins, true);
        buttonText.text = GameManager.Instance.Buttons.ToString();
    }

    public static DecorationManager instance;


}
