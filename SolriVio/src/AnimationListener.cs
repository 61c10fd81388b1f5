/*
 * Receives animation-clip event callbacks on this GameObject, wraps each in an event object
 * carrying an AnimationEventHelper tag and the GameObject, and hands it to the one registered
 * delegate. A caller registers first, optionally asking for deferral; first- and last-frame events
 * then go into a queue that LateUpdate empties, while every other event is delivered on the spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handlers receive the base type and must use the tag to pick the subclass, for example
/// AnimationEventHp for tagHp or AnimationEventSound for tagSound.
/// </summary>
public delegate void AnimationTriggerDelegate(AnimationEventBase evt);

/// <summary>
/// Turns animation-clip event callbacks into typed events for one registered delegate. Only the
/// first- and last-frame events can be deferred.
/// </summary>
public class AnimationListener : MonoBehaviour
{
    /// <summary>
    /// Null until registration and again after unregistering; every event method checks it before
    /// building an event.
    /// </summary>
    AnimationTriggerDelegate triggerDelegate;
    /// <summary>
    /// Deferred events keep their arrival order, so a first-frame event queued before a last-frame
    /// event in the same frame is delivered first.
    /// </summary>
    Queue<AnimationEventBase> allEvents;
    /// <summary>
    /// Read when an event arrives, not when the queue is drained, so events already queued stay
    /// queued even if a later registration turns deferral off.
    /// </summary>
    bool triggerUntilLateUpdate;

    void Awake()
    {
        allEvents = new Queue<AnimationEventBase>();
    }

    /// <summary>
    /// Drains events queued by FirstFrameEvent and LastFrameEvent. The delegate is not null-checked
    /// here, so unregistering while events are queued throws on the next LateUpdate.
    /// </summary>
    void LateUpdate()
    {
        // Count is checked again on each pass, so an event queued by the delegate during this loop
        // is also delivered in the same LateUpdate.
        while (allEvents.Count > 0)
        {
            triggerDelegate( allEvents.Dequeue() );
        }
    }

    /// <summary>
    /// A second registration replaces the first, because only one delegate is held. With
    /// triggerUntilLateUpdate set, first and last frame events wait until LateUpdate, after all
    /// Update calls of that frame.
    /// </summary>
    public void RegisterAnimationTriggerDelegate(AnimationTriggerDelegate triggerDelegate, bool triggerUntilLateUpdate = false)
    {
        this.triggerDelegate = triggerDelegate;

        // Registering again does not touch allEvents; anything queued under the earlier
        // registration goes to the new delegate.
        this.triggerUntilLateUpdate = triggerUntilLateUpdate;
    }

    public void UnregisterAnimationTriggerDelegate()
    {
        // Only the delegate is cleared; queued events remain in allEvents.
        this.triggerDelegate = null;
    }

    public void HpEvent(string animation)
    {
        // Events raised while no delegate is registered are dropped, not buffered.
        if (triggerDelegate == null)
            return;

        // hpAnimation carries the string parameter that the animation clip passes to this event.
        AnimationEventHp evt = new AnimationEventHp {
            tag = AnimationEventHelper.tagHp,
            gameObject = this.gameObject,
            hpAnimation = animation
        };

        // Runs synchronously inside the animation event callback, before LateUpdate of the same
        // frame.
        triggerDelegate(evt);
    }

    public void DodgeAnimationEvent()
    {
        if (triggerDelegate == null)
            return;

        // The base type is enough here because dodge events carry no payload beyond tag and
        // GameObject.
        AnimationEventBase evt = new AnimationEventBase {
            tag = AnimationEventHelper.tagDodgeAni,
            gameObject = this.gameObject,
        };

        triggerDelegate(evt);
    }

    public void AttackEffectEvent(string effectName)
    {
        if (triggerDelegate == null)
            return;

        AnimationEventEffect evt = new AnimationEventEffect {
            tag = AnimationEventHelper.tagAttackEffect,
            gameObject = this.gameObject,
            effect = effectName
        };

        triggerDelegate(evt);
    }

    public void DamageEffectEvent(string effectName)
    {
        if (triggerDelegate == null)
            return;

        // Shares AnimationEventEffect with the attack, NPC unlock and intermission events; only
        // the tag tells them apart.
        AnimationEventEffect evt = new AnimationEventEffect { 
            tag = AnimationEventHelper.tagDamageEffect, 
            gameObject = this.gameObject, 
            effect = effectName 
        };

        triggerDelegate(evt);
    }

    public void FirstFrameEvent()
    {
        if (triggerDelegate == null)
            return;

        AnimationEventBase evt = new AnimationEventBase { 
            tag = AnimationEventHelper.tagFirstFrame, 
            gameObject = this.gameObject, 
        };

        // Only the frame-boundary events honour deferral; every other event reaches the delegate
        // immediately, even when deferral is on.
        if (triggerUntilLateUpdate)
            allEvents.Enqueue(evt);
        else
            triggerDelegate(evt);
    }

    public void LastFrameEvent()
    {
        if (triggerDelegate == null)
            return;

        AnimationEventBase evt = new AnimationEventBase { 
            tag = AnimationEventHelper.tagLastFrame,
            gameObject = this.gameObject, };

        // Uses the same deferral rule as FirstFrameEvent, so both frame-boundary events are either
        // queued or both sent at once.
        if (triggerUntilLateUpdate)
            allEvents.Enqueue(evt);
        else
            triggerDelegate(evt);
    }

    public void CameraAnimationEvent(string animationName)
    {
        if (triggerDelegate == null)
            return;

        // animation holds the camera clip name given by the animation event.
        AnimationEventCamera evt = new AnimationEventCamera { 
            tag = AnimationEventHelper.tagCameraAni, 
            gameObject = this.gameObject, 
            animation = animationName
        };

        triggerDelegate(evt);
    }

    public void SoundEvent(string soundName)
    {
        if (triggerDelegate == null)
            return;

        AnimationEventSound evt = new AnimationEventSound { 
            tag = AnimationEventHelper.tagSound, 
            gameObject = this.gameObject, 
            sound = soundName
        };

        triggerDelegate(evt);
    }

    public void SceneEffectStartEvent(string effectName)
    {
        if (triggerDelegate == null)
            return;

        // Start and end scene-effect events share one type; the tag shows which transition
        // happened.
        AnimationEventSceneEffect evt = new AnimationEventSceneEffect { 
            tag = AnimationEventHelper.tagSceneEffectStart,
            gameObject = this.gameObject, 
            sceneEffect = effectName
        };

        triggerDelegate(evt);
    }

    public void SceneEffectEndEvent(string effectName)
    {
        if (triggerDelegate == null)
            return;

        AnimationEventSceneEffect evt = new AnimationEventSceneEffect { 
            tag = AnimationEventHelper.tagSceneEffectEnd, 
            gameObject = this.gameObject, 
            sceneEffect = effectName
        };

        triggerDelegate(evt);
    }

    public void ApplyAuraEvent()
    {
        if (triggerDelegate == null)
            return;

        // The aura, black-background and material events have no payload and are told apart by tag
        // alone.
        AnimationEventBase evt = new AnimationEventBase
        {
            tag = AnimationEventHelper.tagApplyAura,
            gameObject = this.gameObject
        };

        triggerDelegate(evt);
    }

    public void DisableBlackBackgroundEvent()
    {
        if (triggerDelegate == null)
            return;

        AnimationEventBase evt = new AnimationEventBase
        {
            tag = AnimationEventHelper.tagDisableBlackBackground,
            gameObject = this.gameObject,
        };

        triggerDelegate(evt);
    }

    public void UpdateMaterialsEvent()
    {
        if (triggerDelegate == null)
            return;

        AnimationEventBase evt = new AnimationEventBase
        {
            tag = AnimationEventHelper.tagUpdateMaterials,
            gameObject = this.gameObject,
        };

        triggerDelegate(evt);
    }

    public void NPCUnlockEffectEvent(string effectName)
    {
        if (triggerDelegate == null)
            return;

        // effect holds the name passed by the animation clip, as in AttackEffectEvent.
        AnimationEventEffect evt = new AnimationEventEffect
        {
            tag = AnimationEventHelper.tagNPCUnlockEffect,
            gameObject = this.gameObject,
            effect = effectName
        };

        triggerDelegate(evt);
    }

    public void IntermissionEndEvent()
    {
        if (triggerDelegate == null)
            return;

        // Uses the effect subclass but leaves effect unset, so a handler reading effect for this
        // tag gets null.
        AnimationEventEffect evt = new AnimationEventEffect
        {
            tag = AnimationEventHelper.tagIntermissionEnd,
            gameObject = this.gameObject
        };

        // Delivered immediately, like every event other than the frame-boundary ones.
        triggerDelegate(evt);
    }
}
