/*
 * Client-side model of a goddess, plus a small Guard record for a monster. A Goddess registers
 * itself with UIDUTIL when constructed and unregisters in Dispose, so each instance must be
 * disposed to leave that registry. RefreshFields fills its state from a map of names to values.
 * Setting ID also pulls the name, model, skills, abilities and attack type from the goddess
 * config. Activation changes go through Activate, so the activation event fires only on the change
 * from false to true.
 */
using System;
using System.Collections.Generic;
using SolriVio.Client.Config;
using SolriVio.Base;

namespace SolriVio.Client
{
    public class Goddess : IUniqueID, IDisposable
    {
        public string UID { get; private set; }
        public int FormationIndex { get { return 0; } }
        public int ID { get; private set; }
        public string Name { get; private set; }
        public int Level { get; private set; }
        public int QualityLv { get; private set; }

        public uint Surface { get; private set; }

        public int UniqueSkill { get; private set; }

        public int AuraSkill { get; private set; }
        public int AuraSkillLevel { get; private set; }

        public int Exp { get; private set; }
        public int MaxExp { get; private set; }
        public string Model { get; private set; }
        public int Attack { get; private set; }
        /// <summary>
        /// Computed from Level on every read rather than stored.
        /// </summary>
        public int GoddessForce { get { return Formulas.CalcGoddessForce(Level); } }
        public bool IsActive { get; private set; }
        public string[] Abilities { get; private set; }
        public int CriticalHit { get; private set; }
        public float CriticalHitDamage { get; private set; }
        public AttackType AttackType { get; private set; }

        public Character Owner { get; private set; }

        /// <summary>
        /// Raised with the goddess ID only when Activate turns IsActive from false to true.
        /// </summary>
        public event Action<int> OnGoddessBeActivated;

        public Goddess(string goddessUID, Character owner)
        {
            this.UID = goddessUID;
            this.Owner = owner;
            UIDUTIL.Instance.AddUIDObject(this);
        }

        public void Dispose()
        {
            UIDUTIL.Instance.RemoveUIDObject(this);
            GC.SuppressFinalize(this);
        }

        public void Activate(bool active)
        {
            bool oldState = this.IsActive;
            this.IsActive = active;
            // Example: with IsActive false, Activate(true) fires the event once; a repeated
            // Activate(true), or any Activate(false), fires nothing.
            if (!oldState && this.IsActive && OnGoddessBeActivated != null)
                OnGoddessBeActivated(this.ID);
        }

        public void UpgradeQualityLv()
        {
            // Raises the level locally and recomputes the aura skill level the same way the
            // QualityLv field update does.
            QualityLv++;
            AuraSkillLevel = Formulas.CalcAuraSkillQualityLvOfGoddess(QualityLv);
        }

        public void RefreshFields(Dictionary<string, object> fields)
        {
            // Entries are applied in dictionary enumeration order, and keys with no matching case
            // are ignored.
            foreach (string key in fields.Keys)
                RefreshField(key, fields[key]);
        }

        private void RefreshField(string key, object value)
        {
            switch (key)
            {
                case "ID":
                    // This is an unboxing cast, so the boxed value must be exactly an int or an
                    // InvalidCastException is thrown.
                    ID = (int)value;
                    // Loads the static data for the new ID and overwrites every config-derived
                    // member in one step.
                    Config.Goddess goddessConfig = GoddessCore.Instance.GetGoddessConfig(ID);

                    Name = goddessConfig.Name;
                    Model = goddessConfig.Model;
                    Surface = SurfaceHelper.BuildGoddessSurface(ID);

                    UniqueSkill = goddessConfig.UniqueSkill;
                    AuraSkill = goddessConfig.AuraSkill;
                    Abilities = goddessConfig.AbilitiesArr;
                    AttackType = (AttackType)goddessConfig.AttackType;
                    break;
                case "Level":
                    Level = (int)value;
                    break;
                case "QualityLv":
                    QualityLv = (int)value;
                    AuraSkillLevel = Formulas.CalcAuraSkillQualityLvOfGoddess(QualityLv);
                    break;
                case "Exp":
                    Exp = (int)value;
                    break;
                case "MaxExp":
                    MaxExp = (int)value;
                    break;
                case "Attack":
                    Attack = (int)value;
                    break;
                case "IsActive":
                    // Routed through Activate so that a refresh which switches the goddess on
                    // raises OnGoddessBeActivated with whatever ID is set at that moment.
                    bool state = (bool)value;
                    Activate(state);
                    break;
                case "CriticalHit":
                    CriticalHit = (int)value;
                    break;
                case "CriticalHitDamage":
                    // The value must arrive boxed as a float; a boxed double fails this cast.
                    CriticalHitDamage = (float)value;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Read-only snapshot of a monster's ID, level and force, whose Role is always Monster.
    /// </summary>
    public class Guard
    {
        public int ID { get; private set; }
        public RoleType Role { get; private set; }
        public int Level { get; private set; }
        public int Force { get; private set; }

        public Guard(int monsterID, int level, int force)
        {
            ID = monsterID;
            Role = RoleType.Monster;
            Level = level;
            Force = force;
        }
    }
}
