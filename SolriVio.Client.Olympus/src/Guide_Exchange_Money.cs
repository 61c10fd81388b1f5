/*
 * Teaches currency exchange on the Exchange panel in two steps: the exchange tab, then the
 * exchange button. canDisplayNewbieGuide asks only for the Exchange module to be unlocked and the
 * Exchange panel to be active. displayNewbieGuide looks both targets up by key in the panel's
 * GameObjectRef, adds them to a GUINewbieGuide attached to the panel, and starts it.
 * OnGUIGuideFinished from that component finishes the guide, and OnDisable removes the handler.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Exchange_Money : NewbieGuide
    {
        public Guide_Exchange_Money()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            ExchangePanelGUIBehaviour exchangePanel = GUIResource.GetGUIBehaviour(GUIPanel.Exchange) as ExchangePanelGUIBehaviour;
            if (exchangePanel != null)
            {
                GUINewbieGuide guiNewbieGuide = exchangePanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiNewbieGuide != null)
                {
                    guiNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
       
      

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Exchange"))
            {
                return false;
            }


            // 必须要当前在ExchangePanel上，才能完成认知引导
            ExchangePanelGUIBehaviour exchangePanel = GUIResource.GetGUIBehaviour(GUIPanel.Exchange) as ExchangePanelGUIBehaviour;
            if (exchangePanel == null || exchangePanel.gameObject.activeSelf == false)
            {
                return false;
            }
			
			

            return true;
        }

        protected override void displayNewbieGuide()
        {
			
			ExchangePanelGUIBehaviour exchangePanel = GUIResource.GetGUIBehaviour(GUIPanel.Exchange) as ExchangePanelGUIBehaviour;


            GUINewbieGuide guiNewbieGuide = exchangePanel.gameObject.GetComponent<GUINewbieGuide>();
            // A GUINewbieGuide already on the panel is reused; otherwise one is added.
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = exchangePanel.gameObject.AddComponent<GUINewbieGuide>();
            }
			
			
            GameObjectRef gameObjectRef = exchangePanel.gameObject.GetComponent<GameObjectRef>();
			
			
			GameObject exchangeButton = gameObjectRef["Sprite_Exchange_Button"];
			
			GameObject exchangeTabButton = gameObjectRef["Exchange_Tab_Button"];

			// The tab target is added before the button target, although the button was looked up
			// first.
			guiNewbieGuide.AddGuideTarget(ID, exchangeTabButton, GuideDirection.DownRight, Vector3.zero, "点击交易");
			
 			guiNewbieGuide.AddGuideTarget(ID, exchangeButton, GuideDirection.UpLeft, Vector3.zero, "点击兑换金钱");
			
			guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiNewbieGuide.StartGuide();
        }
		
		 private void handleOnGuideFinished()
        {
            // A finish that arrives after this component has been disabled is dropped, so the
            // guide stays unfinished.
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
}
