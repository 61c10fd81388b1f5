/*
 * Prompts the player on the combat formation panel to open the goddess list, and completes when
 * the panel's GUINewbieGuide reports the guide finished. canDisplayNewbieGuide needs the formation
 * panel loaded and active, the goddess list closed, a non-empty goddess collection, and no active
 * goddess. displayNewbieGuide targets the mask object that the panel returns from GetGoMaskGoddess
 * and attaches the finished handler, which OnDisable detaches.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Goddess_List : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Goddess_List() : base()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Looked up afresh; if the panel or component is missing, there is nothing to
            // unsubscribe.
            CombatFormationPanelGUIBehaviour formationGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            if (formationGUIBehaviour != null)
            {
                GUINewbieGuide guuNewbieGuide = formationGUIBehaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guuNewbieGuide != null)
                {
                    guuNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }         
        }

        protected override bool canDisplayNewbieGuide()
        {
            CombatFormationPanelGUIBehaviour formationGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            if (formationGUIBehaviour == null || !formationGUIBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            // 女神列表默认是关闭的
            if (formationGUIBehaviour.IsGoddessListActive())
            {
                return false;
            }

            // 有女神可以上阵
            Character currCharacter = GameWorld.Instance.CurrentCharacter;
            // A null collection and an empty one both reject display.
            if (currCharacter.Goddesses == null || currCharacter.Goddesses.Count <= 0)
            {
                return false;
            }

            // 没有已经上阵的女神
            Goddess goddess = currCharacter.GetActiveGoddess();
            // Any non-null result from GetActiveGoddess rejects display, so the prompt appears
            // only while no goddess is active.
            if (goddess != null)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            CombatFormationPanelGUIBehaviour formationGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;

            GUINewbieGuide guiNewbieGuide = formationGUIBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = formationGUIBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            // The target is the mask object supplied by the panel, not a GameObjectRef entry as in
            // the other panel-based guides.
            GameObject goddessListMask = formationGUIBehaviour.GetGoMaskGoddess();

            guiNewbieGuide.AddGuideTarget(ID, goddessListMask, GuideDirection.UpRight, Vector3.zero, "点击打开女神");

            guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;

            guiNewbieGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // A disabled guide ignores the finish event and is not completed.
            if (!enabled)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
