/*
 * Manages the character's pets as a list of Pet objects, keyed by UID, that server-driven calls
 * create, update and remove. Most updates raise a matching character event. When AddPet creates a
 * pet, it subscribes to that pet's hallow power, force and equipment-upgrade events so the
 * character can react. Both AddPet and DropPet recompute PetEquipmentUpgradeType afterwards.
 * Disposal disposes every pet and then clears the pet events.
 */
using System.Collections.Generic;

using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client {
    public partial class Character {
        /// <summary>
        /// The pet list starts empty, and no equipment upgrade type is pending.
        /// </summary>
        [DefaultInit]
        private void DefaultInitPet() {
            this.pets = new List<Pet>();
            PetEquipmentUpgradeType = EquipmentUpgradeType.None;
        }

        /// <summary>
        /// Pets are disposed before the character's pet events are cleared.
        /// </summary>
        [PartialDispose]
        private void disposePet() {
            if (null != pets) {
                foreach (Pet pet in pets) {
                    pet.Dispose();
                }
            }
            OnPetIncreased = null;
            OnPetDecreased = null;
            OnPetDivinityChanged = null;
            OnPetStarLevelChanged = null;
            OnPetEquipmentIDChanged = null;
            OnPetEquipmentLevelChanged = null;
            onPetsEquipmentUpgradeTypeChanged = null;
            OnPetUniqueSkillUpgraded = null;
            OnPetUniqueSkillUpgradFailed = null;
            OnPetHallowPowerItemInstalled = null;
            OnPetHallowPowerLvUpgraded = null;
        }

        /// <summary>
        /// A UID already in the list only updates divinity and star level, and OnPetIncreased does
        /// not fire. A new pet takes the character's current Level and the character itself. Its
        /// event subscriptions are made before the upgrade type is recomputed and the event is
        /// raised.
        /// </summary>
        public void AddPet(string uid, int id, int divinity, int starLevel) {
            Pet pet = GetPetByUID(uid);
            if (null == pet) {
                pet = new Pet(uid, id, this.Level, divinity, starLevel, this);
                pets.Add(pet);
                pet.OnHallowPowerChanged += () => {
                    handleOnPetHallowPowerChanged();
                };
                pet.OnForceChanged += (v) => {
                    handleOnPetForceChanged(v);
                };
                pet.OnEquipmentUpgradeTypeChanged += (Pet currentPet) => {
                    handleOnPetEquipmentUpgradeTypeChanged(currentPet);
                };
                refreshPetsEquipmentUpgradeType();
                if (null != OnPetIncreased) {
                    OnPetIncreased(id);
                }
            }
            else {
                pet.Refresh(divinity, starLevel);
            }
        }

        /// <summary>
        /// The pet is found through UIDUTIL rather than by searching pets. It is disposed before
        /// OnPetDecreased fires, and its ID is still read for the event afterwards.
        /// </summary>
        public void DropPet(string petUID) {
            Pet pet = UIDUTIL.Instance.GetObjectByUID<Pet>(petUID);
            pets.Remove(pet);
            pet.Dispose();

            if (OnPetDecreased != null) {
                OnPetDecreased(pet.ID);
            }

            pet.OnHallowPowerChanged -= () => {
                handleOnPetHallowPowerChanged();
            };
            pet.OnEquipmentUpgradeTypeChanged -= (Pet currentPet) => {
                handleOnPetEquipmentUpgradeTypeChanged(currentPet);
            };
            refreshPetsEquipmentUpgradeType();
        }

        /// <summary>
        /// An unknown UID is ignored. The field updates themselves are left to the pet.
        /// </summary>
        public void RefreshPetFields(string petUID, Dictionary<string, object> fields) {
            Pet pet = GetPetByUID(petUID);
            if (null == pet) {
                return;
            }

            pet.RefreshFields(fields);
        }

        /// <summary>
        /// petUID must name an existing pet, because the pet is used without a null check.
        /// </summary>
        public void RefreshPetDivinity(string petUID, int divinity) {
            Pet pet = GetPetByUID(petUID);
            pet.RefreshDivinity(divinity);
            if (OnPetDivinityChanged != null) {
                OnPetDivinityChanged(petUID);
            }
        }

        public void RefreshPetStarLevel(string petUID, int starLevel) {
            Pet pet = GetPetByUID(petUID);
            pet.RefreshStarLevel(starLevel);
            if (OnPetStarLevelChanged != null) {
                OnPetStarLevelChanged(petUID);
            }
        }

        public void RefreshPetEquipment(string petUID, EquipmentType type, string UID, int id, int level) {
            Pet pet = GetPetByUID(petUID);
            pet.RefreshEquipment(type, UID, id, level);
        }

        /// <summary>
        /// The equipment currently in the slot is updated in place, and the same Equipment object
        /// is passed to the event.
        /// </summary>
        public void RefreshPetEquipmentID(string petUID, EquipmentType equipmentType, int newID) {
            Pet pet = GetPetByUID(petUID);
            Equipment petEquipment = pet.GetEquipment(equipmentType);
            pet.RefreshEquipmentID(petEquipment, newID);
            if (null != OnPetEquipmentIDChanged) {
                OnPetEquipmentIDChanged(petUID, petEquipment);
            }
        }

        /// <summary>
        /// The event is tagged Normal for a plain server refresh, which lets handlers tell it apart
        /// from a strengthen.
        /// </summary>
        public void RefreshPetEquipmentLevel(string petUID, EquipmentType equipmentType, int newLevel) {
            Pet pet = GetPetByUID(petUID);
            Equipment petEquipment = pet.GetEquipment(equipmentType);
            pet.RefreshEquipmentLevel(petEquipment, newLevel);
            if (OnPetEquipmentLevelChanged != null) {
                OnPetEquipmentLevelChanged(petUID, petEquipment, EquipmentLVRefreshType.Normal);
            }
        }

        /// <summary>
        /// The cost is read before the level changes, so it is the price of the current level's
        /// upgrade. Money is deducted, the level is raised by one, and the event is tagged
        /// Strengthen.
        /// </summary>
        public void StrengthenPetEquipment(string petUID, string equipmentUID) {
            Pet pet = GetPetByUID(petUID);
            Equipment petEquipment = pet.GetEquipmentByUID(equipmentUID);
            int requiredMoney = petEquipment.GetCostForLevelUp();

            subMoney(requiredMoney);
            pet.RefreshEquipmentLevel(petEquipment, petEquipment.Level + 1);

            if (null != OnPetEquipmentLevelChanged) {
                OnPetEquipmentLevelChanged(petUID, petEquipment, EquipmentLVRefreshType.Strengthen);
            }
        }
    }
}
