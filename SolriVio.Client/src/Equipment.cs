/*
 * Client-side model of one equipment item, registered by UID with UIDUTIL on construction and
 * removed again on Dispose. Setting ID loads its config and fills role, template, type, quality,
 * model and display name; setting QualityLv refreshes the star factor and setting Level the growth
 * factor. Base stats are computed by Formulas from the initial attributes, level, growth factor
 * and star factor, and recomputed after ID or level changes. Stat and Force getters read 0 until
 * the item is unlocked, and the preview methods compute stats one step up without changing the
 * item.
 */
using System;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client
{
    /// <summary>
    /// C#客户端装备类
    /// </summary>
    public class Equipment : IUniqueID, IDisposable
    {        
        /// <summary>
        /// 唯一标识
        /// </summary>
        private string uid;

        /// <summary>
        /// 装备名称
        /// </summary>
        private string name;

        /// <summary>
        /// 武器需求角色
        /// </summary>
        private RoleType roleRequire;

        /// <summary>
        /// 装备类型
        /// </summary>
        private EquipmentType type;

        /// <summary>
        /// 模板ID
        /// </summary>
        private int templateID;

        /// <summary>
        /// 模型名
        /// </summary>
        private string model;

        /// <summary>
        /// Set only through the ID property, which ignores IDs without config.
        /// </summary>
        private int id;

        /// <summary>
        /// 等级
        /// </summary>
        private int level;

        private int hp;
        private int atk;
        private int def;
        private int speed;
        private int magicDef;

        /// <summary>
        /// Changed only through QualityLv, which also refreshes starLevelFactor.
        /// </summary>
        private int qualityLv;

        private GrowthFactor growthFactor;
        /// <summary>
        /// Fetched once in the constructor from role, template and type; later methods reuse it and
        /// do not fetch it again.
        /// </summary>
        private AttributesInfo initAttrs;

        private float starLevelFactor;
        /// <summary>
        /// False by default, so every stat getter and Force reads 0 until SetUnlocked(true) is
        /// called.
        /// </summary>
        private bool unlock;

        /// <summary>
        /// 唯一标识
        /// </summary>
        public string UID
        {
            get { return uid; }
            private set { uid = value; }
        }

        /// <summary>
        /// 装备名称
        /// </summary>
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        /// <summary>
        /// 武器需求角色
        /// </summary>
        public RoleType RoleRequire
        {
            get { return roleRequire; }
            private set { roleRequire = value; }
        }

        /// <summary>
        /// 装备类型
        /// </summary>
        public EquipmentType Type
        {
            get { return type; }
            private set { type = value; }
        }

        /// <summary>
        /// 模板ID
        /// </summary>
        public int TemplateID
        {
            get { return templateID; }
            private set { templateID = value; }
        }

        /// <summary>
        /// 模型名
        /// </summary>
        public string Model
        {
            get { return model; }
            private set { model = value; }
        }

        public GrowthFactor GrowthFactor
        {
            get { return growthFactor; }
            private set { growthFactor = value; }
        }

        /// <summary>
        /// 星级属性加成
        /// </summary>
        public float StarLevelFactor
        {
            get { return starLevelFactor; }
            private set { starLevelFactor = value; }
        }

        public bool Unlocked
        {
            get { return unlock; }
            private set { unlock = value; }
        }

        public int Hp
        {
            // While locked the stored value is kept but 0 is reported; AdjustHp and AdjustAttack
            // read through these getters.
            get { return Unlocked ? hp : 0; }
            private set { hp = value; }
        }

        public int Atk 
        {
            get { return Unlocked ? atk : 0; }
            private set { atk = value; }
        }

        public int Def
        {
            get { return Unlocked ? def : 0; }
            private set { def = value; }
        }

        public int Speed
        {
            get { return Unlocked ? speed : 0; }
            private set { speed = value; }
        }

        public int MagicDef
        {
            get { return Unlocked ? magicDef : 0; }
            private set { magicDef = value; }
        }

        public int Force
        {
            // Force depends only on level, not on the stats.
            get { return Unlocked ? Formulas.CalcEquipmentForce(level) : 0; }
        }
        

        public int ID
        {
            get { return id; }
            private set
            {
                // An ID without config is ignored and every field stays as it was; in the
                // constructor, id then stays 0 and later lookups use default role, template and
                // type.
                Config.Equipment cfg = EquipmentCore.Instance.GetConfig(value);
                if (cfg == null)
                {
                    return;
                }
                id = value;
                RoleRequire = (RoleType)cfg.RoleRequire;
                TemplateID = cfg.TemplateID;
                Type = (EquipmentType)cfg.Type;
                // Assigned through QualityLv, so a valid quality also refreshes StarLevelFactor.
                QualityLv = cfg.QualityLv;
                Model = cfg.Model;
                // The name is a quality prefix plus a postfix; Monster-role items take the postfix
                // from template and type, others from role and type.
                Name = EquipmentCore.Instance.GetPrefixName(QualityLv) + (RoleRequire == RoleType.Monster ? EquipmentCore.Instance.GetPetPostfixName(TemplateID, Type): EquipmentCore.Instance.GetPostfixName(RoleRequire, Type));
            }
        }

        public int Level
        {
            get { return level; }
            private set
            {
                // Negative levels are ignored; any other level refreshes the growth factor from
                // the current role, template and type, so ID must be set first.
                if (value < 0)
                {
                    return;
                }
                level = value;
                refreshGrowthFactor();
            }
        }

        public int QualityLv
        {
            get { return qualityLv; }
            private set 
            {
                // Non-positive quality levels are ignored and keep the previous star factor.
                if (value <= 0)
                {
                    return;
                }
                qualityLv = value;
                refreshStarLevelFactor();
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Equipment(string uid, int id, int level)
        {
            // Order matters: ID fills role, template and type, which Level uses for the growth
            // factor and the next step for initAttrs; stats are computed last.
            UID = uid;
            ID = id;
            Level = level;

            initAttrs = EquipmentCore.Instance.GetInitAttrs(RoleRequire, TemplateID, Type);
            refreshBaseAttributes();
            UIDUTIL.Instance.AddUIDObject(this);
        }

        /// <summary>
        /// Resolves the ID for the given role, template, type and quality, then hands over to the
        /// main constructor.
        /// </summary>
        public Equipment(string uid, RoleType role, int templateID, EquipmentType type, int qualityLv=1, int lv = 0)
            : this(uid, EquipmentCore.Instance.GetEquipmentIDFromQualityLv(role, templateID, type, qualityLv), lv)
        {
        }

        public void RefreshID(int newID)
        {
            // The new ID's config may change QualityLv and so the star factor; initAttrs and the
            // growth factor stay as they were, and stats are recomputed from them.
            ID = newID;
            refreshBaseAttributes();
        }

        public void RefreshLevel(int newLevel)
        {
            Level = newLevel;
            refreshBaseAttributes();
        }

        public AttributesInfo GetAttributesForNextQualityLevel()
        {
            // At the top quality the current stats are returned, which are all 0 for a locked
            // item.
            if (QualityLv >= EquipmentCore.Instance.MaxEquipmentQualityLevel)
            {
                return new AttributesInfo(Atk, Def, Hp, Speed, MagicDef);
            }
            int nextQualityLv = QualityLv + 1;
            // Only the star factor moves to the next quality; level and growth factor stay
            // current.
            float factor = EquipmentCore.Instance.GetStarLevelFactor(nextQualityLv);
            int hp = Formulas.CalcBaseAttributes(initAttrs.Hp, Level, GrowthFactor.HPFactor, factor);
            int atk = Formulas.CalcBaseAttributes(initAttrs.Atk, Level, GrowthFactor.AttackFactor, factor);
            int def = Formulas.CalcBaseAttributes(initAttrs.Def, Level, GrowthFactor.DefenseFactor, factor);
            int speed = Formulas.CalcBaseAttributes(initAttrs.Speed, Level, GrowthFactor.SpeedFactor, factor);
            int magicDef = Formulas.CalcBaseAttributes(initAttrs.MagicDef, Level, GrowthFactor.MagicDefFactor, factor);

            // AttributesInfo takes attack, defence, hp, speed and magic defence in that order.
            return new AttributesInfo(atk, def, hp, speed, magicDef);
        }

        public AttributesInfo GetAttributesForNextLevel()
        {
            if (Level >= EquipmentCore.Instance.MaxEquipmentLevel)
            {
                return new AttributesInfo(Atk, Def, Hp, Speed, MagicDef);
            }
            int nextLv = Level + 1;
            // Without a growth factor for the next level, the current stats are returned.
            var growthFactor = EquipmentCore.Instance.GetGrowthFactor(RoleRequire, TemplateID, Type, nextLv);
            if (growthFactor == null)
            {
                return new AttributesInfo(Atk, Def, Hp, Speed, MagicDef);
            }

            int hp = Formulas.CalcBaseAttributes(initAttrs.Hp, nextLv, growthFactor.HPFactor, StarLevelFactor);
            int atk = Formulas.CalcBaseAttributes(initAttrs.Atk, nextLv, growthFactor.AttackFactor, StarLevelFactor);
            int def = Formulas.CalcBaseAttributes(initAttrs.Def, nextLv, growthFactor.DefenseFactor, StarLevelFactor);
            int speed = Formulas.CalcBaseAttributes(initAttrs.Speed, nextLv, growthFactor.SpeedFactor, StarLevelFactor);
            int magicDef = Formulas.CalcBaseAttributes(initAttrs.MagicDef, nextLv, growthFactor.MagicDefFactor, StarLevelFactor);

            return new AttributesInfo(atk, def, hp, speed, magicDef);
        }

        public int GetCostForLevelUp()
        {
            return Formulas.CalcEquipmentStrengthenCost(Level, Type);
        }

        public bool CanUpgradeQuality()
        {
            return QualityLv < EquipmentCore.Instance.MaxEquipmentQualityLevel 
                && Unlocked;
        }

        public bool CanStrengthen()
        {
            // Strengthening needs the level below both the cap for this quality and the global
            // cap, and the item unlocked.
            return Level < EquipmentCore.Instance.GetMaxStrengthenLv(QualityLv)
                && Level < EquipmentCore.Instance.MaxEquipmentLevel
                && Unlocked;
        }

        // 解锁该装备
        public void SetUnlocked(bool unlock)
        {
            Unlocked = unlock;
        }

        public void AdjustAttack(float adjustFactor)
        {
            // Reads through the getter and truncates: Atk 100 with factor 1.35 gives 135, with
            // 0.333 gives 33; a locked item stays 0. The next refreshBaseAttributes overwrites the
            // adjusted value.
            Atk = (int)(Atk * adjustFactor);
        }

        public void AdjustHp(float adjustFactor)
        {
            Hp = (int)(Hp * adjustFactor);
        }

        public void Dispose()
        {
            // Removes the UID registration made by the constructor.
            UIDUTIL.Instance.RemoveUIDObject(this);
            GC.SuppressFinalize(this);
        }

        private void refreshGrowthFactor()
        {
            // Uses RoleRequire, TemplateID and Type, so it follows the ID set before it.
            GrowthFactor = EquipmentCore.Instance.GetGrowthFactor(RoleRequire, TemplateID, Type, Level);
        }

        private void refreshStarLevelFactor()
        {
            StarLevelFactor = EquipmentCore.Instance.GetStarLevelFactor(QualityLv);
        }

        private void refreshBaseAttributes()
        {
            // Each stat combines its initial value with level, its own growth factor and the
            // shared star factor; the private setters store it even while the item is locked.
            Hp = Formulas.CalcBaseAttributes(initAttrs.Hp, Level, GrowthFactor.HPFactor, StarLevelFactor);
            Atk = Formulas.CalcBaseAttributes(initAttrs.Atk, Level, GrowthFactor.AttackFactor, StarLevelFactor);
            Def = Formulas.CalcBaseAttributes(initAttrs.Def, Level, GrowthFactor.DefenseFactor, StarLevelFactor);
            Speed = Formulas.CalcBaseAttributes(initAttrs.Speed, Level, GrowthFactor.SpeedFactor, StarLevelFactor);
            MagicDef = Formulas.CalcBaseAttributes(initAttrs.MagicDef, Level, GrowthFactor.MagicDefFactor, StarLevelFactor);
        }
    }
}
