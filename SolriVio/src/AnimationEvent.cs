/*
 * Defines animation event payloads and the tag tests for them. Each event carries a tag string and
 * a GameObject, and each subclass adds one value such as an effect, sound, camera animation or
 * view angle. AnimationEventHelper holds the known tag strings and a set of predicates, each
 * comparing an event's tag to one stored string.
 */
using System;
using UnityEngine;

/// <summary>
/// Common part of every event: which tag fired and on which GameObject.
/// </summary>
public class AnimationEventBase
{
    /// <summary>
    /// Read by the AnimationEventHelper predicates; it must be non-null before any of them is
    /// called, since they call Equals on it.
    /// </summary>
    public string tag
    {
        get;
        set;
    }
    public GameObject gameObject
    {
        get;
        set;
    }
}

public class AnimationEventEffect : AnimationEventBase
{
    public string effect
    {
        get;
        set;
    }
}

public class AnimationEventHp : AnimationEventBase
{
    public string hpAnimation
    {
        get;
        set;
    }
}

public class AnimationEventCamera : AnimationEventBase
{
    /// <summary>
    /// 相机动画名
    /// </summary>
    public string animation
    {
        get;
        set;
    }
}

public class AnimationEventSound : AnimationEventBase
{
    /// <summary>
    /// 技能音效名
    /// </summary>
    public string sound
    {
        get;
        set;
    }
}

public class AnimationEventCameraLookatStart : AnimationEventBase
{
    /// <summary>
    /// 技能镜头视角
    /// </summary>
    public int angle
    {
        get;
        set;
    }
}

public class AnimationEventSceneEffect : AnimationEventBase
{
    /// <summary>
    /// 场景特效名
    /// </summary>
    public string sceneEffect
    {
        get;
        set;
    }
}

/// <summary>
/// The predicates look only at the tag, not at the event's subclass, so a base event tagged with
/// the sound tag also passes TriggerSoundEvent.
/// </summary>
public static class AnimationEventHelper
{
    /// <summary>
    /// These fields are public and not readonly; reassigning one at run time changes what the
    /// matching predicate accepts from then on.
    /// </summary>
    public static string tagLastFrame = "last_frame";
    public static string tagFirstFrame = "first_frame";
    public static string tagAttackEffect = "attack_effect";
    public static string tagDamageEffect = "damage_effect";
    public static string tagDamageAni = "damage_ani";
    public static string tagDodgeAni = "dodge_ani";
    public static string tagCameraAni = "camera_animation";
    public static string tagSound = "sound";
    public static string tagSceneEffectStart = "scene_effect_start";
    public static string tagSceneEffectEnd = "scene_effect_end";
    public static string tagCure = "cure";
    public static string tagHp = "Hp";
    public static string tagApplyAura = "apply_aura";
    public static string tagDisableBlackBackground = "disableBlackBackground";
    public static string tagUpdateMaterials = "updateMaterials";
    public static string tagNPCUnlockEffect = "npcUnlockEffect";
    public static string tagIntermissionEnd = "intermissionEnd";

    /// <summary>
    /// string.Equals is an ordinal, case-sensitive match, so a tag of "Last_Frame" does not count
    /// as last_frame.
    /// </summary>
    public static bool TriggerLastFrameEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagLastFrame);
    }

    public static bool TriggerFirstFrameEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagFirstFrame);
    }

    public static bool TriggerAttackEffectEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagAttackEffect);
    }

    public static bool TriggerDamageEffectEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagDamageEffect);
    }

    public static bool TriggerDodgeAnimationEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagDodgeAni);
    }

    public static bool TriggerCameraAnimationEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagCameraAni);
    }

    public static bool TriggerSoundEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagSound);
    }

    public static bool TriggerSceneEffectStartEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagSceneEffectStart);
    }

    public static bool TriggerSceneEffectEndEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagSceneEffectEnd);
    }

    /// <summary>
    /// Note the capital H: only the exact tag "Hp" matches, not "hp".
    /// </summary>
    public static bool TriggerHpEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagHp);
    }

    public static bool TriggerApplyAuraEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagApplyAura);
    }

    public static bool TriggerDisableBlackBackground(AnimationEventBase e)
    {
        return e.tag.Equals(tagDisableBlackBackground);
    }

    public static bool TriggerUpdateMaterials(AnimationEventBase e)
    {
        return e.tag.Equals(tagUpdateMaterials);
    }

    public static bool TriggerNPCUnlockEffect(AnimationEventBase e)
    {
        return e.tag.Equals(tagNPCUnlockEffect);
    }

    public static bool TriggerIntermissionEndEvent(AnimationEventBase e)
    {
        return e.tag.Equals(tagIntermissionEnd);
    }
}
