/*
 * Points the player at the Exchange NPC in the city scene and completes once the Exchange panel
 * opens. While enabled, the guide listens to NewbieGuideMonitor for panel appearances: it attaches
 * in OnEnable and detaches in OnDisable, so a disabled guide cannot finish. canDisplayNewbieGuide
 * allows display only in an initialised city stage, with the Exchange module unlocked, the
 * task-complete and dialog panels loaded but hidden, and the main button panel active without the
 * Exchange unlock animation playing. displayNewbieGuide then finds the NPC by module key and hands
 * it to NewbieGuideDisplayer.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Exchange : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Exchange() : base()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Paired with the removal in OnDisable, so the panel listener exists only while the
            // guide is enabled; an unpaired add would leave the handler reachable after disabling.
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
            // The tag is checked before the cast so any non-city stage is rejected first; the cast
            // result is still null-checked, and a city stage whose InitOK is false is rejected
            // too.
            if (currStageType != StageTag.CityTown)
            {
                return false;
            }
            CityTownStage currStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            if (currStage == null || !currStage.InitOK)
            {
                return false;
            }

            // 只有当商店开启之后方才可以显示
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Exchange"))
            {
                return false;
            }

            // 任务完成界面上播放的时候不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
                // A null lookup also returns false, so the panel must be loaded and inactive; a
                // missing task-complete panel blocks the guide just as a visible one does.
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
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Exchange"))
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
           // Relies on canDisplayNewbieGuide having just confirmed an initialised city stage; the
           // asserts only report it if that no longer holds.
           CityTownStage currStage = GameStageManager.Instance.CurrentStage as CityTownStage;
           OlympusDebug.Assert(currStage != null && currStage.InitOK);

           CityTownSceneBehaviour cityTownSceneBehaviour = currStage.Scene.GetComponent<CityTownSceneBehaviour>();
           GameObject npc = cityTownSceneBehaviour.GetNPCByModuleName("Exchange");
           OlympusDebug.Assert(npc != null, "Npc for Exchange not found!");

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, npc, GuideDirection.Down, new Vector3(0, 80, 0), "点击商人");
        }

        /// <summary>
        /// Receives every panel appearance; only the Exchange panel counts, however it was opened.
        /// </summary>
        private void handleGUIPanelAppeared (GUIPanel guiPanel)
        {
            if (guiPanel != GUIPanel.Exchange)
            {
                return;
            }

            // 打开商店界面意味着完成新手引导
            finishNewbieGuide();
        }
    }
}
