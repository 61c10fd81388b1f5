/*
 * Shows the current character's expedition status: faith tokens, the expedition level, how many
 * leader monsters on the current map are not yet among the occupied steps, and a centre button
 * that either claims the expedition reward or offers tokens for gems. Awake binds the prefab parts
 * through GameObjectRef. OnEnable subscribes to two character events and redraws, and OnDisable
 * removes the same handlers. A step change reruns the whole redraw, a token change only the token
 * label. Other code can attach the centre to a target and start the meet-boss animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Expedition overlay that shows faith tokens, the expedition level, the guardians left on the
    /// current map, and the claim or buy button.
    /// </summary>
    public class ExpeditionPanelGUIBehaviour : GUIBehaviour
    {
        private GameObject goLabelNum;
        private GameObject buttonGetResource;
        private GameObject expend;
        private GameObject resource;
        private GameObject tips;
        private GameObject spriteBackground;
        private GameObject spriteBackground2;
        private GameObject center;
        private UILabel labelResourceNum;
        private UILabel labelLv;
        private UILabel labelNum;
        private UILabel expendNum;
        private UILabel resourceNum;
        private UIFollowTarget followCenter;
        private UIPlayTweenEx playTweenMeetBoss;
        private ResourceAlignment resourceAlignment;

        public void Awake()
        {
            GameObjectRef gameObjectRef = GetComponent<GameObjectRef>();

            buttonGetResource = gameObjectRef["Button_GetResource"];
            // Label_Num is bound twice: this GameObject is toggled against the tips, and labelNum
            // below carries its text.
            goLabelNum = gameObjectRef["Label_Num"];
            expend = gameObjectRef["Expend"];
            resource = gameObjectRef["Resource"];
            tips = gameObjectRef["Tips"];
            spriteBackground = gameObjectRef["Sprite_Background"];
            spriteBackground2 = gameObjectRef["Sprite_Background_2"];
            center = gameObjectRef["Center"];


            labelResourceNum = gameObjectRef["Label_Resource_Num"].GetComponent<UILabel>();
            labelLv = gameObjectRef["Label_Lv"].GetComponent<UILabel>();
            labelNum = gameObjectRef["Label_Num"].GetComponent<UILabel>();
            expendNum = gameObjectRef["Expend_Num"].GetComponent<UILabel>();
            resourceNum = gameObjectRef["Resource_Num"].GetComponent<UILabel>();
            playTweenMeetBoss = gameObjectRef["Anim"].GetComponent<UIPlayTweenEx>();
            resourceAlignment = gameObjectRef["GetResourceTips"].GetComponent<ResourceAlignment>();
            // Stays null when Center has no UIFollowTarget; InitFollowCenter adds one in that
            // case.
            followCenter = center.GetComponent<UIFollowTarget>();
        }

        /// <summary>
        /// Subscriptions follow enable state, so the panel only reacts to changes while visible.
        /// </summary>
        public void OnEnable()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Each enable adds the handlers once and OnDisable removes them, so an event triggers
            // only one redraw however often the panel is shown.
            character.OnOccupiedExpeditionStepsChanged += handleOnOccupiedExpeditionStepsChanged;
            character.OnStrengthOfFaithChanged += handleOnStrengthOfFaithChanged;
            redraw();
        }

        public void OnDisable()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnOccupiedExpeditionStepsChanged -= handleOnOccupiedExpeditionStepsChanged;
            character.OnStrengthOfFaithChanged -= handleOnStrengthOfFaithChanged;
        }

        public UIPlayTweenEx GetPlayTweenMeetBoss()
        {
            // Returns the tween bound in Awake, so callers get null before Awake has run.
            return playTweenMeetBoss;
        }

        public void PlayMeetBoss()
        {
            // Only activates the Anim object; nothing in this class deactivates it again.
            playTweenMeetBoss.gameObject.SetActive(true);
        }

        public void redraw()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
            {
                // Without a character, every label keeps its previous text.
                return;
            }

            redrawRemainResource();
            // The level shown is the monster level at step 1 of the current expedition.
            labelLv.text = string.Format("【远征等级 {0}级】", ExpeditionCore.Instance.GetMonsterLevel(character.CurrentExpedition, 1));

            // 第一个没打过的关卡的各小关首领的数量
            int currentExpedition = GameWorld.Instance.CurrentCharacter.CurrentExpedition;
            string currentExpeditionMap = GameWorld.Instance.CurrentCharacter.CurrentExpeditionMap;

            // Keys are the monster ids compared with occupied steps below; the values are not read
            // here.
            Dictionary<int, int> leaderMonsters = ExpeditionCore.Instance.GetLeaderMonsters(currentExpedition, currentExpeditionMap);
            int[] occupiedSteps = GameWorld.Instance.CurrentCharacter.OccupiedExpeditionSteps;

            int count = 0;

            // Counts leader monsters whose id is not among the occupied steps; when none remain
            // the tips replace the count label.
            foreach (KeyValuePair<int, int> kvPair in leaderMonsters)
            {
                int monsterId = kvPair.Key;

                // Example: leader ids 11, 12 and 13 with occupied steps {12} give a count of 2;
                // with all three occupied the count is 0 and the tips show instead.
                if (Array.IndexOf(occupiedSteps, monsterId) != -1)
                {
                    continue;
                }

                count++;
            }

            labelNum.text = string.Format("战胜{0}位守卫者后可提升远征等级", count);
            tips.SetActive(count == 0);
            goLabelNum.SetActive(count != 0);

            // The tip shows how many tokens one exchange yields, not the amount the character
            // holds.
            resourceAlignment.UpdateResource(character.ExchangeStrengthOfFaithGained.ToString(), "");
            // Runs last, and it can return early without touching the button, so the labels above
            // are already updated either way.
            redrawCenter();
        }

        public void InitFollowCenter(GameObject target)
        {
            if (followCenter == null)
            {
                followCenter = center.AddComponent<UIFollowTarget>();
            }

            // Zero offset keeps the centre exactly on the target.
            followCenter.FollowTarget(target, Vector3.zero);
        }

        private void OnQuitClick()
        {
            //主界面点击退出
            IGameStage stage = GameStageManager.Instance.CurrentStage;
            OlympusDebug.Assert(stage is ExpeditionStage);

            (stage as ExpeditionStage).ExitStage(
                delegate
                {
                    // The city town switch is handed to ExitStage as a callback, so it happens
                    // whenever ExitStage invokes it rather than at the click.
                    GameStageManager.Instance.ChangeStage(StageTag.CityTown);
                }
            );
        }

        /// <summary>
        /// A value of -1 means no current expedition, and nothing is sent. Claiming the reward
        /// takes priority over buying tokens with gems.
        /// </summary>
        private void OnClickRequestButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.CurrentExpedition == -1)
            {
                return;
            }

            // Example: CurrentExpedition 5 with MaxRewardedExpedition 4 claims the reward; 4 and 4
            // goes to buying, and with no remaining times the click does nothing.
            if (character.CurrentExpedition > character.MaxRewardedExpedition)
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestExpeditionBonus, RequestExpeditionBonus.Build());
                // Fired right after the request is handed off, not when a reply arrives.
                NewbieGuideMonitor.Instance.FireRequestExpeditionBonusEvent();
            }
            else if (character.ExchangeStrengthOfFaithRemainTimes > 0)
            {
                string text = string.Format("■ 确定消耗{0}钻石兑换{1}个星石么 ■",
                    character.ExchangeStrengthOfFaithCostGem, 
                    character.ExchangeStrengthOfFaithGained);
                // Only asks for confirmation; this method sends no exchange request itself.
                GUIHelper.ShowExchangeStrengthOfFaithMessageBox(text);

            }
        }

        private void redrawRemainResource()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            //兑换信物,信物按钮相关
            labelResourceNum.text = character.StrengthOfFaith.ToString();

        }

        private void redrawCenter()
        {
            //领取或兑换信物相关
            Character character = GameWorld.Instance.CurrentCharacter;
            // With no current expedition the centre button keeps its previous state.
            if (character.CurrentExpedition == -1)
            {
                // Also leaves the backgrounds and the cost and amount labels as they were.
                return;
            }
            //领取条件：通过 兑换条件：剩余次数
            var showRequest = character.CurrentExpedition > character.MaxRewardedExpedition ||
                character.ExchangeStrengthOfFaithRemainTimes > 0;
            //兑换条件：未通过 且 剩余次数大于0
            var showExpend = character.CurrentExpedition <= character.MaxRewardedExpedition &&
                character.ExchangeStrengthOfFaithRemainTimes > 0;
            // Resource is shown only in buying mode, so it matches showExpend: the button is
            // visible and the reward is already claimed.
            var showResource = showRequest && !(character.CurrentExpedition > character.MaxRewardedExpedition);
            // Example: reward pending gives button on, resource and expend off, plain background;
            // reward claimed with times left gives all three on and the second background; claimed
            // with no times hides the button.
            buttonGetResource.SetActive(showRequest);
            resource.SetActive(showResource);
            expend.SetActive(showExpend);
            // The two backgrounds always have opposite states, so exactly one is visible after a
            // redraw.
            spriteBackground2.SetActive(showExpend);
            spriteBackground.SetActive(!showExpend);
            // Amounts are written even when their parts are hidden, so they are current when the
            // buy mode appears.
            resourceNum.text = character.ExchangeStrengthOfFaithGained.ToString();
            expendNum.text = character.ExchangeStrengthOfFaithCostGem.ToString();
        }

        private void handleOnOccupiedExpeditionStepsChanged()
        {
            // A new occupied step can change the guardian count and the tips, so the whole panel
            // is recomputed.
            redraw();
        }

        /// <summary>
        /// A token change only redraws the token count, not the button state.
        /// </summary>
        private void handleOnStrengthOfFaithChanged()
        {
            redrawRemainResource();
        }
    }
}
