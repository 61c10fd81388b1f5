/*
 * Shows the current mission's goal list, the mission name, the achievement tips and the
 * boss-meeting animation for the in-mission interface. OnEnable redraws the goals and subscribes
 * to the character's goal-progress event, and OnDisable unsubscribes from it, so each enable is
 * paired with one subscription. The goals are drawn into three fixed rows taken from MissionCore
 * data and the character's own completion records. Quitting asks for confirmation through
 * MessageBox, then exits the MissionStage and changes to the city stage only after the exit
 * completes.
 */
using UnityEngine;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /***
     * 副本挑战界面：负责与副本挑战有关的一切内容；
     * 目标 --- 战奖 -- 显示 -- 召唤BOSS
     * 副本名
     * 右下角返回主线按钮的挑战界面模式；
     * ***/
    public class MissionChallengeGUIBehaviour : GUIBehaviour
    {
        GameObject missionGoalRoot;
        GameObject goMissionName;
        GameObject goCloseButton;
        GameObject goGoalTips;

        UILabel labelMissionName;
        UILabel labelGoalTips;

        UIPlayTweenEx playTweenMeetBoss;

        /// <summary>
        /// Three fixed goal rows, in the order Goal1 to Goal3; any goals past the third are not
        /// shown.
        /// </summary>
        List<GameObject> missionGoalGos;

        #region override methods

        void Awake()
        {
            GameObjectRef guiRef = GetComponent<GameObjectRef>();

            missionGoalRoot = guiRef["MissionGoalRoot"];

            goMissionName = guiRef["MissionName"];
            goCloseButton = guiRef["Button_Close"];
            goGoalTips = guiRef["Goal_Tips"];

            labelMissionName = guiRef["Label_MissionName"].GetComponent<UILabel>();
            labelGoalTips = guiRef["Label_Goal_Tips"].GetComponent<UILabel>();
            playTweenMeetBoss = guiRef["Anim"].GetComponent<UIPlayTweenEx>();

            GameObject goalGo1 = guiRef["Goal1"];
            GameObject goalGo2 = guiRef["Goal2"];
            GameObject goalGo3 = guiRef["Goal3"];

            missionGoalGos = new List<GameObject>() { goalGo1, goalGo2, goalGo3 };

            goGoalTips.SetActive(false);
        }

        void Start()
        {

        }

        void OnEnable()
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;

            // The close button appears only once the character's MaxMission is above zero.
            goCloseButton.SetActive(mainCharacter.MaxMission > 0);

            redraw();

            mainCharacter.OnMissionGoalProgressChanged += handleOnMissionGoalProgressChanged;
        }

        void OnDisable()
        {
            // Tip text is kept while the tip box is still visible, so it shows again on the next
            // enable; otherwise it is cleared so that appending restarts from empty.
            if (!goGoalTips.activeSelf)
            {
                labelGoalTips.text = string.Empty;
            }

            goMissionName.SetActive(false);

            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            mainCharacter.OnMissionGoalProgressChanged -= handleOnMissionGoalProgressChanged;
        }

        #endregion

        public void DisplayMissionName()
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            if (mainCharacter == null) return;

            // Coming back from a battlefield stage hides the name instead of showing it again.
            if (GameStageManager.Instance.LastTag == StageTag.Battlefield)
            {
                goMissionName.SetActive(false);
                return;
            }

            int curStage = mainCharacter.CurrentMission;
            labelMissionName.text = MissionCore.Instance.GetMissionNameByStage(curStage);
            goMissionName.SetActive(true);
        }

        /// <summary>
        /// Appends the tip on a new line. For example, "A" followed by "B" gives "A\nB", and the
        /// box is shown after each call.
        /// </summary>
        public void ShowAchieveGoalTips(string tips)
        {
            if (!string.IsNullOrEmpty(labelGoalTips.text))
            {
                labelGoalTips.text += "\n";
            }
            labelGoalTips.text += tips;
            goGoalTips.SetActive(true);
        }

        public void ClearLabelGoalTips()
        {
            labelGoalTips.text = string.Empty;
            goGoalTips.SetActive(false);
        }

        public UIPlayTweenEx GetPlayTweenMeetBoss()
        {
            return playTweenMeetBoss;
        }

        public void PlayMeetBoss()
        {
            playTweenMeetBoss.gameObject.SetActive(true);
        }

        void OnQuitClick()
        {
           
            // The OK button runs quitMission, and Cancel has no callback, so the dialog simply
            // closes.
            MessageBox.Instance.Show("■ 确定要离开么？离开副本后还可以回来再战 ■"
                                    , MessageBoxButtons.OK
                                    , () =>
                                      {
                                          quitMission();
                                      },MessageBoxButtons.Cancel, null, true
                                    );
        }

        void quitMission()
        {
            IGameStage stage = GameStageManager.Instance.CurrentStage;
            // Quitting is only expected while the current stage is a MissionStage.
            OlympusDebug.Assert(stage is MissionStage);

            (stage as MissionStage).ExitStage(()=>
                                        {
                                            GameStageManager.Instance.ChangeStage(StageTag.CityTown);
                                        });
        }

        #region private methods

        void redraw()
        {
            redrawMissionGoal();
        }

        void redrawMissionGoal()
        {
            Character mainCharacter = GameWorld.Instance.CurrentCharacter;
            if (mainCharacter == null) return;

            // Goals are shown only while the current stage is a mission; in any other stage the
            // whole goal block is hidden.
            if (GameStageManager.Instance.CurrentTag != StageTag.Mission)
            {
                missionGoalRoot.SetActive(false);
                return;
            }

            missionGoalRoot.SetActive(true);

            // Hides every row first, so rows left from a mission with more goals do not stay
            // visible.
            foreach (GameObject go in missionGoalGos)
            {
                go.SetActive(false);
            }

            int curMissionId = mainCharacter.CurrentMission;
            List<string> goalNames = MissionCore.Instance.GetMissionGoalAliases(curMissionId);
            if (goalNames != null)
            {
                // Goals map to rows by index. With two goals, rows 0 and 1 are filled and row 2
                // stays hidden.
                for (int i = 0; i < goalNames.Count; ++i)
                {
                    if (i >= missionGoalGos.Count)
                    {
                        break;
                    }

                    GameObject go = missionGoalGos[i];
                    go.SetActive(true);

                    string goalName = goalNames[i];
                    string goalDesc = MissionCore.Instance.GetMissionGoalDesc(curMissionId,
                                                                              goalName,
                                                                              MissionType.Mission);
                    UILabel label = go.GetComponentInChildren<UILabel>();

                    MissionGoalState goalState = MissionCore.Instance.GetMissionGoalState(curMissionId,
                                                                                          goalName);
                    // A goal counts as done if MissionCore reports Success or if the character's
                    // record marks that goal index as completed. A done goal gets a star suffix
                    // and the important-text colours.
                    if (goalState == MissionGoalState.Success || mainCharacter.IsMissionGoalCompleted(curMissionId, i))
                    {
                        label.text = goalDesc + "----★";
                        label.color = GlobalColorInfo.Instance.GetColorByIndex(GlobalColorInfo.ColorImportantText);
                        label.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(GlobalColorInfo.ColorImportantText);
                    }
                    else
                    {
                        label.text = goalDesc;
                        label.color = GlobalColorInfo.Instance.GetColorByIndex(GlobalColorInfo.ColorUnAchieveTask);
                        label.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(GlobalColorInfo.ColorUnAchieveTask);
                    }
                }
            }
        }

        void handleOnMissionGoalProgressChanged()
        {
            redraw();
        }

        #endregion
    }
}
