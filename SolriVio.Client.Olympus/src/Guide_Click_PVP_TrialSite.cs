/*
 * Points at the Arena NPC in the city scene once the TrialSite module is unlocked, and completes
 * when NewbieGuideMonitor reports the PVP panel appearing while the guide is enabled. Its display
 * checks match the Arena guide except for the unlock key: an initialised city stage, the
 * task-complete and dialog panels loaded but hidden, the main button panel active, and neither the
 * Arena nor the TrialSite unlock animation playing. Only the required module and the prompt text
 * differ from the Arena guide, which has the same NPC, offset and completion panel.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_PVP_TrialSite : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_PVP_TrialSite()
            : base()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();

            NewbieGuideMonitor.Instance.GUIPanelAppeared += handleGUIPanelAppeared;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            NewbieGuideMonitor.Instance.GUIPanelAppeared -= handleGUIPanelAppeared;
        }

        protected override bool canDisplayNewbieGuide()
        {
            // 只能在主城下方才会显示出来。
            StageTag currStageType = GameStageManager.Instance.CurrentTag;
            // The tag check runs first; a stage cast that yields null or a city stage whose InitOK
            // is false is rejected next.
            if (currStageType != StageTag.CityTown)
            {
                return false;
            }
            CityTownStage currStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            if (currStage == null || !currStage.InitOK)
            {
                return false;
            }

            // 只有当PVP开启之后方才可以显示
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("TrialSite"))
            {
                return false;
            }

            // 任务完成界面上播放的时候不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
                // A null lookup also returns false, so the task-complete panel must exist and be
                // hidden.
                if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf)
                {
                    return false;
                }
            }

            //创建角色不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
                if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf)
                {
                    return false;
                }
            }

            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (!mainButtonGUIBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            // 播放进阶展开的时候不播放新手引导
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Arena") ||
                mainButtonGUIBehaviour.IsPlayingModuleUnlock("TrialSite"))
            {
                // The Arena animation blocks here as well as TrialSite's own, matching the Arena
                // guide.
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            // 全新圣域之战逻辑：圣域之战（训练所-角斗士模块解锁的时候放圣域之战）

            CityTownStage currStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            // Only asserts, depending on the city-stage checks in canDisplayNewbieGuide still
            // holding.
            OlympusDebug.Assert(currStage != null && currStage.InitOK);

            CityTownSceneBehaviour cityTownSceneBehaviour = currStage.Scene.GetComponent<CityTownSceneBehaviour>();
            // The NPC is found by the Arena key, not TrialSite, so both PVP guides highlight the
            // same NPC.
            GameObject npc = cityTownSceneBehaviour.GetNPCByModuleName("Arena");
            OlympusDebug.Assert(npc != null, "Npc for PVP not found!");

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, npc, GuideDirection.Down, new Vector3(0, 250, 0), "点击战争之神，进入圣域之战");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            // Shares the PVP completion panel with the Arena guide, so one opening finishes every
            // such guide that is enabled.
            if (guiPanel != GUIPanel.PVP)
            {
                return;
            }

            // 打开PVP界面意味着完成新手引导
            finishNewbieGuide();
        }
    }
}
