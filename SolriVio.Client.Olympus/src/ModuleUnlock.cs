/*
 * Plays the unlock animation for a module button. StartPlay picks the button sprite from the
 * module name, sets where the tween moves it, and hooks two last-frame callbacks: one on this
 * object's animation and one on the child effect found through GameObjectRef. Either callback
 * passes the stored module name to the caller's delegate, with true meaning the effect finished
 * and false meaning the button animation finished. The object is activated only after all of this
 * setup.
 */
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    public class ModuleUnlock : MonoBehaviour
    {
        string moduleName;
        System.Action<string, bool> onFinished;

        void Awake()
        {

        }

        void OnEnable()
        {

        }

        void Start()
        {

        }

        void LateUpdate()
        {

        }

        public void StartPlay(string moduleName, Vector3 to, System.Action<string, bool> onFinished)
        {
            // The field is set before the parameter may be shortened below, so callbacks report
            // the full module name.
            this.moduleName = moduleName;
            UISprite sprite = GetComponent<UISprite>();
            // Every name containing "Equipment" shares one sprite; for example "EquipmentForge"
            // becomes "MainButton_Equipment".
            if (moduleName.Contains("Equipment"))
            {
                moduleName = "Equipment";
            }
            sprite.spriteName = string.Format("MainButton_{0}", moduleName);
            sprite.MakePixelPerfect();

            TweenPosition tweenPos = GetComponent<TweenPosition>();
            tweenPos.to = to;
            this.onFinished = onFinished;

            GameObjectRef or = GetComponent<GameObjectRef>();
            var effect = or["Effect_Module_Unlock"];
            UIEffectDisplayer effectDisplayer = effect.GetComponent<UIEffectDisplayer>();
            effectDisplayer.RegisterAnimationTriggerDelegate(handleOnEfectModuleUnlockAnimationTrigger);

            AnimationListener animListener = this.gameObject.GetComponent<AnimationListener>();
            // An existing listener is reused, so a second AnimationListener component is not
            // added.
            if (animListener == null)
            {
                animListener = this.gameObject.AddComponent<AnimationListener>();
            }
            animListener.RegisterAnimationTriggerDelegate(handleOnModuleUnlockAnimationTrigger, false);

            gameObject.SetActive(true);
        }

        private void handleOnModuleUnlockAnimationTrigger(AnimationEventBase e)
        {
            // All animation events except the last-frame one are ignored.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }
            if (onFinished != null)
                onFinished(moduleName, false);
        }

        private void handleOnEfectModuleUnlockAnimationTrigger(AnimationEventBase e)
        {
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }
            if (onFinished != null)
                onFinished(moduleName, true);
        }
    }
}
