/*
 * Sells finished designs to customers through registered displays. When a design is taken from the
 * Sell queue through RequestDesignFromQueue and a sell station has a free worker, a customer is
 * sent to a random sell station. That station starts a sale on the first stocked display's design.
 * The player taps to finish the sale, and FinishWork then sells every customer-chosen design on
 * all displays. It pays coins, triggers achievements and FX, and calls the next customer if stock
 * remains. The static readyToSell flag links the running sale to the shared sell prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lorlara.UI;
using Lorlara.FX;

namespace Lorlara
{
	public class SellStation : Station
	{
		/// <summary>
		/// Static and shared by all sell stations; displays register here, and every sale scans
		/// this list in order.
		/// </summary>
		public static List<Display> displays = new List<Display>();
		public static SellPrompt sellPrompt;
		public GameObject sellPromptObject;

		/// <summary>
		/// Static flag that gates RefreshPrompt; it is set when a sale starts and cleared in
		/// FinishWork.
		/// </summary>
		private static bool readyToSell = false;
		private bool customerHasArrived;

		[SerializeField] private Worker[] allActiveWorkers;

		WaitForSeconds designSaleDelay;
		WaitForSeconds halfSecond;

		[SerializeField] private Designer designer;

		public override void Awake()
		{
			base.Awake();

			sellPrompt = sellPromptObject.GetComponent<SellPrompt>();
			designSaleDelay = new WaitForSeconds(0.1f);
			halfSecond = new WaitForSeconds(0.5f);
		}

		public static void RegisterDisplay(Display display)
		{
			if(display == null)
			{
				Debug.LogError("Display is null.");
				return;
			}

			displays.Add(display);
		}

		public override void Interact()
		{
			if(working && timeSinceLastTap >= GameManager.Instance.Settings.CharacterTapCooldown)
			{
				ProgressWork(1);
				timeSinceLastTap = 0;
			}
		}
		public static bool CanRequestDesignFromQueue()
		{
			return StationQueue(StationType.Sell).Count > 0;
		}
		/// <summary>
		/// Returns null when the Sell queue is empty. Otherwise it marks the design as at the Sell
		/// station and re-shows tap prompts. If any sell station has a free worker, it also starts
		/// a customer at one of them.
		/// </summary>
		public static ActiveDesign RequestDesignFromQueue()
		{
			if(StationQueue(StationType.Sell).Count == 0)
			{
				return null;
			}

			ActiveDesign design = StationQueue(StationType.Sell).Dequeue();

			design.ProgressToStation(StationType.Sell);
			ShowTapNotifications(StationType.Sell);

			if(IdleWorkers(StationType.Sell) != 0)
			{
				CallCustomer();
			}

			return design;
		}
		/// <summary>
		/// Runs after a design is enqueued for Sell, and lets every registered display react
		/// through Interact.
		/// </summary>
		protected override void ItemHasBeenAddedToQueue()
		{
			base.ItemHasBeenAddedToQueue();

			foreach(Display display in displays)
			{
				display.Interact();
			}
		}
		/// <summary>
		/// Unlike the base version, this ignores worker speed and shows the prompt with no delay
		/// whenever the Sell queue holds anything.
		/// </summary>
		protected override void ShowTapNotification()
		{
			if(StationQueue(StationType.Sell).Count > 0)
			{
				StartCoroutine(InternalShowTapNotification(0));
			}
		}

		static void CallCustomer()
		{
			List<Station> stations = Stations(StationType.Sell);
			// Random.Range with ints excludes the upper bound, so the index runs from 0 to
			// Count-1.
			SellStation station = stations[(UnityEngine.Random.Range(0,stations.Count))] as SellStation;
			station.WaitForCustomer();
		}
		
		private void WaitForCustomer()
		{
			// The condition is true at once, so the wait resolves on its first check.
			StartCoroutine(PerformSale(new WaitUntil(delegate(){
				return true;
			})));
		}
		public bool ShopIsFull()
		{
			// Looks only at the first display, which counts as full once its stack count reaches
			// its unlocked stack size.
			return displays[0].GetDeisgnStackCount() >= displays[0].unlockedStackSize;
		}

		IEnumerator PerformSale(WaitUntil wait)
		{
			// Marks the station busy before waiting, so IsIdle reports false and no second
			// customer is sent here.
			working = true;

			yield return wait;

			// Unity objects convert to true while alive, so this sets readyToSell for as long as
			// the station exists.
			readyToSell = transform;

			List<Display> avaliableDisplays = new List<Display>();

			foreach(Display display in displays)
			{
				if(display.HasDesign())
				{
					avaliableDisplays.Add(display);
				}
			}

			if(avaliableDisplays.Count == 0)
			{
				Debug.LogError("No free display slots in any stack.");
				yield break;
			}

			// The first stocked display supplies the design that the taps work on; FinishWork
			// later sells the chosen designs of every display.
			ActiveDesign chosenDesign = avaliableDisplays[0].GetFirstDesign();

			// Passing true makes Work wait ItemThrowTime first; ShowPrompt waits the same time, so
			// the prompt appears as the work begins.
			StartCoroutine(Work(chosenDesign, true));
			StartCoroutine(ShowPrompt());
		}

		IEnumerator ShowPrompt()
		{
			yield return new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
			RefreshPrompt();
		}
		/// <summary>
		/// Sells everything customers chose on every stocked display, not only the worked design.
		/// For example, displays offering 2 and 1 designs at 10 coins each give totalStock 3 and
		/// totalCoins 30.
		/// </summary>
		protected override void FinishWork(ActiveDesign design)
		{
			sellPrompt.DisablePrompt();

			readyToSell = false;
			int totalStock = 0;
			int totalCoins = 0;

            PlayerProgression.instance.brotherHasSoldItem = true;
            activeWorker.ProgressBar.ShowLevelIcon(true);
			foreach(Display display in displays)
			{
				if(display.HasDesign())
				{
					ActiveDesign[] allDesigns = display.CustomerChosenDesign();

					for (int i = 0; i < allDesigns.Length; i++)
					{
						ActiveDesign soldDesign = allDesigns[i];
						totalStock++;
						totalCoins += soldDesign.Design.GetSellingPriceWithBonuses(true);

						soldDesign.Sold();
						display.UpdateSprites();
					}
				}
			}

			// base.FinishWork clears working and may take the next queued design before the
			// rewards below are handed out.
			base.FinishWork(design);

			StartCoroutine(CustomerTalk());


			AchievementManager.instance.UpdatedValues(AchievementValues.ItemsSold, totalStock, true);
			activeWorker.PlayWorkAnimationForTime(2);
			RateApp.Check();
			PacksHolder.instance.Check();

			Debug.Log("Selling " + totalStock + " clothes for " + totalCoins);
			GameManager.Instance.CompletePurchase(totalStock.ToString() + " Items", totalCoins);

			GameManager.Instance.AddCoins(totalCoins, false);
			CreateTextPopUp.instance.CreateInstance(transform.position, 4, "+" +  NumberDisplay.GetDisplay(totalCoins, true), Vector3.up, 2, Color.green, 5, true, Color.gray, 0.1f);

			CustomerManagment.instance.MarkCustomerForLeaving(true);

			FXPooling.CallFX(FXID.SmallStarBurst, activeWorker.transform.position);
			var flyFX = FXPooling.CallFX<FXFlyToTarget>(FXID.CashOut, activeWorker.transform.position);
			flyFX.Setup(GameManager.Instance.GetUserInterface().GetCoinWindowTransform(), Util.GetCoinFXCountForCoinGain(totalCoins), () => GameManager.Instance.GetUserInterface().UpdateCoinDisplayFromGameManager());

			// Chains the next sale only when a sell worker is free and some display still has
			// stock.
			if(IdleWorkers(StationType.Sell) != 0 && MoreDesignsToSell())
			{
				CallCustomer();
			}

			if(designer)
			{
				designer.RefreshDesigner();
			}

			DecorationManager.instance.CheckUnlockCondition();
			Orders.instance.CheckIfCanTakeOrders();
		}


		IEnumerator CustomerTalk()
		{
			yield return halfSecond;
			AudioManager.instance.PlaySound(FxClips.Customer_Talk);
		}

		bool MoreDesignsToSell()
		{
			foreach(Display display in displays)
			{
				if(display.HasDesign())
				{
					return true;
				}
			}

			return false;
		}

		public static int NumberOfDisplays()
		{
			return displays.Count;
		}

		/// <summary>
		/// Does nothing until a sale is in progress; it then shows the icons of the first display's
		/// showcased designs.
		/// </summary>
		public static void RefreshPrompt()
		{
			if(!readyToSell)
			{
				return;
			}

			List<Sprite> sprites = new List<Sprite>();

			foreach(ActiveDesign design in displays[0].showcasingDesign)
			{
				sprites.Add(design.Design.Icon);
			}

			sellPrompt.EnablePrompt(sprites.ToArray());
		}
	}
}
