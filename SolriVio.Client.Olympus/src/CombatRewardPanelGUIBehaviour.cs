/*
 * Shows a modal panel after a battle with a win or lose banner and the rewards earned. The caller
 * stores the reward dictionaries with SetRewardInfo before Init, because Init draws nothing unless
 * both are set. The banner is chosen from the current battlefield stage's combat result, and the
 * rewards are passed to a UICommonReward on the "Items" child. Clicking the panel raises
 * OnConfirm.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class CombatRewardPanelGUIBehaviour : ModalGUIBehaviour
    {
        public event Action OnConfirm;

        private GameObject goWin;
        private GameObject goLose;

        private UICommonReward commonreward;
        private Dictionary<RewardType, int> propRewards;
        private Dictionary<int, int> itemRewards;
        /// <summary>
        /// Caches the Win and Lose objects from this object's GameObjectRef, which SetResult and
        /// redrawCombatResult rely on.
        /// </summary>
        private void Awake()
        {
            GameObjectRef gro = this.GetComponent<GameObjectRef>();

            goWin = gro["Win"];
            goLose = gro["Lose"];
        }

        /// <summary>
        /// Call this after SetRewardInfo, because redraw returns early while either dictionary is
        /// null.
        /// </summary>
        public override void Init()
        {
            redraw();
        }

        public override void Dispose()
        {
            propRewards = null;
            itemRewards = null;
            base.Dispose();
        }

        public void SetRewardInfo(Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            this.propRewards = propRewards;
            this.itemRewards = itemRewards;
        }

        public void SetResult(bool isWin)
        {
            goWin.SetActive(isWin);
            goLose.SetActive(!isWin);
        }


        /// <summary>
        /// Empty dictionaries still count as showable; only null blocks the panel.
        /// </summary>
        public bool CanShowCombatReward()
        {
            if (propRewards == null || itemRewards == null)
                return false;
            return true;
        }

        public void OnClickPanel()
        {
            if (OnConfirm != null)
                OnConfirm();
        }

        private void redraw()
        {
            if (propRewards == null || itemRewards == null)
                return;

            redrawCombatResult();

            redrawRewardInfo();
        }

        private void redrawCombatResult()
        {
            // The assert expects the current stage to be a BattlefieldStage, because the cast
            // below yields null otherwise.
            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            OlympusDebug.Assert(currentStage is BattlefieldStage);
            CombatResult combatResult = (currentStage as BattlefieldStage).CombatResult;

            // AttackerWin shows Win and DefenserWin shows Lose; any other result hides both.
            goWin.SetActive(combatResult == CombatResult.AttackerWin);
            goLose.SetActive(combatResult == CombatResult.DefenserWin);
        }

        private void redrawRewardInfo()
        {
            GameObjectRef gro = this.GetComponent<GameObjectRef>();

            // Reuses an existing UICommonReward on "Items" and adds one only when it is missing.
            commonreward = gro["Items"].GetComponent<UICommonReward>();
            if (commonreward == null)
                commonreward = gro["Items"].AddComponent<UICommonReward>();
            commonreward.SetRewardInfo(propRewards, itemRewards);
        }

    }
}
