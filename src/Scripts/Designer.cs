/*
 * Builds the design catalogue and the screen that shows it. SetupDesigner turns the settings
 * ranges into DesignRange objects, sorts the settings designs into them by their Range index, and
 * applies saved data and research flags. It then creates one range button, one content panel per
 * range and one DesignUI card per design. Every lookup reads the designRanges list that
 * SetupDesigner fills, so SetupDesigner must run first. Presses on a card come back to
 * ButtonPressed, which queues an ActiveDesign on a station or the production queue, and
 * RefreshDesigner re-checks unlocks and redraws every card.
 */
using System.Collections.Generic;
using Lorlara.FX;
using Lorlara.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lorlara
{
	public class Designer : Panel
	{
		/// <summary>
		/// Assigned only as the last step of SetupDesigner, so it stays null until the lists and UI
		/// exist.
		/// </summary>
		public static Designer instance;

		private Ranges rangesData;
		private Designs designsData;

		/// <summary>
		/// Write-only; BuildDesignList reads it, so it must be set before SetupDesigner for saved
		/// designs to be restored.
		/// </summary>
		public List<DesignSaveData> DataToLoad { set => dataToLoad = value; }

		[SerializeField]
		private ScrollRect scrollRect = null;
		
		[SerializeField]
		private GameObject designRangeContent = null;

		[SerializeField]
		private GameObject rangeButtonUI = null;

		[SerializeField]
		private Transform designRangeButtonParent = null;

		[SerializeField]
		private GameObject designUi = null;
		
		[SerializeField]
		private Transform designRangeConentParent = null;

		[SerializeField]
		private UserInterface uiManager = null;

		[SerializeField]
		private Color lockedColor = Color.white;

		/// <summary>
		/// Indexed by range position in BuildUI, so it needs at least one sprite per range.
		/// </summary>
		[SerializeField]
		private Sprite[] rangeButtonBorderLines = null;

		[SerializeField]
		private Sprite rangeButtonNormal = null;

		[SerializeField]
		private Sprite rangeButtonPressed = null;

		/// <summary>
		/// Index of the range panel currently shown; only SwitchRanges changes it.
		/// </summary>
		private int activeId = 0;
		private List<DesignSaveData> dataToLoad = new List<DesignSaveData>();
		private List<DesignRange> designRanges = new List<DesignRange>();
		/// <summary>
		/// designRangeUis[i] and rangeButtons[i] are added in the same loop pass as
		/// designRanges[i], so the three lists share indices.
		/// </summary>
		private List<GameObject> designRangeUis = new List<GameObject>();
		private List<Button> rangeButtons = new List<Button>();

		/// <summary>
		/// Non-null only while the tutorial pointer is showing; RefreshDesigner creates and stops
		/// it.
		/// </summary>
		private FXPointer woolUnderwearPointer = null;

		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// The order matters: BuildUI attaches a DesignUI to every design built by BuildDesignList,
		/// and RefreshDesigner then calls design.Ui on each design, which relies on that attached
		/// card.
		/// </summary>
		public void SetupDesigner()
		{
			rangesData = GameManager.Instance.Settings.Ranges;
			designsData = GameManager.Instance.Settings.Designs;
			BuildDesignList();
			BuildUI();
			RefreshDesigner();

			instance = this;
		}

		/// <summary>
		/// Linear scan over every range; an unknown id returns false.
		/// </summary>
		public bool IsUnlocked(string id)
        {
			for (int i = 0; i < designRanges.Count; i++)
            {
				foreach(Design design in designRanges[i].Designs)
                {
					if(design.Id == id)
                    {
						return design.Unlocked;
                    }
                }
            }
			return false;
        }

		/// <summary>
		/// Create the designs in a hierarchical structure, with ranges at the top then multiple designs inside them
		/// </summary>
		private void BuildDesignList()
		{
			designRanges.Clear();
			foreach (RangesData range in rangesData.dataArray)
			{
				// A range's index in designRanges equals its position in rangesData.dataArray,
				// which is what designData.Range refers to.
				designRanges.Add(new DesignRange(range));
			}

			foreach (DesignsData designData in designsData.dataArray)
			{
				Design design = new Design(designData);
				// Range is used directly as a list index; for example, with 3 ranges a design with
				// Range 3 is logged and left out of the catalogue.
				if (designRanges.Count <= designData.Range)
				{
					Debug.LogError("Can't add design " + designData.Title + " as there's no range with id " + designData.Range);
				}
				else
				{
					if (dataToLoad.Count > 0)
					{
						// Only the first saved entry with a matching id is loaded, and any later
						// duplicates are ignored.
						for(int i = 0; i < dataToLoad.Count; i++)
						{
							if(dataToLoad[i].id == design.Id)
							{
								design.LoadDesignData(dataToLoad[i]);
								break;
							}
						}
					}

					designRanges[designData.Range].AddDesign(design);
				}
			}

			foreach(DesignRange range in designRanges)
            {
				foreach(Design design in range.Designs)
                {
					// Research state comes from the GameStats key "researched_" plus the id, the
					// same key ResearchAllDesigns writes. It is applied after all saved data has
					// been loaded.
					if(GameStats.ContainsInt("researched_" + design.Id))
                    {
						design.CompleteResearch();
                    }
                }
            }
		}

		/// <summary>
		/// Create the visual side of the designs and ranges. Quite complex due to need to ensure positioning
		/// of the designs is the correct hierarchical structure like BuildDesignList()
		/// </summary>
		private void BuildUI()
		{
			for (int i = 0; i < designRanges.Count; i++)
			{
				// The button prefab is expected to hold the title Text as child 0 and the border
				// Image as child 1; SwitchRangeGraphics toggles that same child 1.
				Button rangeButton = Instantiate(rangeButtonUI, designRangeButtonParent.transform).GetComponent<Button>();
				rangeButton.transform.GetChild(0).GetComponent<Text>().text = designRanges[i].Title.ToUpper();
				rangeButton.transform.GetChild(1).GetComponent<Image>().sprite = rangeButtonBorderLines[i];
				rangeButtons.Add(rangeButton);

				// A per-iteration copy, so each listener captures its own range index rather than
				// the shared loop variable.
				int index = i;

				rangeButton.onClick.AddListener(() => { SwitchRanges(index); SwitchRangeGraphics(rangeButton); AudioManager.instance.PlayTapSound(); });

				Transform designRange = Instantiate(designRangeContent, designRangeConentParent).GetComponent<Transform>();
				designRangeUis.Add(designRange.gameObject);

				for (int j = 0; j < designRanges[i].Designs.Count; j++)
				{
					DesignUI designViewer = Instantiate(designUi, designRange).GetComponent<DesignUI>();
					// Only the first design of each range gets addTag set, which tags its button.
					designViewer.SetupDesign(this, designRanges[i].Designs[j], lockedColor, j == 0 ? true : false);
					designRanges[i].Designs[j].AttachUi(designViewer);

					// The first design of the first range is handed to uiManager as the first
					// research button.
					if(i == 0 && j == 0)
                    {
						uiManager.SetFirstResearchButton(designViewer.GetButtonObject());
                    }
				}

				// Every panel starts hidden; the block below and SwitchRanges(0) then show only
				// the first one.
				designRange.gameObject.SetActive(false);
			}

			if(designRangeUis.Count > 0)
			{
				designRangeUis[0].SetActive(true);
				scrollRect.content = designRangeUis[0].GetComponent<RectTransform>();
			}

			// Selects the first range so that activeId, the scroll content and the pressed graphic
			// all match.
			SwitchRanges(0);
			SwitchRangeGraphics(rangeButtons[0]);
		}

		/// <summary>
		/// Just makes the range buttons alternate the pressed state graphic
		/// </summary>
		private void SwitchRangeGraphics(Button rangeButton)
		{
			// Only the chosen button gets the pressed sprite and its visible border child; all the
			// others are reset to normal.
			foreach (Button button in rangeButtons)
			{
				if (button == rangeButton)
				{
					button.GetComponent<Image>().sprite = rangeButtonPressed;
					button.transform.GetChild(1).gameObject.SetActive(true);
				}
				else
				{
					button.GetComponent<Image>().sprite = rangeButtonNormal;
					button.transform.GetChild(1).gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Call this after anything that changes unlock conditions, coins, wool or queues, because
		/// the cards only redraw here.
		/// </summary>
		public void RefreshDesigner()
		{
			// Loop over all designs and update them, telling them to feel unlocked if they can be
			foreach(DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					design.CheckForUnlock();
					design.Ui.UpdateInfo();
				}
			}

			// Tutorial show item research underneath knitting needle
			if(designRanges.Count > 0 && designRanges[0].Designs.Count > 1)
            {
				Design underwear = designRanges[0].Designs[1];
				if (!underwear.Researched && underwear.Unlocked && !underwear.Researching)
                {
					if(woolUnderwearPointer == null)
					{
						Transform target = underwear.Ui.GetButtonObject().transform;
						// The pointer is parented to the target button, so it follows the button
						// as it moves.
						woolUnderwearPointer = FXPooling.CallFX<FXPointer>(FXID.Pointer, target.position, target);
						woolUnderwearPointer.Setup(target);
					}
                }
				else if(woolUnderwearPointer != null)
                {
					woolUnderwearPointer.Stop();
					woolUnderwearPointer = null;
                }
			}
		}

		/// <summary>
		/// How many of the items in a certain range are unlocked
		/// </summary>
		public float RangeProgress(int id)
		{
			// Returns a count, not a fraction; for example, 2 unlocked designs out of 5 returns 2.
			if(id >= designRanges.Count)
			{
				Debug.LogError("Range doesn't exist with id " + id);
				return 0;
			}
			int unlockedDesigns = 0;
			foreach (Design design in designRanges[id].Designs)
			{
				if (design.Unlocked)
				{
					unlockedDesigns++;
				}
			}
			return unlockedDesigns;
		}

		/// <summary>
		/// Find the most recently unlocked items in the whole game
		/// </summary>
		public List<string> MostRecentUnlockIds(int amount)
		{
			// Keeps a rolling window of the last `amount` qualifying ids in catalogue order, not
			// in unlock time. For example, with amount 2 and qualifying designs A, B and C, A is
			// dropped and the result is [B, C].
			List<string> ids = new List<string>();
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					if (design.Unlocked && design.Researched)
					{
						if(ids.Count >= amount)
                        {
							ids.RemoveAt(0);
						}
						ids.Add(design.Id);
					}
				}
			}
			return ids;
		}

		public int GetPriceOfMostRecentlyUnlockedItem()
        {
			// Walks the catalogue in order and stops at the first locked design, returning the
			// price of the unlocked design just before it. If the very first design is locked, the
			// starting value is returned, which is that design's own price.
			Design selectedDesign = designRanges[0].Designs[0];
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					if (design.Unlocked)
					{
						selectedDesign = design;
					}
					else
					{
						return selectedDesign.SellingPrice;
					}
				}
			}
			return selectedDesign.SellingPrice;
		}

		/// <summary>
		/// Find the number of required taps to make a specific design
		/// </summary>
		public int GetTapsNeededForAnItem(string itemId)
		{
			// 1 is the fallback when no design has this id.
			int taps = 1;
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					if (design.Id == itemId)
					{
						return design.TapsNeeded(StationType.Knit);
					}
				}
			}
			return taps;
		}

		/// <summary>
		/// Same scan as GetTapsNeededForAnItem, but it asks for the Research station's taps; it
		/// also falls back to 1.
		/// </summary>
		public int GetResearchTapsNeededForAnItem(string itemId)
		{
			int taps = 1;
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					if (design.Id == itemId)
					{
						return design.TapsNeeded(StationType.Research);
					}
				}
			}
			return taps;
		}

		/// <summary>
		/// How many items are in a specific range, not general useful but needed for certain tutorial stuff
		/// </summary>
		public float RangeLength(int id)
		{
			if (id >= designRanges.Count)
			{
				Debug.LogError("Range doesn't exist with id " + id);
				return 0;
			}
			return designRanges[id].Designs.Count;
		}

		public int GetActiveId() => activeId;

		private void SwitchRanges(int id)
		{
			// An out-of-range id is logged and leaves the current panel and activeId unchanged.
			if(designRangeUis.Count <= id)
			{
				Debug.LogError("No range: " + id);
				return;
			}

			for(int i = 0; i < designRangeUis.Count; i++)
            {
				designRangeUis[i].SetActive(i == id);
			}
			activeId = id;
			scrollRect.content = designRangeUis[id].GetComponent<RectTransform>();
		}

		/// <summary>
		/// When an item is selected, decide whether it should be unlocked and researched OR unlocked and created
		/// </summary>
		/// <param name="design"></param>
		public void ButtonPressed(Design design)
		{
			// Unlocked but unresearched designs take the research path, and unlocked researched
			// designs take the production path. Locked designs fall through both branches, so
			// pressing them does nothing.
			if (design.Unlocked && !design.Researched)
			{
				if (GameManager.Instance.HasCoins(design.ResearchCost))
				{
					// We can only research 1 item at a time
					List<Station> researchStations = Station.Stations(StationType.Research);
					// If any research station already holds a design, the press is ignored. Coins
					// are spent only after the design has been queued.
					foreach (Station station in researchStations)
					{
						if (station.CurrentDesign != null)
						{
							return;
						}
					}
					Station.AddDesignToStationQueue(StationType.Research, new ActiveDesign(design));

					GameManager.Instance.SpendCoins(design.ResearchCost);
					AudioManager.instance.PlaySound(FxClips.Click, 0, 0.4f);
					uiManager.CloseTabs();
				}
				else
				{
					// Cannot afford then quit
					return;
				}
			}
			else if (design.Unlocked && design.Researched)
			{
				// Wool is only checked here; no wool is spent in this method before the design is
				// handed to the production queue.
				if (GameManager.Instance.HasWool(design.WoolType, design.WoolCost))
				{
					Debug.Log("Design Selected: " + design.Title + " Wooltype: " + design.WoolType);
					GameManager.Instance.AddDesignToProductionQueue(new ActiveDesign(design));

					AudioManager.instance.PlaySound(FxClips.Click, 0, 0.4f);
					RefreshDesigner();
				}
			}
		}

		/// <summary>
		/// Restore path: it skips the unlock and wool checks and passes true to
		/// AddDesignToProductionQueue, which ButtonPressed does not.
		/// </summary>
		public void ForceDesignToQueue(string designId)
		{
			Design designFound = null;
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					if (design.Id == designId)
					{
						designFound = design;
						break;
					}
				}
				if(designFound != null)
                {
					break;
                }
			}

			if(designFound == null)
            {
				Debug.LogError("Couldn't find design to load: " + designId);
				return;
            }
			Debug.Log("Re-adding to queue: " + designFound.Title);
			GameManager.Instance.AddDesignToProductionQueue(new ActiveDesign(designFound), true);
		}

		/// <summary>
		/// Logs and returns null for an unknown id, so callers must handle null.
		/// </summary>
		public Design GetDesign(string id)
        {
			Design designFound = null;
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					if (design.Id == id)
					{
						designFound = design;
						break;
					}
				}
				if (designFound != null)
				{
					break;
				}
			}
			if (designFound == null)
			{
				Debug.LogError("Couldn't find design to load: " + id);
			}
			return designFound;
		}

		/// <summary>
		/// Always drives the first station of the given type, forcing taps minus one with a minimum
		/// of 1. For example, taps 5 becomes ForceTaps(4), and taps 0 or 1 becomes 1. The non-Spin
		/// path queues, then forces taps, then interacts; the Spin path uses the production queue
		/// and calls Interact before ForceTaps.
		/// </summary>
		public void ForceNewDesignToStation(string designId, StationType stationType, int taps)
		{
			Design designFound = null;
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					if (design.Id == designId)
					{
						designFound = design;
						break;
					}
				}
				if (designFound != null)
				{
					break;
				}
			}

			if (designFound == null)
			{
				Debug.LogError("Couldn't find design to load: " + designId);
				return;
			}

			if(stationType != StationType.Spin)
            {
				Station.AddDesignToStationQueue(stationType, new ActiveDesign(designFound));
				Station station = Station.Stations(stationType)[0];
				station.ForceTaps(taps <= 1 ? 1 : taps - 1);
				station.Interact();
			}
			else
            {
				GameManager.Instance.AddDesignToProductionQueue(new ActiveDesign(designFound), true);
				Station station = Station.Stations(stationType)[0];
				station.Interact();
				station.ForceTaps(taps <= 1 ? 1 : taps - 1);
			}
		}

		/// <summary>
		/// Unlocks and researches every design, stores each research flag in GameStats, and sets
		/// the save flag forceAllClothingUnlocks.
		/// </summary>
		public void ResearchAllDesigns()
        {
			foreach (DesignRange designRange in designRanges)
			{
				foreach (Design design in designRange.Designs)
				{
					design.Unlock();
					design.CompleteResearch();
					GameStats.Set("researched_" + design.Id, 1);
				}
			}
			GameManager.Instance.Persistence.Save.forceAllClothingUnlocks = true;
		}
	}

	/// <summary>
	/// Order comes from a static counter shared by every DesignRange ever created, so rebuilding
	/// the list does not reset it back to 0.
	/// </summary>
	public class DesignRange
	{
		RangesData data;
		int order;
		List<Design> designs = new List<Design>();
		static int ranges = 0;

		public DesignRange(RangesData data)
		{
			this.data = data;
			order = ranges;
			ranges++;
		}

		public void AddDesign(Design design)
		{
			// A null design is logged but still added to the list.
			if (design == null)
			{
				Debug.LogError("Design is null.");
			}
			designs.Add(design);
		}

		public string Title { get => data.Title; }
		public string Id { get => data.Id; }
		public int Order { get => order; }
		public List<Design> Designs { get => designs; }
	}

	/// <summary>
	/// A single design card. Its local unlocked and researched flags are set only through Unlock
	/// and ResearchedItem, and UpdateInfo redraws the card from those flags.
	/// </summary>
	public class DesignUI : MonoBehaviour
	{
		private Design design;

		[SerializeField]
		Text title = null,
			sellingPrice = null,
			produceResearchTaps = null,
			produceResearch = null;

		[SerializeField]
		GameObject lockedOverlay = null;

		[SerializeField]
		Text lockedText = null;

		[SerializeField]
		Image icon = null;

		[SerializeField]
		Button button = null;

		[SerializeField]
		private Button showButton = null;

		[SerializeField]
		private Text costText = null,
			actionText = null;

		[SerializeField]
		private Text lockedMessage = null;

		[SerializeField]
		private Image costIcon = null;

		[SerializeField]
		private Sprite
			lockedSprite = null,
			researchSprite = null,
			unlockedSprite = null;

		[SerializeField]
		private Sprite[] woolIcons = null;

		[SerializeField]
		private Sprite coinIcon = null;

		bool unlocked = false, researched = false;
		WoolType woolType;
		Color lockedColour;

		/// <summary>
		/// Every card starts in the locked look, whatever the design's state; Unlock or
		/// ResearchedItem must be called to change it.
		/// </summary>
		public void SetupDesign(Designer designer, Design design, Color lockedColor, bool addTag = false)
		{
			this.design = design;
			title.text = "LOCKED";
			sellingPrice.text = NumberDisplay.GetDisplay(design.SellingPriceWithBonuses);
			produceResearch.text = "RESEARCH:";
			produceResearchTaps.text = design.Level.ToString();
			lockedText.text = "LOCKED";
			showButton.image.sprite = lockedSprite;

			icon.sprite = design.Icon;
			// The icon stays a dark, translucent silhouette until ResearchedItem sets it to white.
			icon.color = new Color(0, 0, 0, 0.35f);
			if(addTag)
            {
				button.gameObject.tag = "FirstItemButton";
            }
			lockedColour = lockedColor;

			LockButton("LOCKED");
			button.onClick.AddListener(() => { designer.ButtonPressed(design); });
		}

		/// <summary>
		/// The reason is only shown while the card is neither unlocked nor researched.
		/// </summary>
		public void UpdateLockReason(string reason)
        {
			if(!unlocked && !researched)
            {
				lockedText.text = reason.ToUpper() + "!";
            }
        }

		public void Unlock()
		{
			// Once a design is researched, this returns early so the produce view is not replaced
			// by the research view.
			if (researched)
			{
				return;
			}
			UnlockButton();
			icon.sprite = design.Icon;
			unlocked = true;
			lockedOverlay.SetActive(false);
			title.text = design.Title.ToUpper();
			actionText.text = researched ? "PRODUCE: " : "RESEARCH:";
			costText.text = NumberDisplay.GetDisplay(design.ResearchCost, true);
			costIcon.sprite = coinIcon;
		}

		public void ResearchedItem()
        {
			researched = true;

			produceResearch.text = "LEVEL:";
			produceResearchTaps.text = design.Level.ToString();
			icon.sprite = design.Icon;
			lockedOverlay.SetActive(false);
			unlocked = true;
			title.text = design.Title.ToUpper();

			icon.color = Color.white;

			if (GameManager.Instance.HasWool(design.WoolType, design.WoolCost))
			{
				UnlockButton();
				actionText.text = "PRODUCE:";
				costText.text = design.WoolCost.ToString();
				// Wool icons are indexed by the design's rangeIndex.
				costIcon.sprite = woolIcons[design.rangeIndex];
			}
			else
			{
				LockButton("NEED " + design.WoolCost + " WOOL", 2);
			}
			showButton.image.sprite = unlockedSprite;
		}

		public void UpdateInfo()
		{
			sellingPrice.text = NumberDisplay.GetDisplay(design.SellingPriceWithBonuses);

			// The queue-full check runs after the wool check and overrides it; for example, with
			// enough wool but a full queue, the button still ends locked as "FULL QUEUE".
			if (researched && unlocked)
			{
				title.text = design.Title.ToUpper();

				if (GameManager.Instance.HasWool(design.WoolType, design.WoolCost))
				{
					UnlockButton();
					actionText.text = "PRODUCE:";
					costIcon.sprite = woolIcons[design.rangeIndex];
					costText.text = design.WoolCost.ToString();
				}
				else
				{
					LockButton("NEED " + design.WoolCost + " WOOL", 2);
				}

				if(!GameManager.Instance.CanAddDesignToProductionQueue())
                {
					LockButton("FULL QUEUE");
				}
			}
			else if(unlocked)
			{
				title.text = design.Title.ToUpper();
				if(researched)
                {
					actionText.text = "PRODUCE:";
				}
                else
                {
					actionText.text = "RESEARCH:";
				}
				costIcon.sprite = coinIcon;
				costText.text = design.ResearchCost.ToString();
				showButton.image.sprite = researchSprite;

				// The checks are in priority order: already researching, then no free research
				// station, then too few coins; only when all pass is the button enabled.
				if (design.Researching)
				{
					LockButton("RESEARCHING");
				}
				else if(!Station.CanAddDesignToStationQueue(StationType.Research))
                {
					LockButton("NO RESEARCHERS");
				}
				else if (!GameManager.Instance.HasCoins(design.ResearchCost))
				{
					LockButton("NEED " + NumberDisplay.GetDisplay(design.ResearchCost, true) + " COINS", 1);
				}
				else
				{
					UnlockButton();
				}
			}
		}

        public GameObject GetButtonObject() => button.gameObject;

        /// <summary>
        /// reason 0 hides the cost row, 1 shows the coin research cost, and 2 shows the wool
        /// production cost.
        /// </summary>
        private void LockButton(string message, int reason = 0)
		{
			lockedMessage.enabled = true;
			ChangeButtonState(false, reason);
			lockedMessage.text = message;
		}

		private void UnlockButton()
        {
			lockedMessage.enabled = false;
			ChangeButtonState(true);
		}

		/// <summary>
		/// Block or allow the button to be pressed, graphics just change
		/// </summary>
		private void ChangeButtonState(bool newState, int reason = 0)
		{
			// With a reason above 0, the cost row stays visible in red and the locked message is
			// hidden again, even though LockButton had just enabled it.
			if(reason > 0)
            {
				costText.color = new Color(0.941f, 0.502f, 0.502f);
				lockedMessage.enabled = false;
				costText.enabled = true;
				actionText.enabled = true;
				costIcon.enabled = true;
				actionText.color = GameManager.Instance.BlueColor;
				if (reason == 1)
				{
					costIcon.sprite = coinIcon;
					actionText.text = "RESEARCH: ";
					costText.text = NumberDisplay.GetDisplay(design.ResearchCost, true);
				}
                else
                {
					costIcon.sprite = woolIcons[design.rangeIndex];
					actionText.text = "PRODUCE: ";
					costText.text = NumberDisplay.GetDisplay(design.WoolCost, true);
				}
            }
            else
            {
				costText.enabled = newState;
				actionText.enabled = newState;
				costIcon.enabled = newState;
				actionText.color = Color.white;
			}

			// This runs after either branch, so a disabled button always ends with red cost text
			// and an enabled one with white.
			costText.color = newState ? Color.white : new Color(0.941f, 0.502f, 0.502f);
			button.interactable = newState;
			showButton.interactable = newState;
		}
	}
}
