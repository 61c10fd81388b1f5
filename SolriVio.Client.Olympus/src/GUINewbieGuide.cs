/*
 * Runs a queued sequence of click-driven tutorial steps over the buttons beneath this object.
 * Steps are queued with AddGuideTarget and started with StartGuide. Each step disables every other
 * UIButtonMessage under this object, routes the target's click back here, and asks
 * NewbieGuideDisplayer to draw the hint. A click waits for the next main update, undoes the step
 * and shows the next one. When the index passes the end of the queue, the queue is emptied and
 * OnGUIGuideFinished fires, while disabling the object mid-sequence undoes the current step and
 * drops the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace SolriVio.Client.Olympus
{
    public class GUINewbieGuide : MonoBehaviour
    {
        public List<GUIGuideInfo> guideInfos;

        private List<UIButtonMessage> buttonMessages;
        private UIButtonMessage extraButtonMessage;

        private int guideIndex;

        public event Action OnGUIGuideFinished;

        void Awake()
        {
            // Replaces any list assigned in the inspector, so steps only come from AddGuideTarget.
            guideInfos = new List<GUIGuideInfo>();
            buttonMessages = new List<UIButtonMessage>();
        }

        void OnEnable()
        {
            
        }
        
        void OnDisable()
        {
            // A finished sequence has nothing left to undo; otherwise the current step's disabled
            // buttons, extra component and displayed hint are rolled back and the queue is
            // dropped.
            if (guideIndex >= guideInfos.Count)
                return;

            reset();
        }

        /// <summary>
        /// 第一步想要gui可以指导游戏，加入一个引导。
        /// </summary>
        /// <param name="id">编号ID</param>
        /// <param name="target">要显示引导的对象</param>
        /// <param name="direction">显示左右对象方向</param>
        /// <param name="offset">偏移量</param>
        /// <param name="text">显示文字</param>
        public void AddGuideTarget(int id, GameObject target, GuideDirection direction, Vector3 offset, string text)
        {
            GUIGuideInfo newGuideInfo = new GUIGuideInfo();
            newGuideInfo.ID = id;
            newGuideInfo.target = target;
            newGuideInfo.direction = direction;
            newGuideInfo.offset = offset;
            newGuideInfo.text = text;
            guideInfos.Add(newGuideInfo);
        }

        /// <summary>
        /// 开始按顺序执行引导
        /// </summary>
        public void StartGuide()
        {
            // Steps must already be queued; with none, this finishes at once and fires
            // OnGUIGuideFinished.
            guideIndex = 0;
            showCurrentGuide();
        }

        /// <summary>
        /// 显示下一个引导
        /// </summary>
        private void showNextGuide()
        {
            // Undo has to run before the increment because resetGuide clears the hint of the step
            // at the current guideIndex.
            resetGuide();
            guideIndex++;
            showCurrentGuide();
        }

        private void showCurrentGuide()
        {
            if (guideIndex >= guideInfos.Count)
            {
                guideInfos.Clear();

                if (OnGUIGuideFinished != null)
                    OnGUIGuideFinished();

                return;
            }

            GUIGuideInfo info = guideInfos[guideIndex];
            GameObject guideTarget = info.target;

            UIButtonMessage[] buttonMessageComponents = GetComponentsInChildren<UIButtonMessage>();
            foreach (UIButtonMessage buttonMessage in buttonMessageComponents)
            {
                // The target and its descendants stay clickable; the disabled ones are remembered
                // so resetGuide can re-enable them.
                if (buttonMessage.transform == guideTarget.transform || buttonMessage.transform.IsChildOf(guideTarget.transform))
                    continue;

                buttonMessages.Add(buttonMessage);
                buttonMessage.enabled = false;
            }

            UIButtonMessage[] targetButtonMessages = guideTarget.GetComponentsInChildren<UIButtonMessage>(true);
            OlympusDebug.Assert(targetButtonMessages.Length == 1, "Just one UIButtonMessage component allowed.");
            UIButtonMessage newbieGuideTarget = targetButtonMessages[0];
            GameObject originalTarget = newbieGuideTarget.target;
            string originalfunctionName = newbieGuideTarget.functionName;
            UIButtonMessage.Trigger originalTrigger = newbieGuideTarget.trigger;

            // A second component on the target sends its OnClick to this object's
            // onClickNewbieGuideTarget.
            extraButtonMessage = newbieGuideTarget.gameObject.AddComponent<UIButtonMessage>();
            extraButtonMessage.target = gameObject;
            extraButtonMessage.trigger = UIButtonMessage.Trigger.OnClick;
            extraButtonMessage.functionName = "onClickNewbieGuideTarget";

            // The original is destroyed and rebuilt with the same target, function and trigger, so
            // it now sits after the guide's component on the same object while still doing its own
            // job.
            GameObject.DestroyImmediate(newbieGuideTarget);
            newbieGuideTarget = extraButtonMessage.gameObject.AddComponent<UIButtonMessage>();
            newbieGuideTarget.target = originalTarget;
            newbieGuideTarget.functionName = originalfunctionName;
            newbieGuideTarget.trigger = originalTrigger;

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(info.ID, info.target, info.direction, info.offset, info.text, true);
        }

        private void resetGuide()
        {
            foreach(UIButtonMessage buttonMessage in buttonMessages) {
                buttonMessage.enabled = true;
            }
            buttonMessages.Clear();

            if (extraButtonMessage != null)
                GameObject.DestroyImmediate(extraButtonMessage);
            extraButtonMessage = null;

            if (guideInfos.Count > 0)
            {
                GUIGuideInfo info = guideInfos[guideIndex];
                NewbieGuideDisplayer.Instance.ClearGuide(info.ID);
            }
        }

        /// <summary>
        /// Used when the sequence is abandoned; because guideInfos is cleared, a later StartGuide
        /// needs its steps queued again.
        /// </summary>
        private void reset()
        {
            resetGuide();

            guideIndex = 0;
            guideInfos.Clear();
        }

        #region UIButtonMessage

        // 将第一个对象的OnClick绑定到这个方法上，用以切换下一步的引导
        void onClickNewbieGuideTarget()
        {
            // call next frame; a guide reset meanwhile (panel disabled) finishes only if this was its last step
            bool lastStep = guideIndex == guideInfos.Count - 1;
            // Example with three steps: lastStep is true only at index 2, and if reset empties the
            // list before this runs, showNextGuide moves the index from 0 to 1, which is past a
            // count of 0, so the finished event still fires.
            Main.Instance.PerformOnMainUpdate(() => { if (guideInfos.Count > 0 || lastStep) showNextGuide(); });
        }

        #endregion
    }
}
