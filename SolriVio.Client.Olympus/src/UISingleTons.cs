/*
 * These plain value structs carry display data to UI widgets: bonus text, portraits, skills,
 * equipment, guide steps, camera poses and reward entries. They are structs with public fields, so
 * each assignment or argument pass makes a copy, and editing that copy leaves the source
 * unchanged.
 */
using System;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public struct BonusDisplayInfo//一条光环信息的描述
    {
        public string IconName;
        public string ShortDesc;
        public string FullDesc;
    }

    public struct PortraitItemInfo//GUIPortrait的显示信息
    {
        public string StrPortrait;
        public string StrFightingMode;

        public int StarLevel;
        public int HallowPowerLv;
        public int MaxRage;

        public int Rage;
        public float HpPercent;

        public bool IsLightPortraitDisplay;
        public bool IsGreyPortraitDisplay;
        public bool IsConjureDisplay;
        public bool IsStarDisplay;

        public bool IsSelectedDisplay;

        public bool IsUpgradeTipsDisplay;
        public bool IsBattlingDisplay;
        public bool IsCanBattleDisplay;
        public bool IsEnergyDisplay;
        public bool IsHPDisplay;
    }

    public struct SkillItemInfo
    {
        public int SkillID;
        public int SkillLevel;
        public int AttackValue;
        public AttackType AttackType;
        public bool IsUnlocked;
        public bool ShowTooltip;
    }

    public struct EquipmentInfo//GUIEquipment的显示信息
    {
        public String IconName;
        public int Level;
        public int QualityLv;
        public int requiredStarLv;

        public bool IsUpgroundDisplay;
        public bool IsQualityDisplay;
        public bool IsLockedDisplay;
        public bool IsStarDisplay;

        public bool IsSelectedDisplay;

        public bool IsUpgradeTipsDisplay;
    }

    /// <summary>
    /// Copying this struct copies only the reference in target, so every copy points at the same
    /// scene object. Once that object is destroyed, Unity reports it as null in all of them.
    /// </summary>
    public struct GUIGuideInfo
    {
        public int ID;
        public GameObject target;
        public GuideDirection direction;
        public Vector3 offset;
        public String text;
    }

    public struct GUIPanelCharacterInfo
    {
        public bool CharacterNameStatus;
        public bool CharacterStatus;
        public bool OtherCharactersStatus;
    }

    /// <summary>
    /// A default instance has an all-zero Rotation rather than Quaternion.identity, so set Rotation
    /// before applying it to a transform.
    /// </summary>
    public struct CameraTransformInfo
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }

    public struct PropRewardInfo
    {
        public RewardType Type;
        public int Amount;
    }

    public struct ItemRewardInfo
    {
        public int ItemID;
        public int Amount;
    }
}
