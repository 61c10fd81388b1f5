/*
 * Base for one tutorial step, a MonoBehaviour that polls each frame whether its subclass's
 * condition holds and shows or clears its prompt through the shared NewbieGuideDisplayer.
 * currentGuideState goes from Init to InGuide when the prompt is shown. It returns to Init when
 * the condition lapses or a follow-up step is still enabled, and becomes Finished on completion.
 * Completing disables the component, sends CompleteNewbieGuide with the ID through NetworkCore and
 * raises OnNewbieGuideFinished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public abstract class NewbieGuide : MonoBehaviour
    {
        #region 成员变量
        public int ID { get; set; }
        protected GuideState currentGuideState;
        public event Action<int> OnNewbieGuideFinished;
        #endregion

        protected virtual void OnEnable()
        {
            currentGuideState = GuideState.Init;
        }

        protected virtual void OnDisable()
        {
            clearNewbieGuide();
        }

        public void Update()
        {
            if (currentGuideState == GuideState.Finished)
            {
                return;
            }
            if (!canDisplayNewbieGuide())
            {
                if (NewbieGuideDisplayer.Instance.IsInGuide)
                {
                    // Back to Init, so the prompt is drawn again once the condition holds.
                    currentGuideState = GuideState.Init;
                    clearNewbieGuide();
                }
                return;
            }

            // Waits while the displayer is already showing a guide. The InGuide check keeps the
            // prompt from being redrawn every frame.
            if (!NewbieGuideDisplayer.Instance.IsInGuide && currentGuideState != GuideState.InGuide)
            {
                displayNewbieGuide();
                currentGuideState = GuideState.InGuide;
            }
        }

        public void EnforceFinishGuide()
        {
            finishNewbieGuide();
        }

        protected abstract bool canDisplayNewbieGuide();
        protected abstract void displayNewbieGuide();
        
        /// <summary>
        /// Each follow-up's script name must match a NewbieGuide component on this GameObject. If
        /// any of them is still enabled, this step only resets to Init and clears its prompt
        /// instead of completing.
        /// </summary>
        protected void finishNewbieGuide()
        {
            List<int> nextIDs = NewbieGuideCore.Instance.GetNextGuideIDs(ID);
            if (nextIDs != null)
            {
                foreach (int nextID in nextIDs)
                {
                    string script = NewbieGuideCore.Instance.GetNewbieGuideScript(nextID);
                    NewbieGuide nextGuide = GetComponent(script) as NewbieGuide;
                    if (nextGuide.enabled)
                    {
                        currentGuideState = GuideState.Init;
                        clearNewbieGuide();
                        return;
                    }
                }
            }

            // Disabling runs OnDisable, which clears the prompt and lets subclasses detach their
            // handlers, before completion is reported.
            this.enabled = false;
            currentGuideState = GuideState.Finished;
            NetworkCore.Instance.Send(CompleteNewbieGuide.Build(ID), null);
            if (OnNewbieGuideFinished != null)
            {
                OnNewbieGuideFinished(ID);
            }
        }

        private void clearNewbieGuide()
        {
            NewbieGuideDisplayer.Instance.ClearGuide(ID);
        }
    }
}
