/*
 * Drives the modal honor panel: it shows the honor info of a browsed level beside the level after
 * it, the character's current rank, stars and progress toward the next upgrade, and it sends the
 * upgrade request. Awake clones the current-level info block to build the next-level block and
 * maps the seven color template labels by index. Init clamps the browsed level, redraws and
 * subscribes to the character's honor level change, which Dispose undoes. The arrows move the
 * browsed level, and every change ends in redraw. Each label is styled by copying a UILabel and
 * TweenColor from the template chosen for its level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
  [
  ShowCharacter,
  ShowCharacterName,
  ShowOtherCharacters,
  ]
  public class HonorPanelGUIBehaviour : ModalGUIBehaviour
  {
    /// <summary>
    /// currentHonorInfos shows currentHonorLv; nextHonorInfos, a runtime copy built in Awake, shows
    /// currentHonorLv + 1.
    /// </summary>
    private GameObject currentHonorInfos;
    private GameObject nextHonorInfos;

    // Honor's color templates
    private GameObject labelLevelColor0;
    private GameObject labelLevelColor1;
    private GameObject labelLevelColor2;
    private GameObject labelLevelColor3;
    private GameObject labelLevelColor4;
    private GameObject labelLevelColor5;
    private GameObject labelLevelColor6;
      
    private GameObject labelHonorLv;
    private UILabel labelProgressEnough;
    private UILabel labelProgressNotEnough;
    private UISlider sliderProgress;
    private StarDisplayer sdHonorStar;
    
    /// <summary>
    /// This is the level being browsed, not the character's real honor level; Init, the right arrow
    /// and the level-change handler keep it at most MaxHonorLevel - 1 so the next block stays in
    /// range.
    /// </summary>
    private int currentHonorLv;
    /// <summary>
    /// Key 0 is the template for levels more than one above the character's; keys 1 to 6 cover
    /// bands of ten levels, chosen in getHonorColorTemplate.
    /// </summary>
    private Dictionary<int, GameObject> honorLv2ColorTemplates;

    public HonorPanelGUIBehaviour()
      : base()
    { }

    public void Awake()
    {
      GameObjectRef goRef = this.GetComponent<GameObjectRef>();
      currentHonorInfos = goRef["Infos"];
      
      labelHonorLv = goRef["Label_Level"];
      labelProgressEnough = goRef["Label_Honor_Enough"].GetComponent<UILabel>();
      labelProgressNotEnough = goRef["Label_Honor_NotEnough"].GetComponent<UILabel>();
      sliderProgress = goRef["BarAnim"].GetComponent<UISlider>();
      sdHonorStar = goRef["Honor_Star"].GetComponent<StarDisplayer>();

      // create nextHonorInfos object
      GameObject goNextLevelRoot = goRef["NextLevelRoot"];
      // Assigning transform.parent keeps the clone's world placement, so its local position and
      // scale are set afterwards to match the original's within the new root.
      nextHonorInfos = UnityEngine.Object.Instantiate(currentHonorInfos) as GameObject;
      nextHonorInfos.transform.parent = goNextLevelRoot.transform;
      nextHonorInfos.transform.localPosition = currentHonorInfos.transform.localPosition;
      nextHonorInfos.transform.localScale = currentHonorInfos.transform.localScale;

      // colors
      labelLevelColor0 = goRef["Label_LevelColor0"];
      labelLevelColor1 = goRef["Label_LevelColor1"];
      labelLevelColor2 = goRef["Label_LevelColor2"];
      labelLevelColor3 = goRef["Label_LevelColor3"];
      labelLevelColor4 = goRef["Label_LevelColor4"];
      labelLevelColor5 = goRef["Label_LevelColor5"];
      labelLevelColor6 = goRef["Label_LevelColor6"];
      honorLv2ColorTemplates = new Dictionary<int, GameObject>();
      honorLv2ColorTemplates.Add(0, labelLevelColor0);
      honorLv2ColorTemplates.Add(1, labelLevelColor1);
      honorLv2ColorTemplates.Add(2, labelLevelColor2);
      honorLv2ColorTemplates.Add(3, labelLevelColor3);
      honorLv2ColorTemplates.Add(4, labelLevelColor4);
      honorLv2ColorTemplates.Add(5, labelLevelColor5);
      honorLv2ColorTemplates.Add(6, labelLevelColor6);
    }

    public override void Init()
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      if (character == null)
      { return; }
      
      // Example: with MaxHonorLevel 60 and a character at level 60, the panel opens on 59 so the
      // next block shows 60.
      currentHonorLv = Math.Min(HonorCore.Instance.MaxHonorLevel - 1, character.HonorLv);

      redraw();
      
      RegisterEventHandlers();
    }
    
    public override void Refresh()
    {
      redraw();
    }

    public override void Dispose()
    {
      base.Dispose();
      
      // Deregistration reads CurrentCharacter again, so it removes the handler only from the
      // character current at this moment.
      DeregisterEventHandlers();
    }

    private void RegisterEventHandlers()
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      if (character == null)
      { return; }
      
      character.OnHonorLevelChanged += handleOnHonorLvChanged;
    }

    private void DeregisterEventHandlers()
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      if (character == null)
      { return; }
      
      character.OnHonorLevelChanged -= handleOnHonorLvChanged;
    }

    private void onClickUpgradeButton()
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      if (character == null)
      { return; }

      // This checks the character's real level, not the browsed one; at or above the maximum,
      // nothing is sent.
      if (character.HonorLv >= HonorCore.Instance.MaxHonorLevel)
      {
        NotifyCore.DisplayTextNotify("■ 荣誉已达到最大等级 ■");
        return;
      }

      // The cost comes from the real level. When honor is short, the arena stage shows a plain
      // notice and other stages open the resource acquisition UI; either way nothing is sent.
      int honorCost = Formulas.CalcHonorLvUpgradeCost(character.HonorLv);
      if (character.Honor < honorCost)
      {
        if (GameStageManager.Instance.CurrentStage is ArenaStage)
        { NotifyCore.DisplayTextNotify("荣誉不足"); }
        else
        { GUIHelper.ResourceAcquireAppear(Resource.Honor); }
        return;
      }

      // Nothing is redrawn here; the panel updates when OnHonorLevelChanged fires and reaches
      // handleOnHonorLvChanged.
      NetworkCore.Instance.Send(UpgradeHonorLevel.Build());
    }

    private void onClickCloseButton()
    { GUIManager.Instance.CloseGUI(GUIPanel.Honor); }
    
    private void onLeftArrowClick()
    {
      // The left arrow stops at level 1 and the right arrow at MaxHonorLevel - 1, so the shown
      // pair moves between 1 and 2 at the low end and MaxHonorLevel - 1 and MaxHonorLevel at the
      // high end.
      if (currentHonorLv <= 1)
      { return; }

      currentHonorLv--;
      
      redraw();
    }

    private void onRightArrowClick()
    {
      if (currentHonorLv >= HonorCore.Instance.MaxHonorLevel - 1)
      { return; }

      currentHonorLv++;
      
      redraw();
    }

    private void redraw()
    {
      // Both info blocks follow the browsed level, while the progress section always reflects the
      // character's real level.
      redrawHonorInfo(currentHonorInfos, currentHonorLv);
      redrawHonorInfo(nextHonorInfos, currentHonorLv + 1);
      redrawUpgradeProgress();
    }

    private void redrawUpgradeProgress()
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      
      // progress label
      int honorCost = Formulas.CalcHonorLvUpgradeCost(character.HonorLv);

      // honor
      string honorName = HonorCore.Instance.GetHonorNameByHonorLv(character.HonorLv);
      setColorTemplate(character.HonorLv, this.labelHonorLv, honorName);
      
      // star
      int honorStarNumber = Formulas.CalcHonorStarLevel(character.HonorLv);
      this.sdHonorStar.SetStarNumber(honorStarNumber);

      bool enough = character.Honor >= honorCost;
      labelProgressEnough.gameObject.SetActive(enough);
      labelProgressNotEnough.gameObject.SetActive(!enough);

      string progressText = string.Format("荣誉值 {0}/{1}", character.Honor, honorCost);
      labelProgressEnough.text = progressText;
      labelProgressNotEnough.text = progressText;
      
      // Example: 300 honor against a cost of 1200 gives 0.25; holding more than the cost clamps to
      // a full bar.
      this.sliderProgress.value = Mathf.Clamp01((float)character.Honor / (float)honorCost);
    }

    private void redrawHonorInfo(GameObject goHonorInfos, int honorLv)
    {
      // Only levels above MaxHonorLevel hide a block; with the clamp on currentHonorLv, the next
      // block reaches at most MaxHonorLevel.
      if (honorLv > HonorCore.Instance.MaxHonorLevel)
      {
        goHonorInfos.SetActive(false);
        return;
      }
      
      goHonorInfos.SetActive(true);
      
      GameObjectRef goRef = goHonorInfos.GetComponent<GameObjectRef>();
      GameObject goAttributes = goRef["Label_Attributes"];
      GameObject goGoddess = goRef["Goddess"];
      GameObject goFormation = goRef["Formation"];
      GameObject goLabelLevel = goRef["Label_Level"];
      GameObject goLabelAtk = goRef["Label_Atk"];
      GameObject goLabelDef = goRef["Label_Def"];
      GameObject goLabelMagicDef = goRef["Label_MagicDef"];
      GameObject goLabelHp = goRef["Label_Hp"];
      
      UILabel labelDailyMoney = goRef["Label_DailyMoney"].GetComponent<UILabel>();

      UILabel labelGoddessName = goRef["GoddessName"].GetComponent<UILabel>();
      UISprite spriteGoddessPortrait = goRef["GoddessPortrait"].GetComponent<UISprite>();
      ChildNodeSpawn goMotherRootSpawner = goRef["Star"].GetComponent<ChildNodeSpawn>();

      // honor
      string honorName = HonorCore.Instance.GetHonorNameByHonorLv(honorLv);
      setColorTemplate(honorLv, goLabelLevel, honorName);
      
      int honorStarNumber = Formulas.CalcHonorStarLevel(honorLv);
      goMotherRootSpawner.SetDisplayNumber(honorStarNumber);

      // attributes
      int addAtk = Formulas.CalcHonorLvUpgradeAttack(honorLv);
      int addHp = Formulas.CalcHonorLvUpgradeHp(honorLv);
      int addDef = Formulas.CalcHonorLvUpgradeDefense(honorLv);
      goAttributes.SetActive(true);
      setColorTemplate(honorLv, goLabelAtk, string.Format("全队攻击 +{0}", addAtk));
      setColorTemplate(honorLv, goLabelDef, string.Format("全队物防 +{0}", addDef));
      setColorTemplate(honorLv, goLabelHp, string.Format("全队生命 +{0}", addHp));
      setColorTemplate(honorLv, goLabelMagicDef, string.Format("全队魔防 +{0}", addDef));
      
      // goddess reward
      int goddessID = GoddessCore.Instance.GetOpenedGoddess(honorLv);
      // The code treats -1 as no goddess opened at this level and hides the reward block then.
      bool hasGoddessReward = goddessID != -1;
      goGoddess.SetActive(hasGoddessReward);
      if (hasGoddessReward)
      {
        spriteGoddessPortrait.spriteName = Utils.GetGoddessPortraitName(goddessID);
        // The sprite name is assigned before fetching the atlas sprite and calling
        // MakePixelPerfect, which sizes the widget from that sprite.
        spriteGoddessPortrait.GetAtlasSprite();
        spriteGoddessPortrait.MakePixelPerfect();
        labelGoddessName.text = GoddessCore.Instance.GetGoddessName(goddessID);
      }

      // formation reward
      bool formationAdditive = HonorCore.Instance.CanAdditiveHero(honorLv);
      goFormation.SetActive(formationAdditive);

      // money reward
      labelDailyMoney.text = Formulas.CalcHonorMoneyReward(honorLv).ToString();
    }

    /// <summary>
    /// Styles goLabel by copying the UILabel and TweenColor of the template for honorLv, then sets
    /// the text. The tween is enabled only for the level one above the character's, the next
    /// upgrade target; every other level has it disabled.
    /// </summary>
    private void setColorTemplate(int honorLv, GameObject goLabel, string text)
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      
      // set color templates
      GameObject goColorTemplate = getHonorColorTemplate(honorLv);
      if (goColorTemplate == null)
      { return; }

      UILabel colorTemplate = goColorTemplate.GetComponent<UILabel>();
      UILabel destLabel = goLabel.GetComponent<UILabel>();
      destLabel.CopyFrom(colorTemplate);
      destLabel.text = text;

      // set tween color templates
      TweenColor destTween = goLabel.GetComponent<TweenColor>();
      TweenColor tweenTemplate = goColorTemplate.GetComponent<TweenColor>();
      destTween.CopyFrom(tweenTemplate);
      destTween.enabled = honorLv == character.HonorLv + 1;
    }

    /// <summary>
    /// Levels more than one above the character's use template 0. Others use (honorLv - 1) / 10 + 1
    /// with integer division, so 1-10 map to 1, 11-20 to 2 and 51-60 to 6; level 15 gives 14 / 10 +
    /// 1 = 2. Level 0 also maps to 1, because C# division truncates toward zero.
    /// </summary>
    private GameObject getHonorColorTemplate(int honorLv)
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      
      if (honorLv > character.HonorLv + 1)
      { return honorLv2ColorTemplates[0]; }
      
      return honorLv2ColorTemplates[(honorLv - 1) / 10 + 1];
    }

    private void handleOnHonorLvChanged()
    {
      Character character = GameWorld.Instance.CurrentCharacter;
      // Resets the browsed level to the character's new level, clamped as in Init, so the view
      // jumps back from wherever the arrows had moved it.
      this.currentHonorLv = Math.Min(HonorCore.Instance.MaxHonorLevel - 1, character.HonorLv);
      
      NotifyCore.DisplayTextNotify("■ 荣誉等级提升成功 ■");
      
      redraw();
    }
  }
}
