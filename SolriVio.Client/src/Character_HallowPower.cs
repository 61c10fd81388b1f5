/*
 * Tracks the character's hallow power: a level, a dictionary of installed items keyed by slot
 * position, and nine attribute totals, each the sum of installed item bonuses plus the level's
 * base value from HallowPowerCore. Server-driven refreshes and local actions (installing an item,
 * raising the level) update that state, recompute the affected totals and raise an event. The
 * handlers wired in registerHallowPowerEventHandlers react to those events, and to item, level and
 * pet changes, by recomputing the install and upgrade flags and the force. Pet-side work is
 * delegated to the Pet objects in pets, and the self-or-pet flags combine both sides.
 */
using System;
using System.Collections.Generic;

using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client {
    public partial class Character {
        /// <summary>
        /// Rebuilds the installed items from scratch instead of merging. Each position is mapped to
        /// the item id that HallowPowerCore gives for this template, level and position. The new
        /// dictionary replaces HallowPowerItems only after the loop finishes. A position listed
        /// twice makes Dictionary.Add throw before the level or the items are changed.
        /// </summary>
        public void RefreshHallowPower(int halloPowerLv, int[] installedPositions) {
            Dictionary<int, HallowPowerInfo> items = new Dictionary<int, HallowPowerInfo>();
            if (installedPositions.Length >= 0) {
                for (int i = 0; i < installedPositions.Length; i++) {
                    int itemId = HallowPowerCore.Instance.GetHallowPowerItemId(HallowPowerTemplate, halloPowerLv, installedPositions[i]);
                    HallowPowerInfo itemInfo = HallowPowerCore.Instance.GetItemAdditionInfo(itemId);
                    items.Add(installedPositions[i], itemInfo);
                }
            }
            // The level must be stored before the totals are recomputed, because each total reads
            // the base value for HallowPowerLv.
            HallowPowerLv = halloPowerLv;
            HallowPowerItems = items;
            refreshHallowPowerAllAttribute();
            // Raising this event runs the handlers registered below, which recompute the install
            // flags, the upgrade flags and the current upgrade flag.
            if (null != OnHallowPowerRefreshed) {
                OnHallowPowerRefreshed();
            }
        }

        /// <summary>
        /// A UID that matches no pet is ignored and no event fires. Otherwise the pet rebuilds its
        /// own items, and the character's event fires so the self-or-pet flags take the pet's new
        /// state into account.
        /// </summary>
        public void RefreshPetHallowPower(string UID, int halloPowerLv, int[] positions) {
            Pet pet = GetPetByUID(UID);
            if (null == pet) {
                return;
            }
            pet.RefreshHallowPower(halloPowerLv, positions);
            if (null != OnHallowPowerRefreshed) {
                OnHallowPowerRefreshed();
            }
        }

        /// <summary>
        /// Upgrading needs the module to be unlocked and the level to be below MaxHallowLv. Slot i
        /// of the installed items must also hold exactly entry i of the level's upgrade list.
        /// Example: for upgrade items [501, 502], HallowPowerItems[0].Id must be 501 and [1].Id
        /// must be 502, and a missing key 1 returns false. A null list returns false, but an empty
        /// list skips the loop and returns true.
        /// </summary>
        public bool CanUpgradeHallowPowerLv() {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower")) {
                return false;
            }
            int maxHallowLv = HallowPowerCore.Instance.MaxHallowLv;
            if (HallowPowerLv >= maxHallowLv) {
                return false;
            }

            List<int> items = HallowPowerCore.Instance.GetUpgradeItems(HallowPowerTemplate, HallowPowerLv);
            if (null == items) {
                return false;
            }
            for (int i = 0; i < items.Count; i++) {
                if (!HallowPowerItems.ContainsKey(i))
                    return false;
                if (HallowPowerItems[i].Id != items[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Pets are checked first, stopping at the first pet that can upgrade. The character's own
        /// check then runs whether or not a pet qualified.
        /// </summary>
        public bool CanUpgradeHallowPowerLvForSelfOrPet() {
            bool flag = false;
            foreach (Pet pet in pets) {
                if (pet.CanUpgradeHallowPowerLv()) {
                    flag = true;
                    break;
                }
            }
            return CanUpgradeHallowPowerLv() || flag;
        }

        /// <summary>
        /// pos must not already hold an item, because Dictionary.Add throws on a duplicate key. One
        /// unit of the item is taken from the inventory before it is recorded as installed.
        /// </summary>
        public void InstallHallowPowerItem(int pos) {
            int itemId = HallowPowerCore.Instance.GetHallowPowerItemId(HallowPowerTemplate, HallowPowerLv, pos);
            HallowPowerInfo additionInfo = HallowPowerCore.Instance.GetItemAdditionInfo(itemId);

            SubItem(itemId, 1);
            HallowPowerItems.Add(pos, additionInfo);
            // Only the total matching the item's Type is recomputed, not all nine. A Type value
            // with no matching case falls to default and recomputes nothing.
            refreshHallowPowerAttribute((AttributeType)(additionInfo.Type));

            if (OnHallowPowerItemInstalled != null) {
                OnHallowPowerItemInstalled();
            }
        }

        /// <summary>
        /// Raising the level empties every slot, so the totals are recomputed from the new level's
        /// base values alone until items are installed again.
        /// </summary>
        public void UpgradeHallowPowerLv() {
            HallowPowerLv += 1;
            HallowPowerItems.Clear();
            refreshHallowPowerAllAttribute();
            if (OnHallowPowerLvUpgraded != null) {
                OnHallowPowerLvUpgraded();
            }
        }

        /// <summary>
        /// Returns only the summed bonuses of installed items of this type, without the level's
        /// base value, converted from int to float.
        /// </summary>
        public float GetAttributeValue(AttributeType type) {
            return getAttributeValue(type);
        }

        /// <summary>
        /// Pets are refreshed first so that refreshCanInstallItem, reached at the end, reads their
        /// updated CanInstallItem when it builds CanInstallItemForSelfOrPet.
        /// </summary>
        public void RefreshCanInstallItemForCurrent() {
            foreach (Pet pet in pets) {
                pet.RefreshCanInstallItemForCurrent();
            }
            refreshCanInstallItemForCurrent();
        }

        /// <summary>
        /// Each total reads only HallowPowerItems and HallowPowerLv, so the order of these nine
        /// calls does not change the results.
        /// </summary>
        private void refreshHallowPowerAllAttribute() {
            refreshHallowPowerAttack();
            refreshHallowPowerDefence();
            refreshHallowPowerHp();
            refreshHallowPowerMagicDefence();
            refreshHallowPowerHitBack();
            refreshHallowPowerCriticalHit();
            refreshHallowPowerDodge();
            refreshHallowPowerBlock();
            refreshHallowPowerMagicAttack();
        }

        private void refreshHallowPowerAttribute(AttributeType type) {
            switch (type) {
                case AttributeType.Attack:
                    refreshHallowPowerAttack();
                    break;
                case AttributeType.Block:
                    refreshHallowPowerBlock();
                    break;
                case AttributeType.CriticalHit:
                    refreshHallowPowerCriticalHit();
                    break;
                case AttributeType.Defence:
                    refreshHallowPowerDefence();
                    break;
                case AttributeType.Dodge:
                    refreshHallowPowerDodge();
                    break;
                case AttributeType.HitBack:
                    refreshHallowPowerHitBack();
                    break;
                case AttributeType.Hp:
                    refreshHallowPowerHp();
                    break;
                case AttributeType.MagicAttack:
                    refreshHallowPowerMagicAttack();
                    break;
                case AttributeType.MagicDefence:
                    refreshHallowPowerMagicDefence();
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Each total is the bonus from installed items plus the base value for the template and
        /// level. Example: two Attack items adding 20 and 30 on a base attack of 100 give
        /// HallowPowerAttack 150.
        /// </summary>
        private void refreshHallowPowerAttack() {
            HallowPowerAttack = getAttributeValue(AttributeType.Attack)
                + HallowPowerCore.Instance.GetHallowPowerAttack(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerDefence() {
            HallowPowerDefence = getAttributeValue(AttributeType.Defence)
                + HallowPowerCore.Instance.GetHallowPowerDefence(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerHp() {
            HallowPowerHp = getAttributeValue(AttributeType.Hp)
                + HallowPowerCore.Instance.GetHallowPowerHp(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerMagicDefence() {
            HallowPowerMagicDefence = getAttributeValue(AttributeType.MagicDefence)
                + HallowPowerCore.Instance.GetHallowPowerMagicDefence(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerHitBack() {
            HallowPowerHitBack = getAttributeValue(AttributeType.HitBack)
                + HallowPowerCore.Instance.GetHallowPowerHitBack(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerCriticalHit() {
            HallowPowerCriticalHit = getAttributeValue(AttributeType.CriticalHit)
                + HallowPowerCore.Instance.GetHallowPowerCriticalHit(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerDodge() {
            HallowPowerDodge = getAttributeValue(AttributeType.Dodge)
                + HallowPowerCore.Instance.GetHallowPowerDodge(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerBlock() {
            HallowPowerBlock = getAttributeValue(AttributeType.Block)
                + HallowPowerCore.Instance.GetHallowPowerBlock(HallowPowerTemplate, HallowPowerLv);
        }

        private void refreshHallowPowerMagicAttack() {
            HallowPowerMagicAttack = getAttributeValue(AttributeType.MagicAttack)
                + HallowPowerCore.Instance.GetHallowPowerMagicAttack(HallowPowerTemplate, HallowPowerLv);
        }

        /// <summary>
        /// Scans every installed item and adds Addition where its int Type equals the enum value.
        /// The result is 0 when no item matches.
        /// </summary>
        private int getAttributeValue(AttributeType type) {
            int value = 0;
            foreach (HallowPowerInfo item in HallowPowerItems.Values) {
                if (item.Type == (int)type) {
                    value += item.Addition;
                }
            }
            return value;
        }

        /// <summary>
        /// The character's own flag must be set first, because the combined flag reads
        /// CanInstallItem.
        /// </summary>
        private void refreshCanInstallItemForCurrent() {
            CanInstallItem = canInstallItem();
            refreshCanInstallItem();
        }

        /// <summary>
        /// Reads each pet's cached CanInstallItem without recomputing it, so pets need refreshing
        /// first, as the public RefreshCanInstallItemForCurrent does.
        /// </summary>
        private void refreshCanInstallItem() {
            bool flag = false;
            foreach (Pet pet in pets) {
                if (pet.CanInstallItem) {
                    flag = true;
                    break;
                }
            }
            CanInstallItemForSelfOrPet = CanInstallItem || flag;
        }

        /// <summary>
        /// Covers the character and its pets. The next method covers the character alone.
        /// </summary>
        private void refreshCanUpgradeHallowPower() {
            CanUpgradeHallowPower = CanUpgradeHallowPowerLvForSelfOrPet();
        }

        private void refreshCanUpgradeHallowPowerForCurrent() {
            CanUpgradeHallowPowerForCurrent = CanUpgradeHallowPowerLv();
        }

        /// <summary>
        /// True when some slot in the current level's upgrade list is still empty and its item
        /// meets three conditions: it has addition info, its LvLimit is not above the character's
        /// Level, and at least one is held. Occupied slots are skipped, and the search stops at the
        /// first slot that qualifies.
        /// </summary>
        private bool canInstallItem() {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower")) {
                return false;
            }
            List<int> itemIds = HallowPowerCore.Instance.GetUpgradeItems(HallowPowerTemplate, HallowPowerLv);
            for (int i = 0; i < itemIds.Count; i++) {
                if (HallowPowerItems.ContainsKey(i)) {
                    continue;
                }
                HallowPowerInfo info = HallowPowerCore.Instance.GetItemAdditionInfo(itemIds[i]);
                // A slot whose item has no addition info is passed over rather than treated as an
                // error.
                if (null != info
                    && info.LvLimit <= Level
                    && HasEnoughItem(itemIds[i], 1)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The level starts at 1 with no items. The dictionary must exist before any refresh or
        /// check reads HallowPowerItems.
        /// </summary>
        [DefaultInit]
        private void DefaultInitHallowPower() {
            HallowPowerLv = 1;
            HallowPowerItems = new Dictionary<int, HallowPowerInfo>();
        }

        /// <summary>
        /// Only the three hallow power events are cleared here, so their subscribers are no longer
        /// referenced after dispose.
        /// </summary>
        [PartialDispose]
        private void disposeHallowPower() {
            OnHallowPowerItemInstalled = null;
            OnHallowPowerLvUpgraded = null;
            OnHallowPowerRefreshed = null;
        }

        /// <summary>
        /// Several handlers on one event run in the order they subscribe. For an installed item,
        /// that order is the install flags, the self-or-pet upgrade flag, the current upgrade flag,
        /// and then the force with notification.
        /// </summary>
        [PartialRegisterEvent]
        private void registerHallowPowerEventHandlers() {
            // These handlers recompute only the character's own install flag and the combined
            // flag. They do not recompute the pets' flags.
            OnItemChanged += () => {
                refreshCanInstallItemForCurrent();
            };

            OnHallowPowerItemInstalled += () => {
                refreshCanInstallItemForCurrent();
            };

            OnHallowPowerLvUpgraded += () => {
                refreshCanInstallItemForCurrent();
            };

            OnHallowPowerRefreshed += () => {
                refreshCanInstallItemForCurrent();
            };

            OnPetDecreased += (int id) => {
                refreshCanInstallItemForCurrent();
            };

            OnPetIncreased += (int id) => {
                refreshCanInstallItemForCurrent();
            };

            OnLevelChanged += (CharacterBeforeLevelUpInfo obj) => {
                refreshCanInstallItemForCurrent();
            };

            // The self-or-pet upgrade flag also listens to the pet install and pet level-up
            // events, because the pets' state feeds into it.
            OnItemChanged += () => {
                refreshCanUpgradeHallowPower();
            };

            OnHallowPowerLvUpgraded += () => {
                refreshCanUpgradeHallowPower();
            };
            OnHallowPowerRefreshed += () => {
                refreshCanUpgradeHallowPower();
            };

            OnHallowPowerItemInstalled += () => {
                refreshCanUpgradeHallowPower();
            };

            OnPetHallowPowerItemInstalled += () => {
                refreshCanUpgradeHallowPower();
            };

            OnPetHallowPowerLvUpgraded += () => {
                refreshCanUpgradeHallowPower();
            };

            // The current-only upgrade flag depends on the character's own items and level, so it
            // does not listen to pet events.
            OnItemChanged += () => {
                refreshCanUpgradeHallowPowerForCurrent();
            };
            OnHallowPowerLvUpgraded += () => {
                refreshCanUpgradeHallowPowerForCurrent();
            };
            OnHallowPowerRefreshed += () => {
                refreshCanUpgradeHallowPowerForCurrent();
            };
            OnHallowPowerItemInstalled += () => {
                refreshCanUpgradeHallowPowerForCurrent();
            };

            // Installing an item refreshes the force with notification, while a level upgrade uses
            // the variant without notification.
            OnHallowPowerItemInstalled += () => {
                refreshForceWithNotify();
            };
            OnHallowPowerLvUpgraded += () => {
                refreshForceWithoutNotify();
            };
        }
    }
}
