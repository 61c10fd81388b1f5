/*
 * Holds string keys for effects, animations and sprites as compile-time constants, plus a
 * parameterless callback delegate. Four keys are composite-format templates with one {0} slot, and
 * the rest are complete names. C# copies const values into calling code at compile time, so
 * changing a value needs the callers rebuilt. Some keys share one string value, so editing one
 * field leaves the others with the old value.
 */
namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Static, so it cannot be instantiated; every member is a const string read through the class
    /// name.
    /// </summary>
    public static class ResourceAliases
    {
        public const string EFFECT_SWITCH_ACTOR = "Effect_Other_005_01";
        public const string EFFECT_DIVINITY_NODE_BRIGHT = "Effect_UI_003_01";
        public const string EFFECT_DIVINITY_NODE_DIM = "Effect_UI_003_04";
        public const string EFFECT_DIVINITY_EXPLOSION = "Effect_UI_011_01";
        public const string EFFECT_DIVINITY_LINE_BRIGHT = "Effect_UI_003_02";
        public const string EFFECT_DIVINITY_LINE_DIM = "Effect_UI_003_05";
        public const string EFFECT_CHARACTER_SHADOW = "Effect_Character_Shadow";
        public const string EFFECT_CHARACTER_SHADOW_2 = "Effect_Character_Shadow_02";
        public const string EFFECT_DEMON_SOUL_NODE_BLUE = "Effect_UI_007_01";
        /// <summary>
        /// Purple keys add "_01" to the matching blue key, so "Effect_UI_007_01" becomes
        /// "Effect_UI_007_01_01"; the grow and explode pairs follow the same pattern.
        /// </summary>
        public const string EFFECT_DEMON_SOUL_NODE_PURPLE = "Effect_UI_007_01_01";
        public const string EFFECT_DEMON_SOUL_PLANE = "Effect_UI_008_01";
        public const string EFFECT_DEMON_SOUL_GROW_BLUE = "Effect_UI_007_04";
        public const string EFFECT_DEMON_SOUL_GROW_PURPLE = "Effect_UI_007_04_01";
        public const string EFFECT_DEMON_SOUL_EXPLODE_BLUE = "Effect_UI_007_05";
        public const string EFFECT_DEMON_SOUL_EXPLODE_PURPLE = "Effect_UI_007_05_01";
        public const string EFFECT_LEVEL_UP = "Effect_Other_001_01";
        public const string EFFECT_REWARD_EXP = "Effect_Other_012_03";
        public const string EFFECT_REWARD_MONEY = "Effect_Other_012_01";
        public const string EFFECT_REWARD_FAITH = "Effect_Other_012_04";
        public const string EFFECT_REWARD_GOD_POWER = "Effect_Other_012_05";
        public const string EFFECT_REWARD_DEMON_SOUL = "Effect_Other_012_02";
        public const string EFFECT_REWARD_EXPLODE = "Effect_Scene_007_01";
        
        public const string EFFECT_CONJURE_SOUL_OF_HERO = "Effect_UI_018_01";
        public const string EFFECT_FRANTIC = "Effect_Frantic";

        public const string EFFECT_MISSION_TARGET_1 = "Effect_UI_031_01";
        public const string EFFECT_MISSION_TARGET_2 = "Effect_UI_031_02";
        public const string EFFECT_MISSION_TARGET_3 = "Effect_UI_031_03";
        public const string EFFECT_MISSION_TARGET_ROOT = "Effect_Scene_008_06_07";
        public const string EFFECT_MISSION_JUMP = "Effect_Mission_Jump";

        public const string EFFECT_MISSION_TELEPORTER = "Effect_Scene_035_01";

        public const string EFFECT_SIGNIN_LINE = "Effect_UI_003_03";

        /// <summary>
        /// Holds the same string as EFFECT_DIVINITY_NODE_DIM, and ANI_DIVINITY_LINE_DISPLAY holds
        /// the same string as EFFECT_DIVINITY_LINE_BRIGHT; both names in each pair load one
        /// resource.
        /// </summary>
        public const string ANI_DIVINITY_LINE_PROMPT = "Effect_UI_003_04";
        public const string ANI_DIVINITY_LINE_DISPLAY = "Effect_UI_003_02";

        public const string ANI_MISSION_CELL_SELECTED = "Effect_UI_010_06_01";
        public const string ANI_MISSION_CELL_DESELECTED = "Effect_UI_010_06_02";

        /// <summary>
        /// The names describe transitions from one state to another: none to drag-over, drag-over
        /// to exist, then exist back to none.
        /// </summary>
        public const string ANIM_FORMATION_CELL_NONE_TO_DRAGOVER = "Effect_Other_015_02";
        public const string ANIM_FORMATION_CELL_DRAGOVER_TO_EXIST = "Effect_Other_015_03";
        public const string ANIM_FORMATION_CELL_EXIST_TO_NONE = "Effect_Other_015_04";

        public const string ANIM_CONJURE_BEFORE = "Effect_UI_020_01";
        public const string ANIM_CONJURE_INTERMISSION = "Effect_UI_020_03";

        /// <summary>
        /// Fixed names for six fighting modes; each one equals SPRITE_FIGHTINGMODE formatted with
        /// the text after "FightingMode_".
        /// </summary>
        public const string SPRITE_FIGHTING_MODE_MELEE_ATTACK = "FightingMode_MeleeAttack";
        public const string SPRITE_FIGHTING_MODE_RANGED_ATTACK = "FightingMode_RangedAttack";
        public const string SPRITE_FIGHTING_MODE_SPELL_ATTACK = "FightingMode_SpellAttack";
        public const string SPRITE_FIGHTING_MODE_TANK = "FightingMode_Tank";
        public const string SPRITE_FIGHTING_MODE_CURE = "FightingMode_Cure";
        public const string SPRITE_FIGHTING_MODE_SPEED = "FightingMode_Speed";

        public const string SPRITE_EQUIPMENTUPGRADE_MAT1 = "EquipmentUpgrade_Mat1";
        public const string SPRITE_EQUIPMENTUPGRADE_MAT2 = "EquipmentUpgrade_Mat2";
        public const string SPRITE_EQUIPMENTUPGRADE_MAT3 = "EquipmentUpgrade_Mat3";

        /// <summary>
        /// Composite-format template: string.Format(SPRITE_ICON, "Gem") yields "Icon_Gem", which is
        /// the same as SPRITE_ICON_GEM.
        /// </summary>
        public const string SPRITE_ICON = "Icon_{0}";
        /// <summary>
        /// Lacks the Icon_ prefix, so formatting SPRITE_ICON with "Money" gives "Icon_Money", not
        /// this name.
        /// </summary>
        public const string SPRITE_ICON_MONEY = "Horcrux_Money";
        public const string SPRITE_ICON_EXP = "Icon_Exp";
        public const string SPRITE_ICON_GEM = "Icon_Gem";
        public const string SPRITE_ICON_FEAT = "Icon_Feat";
        public const string SPRITE_ICON_EXPLOIT = "Icon_Exploit";
        public const string SPRITE_ICON_SANCTUARYPOINT = "Icon_SanctuaryPoint";
        public const string SPRITE_ICON_TEAR = "Icon_Tear";
        /// <summary>
        /// The field name leaves out ICON, but the value still starts with the Icon_ prefix.
        /// </summary>
        public const string SPRITE_BLUESOUL = "Icon_BlueSoul";
        public const string SPRITE_ICON_HONOR = "Icon_Honor";

        public const string SPRITE_REWARD_BLUESOUL = "Reward_BlueSoul";
        public const string SPRITE_REWARD_MONEY = "Reward_Money";
        public const string SPRITE_REWARD_GEM = "Reward_Gem";
        public const string SPRITE_REWARD_TEAR = "Reward_Tear";
        public const string SPRITE_REWARD_HONOR = "Reward_Honor";
        public const string SPRITE_REWARD_EXPLOIT = "Reward_Exploit";
        public const string SPRITE_REWARD_Faith = "Reward_StrenthOfFaith";

        /// <summary>
        /// Four grade sprites that differ only in the final letter: C, B, A or S.
        /// </summary>
        public const string SPRITE_MISSIONINFO_C = "MissionInfo_C";
        public const string SPRITE_MISSIONINFO_B = "MissionInfo_B";
        public const string SPRITE_MISSIONINFO_A = "MissionInfo_A";
        public const string SPRITE_MISSIONINFO_S = "MissionInfo_S";

        /// <summary>
        /// Each template has one {0} slot; formatting SPRITE_FIGHTINGMODE with "Tank" gives
        /// "FightingMode_Tank".
        /// </summary>
        public const string SPRITE_DAMAGE = "Damage_{0}";
        public const string SPRITE_FIGHTINGMODE = "FightingMode_{0}";
        public const string SPRITE_PORTRAIT = "Portrait_{0}";

        /// <summary>
        /// Stat label sprites: the Word_ prefix followed by a stat name.
        /// </summary>
        public const string SPRITE_WORD_ATK = "Word_Atk";
        public const string SPRITE_WORD_DEF = "Word_Def";
        public const string SPRITE_WORD_HP = "Word_HP";
        public const string SPRITE_WORD_MAGIC_ATK = "Word_MagicAtk";
        public const string SPRITE_WORD_MAGIC_DEF = "Word_MagicDef";
        public const string SPRITE_WORD_BLOCK = "Word_Block";
        public const string SPRITE_WORD_DODGE = "Word_Dodge";
        public const string SPRITE_WORD_HITBACK = "Word_HitBack";
        public const string SPRITE_WORD_CRIT = "Word_Crit";
    }

    /// <summary>
    /// Parameterless void delegate: any method or lambda that takes no arguments and returns
    /// nothing fits, and a combined instance calls its targets in the order they were added.
    /// </summary>
    public delegate void ResourceEvent();
}
