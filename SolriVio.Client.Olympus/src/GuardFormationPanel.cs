/*
 * Specializes the shared formation panel for setting up a guard team. After the base redraw it
 * hides the opponent grid and relabels the begin label as a confirm action, and the button handler
 * calls confirmFormation. Goddess aura effects are drawn only in the one-sided attacker slot. Pets
 * the displayer reports as unusable get a grayed status text marking them as guarding.
 */
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
  public class GuardFormationPanel : BaseFormationPanel
  {
    private GameObject goGoddessSkill;
    private GameObject goGoddessSkillOneSide;
    private GameObject goGoddessSkillOneSideAttacker;
    private GameObject goOpponentGrid;
    private UILabel labelWordBegin;

    public GuardFormationPanel()
      : base()
    { }

    /// <summary>
    /// The references are filled before base.Awake runs, because redraw and redrawAuraSkillEffects
    /// here use them.
    /// </summary>
    protected void Awake()
    {
      GameObjectRef goRef = this.GetComponent<GameObjectRef>();
      goOpponentGrid = goRef["MonsterGrid"];
      goGoddessSkill = goRef["GoddessSkill"];
      goGoddessSkillOneSide = goRef["GoddessSkill_OneSide"];
      goGoddessSkillOneSideAttacker = goRef["GoddessSkill_OneSide_Attacker"];
      labelWordBegin = goRef["Label_Word_Begin"].GetComponent<UILabel>();
      
      base.Awake();
    }
    
    protected override void redraw()
    {
      base.redraw();
      redrawGuard();
    }
    
    protected override void redrawAuraSkillEffects()
    {
      goGoddessSkillOneSide.SetActive(true);
      goGoddessSkill.SetActive(false);
      
      // With no goddess in the formation, the effects are drawn inactive with zeroed level, skill
      // and attack values.
      Goddess goddess = formationDisplayer.GoddessInFormation;
      bool active = goddess != null;
      if (active)
      {
        redrawGoddessAuraSkillEffects(goGoddessSkillOneSideAttacker, active, goddess.AuraSkillLevel,
          goddess.AuraSkill, goddess.AttackType, goddess.Attack);
      }
      else
      { redrawGoddessAuraSkillEffects(goGoddessSkillOneSideAttacker, active, 0, 0, AttackType.PhysicalAttack, 0); }
    }
    
    protected override void redrawPetPortraitItemStatus(Pet pet)
    {
      base.redrawPetPortraitItemStatus(pet);
      // The assert expects the base call to have created a status portrait for this pet; it is
      // then forced visible and its text replaced, using NGUI color markup.
      if (formationDisplayer.IsPetUnuseable(pet))
      {
        OlympusDebug.Assert(pet2PortraitStatus.ContainsKey(pet));
        GameObject goPortrait = pet2PortraitStatus[pet];
        goPortrait.SetActive(true);
        
        UILabel label = goPortrait.GetComponent<UILabel>();
        label.text = "[808080]守卫中[-]";
      }
    }
    
    private void onClickStartCombatButton()
    {
      confirmFormation();
    }
    
    private void redrawGuard()
    {
      goOpponentGrid.SetActive(false);
      labelWordBegin.text = "确认";
    }
  }
}
