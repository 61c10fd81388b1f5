/*
 * Provides the character's pet queries and pet-related actions. Lookups scan the pets collection
 * linearly by UID or template ID, returning the first match or null. Equipment actions charge
 * money or items and then update the pet. Several flags are recomputed by rescanning all pets:
 * CanUpgradedOrConjured (driven by the handlers registered in registerPetEventHandlers) and the
 * combined PetEquipmentUpgradeType. A divinity-upgrade check is also provided.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using Formulas = SolriVio.Base.Formulas;
using SolriVio.Client;

namespace SolriVio.Client
{
  public partial class Character : SimpleCharacter, IDisposable
  {
    #region 宠物 装备 相关

    public void StrengthenPetEquipmentByOneKey(string petUID, string equipmentUID)
    {
      var currentPet = GetPetByUID(petUID);
      var currentPetEquipment = currentPet.GetEquipmentByUID(equipmentUID);
      // The target level is bounded by the quality's strengthen cap and the global equipment cap,
      // whichever is lower.
      int maxLv = Math.Min(EquipmentCore.Instance.GetMaxStrengthenLv(currentPetEquipment.QualityLv), EquipmentCore.Instance.MaxEquipmentLevel);
      int lv = currentPetEquipment.Level;
      int cost = 0;
      // Levels are added one at a time while the running total stays affordable and the equipment
      // stays below the character's Level. For example, at Money 250 with level costs 100 then
      // 120, two levels cost 220. The next step stops if its cost would exceed 30. When the loop
      // breaks, lv holds the first level not bought.
      for (; lv < maxLv; ++lv)
      {
        var c = Formulas.CalcEquipmentStrengthenCost(lv, currentPetEquipment.Type);
        if (Money < c + cost)
          break;
        if (Level <= lv)
          break;
        cost += c;
      }
      // Only the accumulated cost is charged. The level event still fires when nothing was
      // affordable and cost is zero.
      subMoney(cost);
      currentPet.RefreshEquipmentLevel(currentPetEquipment, lv);
      if (OnPetEquipmentLevelChanged != null)
        OnPetEquipmentLevelChanged(petUID, currentPetEquipment, EquipmentLVRefreshType.OneKeyStrengthen);

    }

    public void UpgradePetEquipmentQuality(string petUID, string equipmentUID)
    {
      var currentPet = GetPetByUID(petUID);
      var currentPetEquipment = currentPet.GetEquipmentByUID(equipmentUID);
      int currentQualityLv = currentPetEquipment.QualityLv;
      // Both the money and the materials are looked up by current quality, the pet's fighting mode
      // and the equipment type.
      int cost = EquipmentCore.Instance.GetMoneyCostForPetEquipmentUpgrade(currentQualityLv, currentPet.FightingMode, currentPetEquipment.Type);
      var mats = EquipmentCore.Instance.GetRequiredMatForPetEquipmentUpgrade(currentQualityLv, currentPet.FightingMode, currentPetEquipment.Type);
      subMoney(cost);
      foreach (int id in mats.Keys)
        SubItem(id, mats[id]);
      // The upgrade replaces the equipment's ID with the one for the next quality level, keeping
      // role, template and type.
      int newID = EquipmentCore.Instance.GetEquipmentIDFromQualityLv(currentPetEquipment.RoleRequire, currentPetEquipment.TemplateID, currentPetEquipment.Type, currentQualityLv + 1);
      RefreshPetEquipmentID(petUID, currentPetEquipment.Type, newID);
      if (OnEquipMatsChanged != null)
        OnEquipMatsChanged();
    }

    public void RefreshPetSkill(string petUID, int skillID, int level)
    {
      var currentPet = GetPetByUID(petUID);
      // An unknown UID is ignored.
      if (currentPet == null) return;
      currentPet.RefreshSkill(skillID, level);
    }

    /// <summary>
    /// 宠物的信息发送完毕, 一个宠物的信息是分多次发送的, 这个用来标记发送完毕
    /// </summary>
    public void PetInfoSendCompleted(string petUID)
    {
      var currentPet = GetPetByUID(petUID);
      if (currentPet == null) return;
      currentPet.SetLoadCompleted();
    }

    public void DoUpgradePetSkillSuccess(string petUID, int skillId)
    {
      var pet = GetPetByUID(petUID);
      if (pet == null)
        return;
      // The event is raised only for a known pet; skillId is not used.
      if (OnPetUniqueSkillUpgraded != null)
        OnPetUniqueSkillUpgraded();
    }

    public void PetInstallHallowPowerItem(string UID, int pos)
    {
      var pet = GetPetByUID(UID);
      if (pet == null)
        return;
      // The install or upgrade on the pet runs before its event, so listeners see the new state.
      pet.InstallHallowPowerItem(pos);
      if (OnPetHallowPowerItemInstalled != null)
        OnPetHallowPowerItemInstalled();
    }
    public void PetUpgradeHallowPowerLv(string UID)
    {
      var pet = GetPetByUID(UID);
      if (pet == null)
        return;
      pet.UpgradeHallowPowerLv();
      if (OnPetHallowPowerLvUpgraded != null)
        OnPetHallowPowerLvUpgraded();
    }

    /// <summary>
    /// 是否拥有ID对应的宠物
    /// </summary>
    public bool HasPet(int ID)
    {
      return GetPetByID(ID) != null;
    }

    public Config.Monster[] GetUnconjuredPets()
    {
      List<Config.Monster> result = new List<Config.Monster>();
      // The result keeps only conjurable monsters that no owned pet shares an ID with.
      Config.Monster[] monsters = MonsterCore.Instance.GetConjureableMonsters();
      foreach (var m in monsters)
      {
        if (HasPet(m.ID))
          continue;
        result.Add(m);
      }
      return result.ToArray();
    }

    public Pet GetPetByUID(string UID)
    {
      // The UID comparison is exact string equality; duplicates resolve to the first pet in the
      // collection.
      foreach (Pet pet in this.pets)
      {
        if (pet.UID == UID)
        {
          return pet;
        }
      }
      return null;
    }

    public Pet GetPetByID(int ID)
    {
      foreach (Pet pet in this.pets)
      {
        if (pet.ID == ID)
        {
          return pet;
        }
      }
      return null;
    }

    #endregion

    #region upgradable & free conjure

    public Pet GetUpgradablePet()
    {
      foreach (var p in pets)
      {
        if (p.CanUpgradeStarLevel())
        {
          return p;
        }
      }
      return null;
    }

    public bool HasUpgradablePet()
    {
      return GetUpgradablePet() != null;
    }

    public bool HasCanConjurePet()
    {
      Config.Monster[] monsters = GetUnconjuredPets();
      foreach (var m in monsters)
      {
        if (CanConjurePet(m.ID))
        {
          return true;
        }
      }
      return false;
    }

    public bool CanConjurePet(int id)
    {
      int soulOfHeroItemId = ItemCore.Instance.GetSoulOfHeroItemID(id);
      // Without any of the hero's soul item the pet cannot be conjured. Otherwise the held count
      // must reach the synthesis cost.
      if (!Items.ContainsKey(soulOfHeroItemId))
        return false;
      int cost = PetCore.Instance.GetCostForSyethesizingHero(id);
      if (Items[soulOfHeroItemId] >= cost)
        return true;
      return false;
    }

    #endregion

    #region Pet equipment upgrade type

    private void handleOnPetEquipmentUpgradeTypeChanged(Pet currentPet)
    {
      // PetEquipmentUpgradeType ranks UpgradeQuality above Strengthen above None across all pets.
      // A pet that already matches the combined value returns early without raising the change
      // event.
      if (currentPet.EquipmentUpgradeType == PetEquipmentUpgradeType)
        return;
      // UpgradeQuality is the top rank, so one pet reaching it settles the combined value without
      // a rescan.
      if (currentPet.EquipmentUpgradeType == EquipmentUpgradeType.UpgradeQuality)
      {
        PetEquipmentUpgradeType = EquipmentUpgradeType.UpgradeQuality;
        if (onPetsEquipmentUpgradeTypeChanged != null)
          onPetsEquipmentUpgradeTypeChanged();
        return;
      }
      // Any other change may lower the combined value, so every pet is checked again.
      refreshPetsEquipmentUpgradeType();
    }

    private void refreshPetsEquipmentUpgradeType()
    {
      // The scan starts from None, stops at the first UpgradeQuality pet, and otherwise settles on
      // Strengthen if any pet has it.
      PetEquipmentUpgradeType = EquipmentUpgradeType.None;
      foreach (var pet in pets)
      {
        if (pet.EquipmentUpgradeType == EquipmentUpgradeType.UpgradeQuality)
        {
          PetEquipmentUpgradeType = EquipmentUpgradeType.UpgradeQuality;
          break;
        }
        else if (PetEquipmentUpgradeType != EquipmentUpgradeType.Strengthen &&
          pet.EquipmentUpgradeType == EquipmentUpgradeType.Strengthen)
          PetEquipmentUpgradeType = EquipmentUpgradeType.Strengthen;
      }
      if (onPetsEquipmentUpgradeTypeChanged != null)
        onPetsEquipmentUpgradeTypeChanged();
    }

    #endregion

    #region 不负使命标识

    /// <summary>
    /// 是否可以提升宠物信仰
    /// </summary>
    private bool canUpgradePetDivinityAgain()
    {
      foreach (Pet pet in pets)
      {
        // A pet qualifies only if it is below the max divinity, its next rank is within its star
        // level, and the faith covers its single next cost. The first qualifying pet ends the
        // scan.
        if (pet.Divinity >= DivinityCore.Instance.MaxDivinityLevel)
          continue;
        int rank = Formulas.CalcDivinityRank(pet.Divinity + 1);
        if (rank > pet.StarLevel)
          continue;
        int cost = Formulas.CalcDivinityUpgradeCost(pet.Divinity);
        if (this.StrengthOfFaith < cost)
          continue;
        return true;
      }
      return false;
    }

    #endregion

    /// <summary>
    /// 角色是否有宠物可提升
    /// </summary>
    private void refreshHasPetUpgradedOrConjured()
    {
      // The checks run from pet upgrades to conjuring, the character's own star level, then pet
      // skills. The first success sets the flag.
      if (HasUpgradablePet())
      {
        CanUpgradedOrConjured = true;
        return;
      }
      if (HasCanConjurePet())
      {
        CanUpgradedOrConjured = true;
        return;
      }
      if (CanUpgradeStarLevel())
      {
        CanUpgradedOrConjured = true;
        return;
      }
      foreach (Pet pet in pets)
      {
        if (pet.CanUpgradeSkill)
        {
          CanUpgradedOrConjured = true;
          return;
        }
      }
      // If nothing else qualifies, the flag falls back to the character's own skill upgrade state.
      CanUpgradedOrConjured = CanUpgradeSkill;
    }

    [PartialRegisterEvent]
    private void registerPetEventHandlers()
    {
      // Each of these changes can alter upgrade or conjure eligibility, so the whole check is
      // rerun.
      OnMaxMissionChanged += () => {
        refreshHasPetUpgradedOrConjured();
      };
      OnPetIncreased += (id) => {
        refreshHasPetUpgradedOrConjured();
      };
      OnPetDecreased += (id) => {
        refreshHasPetUpgradedOrConjured();
      };
      OnDemonSoulChanged += () => {
        refreshHasPetUpgradedOrConjured();
      };
      OnPetStarLevelChanged += (id) => {
        refreshHasPetUpgradedOrConjured();
      };
      OnItemChanged += () => {
        refreshHasPetUpgradedOrConjured();
      };
      OnStarLevelChanged += () => {
        refreshHasPetUpgradedOrConjured();
      };
      OnPetUniqueSkillUpgraded += () => {
        refreshHasPetUpgradedOrConjured();
      };
      OnSkillUpgraded += () => {
        refreshHasPetUpgradedOrConjured();
      };
      OnLevelChanged += (info) => {
        refreshHasPetUpgradedOrConjured();
      };
    }

    /// <summary>
    /// 圣力相关，改变后判断可否装备新物品
    /// </summary>
    private void handleOnPetHallowPowerChanged()
    {
      refreshCanInstallItem();
    }
  }
}
