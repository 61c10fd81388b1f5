/*
 * Draws one portrait card for a hero, pet, titan unit, PVP unit, monster or goddess. Each public
 * entry point fills a fresh PortraitItemInfo from its own source, such as the current character, a
 * surface value, titan or PVP data, a config monster or a goddess id. Most of them then pass it to
 * RedrawPortraitItem, which sets sprites, stars and colour and toggles every child of the card.
 * The two get methods return the filled info without drawing it. The tooltipDesc field is the only
 * state kept between calls: some draws set it, enable and disable clear it, and the press handler
 * reads it.
 */
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class GUIPortraitItem : MonoBehaviour
    {
        /// <summary>
        /// Holds the tooltip text for the last draw that set one. An empty string means a press
        /// shows nothing. The pet and monster draws that assign it replace the whole value, and no
        /// other method appends to it.
        /// </summary>
        private string tooltipDesc;

        /// <summary>
        /// Clearing on both enable and disable means text set before the card was switched off does
        /// not reappear after it is switched on again. This holds until one of the tooltip-setting
        /// draws runs again.
        /// </summary>
        void OnEnable()
        {
            tooltipDesc = string.Empty;
        }

        void OnDisable()
        {
            tooltipDesc = string.Empty;
        }

        /// <summary>
        /// Every child named here must be present in the GameObjectRef. A missing key or component
        /// fails before any part of the card is drawn.
        /// </summary>
        public void RedrawPortraitItem(PortraitItemInfo portraitInfo)
        {
            GameObjectRef or = GetComponent<GameObjectRef>();
            GameObject goBattling = or["Battling"];
            GameObject goSelected = or["Selected"];
            GameObject goStarLevels = or["StarLevels"];
            GameObject goTips = or["Upgrade_Tips"];
            GameObject goConjure = or["Conjure"];
            GameObject goCanBattle = or["CanBattle"];
            GameObject goEnergy = or["Energy"];
            GameObject goHP = or["HP"];
            UISprite spriteQuality = or["Sprite_Portrait_Quality"].GetComponent<UISprite>();
            UISprite spriteConjure = or["Sprite_Portrait_Conjure"].GetComponent<UISprite>();
            UISprite spriteMode = or["Sprite_FightingMode"].GetComponent<UISprite>();
            UISprite spritePortrait = or["Sprite_Portrait"].GetComponent<UISprite>();
            UISprite spritePortraitGrey = or["Sprite_Portrait_Grey"].GetComponent<UISprite>();
            StarDisplayer starD = or["Stars"].GetComponent<StarDisplayer>();
            // The rage displayer is looked up on every redraw but used only inside the
            // IsEnergyDisplay branch below.
            RageDisplayer energyD = goEnergy.GetComponent<RageDisplayer>();

            // Update Sprite Name
            spritePortrait.spriteName = portraitInfo.StrPortrait;
            // Each sprite name change is followed by MakePixelPerfect. This resizes the widget to
            // the new sprite, so a portrait of another size does not keep the old dimensions.
            spritePortrait.MakePixelPerfect();

            // The grey layer and the conjure layer get the same portrait name as the bright one.
            // The visibility flags further down then decide which of these layers appear.
            spritePortraitGrey.spriteName = portraitInfo.StrPortrait;
            spritePortraitGrey.MakePixelPerfect();

            spriteConjure.spriteName = portraitInfo.StrPortrait;
            spriteConjure.MakePixelPerfect();

            spriteMode.spriteName = portraitInfo.StrFightingMode;
            spriteMode.MakePixelPerfect();

            // The star count is pushed to the Stars displayer whatever IsStarDisplay says. Hiding
            // is done through the separate StarLevels object below, so goddess cards still pass a
            // StarLevel of 1 here.
            starD.SetStarNumber(portraitInfo.StarLevel);
            // The quality frame and the fighting mode icon share one colour, chosen from the
            // hallow power level.
            int color2Index = Utils.GetColorIndexByHallowPower(portraitInfo.HallowPowerLv);
            // The colour index comes only from HallowPowerLv. Two cards with the same hallow power
            // level therefore get the same frame and mode colour, whatever their star level.
            Color color2 = GlobalColorInfo.Instance.GetColorByIndex(color2Index);

            spriteMode.color = color2;
            spriteQuality.color = color2;

            // display
            spritePortrait.gameObject.SetActive(portraitInfo.IsLightPortraitDisplay);
            // The bright and grey flags are applied independently. The builders in this class set
            // at most one of them to true.
            spritePortraitGrey.gameObject.SetActive(portraitInfo.IsGreyPortraitDisplay);
            goConjure.SetActive(portraitInfo.IsConjureDisplay);
            goStarLevels.SetActive(portraitInfo.IsStarDisplay);
            goSelected.SetActive(portraitInfo.IsSelectedDisplay);
            goTips.SetActive(portraitInfo.IsUpgradeTipsDisplay);
            goBattling.SetActive(portraitInfo.IsBattlingDisplay);
            goCanBattle.SetActive(portraitInfo.IsCanBattleDisplay);
            goEnergy.SetActive(portraitInfo.IsEnergyDisplay);
            // The rage bar is only filled while energy is shown, so a Rage of -1 never reaches the
            // displayer.
            if (portraitInfo.IsEnergyDisplay)
            {
                // Every builder that can turn energy on also sets MaxRage from the common config
                // InitialMaxRage. The bar's maximum is therefore that shared value, and only Rage
                // differs between units.
                energyD.Display(portraitInfo.MaxRage, portraitInfo.Rage, false);
            }

            goHP.SetActive(portraitInfo.IsHPDisplay);
            // The HP bar is updated only when it is visible, and HpPercent is used as the slider
            // value directly, in the range 0 to 1.
            if (portraitInfo.IsHPDisplay)
            {
                // The HP object carries its own GameObjectRef. The slider is found under the key
                // Energy_Progress, so that child name must exist inside the HP object even though
                // the bar shows HP.
                GameObjectRef goHP_Progress = goHP.GetComponent<GameObjectRef>();
                UISlider hpProgerss = goHP_Progress["Energy_Progress"].GetComponent<UISlider>();
                hpProgerss.value = portraitInfo.HpPercent;
            }
        }


        /// <summary>
        /// Builds the card data without drawing it. Rage and HpPercent are set to -1 to mark them
        /// as unused, since energy and HP stay hidden.
        /// </summary>
        public PortraitItemInfo getCharacterDefaultPortraitInfo(bool isSelected, bool isUpgradeTipsDisplay)
        {
            // CurrentCharacter is used without a null check, so a character must be loaded. The
            // result has the same layout as RedrawCharacterPortraitItem with its default
            // arguments, and a caller may change flags before passing it to RedrawPortraitItem.
            Character currCharacter = GameWorld.Instance.CurrentCharacter;

            PortraitItemInfo portraitInfo = new PortraitItemInfo();
           
            portraitInfo.StrPortrait = Utils.GetCharacterPortraitName(currCharacter.Role);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(currCharacter.FightingMode);
            portraitInfo.StarLevel = currCharacter.StarLevel;
            portraitInfo.HallowPowerLv = currCharacter.HallowPowerLv;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            portraitInfo.IsEnergyDisplay = false;
            portraitInfo.IsHPDisplay = false;
            portraitInfo.MaxRage = ConfigCore.Instance.CommonConfig.InitialMaxRage;
            portraitInfo.Rage = -1;
            portraitInfo.HpPercent = -1;
            return portraitInfo;
        }

        /// <summary>
        /// Draws the current character unselected, with no upgrade tips and no can-battle mark. Its
        /// rage and HP stay at -1, which hides both bars.
        /// </summary>
        public void RedrawCharacterPortraitItem()
        {
            RedrawCharacterPortraitItem(false, false);
        }

        // in Guild RoundCombat,using PortraitItemInfo, new interface 
        public void RedrawCharacterPortraitItem(bool isSelected, bool isUpgradeTipsDisplay, bool isCanBattleDisplay = false, int rage = -1, float hpPercent = -1f)
        {
            // The character is read at call time, so the card reflects whatever GameWorld holds as
            // current when the redraw runs.
            Character currCharacter = GameWorld.Instance.CurrentCharacter;

            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetCharacterPortraitName(currCharacter.Role);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(currCharacter.FightingMode);
            portraitInfo.StarLevel = currCharacter.StarLevel;
            portraitInfo.HallowPowerLv = currCharacter.HallowPowerLv;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = isCanBattleDisplay;
            // A negative rage or HP value hides that bar, so the default of -1 leaves both hidden.
            portraitInfo.IsEnergyDisplay = (rage >= 0) ? true : false;
            // The tests use >= 0, so zero is shown rather than hidden. For example, rage 0 gives
            // an empty rage bar, and hpPercent 0 gives an HP slider at 0.
            portraitInfo.IsHPDisplay = (hpPercent >= 0) ? true : false;
            portraitInfo.MaxRage = ConfigCore.Instance.CommonConfig.InitialMaxRage;
            portraitInfo.Rage = rage;
            portraitInfo.HpPercent = hpPercent;
            RedrawPortraitItem(portraitInfo);
        }

        //in GuildMailBox, using  get new view showing user role without actually loading user data 
        // user surface is from ManualMessage object
        public void RedrawCharacterPortraitItem(uint surface, int starLevel, int hallowPowerLevel, bool isSelected, bool isUpgradeTipsDisplay, bool isCanBattleDisplay = false, int rage = -1, float hpPercent = -1f)
        {
            // Star level and hallow power come straight from the arguments. Nothing about them is
            // checked, so the caller's values go to the star displayer and the colour lookup
            // unchanged.
            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            // Role and fighting mode come only from the surface value, so no character data has to
            // be loaded.
            RoleType role = Character.GetRoleBySurface(surface);
            // The fighting mode depends only on the role decoded from the surface. Two surfaces
            // that map to the same role give the same mode icon.
            FightingMode fightingMode = RoleCore.Instance.GetFightingModeByRoleType(role);

            portraitInfo.StrPortrait = Utils.GetCharacterPortraitName(role);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(fightingMode);
            portraitInfo.StarLevel = starLevel;
            portraitInfo.HallowPowerLv = hallowPowerLevel;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = isCanBattleDisplay;
            // Energy and HP use the same >= 0 rule as the current-character overload.
            portraitInfo.IsEnergyDisplay = (rage >= 0) ? true : false;
            portraitInfo.IsHPDisplay = (hpPercent >= 0) ? true : false;
            portraitInfo.MaxRage = ConfigCore.Instance.CommonConfig.InitialMaxRage;
            portraitInfo.Rage = rage;
            portraitInfo.HpPercent = hpPercent;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// A titan hero always shows both bars. Rage comes from GetInitRage and HP comes from the
        /// consume data, so TitanConsume must not be null.
        /// </summary>
        public void RedrawTitanCharacterPortraitItem(TitanCharacter titanCharacter)
        {
            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetCharacterPortraitName(titanCharacter.Role);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(titanCharacter.FightingMode);
            portraitInfo.StarLevel = titanCharacter.StarLevel;
            portraitInfo.HallowPowerLv = titanCharacter.HallowPowerLv;
            portraitInfo.MaxRage = ConfigCore.Instance.CommonConfig.InitialMaxRage;
            portraitInfo.Rage = titanCharacter.GetInitRage();
            // Shows remaining HP as a fraction. For example, TotalHp 1000 with LostHp 250 gives
            // 0.75. A TotalHp of 0 would divide by zero.
            portraitInfo.HpPercent = (float) (titanCharacter.TotalHp - titanCharacter.TitanConsume.LostHp) / titanCharacter.TotalHp;
            // Selection, upgrade tips, battling and can-battle are all off. A titan hero card only
            // reports state through its bars.
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = false;
            portraitInfo.IsUpgradeTipsDisplay = false;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            portraitInfo.IsEnergyDisplay = true;
            portraitInfo.IsHPDisplay = true;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// IsHPDisplay, MaxRage, Rage and HpPercent are not set here, so the HP bar follows
        /// PortraitItemInfo's default value.
        /// </summary>
        public void RedrawPVPCharacterPortraitItem(PVPCharacter pvpCharacter)
        {
            // A null PVP character returns before anything is drawn, so the card keeps whatever it
            // showed from the previous draw.
            if (pvpCharacter == null)
            {
                return;
            }

            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetCharacterPortraitName(pvpCharacter.Role);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(pvpCharacter.FightingMode);
            portraitInfo.StarLevel = pvpCharacter.StarLevel;
            portraitInfo.HallowPowerLv = pvpCharacter.HallowPowerLv;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = false;
            portraitInfo.IsUpgradeTipsDisplay = false;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            // Energy is hidden explicitly, so the MaxRage and Rage defaults in PortraitItemInfo
            // are never read for this card.
            portraitInfo.IsEnergyDisplay = false;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// Pets use the monster portrait table keyed by pet.ID. The pet is dereferenced without a
        /// null check. Rage and HpPercent are -1 and both bars are off, as in the character
        /// version.
        /// </summary>
        public PortraitItemInfo getPetDefaultPortraitInfo(Client.Pet pet, bool isSelected, bool isUpgradeTipsDisplay)
        {
            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetMonsterPortraitName(pet.ID);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(pet.FightingMode);
            portraitInfo.StarLevel = pet.StarLevel;
            portraitInfo.HallowPowerLv = pet.HallowPowerLv;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            portraitInfo.IsEnergyDisplay = false;
            portraitInfo.IsHPDisplay = false;
            portraitInfo.MaxRage = ConfigCore.Instance.CommonConfig.InitialMaxRage;
            portraitInfo.Rage = -1;
            portraitInfo.HpPercent = -1;
            return portraitInfo;
        }

        /// <summary>
        /// Draws the pet unselected, with no tips, no can-battle mark and both bars hidden by the
        /// -1 defaults.
        /// </summary>
        public void RedrawPetPortraitItem(Client.Pet pet)
        {
            RedrawPetPortraitItem(pet, false, false);
        }

        // in Guild RoundCombat,using PortraitItemInfo, new interface 
        public void RedrawPetPortraitItem(Client.Pet pet, bool isSelected, bool isUpgradeTipsDisplay, bool isCanBattleDisplay = false, int rage = -1, float hpPercent = -1f)
        {
            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetMonsterPortraitName(pet.ID);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(pet.FightingMode);
            portraitInfo.StarLevel = pet.StarLevel;
            portraitInfo.HallowPowerLv = pet.HallowPowerLv;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = isCanBattleDisplay;
            // The same >= 0 rule applies: rage 0 or hpPercent 0 shows its bar, and any negative
            // value hides it.
            portraitInfo.IsEnergyDisplay = (rage >= 0) ? true : false;
            portraitInfo.IsHPDisplay = (hpPercent >= 0) ? true : false;
            portraitInfo.MaxRage = ConfigCore.Instance.CommonConfig.InitialMaxRage;
            portraitInfo.Rage = rage;
            portraitInfo.HpPercent = hpPercent;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// titanPet is dereferenced without a null check, unlike the PVP draws. Its TitanConsume is
        /// also read for the HP fraction.
        /// </summary>
        public void RedrawTitanPetPortraitItem(TitanPet titanPet)
        {
            // Only titan, PVP and monster cards set a tooltip. The other draw methods keep any
            // text set earlier until the item is disabled.
            tooltipDesc = Utils.GenerateMonsterTooltipDesc(titanPet.ID, titanPet.Name, titanPet.Level, false);

            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetMonsterPortraitName(titanPet.ID);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(titanPet.FightingMode);
            portraitInfo.StarLevel = titanPet.StarLevel;
            portraitInfo.HallowPowerLv = titanPet.HallowPowerLv;
            portraitInfo.MaxRage = ConfigCore.Instance.CommonConfig.InitialMaxRage;
            portraitInfo.Rage = titanPet.GetInitRage();
            // Uses the same remaining-HP fraction as the titan hero, so TitanConsume must be
            // present.
            portraitInfo.HpPercent = (float)(titanPet.TotalHp - titanPet.TitanConsume.LostHp) / titanPet.TotalHp;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = false;
            portraitInfo.IsUpgradeTipsDisplay = false;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            portraitInfo.IsEnergyDisplay = true;
            portraitInfo.IsHPDisplay = true;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// The null check comes before the tooltip assignment. A null pet therefore leaves both the
        /// old tooltip and the old card in place.
        /// </summary>
        public void RedrawPVPPetPortraitItem(PVPPet pvpPet)
        {
            if (pvpPet == null)
            {
                return;
            }

            tooltipDesc = Utils.GenerateMonsterTooltipDesc(pvpPet.ID, pvpPet.Name, pvpPet.Level, false);
            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetMonsterPortraitName(pvpPet.ID);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(pvpPet.FightingMode);
            portraitInfo.StarLevel = pvpPet.StarLevel;
            portraitInfo.HallowPowerLv = pvpPet.HallowPowerLv;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = false;
            portraitInfo.IsUpgradeTipsDisplay = false;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            // HP visibility is not set here, so it follows PortraitItemInfo's default, as in
            // RedrawPVPCharacterPortraitItem.
            portraitInfo.IsEnergyDisplay = false;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// An unconjured pet is shown grey, with its initial star level and hallow power level
        /// fixed at 1.
        /// </summary>
        public void RedrawUnconjuredPetPortraitItem(Config.Monster unconjuredPet, bool isConjureDisplay, bool isSelected, bool isUpgradeTipsDisplay)
        {
            // The source is config monster data, not an owned pet, and this draw does not touch
            // the tooltip. The conjure overlay is shown only when the caller asks for it.
            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetMonsterPortraitName(unconjuredPet.ID);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(unconjuredPet.FightingMode);
            portraitInfo.StarLevel = unconjuredPet.InitStarLevel;
            // With hallow power fixed at 1, every unconjured pet gets the frame colour that
            // GetColorIndexByHallowPower returns for level 1.
            portraitInfo.HallowPowerLv = 1;
            portraitInfo.IsLightPortraitDisplay = false;
            portraitInfo.IsGreyPortraitDisplay = true;
            portraitInfo.IsConjureDisplay = isConjureDisplay;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            portraitInfo.IsEnergyDisplay = false;
            portraitInfo.IsHPDisplay = false;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// Draws the monster unselected and without upgrade tips, and still sets its tooltip.
        /// </summary>
        public void RedrawMonsterPortraitItem(Client.Monster monster)
        {
            RedrawMonsterPortraitItem(monster, false, false);
        }

        public void RedrawMonsterPortraitItem(Client.Monster monster, bool isSelected, bool isUpgradeTipsDisplay)
        {
            // This overload builds the tooltip from the whole monster object. The titan and PVP
            // pet draws build it from separate id, name and level values.
            tooltipDesc = Utils.GenerateMonsterTooltipDesc(monster);

            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetMonsterPortraitName(monster.ID);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(monster.FightingMode);
            portraitInfo.StarLevel = monster.StarLevel;
            // Monsters have no stored hallow power, so it is calculated from their level.
            portraitInfo.HallowPowerLv = Formulas.CalcMonsterHallowPowerLv(monster.Level);
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = true;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            portraitInfo.IsEnergyDisplay = false;
            portraitInfo.IsHPDisplay = false;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// Calls the full overload with tips and can-battle off and hallowPowerLv left at -1, so
        /// the owned or unowned level is kept.
        /// </summary>
        public void RedrawGoddessPortraitItem(int goddessId, bool isConjureDisplay, bool isSelected)
        {
            RedrawGoddessPortraitItem(goddessId, isConjureDisplay, isSelected, false, false);
        }

        // in Guild RoundCombat,using PortraitItemInfo, new interface 
        public void RedrawGoddessPortraitItem(int goddessId, bool isConjureDisplay, bool isSelected, bool isUpgradeTipsDisplay, bool isCanBattleDisplay, int hallowPowerLv = -1)
        {
            // Ownership is checked against the current character, so a character must be loaded
            // before any goddess card is drawn.
            Character currCharacter = GameWorld.Instance.CurrentCharacter;
            bool isOwnGoddess = currCharacter.HasGoddess(goddessId);

            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetGoddessPortraitName(goddessId);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(FightingMode.Goddess);
            // StarLevel 1 is still sent to the star displayer, but IsStarDisplay is false below,
            // so no stars appear.
            portraitInfo.StarLevel = 1;
            // Goddesses the player does not own fall back to level 1. A hallowPowerLv argument
            // other than -1 then overrides either value.
            portraitInfo.HallowPowerLv = (isOwnGoddess) ? currCharacter.GetGoddessByID(goddessId).QualityLv : 1;
            // For example, an owned goddess with QualityLv 5 and hallowPowerLv -1 keeps 5. An
            // unowned one called with hallowPowerLv 3 gets 3 instead of 1.
            portraitInfo.HallowPowerLv = (hallowPowerLv == -1)? portraitInfo.HallowPowerLv : hallowPowerLv;

            // An owned goddess shows the bright portrait and an unowned one shows the grey one,
            // never both at once.
            portraitInfo.IsLightPortraitDisplay = isOwnGoddess;
            portraitInfo.IsGreyPortraitDisplay = !isOwnGoddess;
            portraitInfo.IsConjureDisplay = isConjureDisplay;
            portraitInfo.IsStarDisplay = false;
            portraitInfo.IsSelectedDisplay = isSelected;
            portraitInfo.IsUpgradeTipsDisplay = isUpgradeTipsDisplay;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = isCanBattleDisplay;
            portraitInfo.IsEnergyDisplay = false;
            portraitInfo.IsHPDisplay = false;
            RedrawPortraitItem(portraitInfo);
        }

        public void RedrawPVPGoddessPortraitItem(PVPGoddess goddess)
        {
            // A null goddess returns before drawing, so the previous card contents stay on screen.
            if (goddess == null)
            {
                return;
            }

            PortraitItemInfo portraitInfo = new PortraitItemInfo();
            portraitInfo.StrPortrait = Utils.GetGoddessPortraitName(goddess.ID);
            portraitInfo.StrFightingMode = Utils.GetFightingModeSpriteName(FightingMode.Goddess);
            portraitInfo.StarLevel = 1;
            // QualityLv serves as the hallow power level, the same way as for an owned goddess in
            // RedrawGoddessPortraitItem, so both cards colour their frames alike.
            portraitInfo.HallowPowerLv = goddess.QualityLv;
            portraitInfo.IsLightPortraitDisplay = true;
            portraitInfo.IsGreyPortraitDisplay = false;
            portraitInfo.IsConjureDisplay = false;
            portraitInfo.IsStarDisplay = false;
            // The PVP goddess card is always drawn as selected.
            portraitInfo.IsSelectedDisplay = true;
            portraitInfo.IsUpgradeTipsDisplay = false;
            portraitInfo.IsBattlingDisplay = false;
            portraitInfo.IsCanBattleDisplay = false;
            portraitInfo.IsEnergyDisplay = false;
            portraitInfo.IsHPDisplay = false;
            RedrawPortraitItem(portraitInfo);
        }

        /// <summary>
        /// A press shows a tooltip only when one was set by the last draw, and a release always
        /// clears it.
        /// </summary>
        void onPressItem(GameObject sender)
        {
            // The tooltip is anchored to this card's own GameObject. A card whose last
            // tooltip-setting draw never ran, or was cleared by enable or disable, shows nothing.
            if (!string.IsNullOrEmpty(tooltipDesc))
            {
                UITooltipEx.ShowText(tooltipDesc, null, this.gameObject);
            }
        }

        void onReleaseItem(GameObject sender)
        {
            // Release passes empty text and no target, whatever the press did. A release without a
            // matching shown tooltip is therefore harmless.
            UITooltipEx.ShowText(string.Empty, null, null);
        }

    }
}
