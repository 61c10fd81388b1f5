/*
 * Drives the explore panel: it shows remaining explore attempts with a recovery countdown, plus
 * the explore experience bar and level, and it sends the start-explore request when the clean-up
 * button is clicked. Init subscribes to the current character's explore events, the ExploreFailed
 * command and the common reward panel's close event, and Dispose removes the same handlers, so the
 * two lists must stay paired. A click starts an online operation, and the success or failure
 * handler completes it. Success also hides the button and starts the explore stage, and closing
 * the reward panel shows the button again.
 */
using System;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 探索面板GUI行为
    /// </summary>
    [ShowCharacter(false)]
    public class ExplorePanelGUIBehaviour : GUIBehaviour
    {
        // GUI组件
        GameObject goButtonCleanUp;                     // GUI对象Button_CleanUp
        /// <summary>
        /// Shows "remaining/max" attempts, with a mm:ss recovery countdown appended only while
        /// attempts are below the configured maximum.
        /// </summary>
        UILabel labelExploreTimesAndRecoverTime;        // GUI对象Label_ExploreTimesAndRecoverTime
        UILabel labelExploreExp;                        // GUI对象Label_ExploreExp
        UILabel labelExploreLevel;                      // GUI对象Label_ExploreLevel
        /// <summary>
        /// Experience bar for the current level, given a 0 to 1 fraction in redrawExploreExp.
        /// </summary>
        SmoothFillSprite smoothFillSprite;


        // 启动
        void Awake()
        {
            // Resolves the named children once, so every handler below reuses the same references.
            GameObjectRef goRef = base.GetComponent<GameObjectRef>();
            goButtonCleanUp = goRef["Button_CleanUp"];
            labelExploreTimesAndRecoverTime = goRef["Label_ExploreTimesAndRecoverTime"].GetComponent<UILabel>();
            labelExploreExp = goRef["Label_ExploreExp"].GetComponent<UILabel>();
            labelExploreLevel = goRef["Label_ExploreLevel"].GetComponent<UILabel>();
            smoothFillSprite = goRef["Slider_ExploreExp"].GetComponent<SmoothFillSprite>();
        }

        // 初始化
        public override void Init()
        {
            // With no current character, Init returns before subscribing to anything and leaves
            // the button's active state as it was.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            // The button is re-shown on each Init because a successful explore hides it.
            goButtonCleanUp.SetActive(true);
            redraw();
            character.OnExploreTimesChanged += handleOnExploreTimesChanged;
            character.OnExploreExpChanged += handleOnExploreExpChanged;
            character.OnExploreSucceed += handleOnExploreSucceed;
            character.OnExploreTimesRecoveringDurationSet += handleOnExploreTimesRecoveringDurationSet;
            SolriVio.Client.Command.ExploreFailed.OnExecute += handleOnExploreFailed;
            // The reward panel comes from GUIResource, and its OnClosed re-shows the button;
            // Dispose detaches from the panel obtained the same way.
            CommonRewardPanelGUIBehaviour commonRewardPanel = (GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour);
            commonRewardPanel.OnClosed += handleOnRewardClosed;
        }

        // 刷新
        public override void Refresh()
        {
            redraw();
        }

        // 释放
        public override void Dispose()
        {
            // If the current character is null at this point, the method returns early and none of
            // the handlers below are removed, including the ExploreFailed and reward panel ones.
            base.Dispose();
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }
            character.OnExploreTimesChanged -= handleOnExploreTimesChanged;
            character.OnExploreExpChanged -= handleOnExploreExpChanged;
            character.OnExploreSucceed -= handleOnExploreSucceed;
            character.OnExploreTimesRecoveringDurationSet -= handleOnExploreTimesRecoveringDurationSet;
            SolriVio.Client.Command.ExploreFailed.OnExecute -= handleOnExploreFailed;
            CommonRewardPanelGUIBehaviour commonRewardPanel = (GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour);
            commonRewardPanel.OnClosed -= handleOnRewardClosed;
        }


        // OnClickXXX=====================================================================
        // 点击清理按钮
        void onClickCleanUp()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Assumes a current character exists. With zero or fewer attempts it shows a notice
            // and sends no request.
            if (character.ExploreTimes <= 0)
            {
                NotifyCore.DisplayTextNotify("探索次数不足");
                return;
            }

            // 请求开始探索
            OperationCore.Instance.DoOnlineOperation(OperationType.StartExplore, StartExplore.Build(), false);

        }

        // 点击退出按钮
        void onClickQuit()
        {
            // Leaves the explore screen by switching the stage to the city town.
            GameStageManager.Instance.ChangeStage(StageTag.CityTown);
        }


        // Private===================================================================
        // 重绘
        void redraw()
        {
            redrawExploreTimesAndRecoverTime();
            redrawExploreExp();
        }

        // 重绘探索次数和次数恢复时间
        void redrawExploreTimesAndRecoverTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            SolriVio.Base.Config.Common commonConfig = ConfigManager.Instance.GetConfig<SolriVio.Base.Config.Common>();
            // Read from config on every redraw rather than cached.
            int maxExploreTimes = commonConfig.MaxExploreTimes;         // 探索最大次数

            TimeSpan recoverTime = character.ExploreTimesRecoveringDuration;    // 探索次数恢复时间
            // At or above the maximum no countdown is shown, e.g. 5/5 gives "剩余次数 5/5 ". Below it,
            // 3/5 with 90 seconds left appends "【01:30】". TimeSpan.Minutes excludes whole hours,
            // so 1h05m displays as 05:00.
            if (character.ExploreTimes >= maxExploreTimes)
            {
                labelExploreTimesAndRecoverTime.text = string.Format("剩余次数 {0}/{1} ", character.ExploreTimes, maxExploreTimes);
            }
            else
            {
                labelExploreTimesAndRecoverTime.text = string.Format("剩余次数 {0}/{1} ", character.ExploreTimes, maxExploreTimes) + string.Format("【{0:00}:{1:00}】", recoverTime.Minutes, recoverTime.Seconds);
            }
        }

        // 重绘探索经验
        void redrawExploreExp()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            // The bar and the text show the value from CalcRemainingExploreExp over the per-level
            // total for the computed level. For example, 30 and 120 give a fill of 0.25 and the
            // text "30/120".
            int remainingExploreExp = Formulas.CalcRemainingExploreExp(character.ExploreExp);       // 获得剩余探索经验
            int exploreLevel = Formulas.CalcExploreLevel(character.ExploreExp);     // 获得探索等级
            int exploreExpPerLevel = Formulas.CalcExploreExpPerLevel(exploreLevel);     // 获得每一探索等级的总探索经验

            smoothFillSprite.SetValue(((float)remainingExploreExp) / ((float)exploreExpPerLevel));
            labelExploreExp.text = string.Format("{0}/{1}", remainingExploreExp, exploreExpPerLevel);
            labelExploreLevel.text = string.Format("探索等级 {0}", exploreLevel);
        }


        // EventHandle====================================================================
        // 探索次数变化事件响应函数
        void handleOnExploreTimesChanged()
        {
            redraw();
        }

        // 探索经验变化事件响应函数
        void handleOnExploreExpChanged(int changedValue)
        {
            // Shows a floating "+changedValue" text anchored on the clean-up button before
            // redrawing.
            GUIResource.DisplayRiseText(string.Format("探索阅历 + {0}", changedValue), goButtonCleanUp);
            redraw();
        }

        // 探索成功事件响应函数
        void handleOnExploreSucceed()
        {
            // 一次在线操作完成
            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartExplore);

            // Hides the button while the explore stage runs; handleOnRewardClosed shows it again.
            goButtonCleanUp.SetActive(false);
            // Assumes the current stage is an ExploreStage; the as-cast yields null for any other
            // stage.
            ExploreStage exploreStage = GameStageManager.Instance.CurrentStage as ExploreStage;
            exploreStage.StartExplore();
        }

        // 探索失败事件响应函数
        void handleOnExploreFailed()
        {
            // 一次在线操作完成
            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartExplore);

            // Completes the StartExplore operation just as success does, but leaves the button
            // visible and only shows a notice.
            NotifyCore.DisplayTextNotify("请求闯荡奖励失败");
        }

        // 探索次数恢复结算时间设置事件响应函数
        void handleOnExploreTimesRecoveringDurationSet()
        {
            // Only the attempts label uses the recovery duration, so only that part is redrawn.
            redrawExploreTimesAndRecoverTime();
        }

        // 领奖界面关闭时间响应函数
        void handleOnRewardClosed()
        {
            goButtonCleanUp.SetActive(true);
        }
    }
}
