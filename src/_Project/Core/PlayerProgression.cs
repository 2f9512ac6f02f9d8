/*
 * Runs scripted onboarding tutorials as coroutines. Each one hides most of the HUD, switches off
 * gameplay permissions through boolean flags, then points at one object after another and waits
 * for the player to tap it before showing the next step. Setup must run before CheckForTutorial or
 * StartOrdersTutorial, because both read the progression record that Setup loads from the
 * persisted save. Other scripts read the Allow properties and public flags to decide whether an
 * action is currently permitted. The starting tutorial also waits on grandadHasCompletedWork and
 * brotherHasSoldItem, which nothing in this class sets true. At its end, each tutorial restores
 * the flags and hidden controls and saves the game.
 */
using Lorlara;
using Lorlara.Characters;
using Lorlara.FX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is the Player Progression core of the game
/// Used to give in depth info to each new player on how to use the game
/// </summary>

namespace Lorlara
{
	/// <summary>
	/// Marked Serializable so it can sit in the persisted save as progressSave; a fresh instance
	/// has both flags false.
	/// </summary>
	[System.Serializable]
	public class ProgressionData
	{
		/// <summary>
		/// Set true only at the end of StartingTutorial; while it is false, CheckForTutorial starts
		/// that tutorial unless settings skip it.
		/// </summary>
		public bool completedFirstTutorial;
		/// <summary>
		/// StartOrdersTutorial returns early when this is true.
		/// </summary>
		public bool completedOrdersTutorial;
	}

	public class PlayerProgression : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, so if more than one component exists the last one to awake is the
		/// instance.
		/// </summary>
		public static PlayerProgression instance;

		#region Variables
		/// <summary>
		/// Null until Setup runs, so CheckForTutorial or StartOrdersTutorial called earlier would
		/// throw on it.
		/// </summary>
		private ProgressionData save;
		/// <summary>
		/// Read-only views of the private flags below; only the tutorial coroutines change them,
		/// and they start true so play is unrestricted outside a tutorial.
		/// </summary>
		public bool AllowRefundingItems { get { return allowRefundingItems; } }
		public bool AllowNotifications { get { return allowNotifications; } }
		public bool AllowPressingOnMother { get { return allowPressingOnMother; } }
		public bool AllowPressingOnGrandad { get { return allowPressingOnGrandad; } }
		public bool AllowingSheeringOfSheep { get { return allowingSheeringOfSheep; } }
		public bool AllowSkipping { get { return allowSkipping; } }

		/// <summary>
		/// While true, every finished Tap reports one analytics step under tutorialType.
		/// </summary>
		private bool inTutorial = false;
		private bool allowRefundingItems = true;
		private bool allowNotifications = true;
        private bool allowPressingOnMother = true;
        private bool allowPressingOnGrandad = true;
		private bool allowingSheeringOfSheep = true;
		/// <summary>
		/// These two are public fields rather than read-only properties, so other scripts can
		/// change them as well as read them.
		/// </summary>
		public bool allowUpgradeOfSlots = true;
		public bool allowChangingShopTabs = true;
		private bool allowSkipping = true;
		/// <summary>
		/// Assigned at the start of each tutorial coroutine so that step events from Tap are
		/// counted against the running tutorial.
		/// </summary>
		Analytics.EventId tutorialType;

		/// <summary>
		/// Tap appends every prompt it adds; RemoveAllTouchPrompts calls Remove on each live entry
		/// but does not clear the list.
		/// </summary>
		private List<TouchPromptTarget> activeTouchPrompts = new List<TouchPromptTarget>();

		[SerializeField] GameObject tapPrompt, tapPromptUi, infoBox;
		[SerializeField] Text infoBoxText;
		[SerializeField] GameObject research, spin, dye, knit, qa, sell;
        [SerializeField] GameObject grandad, dad, gran, mc, brother;
        [SerializeField] GameObject characterSelection;
        [SerializeField] GameObject designerExitButton, upgradeCharacterButton, characterExitButton;
        [SerializeField] GameObject sheep, buttonCurrency;
        [SerializeField] GameObject sheepUpgradeButton, shopExitButton;
        /// <summary>
        /// Filled by UnlockGrandadsLevelIcon and UnlockWoolSheepLvlIcon; if no icon matches, they
        /// stay unset and the later .gameObject access throws.
        /// </summary>
        Button grandadLvlIcon, sheepLvlIcon;
        /// <summary>
        /// Filled only by HideAllUI, so the level-icon helpers and EndFirstTutorial depend on
        /// HideAllUI having run first.
        /// </summary>
        GameObject[] lvlIcons;
		[SerializeField] GameObject ordersBox;
		[SerializeField] GameObject startOrderButton, orderPanel;
        [SerializeField] GameObject currencies, queues, packs, designsIcon, characterIcon, shopIcon, customizeIcon, wools, levelUpButtons, optionsButton, buyCoinsPlus, secondSheep, fineSheep;
        [SerializeField] Button buyCoinsButton;
        [SerializeField] Button woolIcon;
        [SerializeField] Button motherUp, grandadUp, fatherUp, grandmaUp, libbyUp, brotherUp;
        [SerializeField] Sheep sheepScript;

        /// <summary>
        /// Reset to false before each wait on them in StartingTutorial; the wait ends only when
        /// code outside this class sets them true.
        /// </summary>
        public bool grandadHasCompletedWork = false;
		public bool brotherHasSoldItem = false;
		public bool orderStarted = false;
        #endregion

        private void Awake()
		{
			instance = this;
		}

        public void Setup()
        {
            // With no stored record, as on a first launch, a new ProgressionData is used, so both
            // tutorials count as incomplete.
            if(GameManager.Instance.Persistence.Save.progressSave != null)
            {
                save = GameManager.Instance.Persistence.Save.progressSave;
            }
            else
            {
                save = new ProgressionData();
            }
        }

        /// <summary>
        /// Only places the reference on the save object; it does not call SaveGame itself.
        /// </summary>
        public void Save()
        {
            GameManager.Instance.Persistence.Save.progressSave = save;
        }

        public void CheckForTutorial()
        {
            if(!save.completedFirstTutorial && !GameManager.Instance.Settings.SkipStartingTutorial)
            {
                StartCoroutine(StartingTutorial());
            }
        }

        public void CheckForFineWoolTutorial()
        {
            if(GameManager.Instance.Settings.SkipFineWoolTutorial)
            {
                return;
            }

            // All four conditions must hold: the completion stat is absent, the research stat is
            // present, HasCoins(10000) passes and the fine wool sheep is at level 0. The stat is
            // set and the game saved before the coroutine starts, so this check fails on every
            // later call even if the tutorial is interrupted.
            if(!GameStats.ContainsInt("completedFineWoolTutorial") && GameStats.ContainsInt("researched_de_fineeunderwear") && GameManager.Instance.HasCoins(10000) && SheepManager.instance.GetSheepLevel(WoolType.FineWool) == 0 )
            {
                Debug.Log("Starting fine wool tutorial.");
                GameManager.Instance.GetUserInterface().CloseTabs();
                GameStats.Set("completedFineWoolTutorial", 1);
                GameManager.Instance.SaveGame();
                StartCoroutine(FineSheepTutorial());
            }
        }

        private void HideAllUI()
        {
            currencies.SetActive(false);
            queues.SetActive(false);
            packs.SetActive(false);
            designsIcon.SetActive(false);
			characterIcon.SetActive(false);
			shopIcon.SetActive(false);
			wools.SetActive(false);
			levelUpButtons.SetActive(false);
            buttonCurrency.SetActive(false);
            // FindGameObjectsWithTag returns only active objects, so the array holds just the
            // level icons that are active at the moment of this call.
            lvlIcons = GameObject.FindGameObjectsWithTag("LevelIcon");
            HideLvlIcons();
        }

        /// <summary>
        /// Shared by both tutorials; it does not show queues, currencies or wools, which
        /// StartingTutorial unlocks along the way and FineSheepTutorial unlocks right after calling
        /// this.
        /// </summary>
        private void EndFirstTutorial()
        {
            designsIcon.SetActive(true);
            characterIcon.SetActive(true);
            shopIcon.SetActive(true);
            characterSelection.SetActive(true);
            buttonCurrency.SetActive(true);
            for (int i = 0; i < lvlIcons.Length; i++)
			{
				lvlIcons[i].SetActive(true);
			}
		}

		private void HideLvlIcons()
		{
			for (int i = 0; i < lvlIcons.Length; i++)
			{
				lvlIcons[i].SetActive(false);
			}
		}

		private void UnlockQueue()
		{
			queues.SetActive(true);
		}

		private void UnlockCurrency()
		{
			currencies.SetActive(true);
		}

		private void UnlockCharAndDesigns()
		{
			designsIcon.SetActive(true);
			characterIcon.SetActive(true);
		}

		private void UnlockWool()
		{
			wools.SetActive(true);
		}

		private void UnlockCharactersLevelIcons()
		{
            for (int i = 0; i < lvlIcons.Length; i++)
            {
				// The icon is expected two levels below its progress bar; an icon with fewer than
				// two parents throws on parent.parent.
				if(lvlIcons[i].transform.parent.parent.GetComponent<TaskProgressBar>())
				{
					lvlIcons[i].SetActive(true);
				}
            }
            characterSelection.SetActive(true);
        }

		private void UnlockGrandadsLevelIcon()
		{
			// Uses the worker of the first spin station, so this throws if there are no spin
			// stations.
			List<Station> spinningStations = Station.Stations(StationType.Spin);
			Worker worker = spinningStations[0].GetWorker();
			TaskProgressBar targetProgressBar = worker.ProgressBar;


			for (int i = 0; i < lvlIcons.Length; i++)
			{
				TaskProgressBar progBar = lvlIcons[i].transform.parent.parent.GetComponent<TaskProgressBar>();

				// Shows only the first icon whose progress bar is the worker's bar, and caches its
				// Button for the tutorial to tap.
				if (progBar && targetProgressBar == progBar)
				{
                    grandadLvlIcon = lvlIcons[i].gameObject.GetComponent<Button>();
					lvlIcons[i].SetActive(true);
					break;
				}
			}
		}

		private void UnlockWoolSheepLvlIcon()
		{
			// Same lookup as the grandad icon, matched against the progress bar of the Wool sheep
			// instance.
			TaskProgressBar targetProgressBar = SheepManager.instance.GetInstanceOfSheep(WoolType.Wool).ProgressBar;

			for (int i = 0; i < lvlIcons.Length; i++)
			{
				TaskProgressBar progBar = lvlIcons[i].transform.parent.parent.GetComponent<TaskProgressBar>();

				if (progBar && targetProgressBar == progBar)
				{
                    sheepLvlIcon = lvlIcons[i].gameObject.GetComponent<Button>();
					lvlIcons[i].SetActive(true);
					break;
				}
			}
		}

		private void ShowInfoBox(string info)
		{
			AudioManager.instance.PlaySound(FxClips.Select_Mc);
			infoBoxText.text = info;
			infoBox.SetActive(true);
		}

		private void HideInfoBox()
		{
			infoBox.SetActive(false);
			AudioManager.instance.PlaySound(FxClips.Tab_Close);
		}

		private void HideMenus()
		{
			GameManager.Instance.GetUserInterface().CloseTabs();
        }

        /// <summary>
        /// allowOveride is passed straight to the camera's MoveToTarget and defaults to false.
        /// </summary>
        private void MoveCamera(Vector3 target,bool allowOveride=false)
		{
			GameManager.Instance.cameraMovement.MoveToTarget(target,GameManager.Instance.Settings.CameraAutoMoveSpeed,allowOveride);
        }

		private void AllowSaving(bool allow)
		{
			GameManager.Instance.AllowSaving(allow);
		}

		private void RemoveAllTouchPrompts()
		{
			for (int i = 0; i < activeTouchPrompts.Count; i++)
			{
				// Unity's overloaded null check skips prompts whose objects have been destroyed.
				if(activeTouchPrompts[i] != null)
				{
					activeTouchPrompts[i].Remove();
				}
			}
		}

        void GrowSheepWool()
        {
            // Called before the second shearing step so the sheep has wool to shear straight away.
            sheepScript.InstaGrow();
        }

        /// <summary>
        /// Callers write yield return StartCoroutine(Tap(...)), so the tutorial resumes only after
        /// this finishes. The pointer FX goes to overridePosition when one is given, but the
        /// TouchPromptTarget is always added to target. For example, Tap(spin, true, 1, grandad)
        /// points at grandad, yet only a tap on spin releases the wait. neededTaps is handed to the
        /// prompt's Setup.
        /// </summary>
        IEnumerator Tap(GameObject target, bool moveCamera = false, int neededTaps = 1, GameObject overridePosition = null, OctDir pointDir = OctDir.UpLeft)
        {
            bool tapped = false;
            
            GameObject actualTarget = overridePosition==null?target:overridePosition;
            FXPointer fx = FXPooling.CallFX<FXPointer>(FXID.Pointer, default, null);
            fx.Setup(actualTarget.transform, pointDir, 0, true, 1f);

            TouchPromptTarget targetScript = target.AddComponent<TouchPromptTarget>();
            activeTouchPrompts.Add(targetScript);
            // The lambda captures the local tapped, and this callback is the only thing that sets
            // it, so the WaitUntil below can end only through the prompt.
            targetScript.Setup(()=> tapped = true, false, neededTaps);

            if(moveCamera)
            {
                // The camera moves to target's position, not to overridePosition.
                GameManager.Instance.cameraMovement.MoveToTarget(target.transform.position,GameManager.Instance.Settings.CameraAutoMoveSpeed);
            }

            yield return new WaitUntil(()=> tapped);
            fx.Stop();

            if(inTutorial)
            {
                // Outside a tutorial a tap is not reported, because inTutorial is false.
                Analytics.TutorialStep(tutorialType);
            }
        }

        public void StartOrdersTutorial()
        {
            if(save.completedOrdersTutorial)
            {
                return;
            }
            StartCoroutine(OrdersTutorial());
        }

        IEnumerator OrdersTutorial()
        {
            yield return null;
        }

        IEnumerator StartingTutorial()
        {
            Debug.Log("Starting tutorial");
            // Static switch that stays on until the second sock is started, later in this
            // coroutine.
            Station.DisableStationTapPrompts = true;
            tutorialType = Analytics.EventId.StartingTutorial;

            Analytics.IsStartingTutorial(tutorialType, true);
            inTutorial = true;

            HideAllUI();

            // Saving stays off until the end, where AllowSaving(true) is followed by SaveGame.
            AllowSaving(false);
            allowRefundingItems = false;
            allowSkipping = false;
            allowingSheeringOfSheep = false;
            allowNotifications = false;
            allowPressingOnGrandad = false;
            characterExitButton.SetActive(false);
            shopExitButton.SetActive(false);
            designerExitButton.SetActive(false);
            optionsButton.SetActive(false);
            allowUpgradeOfSlots = false;
            woolIcon.interactable = false;
            buyCoinsPlus.SetActive(false);
            buyCoinsButton.interactable = false;
            motherUp.interactable = false;
            grandadUp.interactable = false;
            fatherUp.interactable = false;
            grandmaUp.interactable = false;
            libbyUp.interactable = false;
            brotherUp.interactable = false;

            yield return new WaitForSeconds(0.2f);

            // The designer is opened briefly because FindGameObjectWithTag finds only active
            // objects, and the first item button exists in that view. The button reference is kept
            // for every later tap, after which the designer is closed again.
            GameManager.Instance.GetUserInterface().OpenDesigner();

            yield return new WaitForSeconds(0.3f);

            GameObject firstItemButton = GameObject.FindGameObjectWithTag("FirstItemButton");

            GameManager.Instance.GetUserInterface().CloseTabs();

            yield return new WaitForSeconds(0.5f);

            HideAllUI();

            ShowInfoBox("Welcome to the Sheep Shop. Let's research a design!");

            // Research is tapped once to open it, then the first design is picked, then research
            // takes ten taps.
            yield return StartCoroutine(Tap(research, true));
            HideInfoBox();
            yield return StartCoroutine(Tap(firstItemButton, false, 1, null, OctDir.Down));
            yield return StartCoroutine(Tap(research, false, 10));
            allowPressingOnMother = false;
            yield return new WaitForSeconds(1.5f);

            ShowInfoBox("Now it's researched, produce and sell the design!");
            UnlockQueue();
            allowPressingOnGrandad = true;
            // The tap must land on the spin station while the pointer sits over grandad, and the
            // camera moves to the station.
            yield return StartCoroutine(Tap(spin, true, 1, grandad));
            HideInfoBox();
            yield return StartCoroutine(Tap(firstItemButton, false, 1, null, OctDir.Down));
            // The designer exit button is shown only for the one tap that needs it, then hidden
            // again.
            designerExitButton.SetActive(true);
            yield return StartCoroutine(Tap(designerExitButton, false, 1, null, OctDir.Right));
            designerExitButton.SetActive(false);
            allowPressingOnGrandad = false;
            // Each station takes ten taps with the pointer over its family member, with a pause of
            // Settings.ItemThrowTime between stations; currencies appear before the final sell
            // tap.
            yield return StartCoroutine(Tap(spin, false, 10, grandad));
            MoveCamera(Vector3.zero);
            yield return new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
            yield return StartCoroutine(Tap(dye, false, 10, dad));
            yield return new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
            yield return StartCoroutine(Tap(knit, false, 10, gran));
            yield return new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
            yield return StartCoroutine(Tap(qa, false, 10, mc));
            UnlockCurrency();
            yield return new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
            yield return StartCoroutine(Tap(sell));
            yield return new WaitForSeconds(2f);

            ShowInfoBox("Upgrade a family member so they can work by themselves!");

            // Must run before the next tap because it fills grandadLvlIcon, which is dereferenced
            // there.
            UnlockGrandadsLevelIcon();
            MoveCamera(grandad.transform.position);
            yield return StartCoroutine(Tap(grandadLvlIcon.gameObject));
            HideInfoBox();
            levelUpButtons.SetActive(false);
            yield return StartCoroutine(Tap(upgradeCharacterButton));
            upgradeCharacterButton.SetActive(false);
            levelUpButtons.SetActive(false);
            characterExitButton.SetActive(true);
            yield return StartCoroutine(Tap(characterExitButton, false, 1, null, OctDir.Right));
            HideLvlIcons();


            ShowInfoBox("Make and sell another sock!");
            // Grants wool before the second production run, which this time ends through the
            // completion flags rather than through taps.
            GameManager.Instance.AddWool(WoolType.Wool);
            allowPressingOnGrandad = true;
            yield return StartCoroutine(Tap(spin, false, 1, grandad));
            HideInfoBox();
            Station.DisableStationTapPrompts = false;
            yield return StartCoroutine(Tap(firstItemButton, false, 1, null, OctDir.Down));
            // Both flags are cleared before the exit tap, so only events after this point can
            // release the two waits below.
            grandadHasCompletedWork = false;
            brotherHasSoldItem = false;
            designerExitButton.SetActive(true);
            yield return StartCoroutine(Tap(designerExitButton, false, 1, null, OctDir.Right));
            allowPressingOnGrandad = false;
            yield return new WaitUntil(() => grandadHasCompletedWork);
            MoveCamera(Vector3.zero);
            yield return new WaitUntil(() => brotherHasSoldItem);
            yield return new WaitForSeconds(2f);

            UnlockWool();
            ShowInfoBox("Tap the sheep to shear it!");
            // Shearing is allowed only for the duration of this single tap.
            allowingSheeringOfSheep = true;
            yield return StartCoroutine(Tap(sheep,true));
            allowingSheeringOfSheep = false;
            HideInfoBox();
            yield return new WaitForSeconds(2.5f);
            ShowInfoBox("Upgrade it so it yields more wool!");

            allowingSheeringOfSheep = false;
            // Must run before the tap because it fills sheepLvlIcon.
            UnlockWoolSheepLvlIcon();
            yield return StartCoroutine(Tap(sheepLvlIcon.gameObject));
            HideInfoBox();
            yield return StartCoroutine(Tap(sheepUpgradeButton));
            // Disabled after a single upgrade and re-enabled at the very end of the tutorial.
            sheepUpgradeButton.GetComponent<Button>().interactable = false;
            shopExitButton.SetActive(true);
            yield return StartCoroutine(Tap(shopExitButton, false, 1, null, OctDir.Right));
            HideLvlIcons();
            allowingSheeringOfSheep = true;
            GrowSheepWool();
            yield return StartCoroutine(Tap(sheep,true));
            yield return new WaitForSeconds(1f);
            MoveCamera(Vector3.zero);

            yield return new WaitForSeconds(1.5f);
            designsIcon.SetActive(true);
            designerExitButton.SetActive(false);
            ShowInfoBox("Access the designs from this button too. Let's make another sock!");
            yield return StartCoroutine(Tap(designsIcon, false, 1, null, OctDir.Down));
            designsIcon.SetActive(false);


            HideInfoBox();
            yield return StartCoroutine(Tap(firstItemButton, false, 1, null, OctDir.Down));
            grandadHasCompletedWork = false;
            brotherHasSoldItem = false;
            designerExitButton.SetActive(true);
            yield return StartCoroutine(Tap(designerExitButton, false, 1, null, OctDir.Right));
            allowPressingOnGrandad = false;
            yield return new WaitUntil(() => grandadHasCompletedWork);
            MoveCamera(Vector3.zero);
            yield return new WaitUntil(() => brotherHasSoldItem);
            yield return new WaitForSeconds(1f);

            characterIcon.SetActive(true);
            characterExitButton.SetActive(false);
            characterSelection.SetActive(true);
            ShowInfoBox("Let's upgrade some more family members, this time through this button!");
            // The character icon is shown only for this tap and hidden again right after it.
            yield return StartCoroutine(Tap(characterIcon, false, 1, null, OctDir.Down));
            upgradeCharacterButton.SetActive(false);
            characterIcon.SetActive(false);

            HideInfoBox();
            levelUpButtons.SetActive(false);
            // Mother, father, grandma and libby are each made interactable for one level-up tap
            // and one upgrade tap, then locked again; grandad and brother are not part of this
            // round.
            motherUp.interactable = true;
            levelUpButtons.SetActive(false);
            yield return StartCoroutine(Tap(motherUp.gameObject, false, 1, null, OctDir.DownLeft));
            levelUpButtons.SetActive(false);
            motherUp.interactable = false;
            yield return StartCoroutine(Tap(upgradeCharacterButton));
            upgradeCharacterButton.SetActive(false);
            levelUpButtons.SetActive(false);
            levelUpButtons.SetActive(false);

            fatherUp.interactable = true;
            levelUpButtons.SetActive(false);
            yield return StartCoroutine(Tap(fatherUp.gameObject, false, 1, null, OctDir.DownLeft));
            levelUpButtons.SetActive(false);
            fatherUp.interactable = false;
            yield return StartCoroutine(Tap(upgradeCharacterButton));
            upgradeCharacterButton.SetActive(false);
            levelUpButtons.SetActive(false);
            levelUpButtons.SetActive(false);

            grandmaUp.interactable = true;
            levelUpButtons.SetActive(false);
            yield return StartCoroutine(Tap(grandmaUp.gameObject, false, 1, null, OctDir.DownLeft));
            levelUpButtons.SetActive(false);
            grandmaUp.interactable = false;
            yield return StartCoroutine(Tap(upgradeCharacterButton));
            upgradeCharacterButton.SetActive(false);
            levelUpButtons.SetActive(false);
            levelUpButtons.SetActive(false);

            libbyUp.interactable = true;
            levelUpButtons.SetActive(false);
            yield return StartCoroutine(Tap(libbyUp.gameObject, false, 1, null, OctDir.DownLeft));
            levelUpButtons.SetActive(false);
            libbyUp.interactable = false;
            yield return StartCoroutine(Tap(upgradeCharacterButton));
            upgradeCharacterButton.SetActive(false);
            levelUpButtons.SetActive(false);
            upgradeCharacterButton.SetActive(false);
            levelUpButtons.SetActive(false);

            characterExitButton.SetActive(true);
            yield return StartCoroutine(Tap(characterExitButton,false, 1, null, OctDir.Right));
            designsIcon.SetActive(true);
            designerExitButton.SetActive(false);
            ShowInfoBox("Let's make another sock now that's everyone's leveled up!");
            yield return StartCoroutine(Tap(designsIcon, false, 1, null, OctDir.Down));
            designsIcon.SetActive(false);

            HideInfoBox();
            yield return StartCoroutine(Tap(firstItemButton, false, 1, null, OctDir.Down));
            grandadHasCompletedWork = false;
            brotherHasSoldItem = false;
            designerExitButton.SetActive(true);
            yield return StartCoroutine(Tap(designerExitButton, false, 1, null, OctDir.Right));
            allowPressingOnGrandad = false;
            yield return new WaitUntil(() => grandadHasCompletedWork);
            MoveCamera(Vector3.zero);
            yield return new WaitUntil(() => brotherHasSoldItem);
            yield return new WaitForSeconds(1f);
            MoveCamera(Vector3.zero);
            yield return new WaitForSeconds(1f);

            // Restores every flag and control locked at the start. completedFirstTutorial is set
            // before saving is re-enabled and SaveGame is called.
            EndFirstTutorial();
            Analytics.TutorialStep(tutorialType);
            Analytics.IsStartingTutorial(tutorialType, false);
            Debug.LogWarning("Starting tutorial complete.");
            save.completedFirstTutorial = true;
            AllowSaving(true);
            allowRefundingItems = true;
            inTutorial = false;
            allowSkipping = true;
            upgradeCharacterButton.SetActive(true);
            allowPressingOnMother = true;
            allowNotifications = true;
            allowPressingOnGrandad = true;
            allowUpgradeOfSlots = true;
            woolIcon.interactable = true;
            buyCoinsPlus.SetActive(true);
            buyCoinsButton.interactable = true;
            optionsButton.SetActive(true);
            motherUp.interactable = true;
            grandadUp.interactable = true;
            fatherUp.interactable = true;
            packs.SetActive(true);
            grandmaUp.interactable = true;
            libbyUp.interactable = true;
            brotherUp.interactable = true;
            sheepUpgradeButton.GetComponent<Button>().interactable = true;
            GameManager.Instance.SaveGame();
        }

        /// <summary>
        /// Uses the same lockdown as StartingTutorial and also blocks pressing on mother. It does
        /// not touch DisableStationTapPrompts or the progression record; the stat set in
        /// CheckForFineWoolTutorial is what keeps it from running again.
        /// </summary>
        IEnumerator FineSheepTutorial()
        {
            tutorialType = Analytics.EventId.FineSheepTutorial;

            Analytics.IsStartingTutorial(tutorialType, true);
            inTutorial = true;

            HideAllUI();

            AllowSaving(false);
            allowRefundingItems = false;
            allowSkipping = false;
            allowingSheeringOfSheep = false;
            allowNotifications = false;
            allowPressingOnGrandad = false;
            characterExitButton.SetActive(false);
            shopExitButton.SetActive(false);
            optionsButton.SetActive(false);
            allowUpgradeOfSlots = false;
            woolIcon.interactable = false;
            buyCoinsPlus.SetActive(false);
            buyCoinsButton.interactable = false;
            motherUp.interactable = false;
            grandadUp.interactable = false;
            fatherUp.interactable = false;
            grandmaUp.interactable = false;
            libbyUp.interactable = false;
            brotherUp.interactable = false;
            allowPressingOnMother = false;

            // Tops coins up to exactly 10000 when below that amount; for example, 9200 coins gets
            // 800 added.
            if (!GameManager.Instance.HasCoins(10000))
            {
                GameManager.Instance.AddCoins((10000 - GameManager.Instance.Coins), false, true);
            }

            ShowInfoBox("It's time to purchase a new sheep from the shop!");
            shopIcon.SetActive(true);
            yield return StartCoroutine(Tap(shopIcon, false, 1, null, OctDir.UpLeft));
            shopIcon.SetActive(false);
            HideInfoBox();
            // Switches the open shop to tab index 1 and locks tab changes, so the second sheep
            // stays on screen; FindObjectOfType needs the Shop to be active by now.
            FindObjectOfType<Shop>().ChangeTab(1);
            allowChangingShopTabs = false;
            yield return StartCoroutine(Tap(secondSheep));
            shopExitButton.SetActive(true);
            yield return StartCoroutine(Tap(shopExitButton, false, 1, null, OctDir.UpLeft));
            yield return StartCoroutine(Tap(fineSheep,true));

            //Fin.
            EndFirstTutorial();
            // HideAllUI hid queues, currencies and wools, and EndFirstTutorial does not show them,
            // so they are unlocked here.
            UnlockQueue();
            UnlockCurrency();
            UnlockWool();
            allowingSheeringOfSheep = true;
            allowChangingShopTabs = true;
            characterExitButton.SetActive(true);
            AllowSaving(true);
            allowRefundingItems = true;
            inTutorial = false;
            allowSkipping = true;
            upgradeCharacterButton.SetActive(true);
            allowPressingOnMother = true;
            allowNotifications = true;
            allowPressingOnGrandad = true;
            allowUpgradeOfSlots = true;
            woolIcon.interactable = true;
            buyCoinsPlus.SetActive(true);
            buyCoinsButton.interactable = true;
            optionsButton.SetActive(true);

            Analytics.IsStartingTutorial(tutorialType, false);

            motherUp.interactable = true;
            grandadUp.interactable = true;
            fatherUp.interactable = true;
            packs.SetActive(true);
            designerExitButton.SetActive(true);
            grandmaUp.interactable = true;
            libbyUp.interactable = true;
            brotherUp.interactable = true;
            sheepUpgradeButton.GetComponent<Button>().interactable = true;
            GameManager.Instance.SaveGame();
        }
    }
}
