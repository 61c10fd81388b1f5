/*
 * Lets the player choose how many times to clean up the selected stage, then sends that request.
 * initCleanUpTimesScrollView builds one numbered cell for each allowed count, capped by
 * configuration and by vitality. selectDefaultCleanUpTimes picks the starting count, and
 * OnStartButtonClick reads the chosen count back from the scroll position. The redraw overrides
 * fill in the caption, the vitality figures and a hint of how many runs are needed to level up.
 * Init and Close add and remove the handler for the static CleanUpMissionResult event, which
 * passes results to the base panel.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.Client;
using SolriVio.Client.Command;
using System;

namespace SolriVio.Client.Olympus
{
    public class CleanUpMissionPanel : BaseCleanUpMissionPanel
    {
        protected override void Awake()
        {
            base.Awake();
        }

        public override void Init()
        {
            base.Init();

            // The event is static, so the handler must be removed in Close or this panel would
            // keep receiving results.
            SolriVio.Client.Command.CleanUpMissionResult.OnExecute += handleCleanUpMissionResult;
        }

        public override void Close()
        {
            base.Close();

            SolriVio.Client.Command.CleanUpMissionResult.OnExecute -= handleCleanUpMissionResult;
        }

        private void OnStartButtonClick()
        {
            UIScrollView goTimesScrollViewComp = goTimesScrollView.GetComponent<UIScrollView>();
            float x = Math.Abs(goTimesScrollViewComp.transform.localPosition.x);
            // The scroll offset selects the count: cell k sits at about (k-1) * cellWidth. For
            // example, with cellWidth 80 and x = -160, Round(2) + 1 gives 3 times.
            int times = (int)(Math.Round(x / cellWidth)) + 1;
            if (times <= 0)
                return;

            NetworkCore.Instance.Send(CleanUpMission.Build(SelectedStage, times));
        }

        protected override void redrawLabelCaption()
        {
            labelDescription.text = Utils.GetMissionCaptionAndName(SelectedStage);
        }

        protected override void redrawVitalityCost()
        {
            // The cost is linear; for example, 3 times at 6 vitality each shows 18.
            labelVitalityCost.text = (cleanUpTimes * VitalityCore.Instance.VitalityCostPerMission).ToString();
        }

        protected override void redrawVitalityRemain()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            labelVitalityRemain.text = "(当前 " + character.Vitality + ")";
        }

        protected override void redrawGuideCleanUpTimes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            int missionStepReward = Formulas.CalcTotalMissionStepReward(RewardType.Exp, SelectedStage);
            // Exp still needed to level up, or 1 once Exp has reached MaxExp.
            int missionStepExp = character.Exp < character.MaxExp ? character.MaxExp - character.Exp : 1;

            // Example: MaxExp 1000 and Exp 750 need 250; at 60 exp per run, Ceiling(4.17) gives 5
            // runs. A reward of zero or less shows "N/A" and skips the division.
            if (missionStepReward <= 0)
            {
                labelHintCleanUpTimes.text = "N/A";
            }
            else
            {
                int guideTimes = (int)Math.Ceiling((float)missionStepExp / (float)missionStepReward);
                labelHintCleanUpTimes.text = guideTimes.ToString();
            }

            // The end marker is placed 14 units past the start marker plus the label's width, so
            // the text after it stays next to a number of any length.
            float x = goLevelUpNotifyStart.transform.localPosition.x + labelHintCleanUpTimes.width + 14;
            Vector3 localPos = goLevelUpNotifyStart.transform.localPosition;
            goLevelUpNotifyEnd.transform.localPosition = new Vector3(x, localPos.y, localPos.z);
        }

        protected override void initCleanUpTimesScrollView()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            int vitalityCostPerMission = VitalityCore.Instance.VitalityCostPerMission;
            int maxMissionCleanUpTimes = ConfigCore.Instance.CommonConfig.MaxMissionCleanUpTimes;
            int minTimes = 1;
            // The highest count is vitality / cost using integer division, capped by config and
            // raised to at least 1. For example, 40 vitality at 6 per run with cap 10 gives
            // Min(10, 6) = 6, while 3 vitality gives 0, which is raised to 1.
            int maxTimes = Math.Max(minTimes, Math.Min(maxMissionCleanUpTimes, character.Vitality / vitalityCostPerMission));
            // Cells Number1 through maxTimes are reused if they exist and created otherwise.
            for (int i = minTimes; i <= maxTimes; i++)
            {
                Transform numberItem = goGrid.transform.Find(string.Format("Number{0}", i));
                if (numberItem != null)
                {
                    numberItem.gameObject.SetActive(true);
                }
                else
                {
                    createNumberLabel(i);
                }
            }

            // Cells beyond maxTimes are destroyed. Destroy is deferred to the end of the frame, so
            // childCount does not shrink while this loop runs.
            for (int i = maxTimes + 1; i <= goGrid.transform.childCount; i++)
            {
                Transform numberItem = goGrid.transform.Find(string.Format("Number{0}", i));
                if (numberItem != null)
                {
                    Destroy(numberItem.gameObject);
                }
            }
            UIGrid uiGrid = goGrid.GetComponent<UIGrid>();
            uiGrid.Reposition();

            setDefaultSection();
        }

        protected override void selectDefaultCleanUpTimes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            int vitalityCostPerMission = VitalityCore.Instance.VitalityCostPerMission;
            int maxMissionCleanUpTimes = ConfigCore.Instance.CommonConfig.MaxMissionCleanUpTimes;
            int minTimes = 1;
            int maxTimes = Math.Max(minTimes, Math.Min(maxMissionCleanUpTimes, character.Vitality / vitalityCostPerMission));

            //if this stage is undone mission
            int stStage = TaskCore.Instance.GetTaskMissionID(character.CurrentMainlineTask);
            // The stage of the current mainline task defaults to a single run.
            if (stStage == SelectedStage)
            {
                cleanUpTimes = 1;
            }
            else
            {
                //calc showed default value
                Character c = GameWorld.Instance.CurrentCharacter;

                int missionStepReward = Formulas.CalcTotalMissionStepReward(RewardType.Exp, SelectedStage);
                int missionStepExp = c.Exp < c.MaxExp ? c.MaxExp - c.Exp : 1;

                // Otherwise the default is the number of runs needed to level up when that fits
                // within maxTimes, and maxTimes itself when it does not or the reward is zero.
                if (missionStepReward > 0 && (int)Math.Ceiling(((float)missionStepExp / (float)missionStepReward)) <= maxTimes)
                {
                    cleanUpTimes = (int)Math.Ceiling((float)missionStepExp / (float)missionStepReward);
                }
                else
                {
                    cleanUpTimes = maxTimes;
                }
            }
        }

        private void handleCleanUpMissionResult(int mission, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // The base handler gets this panel's own stage and count; the mission id from the
            // event is not used.
            didCleanUpMissionResult(SelectedStage, cleanUpTimes, propRewards, itemRewards);
        }
    }
}
