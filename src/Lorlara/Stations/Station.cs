/*
 * Base class for production stations. Each station registers itself by type in a static list, and
 * designs move between types through static per-type queues. An idle station with a worker takes
 * the next design from its queue, optionally waits for a thrown item, and runs the Work coroutine.
 * Player taps (Interact) and automatic progress (AutoInteract, AutoProgressWork) then raise
 * currentTaps toward the design's needed taps. Once done, the design finishes here, goes to an
 * active order, or is enqueued for nextStation, where adding it can make an idle station of that
 * type take it. Tap-prompt pointers appear for idle or slow stations and clear when the station's
 * collider is tapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Lorlara.Sprites;
using Lorlara.UI;
using Lorlara.FX;

namespace Lorlara
{
	/// <summary>
	/// The 2D collider is what the raycast in InternalShowTapNotification hits to detect a tap on
	/// this station.
	/// </summary>
	[RequireComponent(typeof(BoxCollider2D))]
	public class Station : MonoBehaviour, IInteractable
	{
		/// <summary>
		/// Static registries keyed by station type; Stations and StationQueue create entries
		/// lazily, so lookups through them never miss.
		/// </summary>
		public static Dictionary<StationType, List<Station>> stations = new Dictionary<StationType, List<Station>>();
		public static Dictionary<StationType, Queue<ActiveDesign>> stationQueues = new Dictionary<StationType, Queue<ActiveDesign>>();
		[SerializeField] AdvancedSprite stationSprite;

		[SerializeField] protected StationType stationType = StationType.Research;
		[SerializeField] protected Transform workerSpawnpoint;
		[SerializeField] private Worker defaultWorker;
		[SerializeField] private StationType nextStation;
		/// <summary>
		/// working is set when the throw wait in Work ends and cleared in FinishWork; a sell
		/// station also sets it early in PerformSale.
		/// </summary>
		protected Worker activeWorker;
		protected bool working;

		public Transform WorkerSpawnpoint => workerSpawnpoint;
		public Worker DefaultWorker => defaultWorker;
		/// <summary>
		/// When true, InternalShowTapNotification exits without showing a pointer.
		/// </summary>
		public static bool DisableStationTapPrompts { set; get; }

		public ActiveDesign CurrentDesign { get; private set; }

		public Worker GetWorker()
        {
			return activeWorker;
        }

		/// <summary>
		/// Clears the queues of every station type, because stationQueues is static and shared. It
		/// then deletes the current design and stops all of this station's coroutines, including
		/// Work.
		/// </summary>
		public void DeleteWork()
		{
			stationQueues.Clear();
			Debug.Log("Deleting work at " + stationType);
			if(CurrentDesign != null)
            {
				CurrentDesign.Delete();

			}
			CurrentDesign = null;
			this.StopAllCoroutines();
			ForceRemoveTapPromptFx();
			working = false;
			isWaitingForWork = false;
			activeWorker.StopTalking();
			activeWorker.FinishWork();
			StopPlayingAudio();
		}

		/// <summary>
		/// Registers this station in the static list for its type and assigns the default worker if
		/// one is set; the spawnpoint object serves only as a position and is hidden.
		/// </summary>
		public virtual void Awake()
		{
			workerSpawnpoint.gameObject.SetActive(false);
			audioSource = GetComponent<AudioSource>();

			Stations(stationType).Add(this);

			if(defaultWorker)
			{
				AssignWorker(defaultWorker);
			}

			timeSinceLastTap = 0;
		}

		void Start()
		{
			waitForThrow = new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
			waitForCheckDelay = new WaitForSeconds(GameManager.Instance.Settings.StationFreeCheckDelay);
			waitForAnim = new WaitForSeconds(GameManager.Instance.Settings.StationAnimationPlayTime);
		}
		
		/// <summary>
		/// The loop in Work sees currentTaps reach neededTaps on its next frame and finishes
		/// normally.
		/// </summary>
		public void ForceCompleteWork()
        {
			currentTaps = neededTaps;
        }

		/// <summary>
		/// Frees the station and, if its own queue still holds designs, pulls the next one through
		/// AutoInteract.
		/// </summary>
		protected virtual void FinishWork(ActiveDesign design)
		{
			working = false;
			activeWorker.StopTalking();
			activeWorker.FinishWork();
			StopPlayingAudio();
			

			if (StationQueue(stationType).Count >= 1)
			{
				AutoInteract();
			}
		}

		protected TimeSince timeSinceLastTap;

		Coroutine stationWorkAnimation;
		/// <summary>
		/// Set by Work for the current design and nulled when it finishes; ProgressWork and TapWork
		/// call these only when they are set.
		/// </summary>
		protected System.Action<int> progressedWork;
		protected System.Action tapWork;

		/// <summary>
		/// A player tap. While working and past the tap cooldown, it adds tap-boost progress, and
		/// the Tap FX plays only if the work is still unfinished. When idle, it takes the next
		/// queued design.
		/// </summary>
		public virtual void Interact()
		{
			if(working && timeSinceLastTap >= GameManager.Instance.Settings.CharacterTapCooldown)
			{
				TapWork();
				if(currentTaps < neededTaps)
				{
					FXPooling.CallFX(FXID.Tap, activeWorker.transform.position);
				}
				timeSinceLastTap = 0;

				activeWorker.Tapped();
				AchievementManager.instance.UpdatedValues(AchievementValues.Taps, 1, true);
			}
			else if (IsIdle() && StationQueue(stationType).Count >= 1)
			{
				TakeWorkFromQueue();
			}
		}

		/// <summary>
		/// Automatic counterpart of Interact that adds exactly 1 progress, with no FX or
		/// achievements.
		/// </summary>
		protected virtual void AutoInteract()
		{
			if (working && timeSinceLastTap >= GameManager.Instance.Settings.CharacterTapCooldown)
			{
				ProgressWork(1);

				timeSinceLastTap = 0;
			}
			else if (IsIdle() && StationQueue(stationType).Count >= 1)
			{
				TakeWorkFromQueue();
			}
		}

		protected virtual void TakeWorkFromQueue()
		{
			if (!IsIdle() || StationQueue(stationType).Count == 0)
			{
				Debug.LogError("Can't take from queue.");
				return;
			}

			ActiveDesign design = StationQueue(stationType).Dequeue();

			if(design == null)
			{
				Debug.LogError("Design is null.");
				return;
			}
			bool addObject = false;
			// A zero worldLocation means the design has no place to fly from, so there is no FX
			// and no throw wait.
			if (design.worldLocation != Vector2.zero)
			{
				addObject = true;
				// Dye and Knit show fixed GameManager sprites instead of the design icon; Knit
				// also flies a second sprite tinted with the design's main color.
				if(stationType == StationType.Dye)
                {
					FXPooling.CallFX<FXFromTo>(FXID.FlyFromTo,design.worldLocation).Setup(activeWorker.transform.position, GameManager.Instance.sackOfWall, GameManager.Instance.Settings.ItemThrowTime, true, Color.white, activeWorker.Sprite.PlayBounceEffect);
				}
				else if(stationType == StationType.Knit)
				{
					FXPooling.CallFX<FXFromTo>(FXID.FlyFromTo,design.worldLocation).Setup(activeWorker.transform.position, GameManager.Instance.boxOfClothes, GameManager.Instance.Settings.ItemThrowTime, true, Color.white, activeWorker.Sprite.PlayBounceEffect);
					FXPooling.CallFX<FXFromTo>(FXID.FlyFromTo,design.worldLocation).Setup(activeWorker.transform.position, GameManager.Instance.clothesToDye, GameManager.Instance.Settings.ItemThrowTime, true, design.Design.MainColor, activeWorker.Sprite.PlayBounceEffect);
				}
				else
                {
					FXPooling.CallFX<FXFromTo>(FXID.FlyFromTo,design.worldLocation).Setup(activeWorker.transform.position, design.Design.Icon, GameManager.Instance.Settings.ItemThrowTime, true, Color.white, activeWorker.Sprite.PlayBounceEffect);
				}
			}
			// The design's location becomes this worker, so the next station's flight FX starts
			// here.
			design.ProgressToStation(stationType);
			design.worldLocation = activeWorker.transform.position;

			StartCoroutine(Work(design, addObject));
			ShowTapNotifications(stationType);
		}

		/// <summary>
		/// Adds taps directly with no upper clamp; the loop in Work ends once currentTaps reaches
		/// neededTaps.
		/// </summary>
		public void ForceTaps(int taps)
		{
			currentTaps += taps;
			UpdateTaps();
			
			if (stationType != StationType.Sell)
			{
				activeWorker.SetProgress(currentTaps, neededTaps);
			}
		}
		protected int currentTaps;
		protected int neededTaps;

		/// <summary>
		/// Mirrors currentTaps into the current design's works count; Work calls it through
		/// SendMessage after each change.
		/// </summary>
		public void UpdateTaps()
        {
			if(CurrentDesign != null)
            {
				CurrentDesign.works = currentTaps;
			}
        }

		protected WaitForSeconds waitForThrow;
		protected WaitForSeconds waitForCheckDelay;
		protected WaitForSeconds waitForAnim;

		/// <summary>
		/// True during the throw wait at the start of Work, so IsIdle treats the station as busy
		/// before working is set.
		/// </summary>
		private bool isWaitingForWork;

		/// <summary>
		/// Runs one design through this station. It optionally waits for the thrown item, sets up
		/// taps and waits until they are met. It then finishes the design, sends it to the active
		/// order, or hands it to nextStation's queue and holds it until taken.
		/// </summary>
		protected IEnumerator Work(ActiveDesign design, bool waitToCatchItem)
		{
			isWaitingForWork = true;

			if (waitToCatchItem)
			{
				yield return waitForThrow;
			}

			

			working = true;
			isWaitingForWork = false;
			activeWorker.StartWork();

			// neededTaps comes from the design for this station type; a Sell station skips the
			// progress bar and speech.
			currentTaps = 0;
			neededTaps = design.Design.TapsNeeded(stationType);
			CurrentDesign = design;
			if (stationType != StationType.Sell)
			{
				activeWorker.SetProgress(currentTaps, neededTaps);
			}

			if(stationType == StationType.Research)
            {
				design.Design.StartResearch();
            }

			if (stationType != StationType.Sell)
			{
				activeWorker.Talk(GameManager.Instance.GetHudIcon(stationType), design.Design.Icon);
			}

			bool showTapPrompts = stationType != StationType.Sell;

			if (showTapPrompts)
			{
				// Tap prompts are requested for slow workers (work rate 0.5 or less) and always at
				// Spin; the virtual ShowTapNotification can still filter further.
				if (activeWorker.Wps <= 0.5f || stationType == StationType.Spin)
				{
					ShowTapNotification();
				}
			}

			// Automatic progress is clamped: with 9 of 10 taps, an amount of 3 gives 10, not 12.
			progressedWork = delegate (int amount)
			{
				if (currentTaps < neededTaps)
				{
					currentTaps += amount;
					
					if (currentTaps > neededTaps)
					{
						currentTaps = neededTaps;
					}
					gameObject.SendMessage("UpdateTaps");
					if (stationType != StationType.Sell)
					{
						activeWorker.SetProgress(currentTaps, neededTaps);
					}

					if (stationWorkAnimation != null)
					{
						StopCoroutine(stationWorkAnimation);
					}
					// Restarting the animation coroutine on each step keeps the work animation and
					// audio running while progress keeps arriving.
					stationWorkAnimation = StartCoroutine(RunStationWorkAnimation());
				}
			};
			// Player taps add the tap boost without clamping, so currentTaps can pass neededTaps;
			// the loop below ends either way. The progress sound plays only for taps that leave
			// the work unfinished.
			tapWork = delegate ()
			{
				if (currentTaps < neededTaps)
				{
					int tap = GameManager.Instance.GetTapBoost();
					currentTaps += tap;
					gameObject.SendMessage("UpdateTaps");
					if (stationType != StationType.Sell)
					{
						CreateTextPopUp.instance.CreateInstance(workerSpawnpoint.transform.position, 2.5f, tap.ToString(), Vector3.up * 2, 1, Color.green, 3.5f, true, Color.black, 0.1f);
						activeWorker.SetProgress(currentTaps, neededTaps);
					}

					if(currentTaps < neededTaps)
                    {
						AudioManager.instance.PlayProgressWork(currentTaps, neededTaps);
					}

					if (stationWorkAnimation != null)
					{
						StopCoroutine(stationWorkAnimation);
					}
					stationWorkAnimation = StartCoroutine(RunStationWorkAnimation());
				}
			};

			// Spin gets one progress step as soon as work starts.
			if(stationType == StationType.Spin)
            {
				ProgressWork(1);
				FXPooling.CallFX(FXID.Tap, activeWorker.transform.position);
			}
			if (stationType == StationType.Research)
			{
				ShowTapNotification();
			}

			// Polled each frame; progress arrives only through the delegates, ForceTaps or
			// ForceCompleteWork.
			while (currentTaps < neededTaps)
			{
				yield return null;
			}

			CurrentDesign = null;
			if (stationType != StationType.Sell)
			{
				activeWorker.SetProgress(neededTaps, neededTaps);
			}
			activeWorker.FinishWork();
			progressedWork = null;
			if (stationWorkAnimation != null)
			{
				StopCoroutine(stationWorkAnimation);
			}


			if (stationSprite)
            {
				stationSprite.ChangeState(SpriteState.Default);
			}

			// The last station in the chain adds the worker's quality bonus and finishes at once.
			if (nextStation == StationType.None)
			{
				design.AddQualityBonus(activeWorker.QualityModifer);
				FinishWork(design);
				yield break;
			}

			// At QA, a design that matches the active order goes to the order box instead of the
			// next station, provided the order can take it.
			if (stationType == StationType.QA && Orders.instance.ActiveOrder == design.Design.Id && Orders.instance.CanAddToOrder())
            {
				design.Sold();
				
				RateApp.Check();

				Orders.instance.AddToOrder();
				FXPooling.CallFX<FXFromTo>(FXID.FlyFromTo,design.worldLocation).Setup(Orders.instance.BoxLocation, design.Design.Icon, GameManager.Instance.Settings.ItemThrowTime, true, Color.white, activeWorker.Sprite.PlayBounceEffect);

				FinishWork(design);

				yield break;
			}


			// Otherwise the worker holds the item and, while the next queue has no room, keeps
			// checking in StationFreeCheckDelay steps.
			activeWorker.HoldItem();

			if (!CanAddDesignToStationQueue(nextStation))
			{
				activeWorker.Talk(GameManager.Instance.GetHudIcon(nextStation), design.Design.Icon, true);
				StopPlayingAudio();

				while (!CanAddDesignToStationQueue(nextStation))
				{
					yield return waitForCheckDelay;
				}
			}

			StopPlayingAudio();
			// Enqueueing can let an idle next station take the design at once, which changes
			// design.CurrentStation.
			AddDesignToStationQueue(nextStation, design);
			
			design.AddQualityBonus(activeWorker.QualityModifer);
			activeWorker.Talk(GameManager.Instance.FinishedJobHudIcon, design.Design.Icon);

			// If QA's design is still here right after enqueueing, nothing took it, so the player
			// is told to sell stock.
			if (stationType == StationType.QA && design.CurrentStation == stationType)
			{
				NotificationsManager.instance.CallNotification(design.Design.Icon, "Your shop is full, sell your stock.");
			}
			
			// The worker keeps the item until another station takes the design; only then is this
			// station freed.
			while (design.CurrentStation == stationType)
			{
				yield return null;
			}

			FinishWork(design);
		}

		/// <summary>
		/// Skipped for Sell, so sales advance only through taps.
		/// </summary>
		public void AutoProgressWork(int amount)
		{
			if (stationType != StationType.Sell)
			{
				ForceRemoveTapPromptFx();
				ProgressWork(amount);
			}
		}

		protected void ProgressWork(int amount)
		{

			if (activeWorker == null)
			{
				return;
			}

			if (progressedWork != null)
			{
				progressedWork(amount);
			}
		}
        protected void TapWork()
        {
			if (activeWorker == null)
			{
				return;
			}

			if (tapWork != null)
			{
				tapWork();
			}
		}

		AudioSource audioSource;
		bool playingAudio;
		void PlayAudio()
		{
			if (playingAudio == false && audioSource)
			{
				audioSource.Play();
				playingAudio = true;
			}
		}

		protected void StopPlayingAudio()
		{
			if (audioSource)
			{
				audioSource.Stop();
				playingAudio = false;
			}
		}

		/// <summary>
		/// Shows the in-use state for StationAnimationPlayTime, then returns the worker, sprite and
		/// audio to rest.
		/// </summary>
		private IEnumerator RunStationWorkAnimation()
		{
			activeWorker.PlayWorkAnimation(true);
			PlayAudio();
			if(stationSprite)
			{
				stationSprite.ChangeState(SpriteState.InUse);
			}

			yield return waitForAnim;

			activeWorker.PlayWorkAnimation(false);
			if (stationSprite)
			{
				stationSprite.ChangeState(SpriteState.Default);
			}
			stationWorkAnimation = null;

			StopPlayingAudio();
		}

		public static List<Station> Stations(StationType stationType)
		{
			
			if(!stations.ContainsKey(stationType))
			{
				stations.Add(stationType, new List<Station>());
			}

			return stations[stationType];
		}

		/// <summary>
		/// Refuses a second worker with an error, and a null worker leaves the station without one.
		/// A new worker is moved to the spawnpoint and gets a prompt if designs are already
		/// waiting.
		/// </summary>
		public void AssignWorker(Worker worker)
		{
			if (activeWorker != null)
            {
				Debug.LogError("This station already has a worker.");
				return;
            }

			activeWorker = worker;
			working = false;

			if (activeWorker == null)
			{
				return;
			}

			activeWorker.AssignStation(this);
			activeWorker.gameObject.transform.position = workerSpawnpoint.position;

			if (StationQueue(stationType).Count >= 1)
				ShowTapNotification();

		}

		/// <summary>
		/// Enqueues the design, then prompts idle Sell or Research stations. It lets each
		/// non-working station of that type try Interact so an idle one can take the design, and
		/// for Sell it notifies the first sell station.
		/// </summary>
		public static void AddDesignToStationQueue(StationType stationType, ActiveDesign design)
		{
			StationQueue(stationType).Enqueue(design);
			

			if(stationType == StationType.Sell || stationType == StationType.Research)
			{
				ShowTapNotifications(stationType);
			}
			if (stationType != StationType.Research || stationType != StationType.Sell)
			{
				foreach (Station station in Stations(stationType))
				{
					if (station.working == false)
					{
						station.Interact();
					}
				}
			}

			if(stationType == StationType.Sell)
			{
				if(Stations(stationType).Count > 0)
				{
					Stations(stationType)[0].ItemHasBeenAddedToQueue();
				}
			}
		}

		protected virtual void ItemHasBeenAddedToQueue()
		{

		}

		/// <summary>
		/// Room exists while the queued designs are fewer than the places able to take them:
		/// displays for Sell, idle stations otherwise. With two idle Knit stations, one queued
		/// design gives true and two give false.
		/// </summary>
		public static bool CanAddDesignToStationQueue(StationType stationType)
		{
			if (stationType == StationType.Sell)
			{
				return StationQueue(stationType).Count < SellStation.NumberOfDisplays();
			}
			return StationQueue(stationType).Count < IdleWorkers(stationType);
		}

		protected static int IdleWorkers(StationType stationType)
		{
			int idleWorkers = 0;
			foreach (Station station in Stations(stationType))
			{
				if (station.IsIdle())
				{
					idleWorkers++;
				}
			}

			return idleWorkers;
		}

		/// <summary>
		/// Idle requires a worker and neither working nor waiting for a thrown item.
		/// </summary>
		protected bool IsIdle()
		{
			if (activeWorker != null && !IsWorking())
			{
				return true;
			}

			return false;
		}

		protected static Queue<ActiveDesign> StationQueue(StationType stationType)
		{
			if (!stationQueues.ContainsKey(stationType))
			{
				stationQueues.Add(stationType, new Queue<ActiveDesign>());
			}

			return stationQueues[stationType];
		}

		public static void ShowTapNotifications(StationType stationType)
		{
			foreach (Station station in Stations(stationType))
			{
				if (station.IsIdle())
				{
					station.ShowTapNotification();
				}
			}
		}
		/// <summary>
		/// Base rule: the prompt is shown only for workers with zero work rate and never at Sell,
		/// and it appears after the default 3-second delay.
		/// </summary>
		protected virtual void ShowTapNotification()
		{
			if (activeWorker.Wps != 0)
				return;

			if(stationType != StationType.Sell)
				StartCoroutine(InternalShowTapNotification());
		}

		protected FXPointer tapPromptFx;
		
		/// <summary>
		/// Allows only one pointer per station and exits if one exists or prompts are disabled. In
		/// the tutorial the pointer shows without delay.
		/// </summary>
		protected IEnumerator InternalShowTapNotification(float delay = 3)
		{
			if(DisableStationTapPrompts || tapPromptFx != null)
			{
				yield break;
			}

			tapPromptFx = FXPooling.CallFX<FXPointer>(FXID.Pointer);
			tapPromptFx.Setup(activeWorker.transform, OctDir.DownRight, GameManager.Instance.InTutorial ? 0 : delay, false, 0.5f, false);

			// Waits a frame before polling input. It then keeps the pointer until
			// ForceRemoveTapPromptFx nulls it, or until a mouse release with no UI tab open
			// raycasts onto this station's collider.
			yield return null;
			while (tapPromptFx != null)
			{
				if (!UserInterface.Instance.TabOpen && Input.GetMouseButtonUp(0))
				{
					Ray ray = GameManager.Instance.MainCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
					if (hit.collider != null && hit.collider.gameObject == gameObject)
					{
						break;
					}
				}
				yield return null;
			}

			// Already removed elsewhere, so there is nothing left to stop.
			if(tapPromptFx == null)
			{
				yield break;
			}

			tapPromptFx.Stop();
			tapPromptFx = null;
		}

		public void ForceRemoveTapPromptFx()
		{
			if (tapPromptFx == null)
				return;

			tapPromptFx.CleanUp();
			tapPromptFx = null;
		}

		/// <summary>
		/// Busy covers the throw wait as well as the actual work.
		/// </summary>
		public bool IsWorking()
		{
			return working || isWaitingForWork;
		}

		public StationType GetStationType()
		{
			return stationType;
		}

		public int GetCurrentTaps()
        {
			return currentTaps;
        }


		public int GetTargetTaps()
        {
			return neededTaps;
        }
	}
}
