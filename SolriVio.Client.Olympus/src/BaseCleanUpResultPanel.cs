/*
 * Base panel that shows the outcome of a clean-up. SetCleanUpResultInfo stores the stage, count
 * and both reward dictionaries, then redraws three parts: the caption through a subclass hook, a
 * description built from the mission name that MissionCore gives for the stage, and the rewards
 * through UICommonReward. Both buttons raise the same close event and leave closing to its
 * subscribers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class BaseCleanUpResultPanel : SubGUIBehaviour
    {
		public event Action OnCloseCleanUpResultPanel;
		
        protected UILabel labelCaption;
		private UILabel labelDescription;
		private UICommonReward commonreward;

		protected Dictionary<RewardType, int> propRewards;
		protected Dictionary<int, int> itemRewards;
		
		private List<GameObject> dropItems;
		
		protected int selectedStage = -1;
		protected int cleanUpTimes;

		
        protected virtual void Awake()
        {
            GameObjectRef pRef = GetComponent<GameObjectRef>();
            labelCaption = pRef["Label_Caption"].GetComponent<UILabel>();
			labelDescription = pRef["Description"].GetComponent<UILabel>();
			commonreward = pRef["RewardItems"].GetComponent<UICommonReward>();
			// Uses the UICommonReward already on the RewardItems object, or adds one if there is
			// none.
			if( commonreward == null )
				commonreward = pRef["RewardItems"].AddComponent<UICommonReward>();
        }

        public override void Init()
        {
            base.Init();
        }
		
		public override void Close()
		{
			base.Close();
			gameObject.SetActive(false);
		}

		public void SetCleanUpResultInfo(int mission, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards )
		{
			// Must be called before the panel shows anything, since redraw reads these fields.
			selectedStage = mission;
			cleanUpTimes = times;
			
			this.propRewards = propRewards;
			this.itemRewards = itemRewards;
			
			redraw();
		}

        private void redraw()
        {
            redrawLabelCaption();
			redrawLabelDescription();
			redrawCleanUpBonus();
        }
		
		protected virtual void redrawLabelCaption() { }
		
		private void redrawLabelDescription()
		{
			string missionName = MissionCore.Instance.GetMissionNameByStage(selectedStage);
			// The description combines the mission name for the stored stage with the clean-up
			// count.
			labelDescription.text = string.Format("扫荡『{0}』{1}次", missionName, cleanUpTimes);
		}
		
		private void redrawCleanUpBonus()
		{
			// Both dictionaries are passed to the reward widget as they were received.
			commonreward.SetRewardInfo( propRewards, itemRewards );
		}

        private void onClickCompleteButton()
        {
			// Neither button closes the panel itself; closing is left to event subscribers.
			if (OnCloseCleanUpResultPanel != null)
				OnCloseCleanUpResultPanel();
        }
		
		private void onClickCloseButton()
		{
			if (OnCloseCleanUpResultPanel != null)
				OnCloseCleanUpResultPanel();
		}
    }
}
