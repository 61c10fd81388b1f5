/*
 * Points at the Arena NPC in the city scene and completes when NewbieGuideMonitor reports the PVP
 * panel appearing while the guide is enabled. canDisplayNewbieGuide needs an initialised city
 * stage, the Arena module unlocked, the task-complete and dialog panels loaded but hidden, and the
 * main button panel active. It also needs neither the Arena nor the TrialSite unlock animation to
 * be playing. The TrialSite guide uses the same NPC, offset and completion panel; it differs in
 * the module it requires and in the prompt text.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_PVP_Arena : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_PVP_Arena() : base()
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
            // The tag is checked before the cast so any non-city stage fails first; the cast is
            // still null-checked, and InitOK must be true.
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Arena"))
            {
                return false;
            }

            // 任务完成界面上播放的时候不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
                // A null lookup also returns false, so the panel must be loaded and inactive.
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

            MainButtonGUIBehaviour mainButtonGUIBehaviour =GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (!mainButtonGUIBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            // 播放进阶展开的时候不播放新手引导
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Arena") ||
                mainButtonGUIBehaviour.IsPlayingModuleUnlock("TrialSite"))
            {
                // Either animation blocks the guide, the same pair the TrialSite guide checks.
                return false;
            }


            return true;
        }

        protected override void displayNewbieGuide()
        {
            // 放神之战逻辑：天梯PK模块解锁的时候放神之战

            CityTownStage currStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            // Relies on canDisplayNewbieGuide having just verified the city stage; this only
            // asserts.
            OlympusDebug.Assert(currStage != null && currStage.InitOK);

            CityTownSceneBehaviour cityTownSceneBehaviour = currStage.Scene.GetComponent<CityTownSceneBehaviour>();
            // The NPC is found by the Arena module key, the same key the TrialSite guide uses.
            GameObject npc = cityTownSceneBehaviour.GetNPCByModuleName("Arena");
            OlympusDebug.Assert(npc != null, "Npc for PVP not found!");

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, npc, GuideDirection.Down, new Vector3(0, 250, 0), "点击战争之神，进入众神之战");
        }

        private void handleGUIPanelAppeared (GUIPanel guiPanel)
        {
            // Any PVP panel appearance completes the guide, so if the TrialSite guide is enabled
            // too, one opening finishes both.
            if (guiPanel != GUIPanel.PVP)
            {
                return;
            }

            // 打开PVP界面意味着完成新手引导
            finishNewbieGuide();
        }
    }
}
