/*
 * Adapts the shared cleanup panel to elite missions: it supplies the elite caption, vitality cost
 * and remaining vitality, the suggested number of runs to level up, and the list of selectable run
 * counts. The run count is read from the scroll view position when Start is pressed and sent to
 * the server. Init subscribes to the elite cleanup result and Close unsubscribes, and the result
 * is passed on to the base handler.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Message;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Linq;

namespace SolriVio.Client.Olympus
{
    public class EliteCleanUpMissionPanel : BaseCleanUpMissionPanel
    {
        #region INITIALIZATION
        protected override void Awake()
        {
            base.Awake();
        }
        public override void Init()
        {
            base.Init();
            SolriVio.Client.Command.CleanUpEliteMissionResult.OnExecute += handleCleanUpMissionResult;
        }
        public override void Close()
        {
            base.Close();
            SolriVio.Client.Command.CleanUpEliteMissionResult.OnExecute -= handleCleanUpMissionResult;
        }
        #endregion       
        #region PROCESS_USERINPUT
        /// <summary>
        /// The selected count comes from how far the list has scrolled. With cellWidth 100 and x at
        /// -210, 210/100 rounds to 2, plus 1 gives 3 runs.
        /// </summary>
        private void OnStartButtonClick()
        {
            UIScrollView scrollView = goTimesScrollView.GetComponent<UIScrollView>();
            float x = Math.Abs(scrollView.transform.localPosition.x);
            int selectedTimes = (int)Math.Round(x / cellWidth) + 1;

            if (selectedTimes <= 0)
                return;

            NetworkCore.Instance.Send(CleanUpEliteMission.Build(SelectedStage, selectedTimes));
        }
        #endregion
        #region ABSTRACT_IMPLEMENTATION
        protected override void redrawLabelCaption()
        {
           labelDescription.text = Utils.GetEliteMissionCaptionAndName(SelectedStage);
        }
        protected override void redrawVitalityCost()
        {
            labelVitalityCost.text = (cleanUpTimes * VitalityCore.Instance.VitalityCostPerEliteMission).ToString();
        }
        protected override void redrawVitalityRemain()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
                return;

            labelVitalityRemain.text = "(当前 " + character.Vitality.ToString() + ")";
        }
        /// <summary>
        /// Suggests how many runs reach the next level: expLeft is the experience still needed, or
        /// 1 at or above max. With 250 needed and 100 per run, ceiling gives 3. posy holds the x
        /// coordinate placing the end marker 14 units past the label's right edge.
        /// </summary>
        protected override void redrawGuideCleanUpTimes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int missionExp = Formulas.CalcEliteMissionRewardExp(SelectedStage); 
            int expLeft = character.Exp < character.MaxExp ? (character.MaxExp - character.Exp) : 1; 

            if (missionExp <= 0)
            {
                labelHintCleanUpTimes.text = "N/A";
            }
            else
            {
                int times = (int)Math.Ceiling((float)expLeft / (float)missionExp);
                labelHintCleanUpTimes.text = times.ToString();
            }

            float posy = goLevelUpNotifyStart.transform.localPosition.x + labelHintCleanUpTimes.width + 14;
            Vector3 goPosition = goLevelUpNotifyStart.transform.localPosition;

            goLevelUpNotifyEnd.transform.localPosition = new Vector3(posy, goPosition.y, goPosition.z);
        }
        /// <summary>
        /// Available runs are limited by both the stage's remaining challenges and by vitality,
        /// with vitality counting as at least one run. With a limit of 3, one used, vitality 25 and
        /// cost 12, both give 2. Labels Number1..N are shown or created, and higher ones destroyed.
        /// </summary>
        protected override void initCleanUpTimesScrollView()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int vitalityConsumePerCleanUp = VitalityCore.Instance.VitalityCostPerEliteMission;
            int challengeTimesPerEliteMission = EliteMissionCore.Instance.ChallengeTimesPerEliteMission;
            if (character.EliteMissionChallengeRecords.ContainsKey(SelectedStage))
            {
                challengeTimesPerEliteMission = EliteMissionCore.Instance.ChallengeTimesPerEliteMission - character.EliteMissionChallengeRecords[SelectedStage];
            }
            int cleanUpTimesAvail = Math.Max(1, character.Vitality / vitalityConsumePerCleanUp);
            cleanUpTimesAvail = Math.Min(challengeTimesPerEliteMission, cleanUpTimesAvail);

            for (int i = 1; i <= cleanUpTimesAvail; ++i)
            {
                Transform child = goGrid.transform.Find(string.Format("Number{0}", i));
                if (child != null)
                    child.gameObject.SetActive(true);
                else
                    createNumberLabel(i);

            }
            // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
            // while this loop runs.
            for (int i = cleanUpTimesAvail + 1; i <= goGrid.transform.childCount; ++i)
            {
                Transform child = goGrid.transform.Find(string.Format("Number{0}", i));
                if (child != null)
                    Destroy(child.gameObject);
            }

            goGrid.GetComponent<UIGrid>().Reposition();

            setDefaultSection();
        }
        /// <summary>
        /// Defaults to the largest allowed count, using the same limit as
        /// initCleanUpTimesScrollView.
        /// </summary>
        protected override void selectDefaultCleanUpTimes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int vitalityConsumePerCleanUp = VitalityCore.Instance.VitalityCostPerEliteMission;
            int challengeTimesPerEliteMission = EliteMissionCore.Instance.ChallengeTimesPerEliteMission;
            if (character.EliteMissionChallengeRecords.ContainsKey(SelectedStage))
            {
                challengeTimesPerEliteMission = EliteMissionCore.Instance.ChallengeTimesPerEliteMission - character.EliteMissionChallengeRecords[SelectedStage];
            }
            int cleanUpTimesAvail = Math.Max(1, character.Vitality / vitalityConsumePerCleanUp);
            cleanUpTimesAvail = Math.Min(challengeTimesPerEliteMission, cleanUpTimesAvail);

            cleanUpTimes = cleanUpTimesAvail;  
        }
        #endregion
        #region HANDLE_EVENTS
        private void handleCleanUpMissionResult(int mission, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            didCleanUpMissionResult(mission, times, propRewards, itemRewards);
        }
        #endregion
    }
}
