/*
 * Shows a hint on an expedition map cell when the Expedition stage is initialised, its Expedition
 * panel is open and no dialog covers it. The guide finishes when NewbieGuideMonitor raises
 * ExpeditionMeetMonster, and that subscription lasts from OnEnable to OnDisable.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Expedition_Combat : NewbieGuide
    {
        public Guide_Expedition_Combat()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();

            NewbieGuideMonitor.Instance.ExpeditionMeetMonster += handleOnExpeditionMeetMonster;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            NewbieGuideMonitor.Instance.ExpeditionMeetMonster -= handleOnExpeditionMeetMonster;
        }
       
        protected override bool canDisplayNewbieGuide()
        {
            StageTag tag = GameStageManager.Instance.CurrentTag;
            if (tag != StageTag.Expedition)
            {
                return false;
            }

            ExpeditionStage expeditionStage = GameStageManager.Instance.CurrentStage as ExpeditionStage;
            // The cast gives null when the current stage is not an ExpeditionStage, and that is
            // handled like an uninitialised stage.
            if (expeditionStage == null || expeditionStage.InitOK == false)
            {
                return false;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
			OlympusDebug.Assert(character != null);

			// An open dialog holds the hint back.
			if (GUIResource.GetGUIBehaviour(GUIPanel.Dialog).gameObject.activeSelf)
			{
				return false;
			}

			//没有进入出击界面时不展示新手指引。
            if (!GUIResource.GetGUIBehaviour(GUIPanel.Expedition).gameObject.activeSelf)
			{
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            ExpeditionStage expeditionStage = GameStageManager.Instance.CurrentStage as ExpeditionStage;
            OlympusDebug.Assert(expeditionStage != null && expeditionStage.InitOK);

            GridSceneConfig gridSceneConfig = expeditionStage.Scene.GetComponent<GridSceneConfig>();
            // The hint uses gridCells[1], the second cell, so the array needs at least two
            // entries; with a length of 1 the index would fall outside it.
            OlympusDebug.Assert(gridSceneConfig.gridCells.Length > 1);


			
			NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, gridSceneConfig.gridCells[1], GuideDirection.UpLeft, Vector3.zero, "干掉拦路的家伙们");
			
        }

        private void handleOnExpeditionMeetMonster()
        {
            finishNewbieGuide();
        }
    }
}
