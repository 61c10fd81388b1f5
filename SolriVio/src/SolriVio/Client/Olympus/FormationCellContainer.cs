/*
 * Models one formation cell that holds at most one hero and plays a drag effect matching its
 * state. The hero operations set currentHero, reparent heroes through PlaceHero or RemoveHero, and
 * move the cell among None, DragOver and Exist through changeState. Each state change looks up a
 * clip for the from-to pair and plays it forward or backward on GoDragEffect's Animation. Without
 * GoDragEffect the hero logic still works and no animation plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class FormationCellContainer : MonoBehaviour
    {
        public enum State
        {
            None,
            DragOver,
            Exist
        };

        /// <summary>
        /// Clip for one transition; PlayForward false plays it at negative speed, that is,
        /// backward.
        /// </summary>
        public class AnimationClipInfo
        {
            public AnimationClip Clip;
            public bool PlayForward;
        }

        /// <summary>
        /// If set after Awake, the clips are gathered on the first state change.
        /// </summary>
        public GameObject GoDragEffect { get; set; }

        // cell index
        public int Coord = 0;
        public GameObject currentHero { get; private set; }
        /// <summary>
        /// Transition table keyed by from-state, then to-state; stays empty until GoDragEffect is
        /// available.
        /// </summary>
        private Dictionary<State, Dictionary<State, AnimationClipInfo>> animInfos;
        private State dragState;
        private Transform myTransform;
        private static float ANIM_SPEED = 1.0f;

        private void Awake()
        {
            animInfos = new Dictionary<State, Dictionary<State, AnimationClipInfo>>();
            dragState = State.None;
            myTransform = transform;
            collectStateAnimations();
        }

        public void DragHeroOver()
        {
            changeState(State.DragOver);
        }

        public void DragHeroOut()
        {
            // Leaving a drag returns to Exist if the cell is occupied, otherwise to None.
            changeState(HasHero() ? State.Exist : State.None);
        }

        /// <summary>
        /// Only fills an empty cell; a null hero or an occupied cell leaves everything unchanged.
        /// </summary>
        public void AddHero(GameObject hero)
        {
            if (hero == null)
            {
                return;
            }

            if (HasHero())
            {
                return;
            }

            currentHero = hero;
            PlaceHero();
        }

        public void ReplaceHero(GameObject hero, Action<GameObject> todo)
        {
            if (hero == null)
            {
                return;
            }

            if (!HasHero())
            {
                return;
            }

            RemoveHero(hero.transform, todo);
            currentHero = hero;
            PlaceHero();
        }

        /// <summary>
        /// Both cells must hold different heroes and be different cells; the references are swapped
        /// first, then each cell places its new hero.
        /// </summary>
        public void SwapHero(FormationCellContainer container)
        {
            if (container == null || !container.HasHero())
            {
                return;
            }

            if (!HasHero())
            {
                return;
            }

            if (currentHero == container.currentHero)
            {
                return;
            }

            if (container == this)
            {
                return;
            }

            GameObject tempHero = container.currentHero;
            container.currentHero = currentHero;
            currentHero = tempHero;

            PlaceHero();
            container.PlaceHero();
        }

        public void RemoveHero(Transform toTransform, Action<GameObject> todo)
        {
            if (!HasHero())
            {
                return;
            }

            // The hero is posed like toTransform inside toTransform's parent, unless toTransform
            // is the hero itself, in which case it keeps its current placement.
            if (toTransform != null && toTransform != (currentHero.transform))
            {
                currentHero.transform.parent = toTransform.parent;
                currentHero.transform.localPosition = toTransform.localPosition;
                currentHero.transform.localRotation = toTransform.localRotation;
                currentHero.transform.localScale = toTransform.localScale;
            }

            if (todo != null)
            {
                todo(currentHero);
            }

            currentHero = null;

            changeState(State.None);
        }

        public void PlaceHero()
        {
            if (!HasHero())
            {
                return;
            }

            // Setting transform.parent keeps world scale and so changes localScale; the saved
            // local scale is restored after reparenting.
            Vector3 originalScale = currentHero.transform.localScale;
            currentHero.transform.parent = myTransform;

            currentHero.transform.localPosition = Vector3.zero;
            currentHero.transform.localRotation = Quaternion.Euler(0, 90, 0);
            currentHero.transform.localScale = originalScale;
            if (currentHero.layer != gameObject.layer)
            {
                CommonUtils.SetLayer(currentHero, gameObject.layer);
            }

            changeState(State.Exist);
        }

        public bool HasHero()
        {
            return currentHero != null;
        }

        /// <summary>
        /// Builds six transitions in which each clip serves a pair of opposite moves, forward one
        /// way and backward the other; e.g. None to DragOver plays fadeOutAnimation forward and
        /// DragOver to None plays it backward. Without GoDragEffect it returns early and leaves the
        /// table empty for a later retry.
        /// </summary>
        private void collectStateAnimations()
        {
            if (GoDragEffect == null)
            {
                return;
            }

            Animation renderer = GoDragEffect.animation;
            OlympusDebug.Assert(renderer != null);
            AnimationClip fadeOutAnimation = renderer.GetClip("Effect_Other_015_02");
            OlympusDebug.Assert(fadeOutAnimation != null);
            AnimationClip fadeInAnimation = renderer.GetClip("Effect_Other_015_03");
            OlympusDebug.Assert(fadeInAnimation != null);
            AnimationClip backAnimation = renderer.GetClip("Effect_Other_015_04");
            OlympusDebug.Assert(backAnimation != null);

            animInfos.Add(State.None, new Dictionary<State, AnimationClipInfo>());
            animInfos.Add(State.DragOver, new Dictionary<State, AnimationClipInfo>());
            animInfos.Add(State.Exist, new Dictionary<State, AnimationClipInfo>());

            animInfos[State.None].Add(State.DragOver, new AnimationClipInfo() { Clip = fadeOutAnimation, PlayForward = true });

            animInfos[State.DragOver].Add(State.None, new AnimationClipInfo() { Clip = fadeOutAnimation });
            animInfos[State.DragOver].Add(State.Exist, new AnimationClipInfo() { Clip = fadeInAnimation, PlayForward = true });

            animInfos[State.Exist].Add(State.DragOver, new AnimationClipInfo() { Clip = fadeInAnimation });
            animInfos[State.Exist].Add(State.None, new AnimationClipInfo() { Clip = backAnimation, PlayForward = true });

            animInfos[State.None].Add(State.Exist, new AnimationClipInfo() { Clip = backAnimation });
        }

        private void playStateAnim(State fromState, State toState)
        {
            if (GoDragEffect == null)
            {
                return;
            }

            // An empty table means GoDragEffect was set after Awake, so the clips are gathered
            // now.
            if (animInfos.Count == 0)
            {
                collectStateAnimations();
            }

            AnimationClipInfo animClipInfo = animInfos[fromState][toState];

            Animation renderer = GoDragEffect.animation;

            string clipName = animClipInfo.Clip.name;

            // Speed is set before the playing check, so a clip already running is reversed in
            // place rather than restarted.
            renderer[clipName].speed = animClipInfo.PlayForward ? ANIM_SPEED : -ANIM_SPEED;

            if (renderer.IsPlaying(clipName))
            {
                return;
            }

            // Any other running clip is stopped before the new one plays.
            if (renderer.isPlaying)
            {
                renderer.Stop();
            }

            renderer.Play(clipName);
        }

        private void changeState(State newState)
        {
            // The table has no same-state pairs, so equal states must return before the lookup.
            if (dragState == newState)
            {
                return;
            }
            playStateAnim(dragState, newState);
            dragState = newState;
        }
    }
}
