/*
 * Declares the value sets that the client UI and its stages switch on: panels, tabs, message box
 * buttons, stage tags, guide states and auth states. Several enums pin explicit numbers with gaps
 * between them, so the values are not contiguous. A cast from an int can therefore give a value
 * that names no member.
 */
using System;
using UnityEngine;
using Object=UnityEngine.Object;

/// <summary>
/// This enum is declared outside the namespace block, so it is in the global namespace and needs no
/// using directive.
/// </summary>
public enum TencentAuthType
{
    QQ,
    WX
}

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Values are explicit and skip 3, 11, 16 and 40. An array indexed by these values must be
    /// sized for the highest value, Explore at 61, not for the member count.
    /// </summary>
    public enum GUIPanel
    {
        None=0,
        Adventure=1,
        Arena=2,
        Battlefield=4,
        CombatFormation=5,
        Conjure=6,
        CreateCharacter=7,
        Dialog=8,
        Divinity=9,
        DragonTreasure=10,
        Equipment=12,
        Exchange=13,
        Expedition=14,
        ForceComparison=15,
        Galaxy=17,
        GM=18,
        Goddess=19,
        GodTrial=20,
        Honor=21,
        Login=22,
        MainButton=23,
        MainGame=24,
        MissionChallenge=25,
        Mission=26,
        MissionReward=27,
        NPCLock=28,
        Pet=29,
        PVP=30,
        ResourceAcquire=31,
        Reward=32,
        SlaveGuardFormation=33,
        Slave=34,
        SweepingSpriteNumber=35,
        SynthesizeDemonSoul=36,
        TaskComplete=37,
        Task=38,
        TrialSite=39,
        VIP=41,
        SignIn=42,
        CommonReward=43,
        CharacterLevelUp=44,
        Titan=45,
        TitanFormation=46,
        Notice=47,
        SlaveFunction=48,
        Chat=49,
        SlaveFormation=50,
        ArenaFormation=51,
        TrialSiteFormation=52,
        CombatReward=53,
        Mail=54,
        Setting=55,
        Package=56,
        PVPGuardFormation=57,
        Sanctuary=58,
        SanctuaryFormation=59,
        SanctuaryGuardFormation=60,
        Explore=61,
    }
    public enum Tab
    {
        Mission,
        EliteMission
    }
    /// <summary>
    /// An unnumbered member takes the previous value plus one. So Shop through Goddess run 0 to 10,
    /// Skill is pinned at 11, and UpgradeEquipment becomes 13. The pins at 19, 22, 24 and 33 leave
    /// gaps at 18, 21, 23 and 32. A member added right after Goddess would get 11 and duplicate
    /// Skill.
    /// </summary>
    public enum GUITab
    {
        Shop,
        ItemExchange,
        Exchange,
        DemonSoul,
        Conjure,
        Dragon,
        GodTrial,
        EliteMission,
        Mission,
        VIP,
        Goddess,
        Skill=11,
        Character=12,
        UpgradeEquipment,
        StrengthenEquipment,
        Honor,
        Divinity,
        Adventure,
        CombatFormation=19,
        Dialog,
        ForceComparison=22,
        MissionReward=24,
        NPCLock,
        PVP,
        ResourceAcquire,
        Reward,
        SlaveGuardFormation,
        TaskComplete,
        Task,
        SignIn=33,
        Quality,
        CommonReward,
        CharacterLevelUp,
        TitanFormation,
        Notice,
        SlaveFunction,
        WorldChat,
        SlaveFormation,
        ArenaFormation,
        TrialSiteFormation,
        CombatReward,
        Mail,
        Setting,
        Package,
        PVPGuardFormation,
        Sanctuary,
        SanctuaryFormation,
        SanctuaryGuardFormation,
    }
    /// <summary>
    /// Numbering starts at 1, so Enter is 2 and Formation is 7. default(MessageBoxButtons) is 0,
    /// which names no member.
    /// </summary>
    public enum MessageBoxButtons
    {
        OK=1,
        Enter,
        Cancel,
        Yes,
        No,
        Combat,
        Formation
    }
    public enum CombatType
    {
        Manual,
        Auto
    }
    public enum PanelAnimType
    {
        Appear, AppearDirectly, Disappear, DisappearDirectly
    }
    public enum MainButtonMode
    {
        CityTown,
        Mission
    }
    public enum StageTag
    {
        Login,
        LoginCharacter,
        CreateCharacter,
        CityTown,
        Mission,
        Expedition,
        Battlefield,
        TrialSite,
        Arena,
        Galaxy,
        Slave,
        Titan,
        Sanctuary,
        Explore,
    }
    public enum SlaveActionType
    {
        Capture,
        Rob
    }
    public enum CombatFormationType
    {
        Mission,
        Expedition,
        EliteMission,
        GodTrial,
        Dragon
    }
    /// <summary>
    /// Numbering starts at 1, so a field that is never assigned holds 0 rather than Init.
    /// </summary>
    public enum SkillItemState
    {
        Init=1,
        WaitCast=2,
        Casted=3,
        Forzen=4
    }
    internal enum DemonSoulEffectType
    {
        Node,
        Grow,
        Overflow
    }
    public enum CameraFocusMode
    {
        Smoothly,
        Directly
    }
    public enum TencentAuthState
    {
        WaitAuth,
        Authing,
        AuthSuccess,
        AuthFailed
    }
    public enum GuideState
    {
        Init,
        InGuide,
        Finished
    }
}
