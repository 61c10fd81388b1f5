/*
 * Drives the modal adventure panel, which holds entry icons for the Dragon, Expedition, God Trial,
 * Titan and Explore modules. Init shows each icon or its locked twin from ModuleUnlockCore,
 * restarts the intro animation and subscribes to server completion events. Each click handler
 * needs a current character and an unlocked module, otherwise it shows the locked tip. It then
 * either opens a GUI tab, changes stage directly, or starts an online operation whose completion
 * handler closes that operation and switches stage. Dispose resets the tweeners that Init
 * collected and removes the same subscriptions, so it must follow Init.
 */
using JsonFx.Json;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client.Olympus;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	[ShowCharacterName]
	[ShowCharacter]
	[ShowOtherCharacters]
	public class AdventurePanelGUIBehaviour : ModalGUIBehaviour
	{
		/// <summary>
		/// Root sprite object that carries the panel's Animation and the UITweener children reset
		/// on Dispose.
		/// </summary>
		private GameObject staticSprites;
		private GameObject goDragonIcon;
		private GameObject goDragonLocked;
		private GameObject goSlaveIcon;
		private GameObject goSlaveLocked;
		private GameObject goExpeditionIcon;
		private GameObject goExpeditionLocked;
		private GameObject goGodTrialIcon;
		private GameObject goGodTrialLocked;
		private GameObject goTitanIcon;
		private GameObject goTitanLocked;
		private Animation animationUI;
		private UITweener[] tweeners;
		/// <summary>
		/// Set when an Expedition start request is sent and cleared by a timer, so repeated clicks
		/// in that window send no second request.
		/// </summary>
		private bool toEnterExpedition;

		private void Awake()
		{
			// Every key looked up here must exist in the GameObjectRef, or later SetActive and
			// GetComponent calls fail on the missing object.
			GameObjectRef tGameObjectRef = GetComponent<GameObjectRef>();
			staticSprites = tGameObjectRef["Static_Sprite"];
			goDragonIcon = tGameObjectRef["Dragon_Icon"];
			goDragonLocked = tGameObjectRef["Dragon_Locked"];
			goSlaveIcon = tGameObjectRef["Slave_Icon"];
			goSlaveLocked = tGameObjectRef["Slave_Locked"];
			goExpeditionIcon = tGameObjectRef["Expedition_Icon"];
			goExpeditionLocked = tGameObjectRef["Expedition_Locked"];
			goGodTrialIcon = tGameObjectRef["GodTrial_Icon"];
			goGodTrialLocked = tGameObjectRef["GodTrial_Locked"];
			goTitanIcon = tGameObjectRef["Titan_Icon"];
			goTitanLocked = tGameObjectRef["Titan_Locked"];

			animationUI = staticSprites.GetComponent<Animation>();
		}

		public override void Init()
		{
			Character tMainChar = GameWorld.Instance.CurrentCharacter;
			// Without a current character nothing is shown or subscribed; Dispose makes the same
			// check before unsubscribing.
			if (tMainChar == null)
				return;

			initModuleUnlockDisplay();

			// Passing true also collects tweeners on inactive children, so hidden locked or
			// unlocked icons are reset as well.
			tweeners = staticSprites.GetComponentsInChildren<UITweener>(true);
			// Stop before Play restarts the animation from its start each time the panel opens,
			// even if it was still running.
			animationUI.Stop();
			animationUI.Play();

            Command.ExpeditionStart.OnExecute += handleExpeditionStart;
            Command.ExploreInfoEnd.OnExecute += handleOnExploreInfoEnd;
			tMainChar.OnTitanInfoEnded += handleOnTitanInfoEnded;
		}

		public override void Dispose()
		{
			base.Dispose();

			Character tMainChar = GameWorld.Instance.CurrentCharacter;
			if (tMainChar == null)
				return;
			foreach (UITweener tTweener in tweeners)
			{
				// Rewinding every tweener lets the next Init replay the panel's tweens from their
				// first frame.
				tTweener.ResetToBeginning();
			}

		    Command.ExpeditionStart.OnExecute -= handleExpeditionStart;
		    Command.ExploreInfoEnd.OnExecute -= handleOnExploreInfoEnd;
			tMainChar.OnTitanInfoEnded -= handleOnTitanInfoEnded;
		}

		private void initModuleUnlockDisplay()
		{
			bool dragonUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon");
			bool expeditionUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("Expedition");
			bool godTrialUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("GodTrial");
			bool titanUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("Titan");

			goDragonIcon.SetActive(dragonUnlocked);
			goDragonLocked.SetActive(!dragonUnlocked);

			goExpeditionIcon.SetActive(expeditionUnlocked);
			goExpeditionLocked.SetActive(!expeditionUnlocked);
			// The Slave icons have no module key of their own and follow the Expedition unlock
			// state.
			goSlaveIcon.SetActive(expeditionUnlocked);
			goSlaveLocked.SetActive(!expeditionUnlocked);

		    goGodTrialIcon.SetActive(godTrialUnlocked);
		    goGodTrialLocked.SetActive(!godTrialUnlocked);

		    goTitanIcon.SetActive(titanUnlocked);
		    goTitanLocked.SetActive(!titanUnlocked);
		}

		private void onClickCloseButton()
		{
			GUIManager.Instance.CloseGUI(GUIPanel.Adventure, true, false);
		}

		private void onClickGodTrial()
		{

			Character tMainChar = GameWorld.Instance.CurrentCharacter;
			if (tMainChar == null)
				return;

			if (!ModuleUnlockCore.Instance.IsModuleUnlocked("GodTrial"))
			{
                string tips = Utils.GetModuleLockedTips("GodTrial");
				NotifyCore.DisplayTextNotify(tips);
                return;
			}
			GUIManager.Instance.OpenGUI(GUITab.GodTrial, true);
		}

		private void onClickDragon()
		{

			Character tMainChar = GameWorld.Instance.CurrentCharacter;
			if (tMainChar == null)
				return;

			if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon"))
			{
				string tips = Utils.GetModuleLockedTips("Dragon");
				NotifyCore.DisplayTextNotify(tips);
				return;
			}
			GUIManager.Instance.OpenGUI(GUITab.Dragon, true);
		}
		private void onClickExpedition()
		{

			Character tMainChar = GameWorld.Instance.CurrentCharacter;
			if (tMainChar == null)
				return;

			if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Expedition"))
			{
				string tips = Utils.GetModuleLockedTips("Expedition");
				NotifyCore.DisplayTextNotify(tips);
				return;
			}

			// Drops clicks while a previous start request is still inside its guard window.
			if (toEnterExpedition)
                return;

		    // The reply arrives through Command.ExpeditionStart and is handled by
		    // handleExpeditionStart.
		    OperationCore.Instance.DoOnlineOperation(OperationType.ExpeditionStart, ExpeditionStart.Build(), false);
			toEnterExpedition = true;
            Timer.SetTimer(1000, delegate { toEnterExpedition = false; }, false);

		}

		private void onClickTitan()
		{
			Character tMainChar = GameWorld.Instance.CurrentCharacter;
			if (tMainChar == null)
				return;

			if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Titan"))
			{
				string tips = Utils.GetModuleLockedTips("Titan");
				NotifyCore.DisplayTextNotify(tips);
				return;
			}

			// With a step other than -1 the Titan stage opens at once; with -1 the info is
			// requested first, and handleOnTitanInfoEnded changes the stage when it ends.
			if (tMainChar.CurrentTitanStep != -1)
			{
				GameStageManager.Instance.ChangeStage(StageTag.Titan);
			}
			else
			{
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestTitanInfo, RequestTitanInfo.Build(), false);
			}
		}

	    private void onClickExplore()
	    {
            Character tMainChar = GameWorld.Instance.CurrentCharacter;
            if (tMainChar == null)
                return;

            // Explore has no icon pair in initModuleUnlockDisplay, so its lock is checked only
            // here on click.
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Explore"))
            {
                string tips = Utils.GetModuleLockedTips("Explore");
                NotifyCore.DisplayTextNotify(tips);
                return;
            }

	        OperationCore.Instance.DoOnlineOperation(OperationType.RequestExploreInfo, RequestExploreInfo.Build(), false);
	    }

        private void handleExpeditionStart()
		{
		    // The operation is completed before the stage check, so it is closed even when the
		    // player is no longer in the city and no stage change follows.
		    OperationCore.Instance.CompleteOnlineOperation(OperationType.ExpeditionStart);
			if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
				return;
			GameStageManager.Instance.ChangeStage(StageTag.Expedition);
		}

		private void handleOnTitanInfoEnded()
		{
		    OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestTitanInfo);
			GameStageManager.Instance.ChangeStage(StageTag.Titan);
		}

	    private void handleOnExploreInfoEnd()
	    {
		    OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestExploreInfo);
			GameStageManager.Instance.ChangeStage(StageTag.Explore);
	    }
	}
}
