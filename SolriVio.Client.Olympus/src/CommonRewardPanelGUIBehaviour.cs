/*
 * Shows a titled reward panel that lists prop and item rewards. SetRewardInfo stores the title and
 * both dictionaries. On its first call it also looks up the title label and the UICommonReward on
 * "Items" once. It then activates the object and redraws. onClickBackground hides the panel and
 * raises OnClosed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
namespace SolriVio.Client.Olympus
{
    public class CommonRewardPanelGUIBehaviour : GUIBehaviour
    {
        public event Action OnClosed;

        private GameObject dropItemTemplate;
        private GameObject rewardItemTemplate;
        private UILabel labelRewardTitle;
        private UICommonReward uiCommonReward;

        private Dictionary<RewardType, int> propRewards;
        private Dictionary<int, int> itemRewards;

        private string rewardTitle;

        /// <summary>
        /// Stops init from looking up the children again, so every later SetRewardInfo reuses the
        /// cached references.
        /// </summary>
        private bool initialized = false;

        private void Awake()
        {
        }

        public void SetRewardInfo(string rewardTitle, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            this.rewardTitle = rewardTitle;
            this.propRewards = propRewards;
            this.itemRewards = itemRewards;

            if (!initialized)
                init();

            // Activated before redraw so the label and reward list update while the panel is
            // shown.
            gameObject.SetActive(true);

            redraw();
        }

        private void init()
        {
            if (initialized)
                return;

            GameObjectRef gro = GetComponent<GameObjectRef>();
            labelRewardTitle = gro["Label_RewardTitle"].GetComponent<UILabel>();
            uiCommonReward = gro["Items"].GetComponent<UICommonReward>();
            if (uiCommonReward == null)
                uiCommonReward = gro["Items"].AddComponent<UICommonReward>();
            initialized = true;
        }

        /// <summary>
        /// Assumes init has already run. Calling this first would leave labelRewardTitle and
        /// uiCommonReward null.
        /// </summary>
        private void redraw()
        {
            labelRewardTitle.text = rewardTitle;
            uiCommonReward.SetRewardInfo(propRewards, itemRewards);
        }

        private void onClickBackground()
        {
            // Hides the panel before raising OnClosed, so handlers see it already inactive.
            gameObject.SetActive(false);

            if (OnClosed != null)
                OnClosed();
        }

    }
}
