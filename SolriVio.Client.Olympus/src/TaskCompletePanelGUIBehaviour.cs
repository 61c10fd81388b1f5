/*
 * Shows the reward summary for a completed task. A caller stores the task id and rewards through
 * UpdateTaskBonusInfo, and Init then draws the goal label and hands the non-zero property rewards
 * and the item rewards to a UICommonReward component. A click on the background closes the panel
 * only after every tween on it has finished. Dispose rewinds and re-enables those tweens so they
 * play again the next time the panel opens.
 */
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client.Config;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class TaskCompletePanelGUIBehaviour : GUIBehaviour
    {
        /// <summary>
        /// -1 means no task has been supplied yet, and redraw draws nothing while the id stays
        /// negative.
        /// </summary>
        private int taskID = -1;
        private Dictionary<RewardType, int> propBonus;
        private Dictionary<int, int> itemBonus;
        private List<GameObject> dropItems;
        private UILabel labelTaskGoal;
        private UIGridEx gridDrops;
        private TweenScale[] tweenScales;
        private TweenAlpha[] tweenAlphas;
        private UICommonReward commonReward;

        private void Awake()
        {
            GameObjectRef objectReference = GetComponent<GameObjectRef>();
            labelTaskGoal = objectReference["Label_TaskInfo"].GetComponent<UILabel>();
            // Inactive children are included so that tweens on hidden parts are also rewound in
            // Dispose and checked on click.
            tweenScales = GetComponentsInChildren<TweenScale>(true);
            tweenAlphas = GetComponentsInChildren<TweenAlpha>(true);

            GameObject rewardItems = objectReference["RewardItems"];
            commonReward = rewardItems.GetComponent<UICommonReward>();
            // The reward component is added at runtime when the prefab object does not already
            // carry one.
            if (commonReward == null)
            {
                commonReward = rewardItems.AddComponent<UICommonReward>();
            }
        }

        public override void Init()
        {
            base.Init();
            this.redraw();
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (TweenScale ts in tweenScales)
            {
                ts.ResetToBeginning();
                ts.enabled = true;
            }
            foreach (TweenAlpha ta in tweenAlphas)
            {
                ta.ResetToBeginning();
                ta.enabled = true;
            }
        }

        /// <summary>
        /// Only stores the values and draws nothing; they appear the next time Init runs redraw.
        /// </summary>
        public void UpdateTaskBonusInfo(int taskID, Dictionary<RewardType, int> propBonus, Dictionary<int, int> itemBonus)
        {
            this.taskID = taskID;
            this.propBonus = propBonus;
            this.itemBonus = itemBonus;
        }

        void onClickBackground()
        {
            foreach (TweenScale ts in tweenScales)
            {
                // NGUI tweens disable themselves when they finish, so an enabled tween on an
                // active object is still playing and the click is ignored.
                if (ts.gameObject.activeInHierarchy && ts.enabled)
                {
                    return;
                }
            }

            foreach (TweenAlpha ta in tweenAlphas)
            {
                if (ta.gameObject.activeInHierarchy && ta.enabled)
                {
                    return;
                }
            }

            GUIManager.Instance.CloseGUI(GUIPanel.TaskComplete, false);
        }

        private void redraw()
        {
            if (taskID < 0 || propBonus == null)
            {
                return;
            }

            labelTaskGoal.text = string.Format("通关副本【{0}】", Utils.GetTaskMissionShortCaptionAndName(taskID));
            Dictionary<RewardType, int> displayPropBonus = new Dictionary<RewardType, int>();
            foreach (KeyValuePair<RewardType, int> kv in propBonus)
            {
                int amount = kv.Value;
                // Zero amounts are dropped, e.g. {Money:100, Gem:0} shows only the money reward.
                if (amount == 0)
                {
                    continue;
                }
                displayPropBonus.Add(kv.Key, kv.Value);
            }

            commonReward.SetRewardInfo(displayPropBonus, itemBonus);
        }
    }
}
