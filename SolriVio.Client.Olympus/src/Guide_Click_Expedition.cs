/*
 * Highlights the Expedition button on the adventure panel through that panel's GUINewbieGuide
 * component, and completes when that component reports its guide finished. Unlike the guides that
 * watch NewbieGuideMonitor, it subscribes to OnGUIGuideFinished only inside displayNewbieGuide and
 * unsubscribes in OnDisable. The GUINewbieGuide is fetched or added on the adventure panel itself,
 * so the GodTrial guide, which targets the same panel, works through the same component.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Expedition : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Expedition() : base()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The panel is looked up again rather than held in a field; if the panel or its
            // component is gone, there is nothing to detach.
            AdventurePanelGUIBehaviour adventureBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            if (adventureBehaviour != null)
            {
                GUINewbieGuide guuNewbieGuide = adventureBehaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guuNewbieGuide != null)
                {
                    guuNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Expedition"))
            {
                return false;
            }

            if (GameStageManager.Instance.IsSwitchingStage())
            {
                return false;
            }

            // 冒险界面得是激活状态
            AdventurePanelGUIBehaviour adventrueBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            if (adventrueBehaviour == null || !adventrueBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            AdventurePanelGUIBehaviour adventureBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;

            // Reuses an existing component, so repeated displays or other guides on the same panel
            // do not stack several GUINewbieGuide instances.
            GUINewbieGuide guiNewbieGuide = adventureBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = adventureBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = adventureBehaviour.gameObject.GetComponent<GameObjectRef>();
            // The button is taken from the panel's GameObjectRef by key, and that key must match
            // the name registered there.
            GameObject expeditionButton = objRef["Expedition_Button"];

            guiNewbieGuide.AddGuideTarget(ID, expeditionButton, GuideDirection.Down, Vector3.zero, "戳这里开启燃烧远征");

            guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;

            guiNewbieGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Besides the unsubscribe in OnDisable, this check keeps a finish that arrives while
            // the component is disabled from completing the guide.
            if (!enabled)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
