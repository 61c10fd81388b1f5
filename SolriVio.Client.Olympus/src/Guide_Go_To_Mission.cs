/*
 * Points at the go-to button on the Task panel once the Task module is unlocked and that panel is
 * active. displayNewbieGuide reads the target by key from the panel's GameObjectRef, adds it to
 * the panel's GUINewbieGuide, creating that component if the panel lacks one, and starts it. The
 * achievement claim guide shares this GUINewbieGuide, and each guide hooks only its own finish
 * handler, which OnDisable removes.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Go_To_Mission : NewbieGuide
    {
		public Guide_Go_To_Mission()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            TaskPanelGUIBehaviour taskPanel = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;
            if (taskPanel != null)
            {
                GUINewbieGuide guiNewbieGuide = taskPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiNewbieGuide != null)
                {
                    guiNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Task"))
            {
                return false;
            }

            // 必须要当前在TaskPanel上，才能完成认知引导
            TaskPanelGUIBehaviour taskPanel = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;
            if (taskPanel == null || taskPanel.gameObject.activeSelf == false)
            {
                return false;
            }
			
			
            return true;
        }

        protected override void displayNewbieGuide()
        {
            TaskPanelGUIBehaviour taskPanel = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;


            GUINewbieGuide guiNewbieGuide = taskPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = taskPanel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef gameObjectRef = taskPanel.gameObject.GetComponent<GameObjectRef>();
			// The key Button_Background names the target in GameObjectRef.
			GameObject goToButton = gameObjectRef["Button_Background"];
            guiNewbieGuide.AddGuideTarget(ID, goToButton, GuideDirection.Right, Vector3.zero, "点击前往");

            guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiNewbieGuide.StartGuide();
        }
        

        private void handleOnGuideFinished()
        {
            // Finish events that arrive while this component is disabled are ignored, so the guide
            // is not completed out of turn.
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
}
