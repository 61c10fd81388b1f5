/*
 * Manages the character's six equipment slots. It creates or updates slot contents from server
 * data, strengthens items by raising their level for money, and upgrades quality by spending money
 * and materials to switch an item to the ID of the next quality level. Each change raises an
 * event. The registered handlers recompute CharaterEquipmentUpgradeType by testing every slot,
 * first for a possible quality upgrade and then for strengthening. That result is then merged with
 * the pet result into EquipmentUpgradeType. Level changes also refresh force with a notification,
 * and ID changes refresh it without one.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using System.Reflection;

namespace SolriVio.Client
{
    public partial class Character
    {
        #region 释放

        /// <summary>
        /// Each present item is disposed, but the slot fields keep their references; only the event
        /// delegates are cleared.
        /// </summary>
        [PartialDispose]
        void disposeEquipment()
        {
            // Equipment items.
            if (Armour != null)
                Armour.Dispose();
            if (Helmet != null)
                Helmet.Dispose();
            if (Gloves != null)
                Gloves.Dispose();
            if (Boots != null)
                Boots.Dispose();
            if (Weapon != null)
                Weapon.Dispose();
            if (Ring != null)
                Ring.Dispose();

            OnEquipmentAssigned     = null;
            OnEquipmentIDChanged    = null;
            OnEquipmentLevelChanged = null;
            OnEquipMatsChanged = null;
        }

        #endregion

        #region 装备相关

        public void RefreshEquipment(EquipmentType type, string UID, int id, int level)
        {
            // An empty slot gets a new, unlocked item and fires OnEquipmentAssigned. A filled slot
            // is updated only for fields that differ, so identical data fires no event. The UID of
            // an existing item is not compared.
            Equipment item                  = GetEquipment(type);
            if (item == null)
            {
                item                        = new Equipment(UID, id, level);
                switch (type)
                {
                    case EquipmentType.Weapon   : Weapon    = item; break;
                    case EquipmentType.Gloves   : Gloves    = item; break;
                    case EquipmentType.Armour   : Armour    = item; break;
                    case EquipmentType.Helmet   : Helmet    = item; break;
                    case EquipmentType.Boots    : Boots     = item; break;
                    case EquipmentType.Ring     : Ring      = item; break;
                }
                item.SetUnlocked(true);

                if (OnEquipmentAssigned != null)
                    OnEquipmentAssigned(item);
            }
            else
            {
                if (item.ID != id)
                {
                    // ID is refreshed before level, and each change fires its own event, so a
                    // change to both produces two notifications.
                    RefreshEquipmentID(type, id);
                }
                if (item.Level != level)
                {
                    RefreshEquipmentLevel(type, level);
                }
            }
        }

        public void RefreshEquipmentID(EquipmentType equipmentType, int newID)
        {
            // The slot must already hold an item; an empty slot makes the RefreshID call throw
            // NullReferenceException.
            Equipment equipment             = GetEquipment(equipmentType);
            equipment.RefreshID(newID);
            if (OnEquipmentIDChanged != null)
                OnEquipmentIDChanged(equipment);
        }

        public void RefreshEquipmentLevel(EquipmentType equipmentType, int newLevel)
        {
            Equipment equipment             = GetEquipment(equipmentType);
            equipment.RefreshLevel(newLevel);
            if (OnEquipmentLevelChanged != null)
                OnEquipmentLevelChanged(equipment, EquipmentLVRefreshType.Normal);
        }

        /// <summary>
        /// Raises the level by exactly one. The cost is read at the current level before the level
        /// changes. No money or level check is done here; those checks are in
        /// CanStrengthenEquipment.
        /// </summary>
        public void StrengthenEquipment(string uid)
        {
            Equipment equipment             = GetEquipmentByUID(uid);
            int cost                        = equipment.GetCostForLevelUp();
            subMoney(cost);
            equipment.RefreshLevel(equipment.Level + 1);
            
            if (OnEquipmentLevelChanged != null)
                OnEquipmentLevelChanged(equipment, EquipmentLVRefreshType.Strengthen);
        }

        public void StrengthenEquipmentByOneKey(string uid)
        {
            Equipment equipment             = GetEquipmentByUID(uid);
            // The target is the lower of the quality cap and the global cap. The loop stops early
            // when the running total would exceed Money or the equipment has reached the
            // character's Level. For example, with Level 10, equipment level 7, a cap of 20, Money
            // 250 and step costs 100, 120 and 140: 100 gives level 8, a total of 220 gives level
            // 9, and 360 is more than 250, so the result is level 9 for 220.
            int resultLv                    = Math.Min(EquipmentCore.Instance.GetMaxStrengthenLv(equipment.QualityLv), EquipmentCore.Instance.MaxEquipmentLevel);
            int currentLv                   = equipment.Level;
            int totalCost                   = 0;
            while (currentLv < resultLv)
            {
                int cost                    = Formulas.CalcEquipmentStrengthenCost(currentLv, equipment.Type);
                if (Money < (cost + totalCost))
                    break;

                if (Level <= currentLv)
                    break;

                totalCost                   += cost;
                currentLv++;
            }
            // Money is charged once for the whole run, and the event fires even when no level was
            // gained, in which case the charge is 0.
            subMoney(totalCost);
            equipment.RefreshLevel(currentLv);

            if (OnEquipmentLevelChanged != null)
                OnEquipmentLevelChanged(equipment, EquipmentLVRefreshType.OneKeyStrengthen);
        }

        public void UpgradeEquipmentQuality(string uid)
        {
            Equipment equipment             = GetEquipmentByUID(uid);
            // Costs are looked up from the current quality level before the ID switch. They are
            // keyed by the item's RoleRequire.
            int moneyCost                   = EquipmentCore.Instance.GetMoneyCostForCharacterEquipmentUpgrade(equipment.QualityLv, equipment.RoleRequire, equipment.Type);
            Dictionary<int, int> itemCosts  = EquipmentCore.Instance.GetRequiredMatForCharacterEquipmentUpgrade(equipment.QualityLv, equipment.RoleRequire, equipment.Type);

            subMoney(moneyCost);

            foreach (int itemID in itemCosts.Keys)
            {
                // Each material is subtracted by its item ID with its required count. itemCosts
                // must not be null here, or the loop throws.
                SubItem(itemID, itemCosts[itemID]);
            }
            
            int newEquipmentID              = EquipmentCore.Instance.GetEquipmentIDFromQualityLv(equipment.RoleRequire, equipment.TemplateID, equipment.Type, equipment.QualityLv + 1);
            // RefreshEquipmentID fires OnEquipmentIDChanged, which recomputes the upgrade type and
            // force; OnEquipMatsChanged then triggers one more recompute.
            RefreshEquipmentID(equipment.Type, newEquipmentID);
            if (OnEquipMatsChanged != null)
                OnEquipMatsChanged();
        }

        public Equipment GetEquipment(EquipmentType type)
        {
            switch (type)
            {
                case EquipmentType.Weapon   : return Weapon;
                case EquipmentType.Gloves   : return Gloves;
                case EquipmentType.Armour   : return Armour;
                case EquipmentType.Helmet   : return Helmet;
                case EquipmentType.Boots    : return Boots;
                case EquipmentType.Ring     : return Ring;
            }
            // Any type not listed above returns the weapon slot.
            return Weapon;
        }

        public bool CanStrengthenEquipment(Equipment equipment)
        {
            // The checks run in order, and the first failure returns false. A null item, a locked
            // module, an item already at the character's level, an item that cannot strengthen and
            // too little money are each rejected.
            if (equipment == null)
                return false;

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("StrengthenEquipment"))
                return false;

            if (Level <= equipment.Level)
                return false;

            if (!equipment.CanStrengthen())
                return false;

            int costMoney                   = equipment.GetCostForLevelUp();
            if (Money < costMoney)
                return false;
            
            return true;
        }

        public bool CanUpgradeEquipmentQuality(Equipment equipment)
        {
            if (equipment == null)
                return false;

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("UpgradeEquipment"))
                return false;

            if (!equipment.CanUpgradeQuality())
                return false;

            // The character's own Role is used for the cost lookup, and both money and materials
            // must be sufficient. A null cost table counts as not upgradable.
            int moneyCost                   = EquipmentCore.Instance.GetMoneyCostForCharacterEquipmentUpgrade(equipment.QualityLv, Role, equipment.Type);
            if (Money < moneyCost)
                return false;

            Dictionary<int, int> itemCosts  = EquipmentCore.Instance.GetRequiredMatForCharacterEquipmentUpgrade(equipment.QualityLv, Role, equipment.Type);
            if (itemCosts == null)
                return false;

            if (!HasEnoughItems(itemCosts))
                return false;

            return true;
        }

        public bool CanUpgradeEquipmentQualityForPet(Equipment equipment, Pet pet)
        {
            if (pet == null)
                return false;

            if (equipment == null)
                return false;

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("UpgradeEquipment"))
                return false;

            if (!equipment.CanUpgradeQuality())
                return false;

            // Costs are keyed by the pet's FightingMode, but they are paid from the character's
            // Money and items.
            int moneyCost                   = EquipmentCore.Instance.GetMoneyCostForPetEquipmentUpgrade(equipment.QualityLv, pet.FightingMode, equipment.Type);
            if (Money < moneyCost)
                return false;

            Dictionary<int, int> itemCosts  = EquipmentCore.Instance.GetRequiredMatForPetEquipmentUpgrade(equipment.QualityLv, pet.FightingMode, equipment.Type);
            if (itemCosts == null)
                return false;

            if (!HasEnoughItems(itemCosts))
                return false;

            return true;
        }

        public bool CanStrengthenEquipment()
        {
            // The loop stops at the first slot that qualifies. Empty slots return false from the
            // per-item check because of its null test.
            List<EquipmentType> types       = new List<EquipmentType>((EquipmentType[])Enum.GetValues(typeof(EquipmentType)));
            foreach (EquipmentType type in types)
            {
                Equipment equipment         = GetEquipment(type);

                if (CanStrengthenEquipment(equipment))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CanUpgradeEquipmentQuality()
        {
            List<EquipmentType> types       = new List<EquipmentType>((EquipmentType[])Enum.GetValues(typeof(EquipmentType)));
            foreach (EquipmentType type in types)
            {
                Equipment equipment         = GetEquipment(type);
                
                if (CanUpgradeEquipmentQuality(equipment))
                {
                    return true;
                }
            }
            return false;
        }

        public Equipment GetEquipmentByUID(string uid)
        {
            // This is a linear search over the slots in getAllEquipments order that skips empty
            // slots. It returns null when no UID matches.
            Equipment[] equipments          = getAllEquipments();
            if (equipments == null)
                return null;

            foreach (Equipment equipment in equipments)
            {
                if (equipment == null)
                    continue;

                if (equipment.UID.Equals(uid))
                    return equipment;
            }
            return null;
        }

        /// <summary>
        /// Get the all equipments for current character.
        /// </summary>
        Equipment[] getAllEquipments()
        {
            // The array is rebuilt on each call in the order Weapon, Gloves, Armour, Helmet,
            // Boots, Ring, and it may contain nulls for empty slots.
            return new Equipment[]
                {
                    Weapon,
                    Gloves,
                    Armour,
                    Helmet,
                    Boots,
                    Ring,
                };
        }

        /// <summary>
        /// Sum the named attribute over all equipments of current character.
        /// </summary>
        int getEquipmentBaseAttribute(string attributeName)
        {
            int result                      = 0;
            Equipment[] equipments          = getAllEquipments();
            foreach (Equipment equipment in equipments)
            {
                if (equipment == null)
                    continue;


                // The property is looked up by name on each item's runtime type. An item without
                // that property adds nothing, and a null property value converts to 0. For
                // example, values 12 and 5 on two items give 17.
                PropertyInfo property       = equipment.GetType().GetProperty(attributeName);
                if (property != null)
                {
                    result                  += Convert.ToInt32(property.GetValue(equipment, null));
                }
            }
            return result;
        }

        void refreshCharacterEquipmentUpgradeType()
        {
            // A possible quality upgrade takes priority over strengthening. The change event fires
            // even when the value is unchanged, and the handler registered below uses it to
            // recompute the combined type.
            if (CanUpgradeEquipmentQuality())
            {
                CharaterEquipmentUpgradeType    = EquipmentUpgradeType.UpgradeQuality;
            }
            else if (CanStrengthenEquipment())
            {
                CharaterEquipmentUpgradeType    = EquipmentUpgradeType.Strengthen;
            }
            else
            {
                CharaterEquipmentUpgradeType    = EquipmentUpgradeType.None;
            }

            if (onCharacterEquipmentUpgradeTypeChanged != null)
                onCharacterEquipmentUpgradeTypeChanged();
        }

        void refreshEquipmentUpgradeType()
        {
            // The character and pet results are merged with UpgradeQuality first, then Strengthen,
            // then None. For example, a character Strengthen and a pet UpgradeQuality give
            // UpgradeQuality. No event fires after the combined value is set.
            if (CharaterEquipmentUpgradeType == EquipmentUpgradeType.UpgradeQuality ||
                PetEquipmentUpgradeType == EquipmentUpgradeType.UpgradeQuality)
            {
                EquipmentUpgradeType        = EquipmentUpgradeType.UpgradeQuality;
            }
            else if (CharaterEquipmentUpgradeType == EquipmentUpgradeType.Strengthen ||
                PetEquipmentUpgradeType == EquipmentUpgradeType.Strengthen)
            {
                EquipmentUpgradeType        = EquipmentUpgradeType.Strengthen;
            }
            else
            {
                EquipmentUpgradeType        = EquipmentUpgradeType.None;
            }
        }

        #endregion

        #region 事件回调

        [PartialRegisterEvent]
        void registerEquipmentEventHandlers()
        {
            // Any change that can affect money, materials, level, unlocks or item data reruns the
            // character upgrade-type check.
            OnEquipmentAssigned                             += (equipment) =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnEquipmentIDChanged                            += (equipment) =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnEquipmentLevelChanged                         += (equipment, type) =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnMoneyChanged                                  += () =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnEquipMatsChanged += () =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnItemComposed                                  += (itemId) =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnTaskDataChanged                               += () =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnItemChanged                                   += () =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };
            OnLevelChanged                                  += (info) =>
                {
                    refreshCharacterEquipmentUpgradeType();
                };

            onCharacterEquipmentUpgradeTypeChanged          += () =>
                {
                    refreshEquipmentUpgradeType();
                };
            onPetsEquipmentUpgradeTypeChanged               += () =>
                {
                    refreshEquipmentUpgradeType();
                };

            // This is the second handler on OnEquipmentLevelChanged, so the upgrade type is
            // recomputed before force on a level change.
            OnEquipmentLevelChanged += (equipment, type) =>
                {
                    refreshForceWithNotify();
                };

            OnEquipmentIDChanged += (Equipment) =>
                {
                    refreshForceWithoutNotify();
                };
        }

        #endregion
    }
}
