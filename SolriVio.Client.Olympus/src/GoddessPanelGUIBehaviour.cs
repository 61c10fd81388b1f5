/*
 * Runs the goddess panel: a carousel of every goddess sorted by config Index, with the selected
 * goddess's stats, skills, 3D model and recruit or upgrade controls. Awake resolves named scene
 * objects and builds the lookup tables. Init picks the starting goddess, draws everything and
 * subscribes to character and command events; Dispose removes those handlers and destroys what the
 * panel created. An upgrade click validates locally, sets isPlayingUpgradeAni and sends an online
 * operation. The server result arrives in a GainExp handler, which starts a highlight animation;
 * its last frame starts the multiplier effects, and their last frame redraws, floats an exp tip
 * and may open the level-up preview. The busy flag blocks upgrade clicks and info-update redraws
 * until that chain ends.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Client;
using SolriVio.Client.Config;
using SolriVio.Client.Command;
using SolriVio.Message;
using JsonFx.Json;

namespace SolriVio.Client.Olympus
{
    [ShowCharacter]
    [ShowOtherCharacters]
    [ShowCharacterName]
    public class GoddessPanelGUIBehaviour : ModalGUIBehaviour
    {
        /// <summary>
        /// The carousel. Item index i always stands for allGoddessIDs[i], so callbacks that receive
        /// an item index look the goddess up in that list.
        /// </summary>
        private ScrollableArcList goddessList = null;
        private UILabel labelName = null;
        private UILabel labelLevel = null;
        private UILabel labelExp = null;
        private UILabel labelAttack = null;
        private UILabel labelAttackType = null;
        private UILabel labelCriticalHit = null;
        private UILabel labelCriticalHitDamage = null;
        /// <summary>
        /// These four labels form an enough and not-enough pair for honor and for tokens.
        /// redrawGoddessAttr shows one honor label depending on recruitability and always
        /// deactivates both token labels.
        /// </summary>
        private UILabel labelHonorNotEnough = null;
        private UILabel labelTokenNotEnough = null;
        private UILabel labelHonorEnough = null;
        private UILabel labelTokenEnough = null;
        private UILabel labelForceNum = null;

        // 女神升级预览
        private UILabel luLabelAtkType = null;
        /// <summary>
        /// Labels without the To prefix are filled with pre-gain values by
        /// redrawAttributeBeforeGainExp. The To labels get post-gain values from
        /// redrawAttributeAfterGainExp. Only the "before" side has an attack-type label.
        /// </summary>
        private UILabel luLabelAtk = null;
        private UILabel luLabelToAtk = null;
        private UILabel luLabelCrit = null;
        private UILabel luLabelToCrit = null;
        private UILabel luLabelCritDamage = null;
        private UILabel luLabelToCritDamage = null;
        private UILabel luLabelLv = null;
        private UILabel luLabelToLv = null;
        private UILabel luLabelForce = null;
        private UILabel luLabelToForce = null;

        /// <summary>
        /// Reset each time a hidden goddess model is activated, so a newly selected model starts
        /// from the default rotation.
        /// </summary>
        private SpinWithMouse spinWithMouse = null;
        /// <summary>
        /// The recruit section, shown only while the selected goddess is not owned.
        /// </summary>
        private GameObject goConjure = null;
        private GameObject buttonConjure = null;
        private GameObject buttonConjureGrey = null;
        private GameObject buttonPromote = null;
        private GameObject buttonFastPromote = null;
        private GameObject buttonQualityPromote = null;
        /// <summary>
        /// Hidden in Awake. Only per-slot clones made in handleOnGoddessGainExpByOneKey are shown,
        /// carrying the "xN" count text.
        /// </summary>
        private GameObject goMultipleTemplate = null;
        /// <summary>
        /// The highlight animation that every exp result plays first. Its last frame hands control
        /// to hilightAnimationTrigger.
        /// </summary>
        private GameObject goHilight = null;
        /// <summary>
        /// Cloned once per multiplier slot under the matching sprite. Its "EffectAni" child reports
        /// the end of the effect to spriteEffectAnimationTrigger.
        /// </summary>
        private GameObject goSpriteEffectTemplate = null;
        /// <summary>
        /// Parent whose children carry the numeric suffixes 1..5. Awake maps them into
        /// multipleIndex2Sprites.
        /// </summary>
        private GameObject goSpriteExp = null;
        /// <summary>
        /// Template for the floating tip text. playTipsTween clones it into the tipsTweens pool and
        /// never shows the template itself.
        /// </summary>
        private GameObject goTipsTween = null;
        /// <summary>
        /// The level-up preview panel. While it is active, canConjureGoddess returns false, and
        /// onClickLevelup hides it once the busy flag is clear.
        /// </summary>
        private GameObject goLevelup = null;
        private GameObject goLevelupAnim = null;
        private GameObject goExp = null;
        private GameObject goExpEffect = null;
        private GameObject goAnimAuraSkill = null;
        private GameObject goAnimUniqueSkill = null;
        private GameObject goModels = null;
        /// <summary>
        /// The quality-upgrade result panel. Init hides it, handleOnGoddessQualityLvUpgraded opens
        /// it and onCloseQualityPanel closes it.
        /// </summary>
        private GameObject goQualityPanel = null;
        private GameObject skillItemObj = null;           // 女神升级面板技能图标对象

        //平滑升级女神Sprite
        private SmoothFillSprite smoothFillSprite = null;
        /// <summary>
        /// Shows the tear cost and the owned count. redrawUpgradeCost writes it.
        /// </summary>
        private ResourceAlignment resourceAlignment = null;

        /// <summary>
        /// The starting value is replaced by resetGoddessList during Init. Every redraw reads this
        /// field, so it must be set before redraw runs.
        /// </summary>
        private int selectedGoddessID = 1;

        /// <summary>
        /// Model loads keyed by goddess ID. An entry exists from the moment a load starts, and its
        /// Resource stays null until OnComplete runs.
        /// </summary>
        private Dictionary<int, CharacterResource> goddessResources = null;
        /// <summary>
        /// Filled once in Awake and sorted by config Index, which gives the carousel order.
        /// </summary>
        private List<int> allGoddessIDs;
        /// <summary>
        /// Zero-based multiplier slot to that slot's "Anim" child. Effect and "xN" clones are
        /// parented under these objects.
        /// </summary>
        private Dictionary<int, GameObject> multipleIndex2Sprites;

        /// <summary>
        /// 是否正在升级动画
        /// </summary>
        private bool isPlayingUpgradeAni = false;

        #region 一键升级

        // 女神升级的动画
        private Dictionary<int, GameObject> multipleIndex2SpirteEffects;

        // 飘出倍数的文本
        private Dictionary<int, GameObject> multipleIndex2GoMultiple;

        // 目前倍数
        private int currentMultipleIndex;

        // 一键升级动画展示的倍数
        private int[] currentDisplayMultiple;

        #endregion

        // 女神等级
        private bool isGoddessLevelup = false;

        // 上下飘的tween label
        private List<GameObject> tipsTweens;

        // 女神获得的经验
        private int tempGainedExp;

        /// <summary>
        /// Runs before Init. Caches every named object the other methods use and hooks the carousel
        /// selection event, which lasts for the life of the component.
        /// </summary>
        private void Awake()
        {
            GameObjectRef gameObjectRef = GetComponent<GameObjectRef>();
            this.goddessList = gameObjectRef["ScrollableArcList"].GetComponent<ScrollableArcList>();
            // Carousel selection passes its item index to onSelectedGoddessChanged, which maps it
            // through allGoddessIDs.
            this.goddessList.OnCurrentItemSet += this.onSelectedGoddessChanged;
            this.goConjure = gameObjectRef["Conjure"];
            this.buttonConjure = gameObjectRef["Button_Conjure"];
            this.buttonConjureGrey = gameObjectRef["Button_Conjure_Grey"];

            this.labelName = gameObjectRef["Label_Name"].GetComponent<UILabel>();
            this.labelLevel = gameObjectRef["Label_Lv"].GetComponent<UILabel>();
            this.labelExp = gameObjectRef["Label_Exp"].GetComponent<UILabel>();
            this.labelAttack = gameObjectRef["Label_Atk"].GetComponent<UILabel>();
            this.labelAttackType = gameObjectRef["Label_AtkType"].GetComponent<UILabel>();
            this.labelCriticalHit = gameObjectRef["Label_Crit"].GetComponent<UILabel>();
            this.labelCriticalHitDamage = gameObjectRef["Label_CritDamage"].GetComponent<UILabel>();
            this.labelHonorNotEnough = gameObjectRef["Label_Honor_NotEnough"].GetComponent<UILabel>();
            this.labelTokenNotEnough = gameObjectRef["Label_Token_NotEnough"].GetComponent<UILabel>();
            this.labelHonorEnough = gameObjectRef["Label_Honor_Enough"].GetComponent<UILabel>();
            this.labelTokenEnough = gameObjectRef["Label_Token_Enough"].GetComponent<UILabel>();
            this.labelForceNum = gameObjectRef["Label_Num_Force"].GetComponent<UILabel>();
            
            this.buttonPromote = gameObjectRef["Button_Promote"];
            this.buttonFastPromote = gameObjectRef["Button_FastPromote"];
            this.buttonQualityPromote = gameObjectRef["Button_QualityPromoted"];
            this.smoothFillSprite = gameObjectRef["Smooth_Fill_Exp"].GetComponent<SmoothFillSprite>();
            this.resourceAlignment = gameObjectRef["Label_Promote"].GetComponent<ResourceAlignment>();
            this.goMultipleTemplate = gameObjectRef["MultipleTemplate"];
            this.goHilight = gameObjectRef["Hilight"];
            this.goTipsTween = gameObjectRef["Tips_Tween"];
            this.goLevelup = gameObjectRef["Levelup"];
            this.goSpriteEffectTemplate = gameObjectRef["EffectTemplate"];
            this.goSpriteExp = gameObjectRef["SpriteExp"];
            this.goExp = gameObjectRef["Exp"];
            this.goExpEffect = gameObjectRef["Exp_Effect"];
            this.goAnimAuraSkill = gameObjectRef["Anim_AuraSkill"];
            this.goAnimUniqueSkill = gameObjectRef["Anim_UniqueSkill"];
            this.spinWithMouse = gameObjectRef["SpinRoot"].GetComponent<SpinWithMouse>();
            this.goModels = gameObjectRef["Models"];          
            this.goQualityPanel = gameObjectRef["QualityPromotedPanel"];

            // Five slots, one per multiplier sprite. A batch result later replaces this array with
            // the server's counts.
            this.currentDisplayMultiple = new int[5];

            this.goMultipleTemplate.SetActive(false);
            // One skill icon goes under each skill anchor. redrawSkills later finds them by the
            // child name "SkillItem".
            GameObject skillItemObj = MainGameGUIBehaviour.Instance.InstantiateGUIElement("SkillItem");
            CommonUtils.SetParent(skillItemObj, this.goAnimAuraSkill.transform);
            GameObject uniqueSkillItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("SkillItem");
            CommonUtils.SetParent(uniqueSkillItem, this.goAnimUniqueSkill.transform);

            this.multipleIndex2Sprites = new Dictionary<int, GameObject>();
            foreach (Transform child in this.goSpriteExp.transform)
            {
                int multipleIndex = SolriVio.Base.Utils.GetSuffixNumbers(child.gameObject.name);
                // The suffix must fall in 1..5, matching the five slots currentDisplayMultiple is
                // sized for.
                OlympusDebug.Assert(multipleIndex >= 1 && multipleIndex <= 5);
                GameObject child1 = child.Find("Anim").gameObject;
                OlympusDebug.Assert(child1 != null);
                // Child names end in 1..5. They are stored zero-based so the server's multiplier
                // index can key straight into this map.
                multipleIndex2Sprites[multipleIndex - 1] = child1;
            }

            // 女神升级预览面板资源初始化
            GameObjectRef levelupGo = this.goLevelup.GetComponent<GameObjectRef>();
            // The preview has its own GameObjectRef, so names such as Label_Atk resolve to
            // different objects than the main panel's labels.
            luLabelAtkType = levelupGo["Label_AtkType"].GetComponent<UILabel>();
            luLabelAtk = levelupGo["Label_Atk"].GetComponent<UILabel>();
            luLabelToAtk = levelupGo["Label_ToAtk"].GetComponent<UILabel>();
            luLabelCrit = levelupGo["Label_Crit"].GetComponent<UILabel>();
            luLabelToCrit = levelupGo["Label_ToCrit"].GetComponent<UILabel>();
            luLabelCritDamage = levelupGo["Label_CritDamage"].GetComponent<UILabel>();
            luLabelToCritDamage = levelupGo["Label_ToCritDamage"].GetComponent<UILabel>();
            luLabelForce = levelupGo["Label_Force_Before"].GetComponent<UILabel>();
            luLabelToForce = levelupGo["Label_Force_After"].GetComponent<UILabel>();
            luLabelLv = levelupGo["Label_Lv"].GetComponent<UILabel>();
            luLabelToLv = levelupGo["Label_ToLv"].GetComponent<UILabel>();
            // The preview's animation. Its last frame clears isPlayingUpgradeAni through
            // levelupAnimationTrigger.
            this.goLevelupAnim = levelupGo["Anim"];

            this.goddessResources = new Dictionary<int, CharacterResource>();

            // The list is sorted in place. From here on, carousel positions and this list must
            // keep the same order.
            this.allGoddessIDs = GoddessCore.Instance.GetAllGoddessIDs();

            // 排序女神
            this.allGoddessIDs.Sort(this.sortByIndex);

            // The effect and "xN" pools start empty and are filled lazily, slot by slot, when exp
            // results arrive.
            this.multipleIndex2SpirteEffects = new Dictionary<int, GameObject>();

            this.multipleIndex2GoMultiple = new Dictionary<int, GameObject>();

            this.tipsTweens = new List<GameObject>();
        }

        public override void Init()
        {
            // 关闭女神升阶界面
            goQualityPanel.SetActive(false);
             
            // The order matters: resetGoddessList chooses selectedGoddessID and the carousel
            // default, and only then does redraw draw that selection.
            this.resetGoddessList();
            this.redraw();
            Character character = GameWorld.Instance.CurrentCharacter;
            // Every handler added here is removed in Dispose. Without that pairing, each reopening
            // of the panel would add a second copy of the handler.
            character.OnGoddessInfoUpdated += this.handleOnGoddessInfoUpdated;
            character.OnGoddessBeActivated += this.handleOnGoddessBeActived;
            // The two exp results come through events reached via the command type names, not
            // through the character, so they are subscribed separately.
            SolriVio.Client.Command.GoddessGainExp.OnExecute += this.handleOnGoddessGainExp;
            SolriVio.Client.Command.GoddessGainExpByOneKey.OnExecute += this.handleOnGoddessGainExpByOneKey;
            character.OnGoddessQualityLvUpgraded += this.handleOnGoddessQualityLvUpgraded;
        }

        public override void Refresh()
        {
            // The carousel is marked dirty before the full redraw, which also redraws every
            // carousel item through redrawGoddessItem.
            this.goddessList.SetDirty();
            this.redraw();
        }

        public override void Dispose()
        {
            // Loaded models, pooled effects and tips are destroyed, and event handlers are removed
            // so the character no longer calls into this panel.
            base.Dispose();
            Character character = GameWorld.Instance.CurrentCharacter;
            // Release is called on every cached entry, including loads whose Resource is still
            // null.
            foreach (CharacterResource goddessResource in this.goddessResources.Values)
            {
                goddessResource.Release();
            }

            foreach (GameObject child in this.multipleIndex2SpirteEffects.Values)
            {
                UnityEngine.Object.Destroy(child);
            }

            foreach (GameObject child in this.multipleIndex2GoMultiple.Values)
            {
                UnityEngine.Object.Destroy(child);
            }

            foreach (GameObject child in this.tipsTweens)
            {
                UnityEngine.Object.Destroy(child);
            }

            // Emptying the collections after destruction means no dictionary still points at
            // destroyed objects.
            this.goddessResources.Clear();

            this.multipleIndex2SpirteEffects.Clear();

            this.multipleIndex2GoMultiple.Clear();

            this.tipsTweens.Clear();

            character.OnGoddessInfoUpdated -= this.handleOnGoddessInfoUpdated;
            character.OnGoddessBeActivated -= this.handleOnGoddessBeActived;
            SolriVio.Client.Command.GoddessGainExp.OnExecute -= this.handleOnGoddessGainExp;
            SolriVio.Client.Command.GoddessGainExpByOneKey.OnExecute -= this.handleOnGoddessGainExpByOneKey;
            character.OnGoddessQualityLvUpgraded -= this.handleOnGoddessQualityLvUpgraded;
        }

        public GameObject GetCanRecruiteGoddessPortrait()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            GameObject goItem = null;
            // Selects the first recruitable goddess in carousel order, moves the list there and
            // returns its grey portrait. It asserts that such a goddess exists.
            for (int i = 0; i < allGoddessIDs.Count; ++i)
            {
                if (character.DidGoddessRecruitable(allGoddessIDs[i]))
                {
                    // The loop index doubles as the carousel index because the carousel follows
                    // allGoddessIDs order.
                    goItem = goddessList.GetListItem(i);
                    goddessList.SetDefaultItem(i);
                    selectedGoddessID = allGoddessIDs[i];
                    // Redrawn before returning, so the panel already shows the chosen goddess when
                    // the caller uses the portrait.
                    redraw();
                    break;
                }
            }

            OlympusDebug.Assert(goItem != null);
            GameObjectRef goItemRef = goItem.GetComponent<GameObjectRef>();
            // Returns the item's grey portrait child, looked up by name through the item's
            // GameObjectRef.
            return goItemRef["Sprite_Portrait_Grey"];
        }

        /// <summary>
        /// 可否主动召唤女神, 特殊引导的需求
        /// </summary>
        public bool canConjureGoddess()
        {
            // Recruiting is refused while an upgrade chain runs or while either overlay panel is
            // open.
            if (isPlayingUpgradeAni)
            {
                return false;
            }

            if (goQualityPanel.activeSelf)
            {
                return false;
            }

            if (goLevelup.activeSelf)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 关闭女神升阶界面
        /// </summary>
        private void onCloseQualityPanel()
        {
            goQualityPanel.SetActive(false);
            Destroy(this.skillItemObj);
        }

        /// <summary>
        /// 升阶按钮点击回调
        /// </summary>
        private void onClickUpgradeQualityLv()
        {
            // Unlike the promote paths, this one does not set isPlayingUpgradeAni. The result
            // arrives through handleOnGoddessQualityLvUpgraded.
            if (isPlayingUpgradeAni)
            {
                return;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
            Goddess goddess = character.GetGoddessByID(selectedGoddessID);

            if (goddess == null)
            {
                return;
            }

            // The quality upgrade costs tears by current tier and requires the tier's level cap to
            // be reached.
            int needTear = Formulas.CalcGoddessUpgradeQualityCostTearOfGoddess(goddess.QualityLv);

            // When tears are short, the resource-acquire view opens instead of a request being
            // sent.
            if (!character.HasEnoughItem(ItemCore.Instance.TearOfGoddessItemId, needTear))
            {
                GUIHelper.ResourceAcquireAppear(Resource.TearOfGoddess);
                return;
            }

            if (goddess.Level < Formulas.CalcGoddessUpgradeQualityLvNeedLevel(goddess.QualityLv))
            {
                NotifyCore.DisplayTextNotify("■ 女神等级还未达到升阶等级呦 ■");
                return;
            }

            // Even at the tier cap, a goddess already at the max goddess level is refused with a
            // notice.
            if (goddess.Level >= GoddessCore.Instance.MaxGoddessLevel)
            {
                NotifyCore.DisplayTextNotify("■ 该女神已达到最大等级 ■");
                return;
            }

            // The request carries only the goddess UID. handleOnGoddessQualityLvUpgraded completes
            // this operation type.
            OperationCore.Instance.DoOnlineOperation(
                OperationType.UpgradeGoddessQualityLv,
                SolriVio.Message.UpgradeGoddessQualityLv.Build(goddess.UID),
                false);
        }

        /// <summary>
        /// The checks run in order: busy flag, owned goddess, at least one tear, below the
        /// character level, below the max level. Example: a goddess at Lv 20 with a character at Lv
        /// 20 is refused with a notice.
        /// </summary>
        private void onClickPromoteButton()
        {
            if (isPlayingUpgradeAni)
            {
                return;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
            Goddess goddess = character.GetGoddessByID(selectedGoddessID);

            if (goddess == null)
            {
                return;
            }

            // The tear check here is for a count of one. The cost shown on the panel comes from
            // redrawUpgradeCost.
            if (!character.HasEnoughItem(ItemCore.Instance.TearOfGoddessItemId, 1))
            {
                GUIHelper.ResourceAcquireAppear(Resource.TearOfGoddess);
                return;
            }

            if (goddess.Level >= character.Level)
            {
                NotifyCore.DisplayTextNotify("■ 女神等级不能超过角色等级呦 ■");
                return;
            }

            if (goddess.Level >= GoddessCore.Instance.MaxGoddessLevel)
            {
                NotifyCore.DisplayTextNotify("■ 该女神已达到最大等级 ■");
                return;
            }

            // Blocks further taps until the server result and its animations complete.
            // handleOnGoddessGainExp clears this itself only when the selected goddess is not owned.
            isPlayingUpgradeAni = true;

            // The result comes back through GoddessGainExp.OnExecute into handleOnGoddessGainExp,
            // which completes this operation type.
            OperationCore.Instance.DoOnlineOperation(
                OperationType.UpgradeGoddess,
                UpgradeGoddess.Build(goddess.UID),
                false);
        }

        /// <summary>
        /// 一键升级
        /// </summary>
        private void onClickPromoteOneKeyButton()
        {
            // Uses the same checks as onClickPromoteButton. Only the operation type and the result
            // handler differ.
            if (isPlayingUpgradeAni)
            {
                return;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
            Goddess goddess = character.GetGoddessByID(selectedGoddessID);

            if (goddess == null)
            {
                return;
            }

            if (!character.HasEnoughItem(ItemCore.Instance.TearOfGoddessItemId, 1))
            {
                GUIHelper.ResourceAcquireAppear(Resource.TearOfGoddess);
                return;
            }

            if (goddess.Level >= character.Level)
            {
                NotifyCore.DisplayTextNotify("■ 女神等级不能超过角色等级呦 ■");
                return;
            }

            if (goddess.Level >= GoddessCore.Instance.MaxGoddessLevel)
            {
                NotifyCore.DisplayTextNotify("■ 该女神已达到最大等级 ■");
                return;
            }

            // Same guard as single-step promotion; the batch result arrives through
            // handleOnGoddessGainExpByOneKey.
            isPlayingUpgradeAni = true;

            // The batch result comes back through GoddessGainExpByOneKey.OnExecute into
            // handleOnGoddessGainExpByOneKey.
            OperationCore.Instance.DoOnlineOperation(
                OperationType.UpgradeGoddessByOneKey,
                UpgradeGoddessByOneKey.Build(goddess.UID),
                false);
        }

        /// <summary>
        /// 召唤女神按钮
        /// </summary>
        private void onClickConjureButton()
        {
            // Recruiting sends RecruitGoddess straight through NetworkCore, so no online operation
            // is opened or completed for it.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.HasGoddess(this.selectedGoddessID))
            {
                return;
            }

            Config.Goddess goddess = GoddessCore.Instance.GetGoddessConfig(this.selectedGoddessID);
            if (goddess == null)
            {
                return;
            }

            // A goddess whose achievement the character has no record of is ignored without a
            // notice.
            if (!character.Achievements.ContainsKey(goddess.AchievementType))
            {
                return;
            }

            AchievementInfo info = character.Achievements[goddess.AchievementType];
            int value = info.Progress;
            // Level-type achievements compare against the completion value from AchievementCore
            // instead of the raw progress.
            if (info.CompleteType == AchievementCompleteType.Finish)
            {
                value = AchievementCore.Instance.GetCompleteValue(info.Id);
            }
            // For this task type a lower progress value is better, so recruiting fails when the
            // value exceeds the config's target. Every other type needs the value to reach the
            // target.
            if (info.TaskType == AchievementTaskType.ArenaRanking)
            {
                if (value > goddess.CompleteValue)
                {
                    NotifyCore.DisplayTextNotify("■ 未达到召唤条件 ■");
                    return;
                }
            }
            else
            {
                if (value < goddess.CompleteValue)
                {
                    NotifyCore.DisplayTextNotify("■ 未达到召唤条件 ■");
                    return;
                }
            }

            // The honor level check runs only after the achievement check passes. Example: with
            // CompleteValue 10 and progress 12, an ordinary type passes while ArenaRanking fails.
            if (character.HonorLv < goddess.RequiredHonorLv)
            {
                NotifyCore.DisplayTextNotify("■ 未达到召唤条件 ■");
                return;
            }
            NetworkCore.Instance.Send(RecruitGoddess.Build(this.selectedGoddessID));
        }

        /// <summary>
        /// 升级女神
        /// </summary>
        private void onClickLevelup()
        {
            // The preview can't be closed while the busy flag is set; levelupAnimationTrigger
            // clears it.
            if (isPlayingUpgradeAni)
            {
                return;
            }

            goLevelup.SetActive(false);
        }

        private void onClickCloseButton()
        {
            // Closing is requested from GUIManager by panel id.
            GUIManager.Instance.CloseGUI(GUIPanel.Goddess);
        }

        /// <summary>
        /// 处理上阵女神消息
        /// </summary>
        private void onBattleButtonClicked()
        {
            // Activation is sent as an offline operation. The resulting change is reported through
            // OnGoddessBeActivated into handleOnGoddessBeActived.
            Character character = GameWorld.Instance.CurrentCharacter;
            Goddess goddess = character.GetGoddessByID(selectedGoddessID);
            if (goddess == null)
            {
                return;
            }

            OfflineOperation op = new OperationActivateGoddess(goddess.UID);
            OperationCore.Instance.DoOfflineOperation(op);
        }

        private void redraw()
        {
            // All four steps read selectedGoddessID: first the carousel, then skills, attributes
            // and finally the model.
            this.redrawArcList();
            this.redrawSkills();
            this.redrawGoddessAttr();
            this.redrawSelectedGoddessModel();
        }

        private void redrawArcList()
        {
            // The carousel calls redrawGoddessItem once per item with that item's index.
            this.goddessList.Redraw(this.redrawGoddessItem);
        }

        private void redrawSkills()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            int auraSkillID = GoddessCore.Instance.GetGoddessAuraSkill(selectedGoddessID);
            // A value of -1 means no aura skill is configured. Returning here also skips the
            // unique skill.
            if (auraSkillID == -1)
            {
                return;
            }

            AttackType goddessAttackType = GoddessCore.Instance.GetGoddessAttackType(selectedGoddessID);
            GameObject auraSkillItemObj = goAnimAuraSkill.transform.Find("SkillItem").gameObject;
            Goddess goddess = character.GetGoddessByID(selectedGoddessID);
            // Goddesses not yet owned show level-1 skill values. The unique skill always uses
            // level 1 with the formula attack.
            int nextAttackValue = Formulas.CalcGoddessAttack(goddess == null ? 1 : goddess.Level);
            if (goddess != null)
            {
                redrawSkillItem(auraSkillItemObj, auraSkillID, goddess.AuraSkillLevel, goddess.AttackType, true, goddess.Attack);
            }
            else
            {
                redrawSkillItem(auraSkillItemObj, auraSkillID, 1, goddessAttackType, true, nextAttackValue);
            }

            // The unique skill id is looked up only after an aura skill exists, and -1 again means
            // none.
            int uniqueSkillID = GoddessCore.Instance.GetGoddessUniqueSkill(selectedGoddessID);
            if (uniqueSkillID == -1)
            {
                return;
            }
            GameObject uniqueSkillItemObj = goAnimUniqueSkill.transform.Find("SkillItem").gameObject;
            redrawSkillItem(uniqueSkillItemObj, uniqueSkillID, 1, goddessAttackType, true, nextAttackValue);
        }

        /// <summary>
        /// Static helper. It adds UISkillItem on first use and always shows the skill unlocked,
        /// with a tooltip.
        /// </summary>
        private static void redrawSkillItem(GameObject skillItem, int skillID, int skillLevel, AttackType attackType, bool isUnlocked, int attackValue)
        {
            UISkillItem uiSkillItem = skillItem.GetComponent<UISkillItem>();
            if (uiSkillItem == null)
            {
                uiSkillItem = skillItem.AddComponent<UISkillItem>();
            }

            SkillItemInfo info = new SkillItemInfo()
            {
                SkillID = skillID,
                SkillLevel = skillLevel,
                AttackType = attackType,
                IsUnlocked = isUnlocked,
                ShowTooltip = true,
                AttackValue = attackValue
            };

            uiSkillItem.SetSkillItemInfo(info);
        }

        private void redrawGoddessAttr()
        {
            labelName.text = GoddessCore.Instance.GetGoddessName(selectedGoddessID);

            Character character = GameWorld.Instance.CurrentCharacter;
            bool hasGoddess = character.HasGoddess(selectedGoddessID);
            // The exp bar and its effect appear only for an owned goddess, and the recruit section
            // only for one not owned.
            goExp.SetActive(hasGoddess);
            goExpEffect.SetActive(hasGoddess);
            goConjure.SetActive(!hasGoddess);

            if (hasGoddess)
            {
                Goddess goddess = character.GetGoddessByID(selectedGoddessID);
                // Once the level reaches the tier's cap, the promote buttons give way to the
                // quality-upgrade button. At max goddess level none of the upgrade paths is
                // offered.
                bool isShowQualityButton = Formulas.CalcGoddessUpgradeQualityLvNeedLevel(goddess.QualityLv) <= goddess.Level
                    && goddess.Level < GoddessCore.Instance.MaxGoddessLevel;
                buttonPromote.SetActive(!isShowQualityButton);
                // One-key upgrade additionally needs the VIP level that grants the
                // "GoddessUpgradeOneKey" privilege.
                buttonFastPromote.SetActive(!isShowQualityButton
                    && !(character.VipLevel < VipCore.Instance.GetPrivilegeVipLevel("GoddessUpgradeOneKey")));
                buttonQualityPromote.SetActive(isShowQualityButton);
                labelLevel.text = string.Format("Lv.{0}", goddess.Level);
                labelExp.text = string.Format("{0}/{1}", goddess.Exp, goddess.MaxExp);
                labelAttack.text = goddess.Attack.ToString();
                labelCriticalHit.text = string.Format("{0}", goddess.CriticalHit);
                // Critical damage is held as a fraction. Example: 0.5 displays as "50%".
                labelCriticalHitDamage.text = string.Format("{0}%", goddess.CriticalHitDamage*100);
                labelAttackType.text = goddess.AttackType == AttackType.MagicAttack ? "魔法攻击" : "物理攻击";
                labelForceNum.text = "" + goddess.GoddessForce;

                if (goddess.Level == GoddessCore.Instance.MaxGoddessLevel &&
                    goddess.Exp >= goddess.MaxExp)
                {
                    // At max level with the bar full, exp is clamped to MaxExp - 1 so the value
                    // stays below the next integer level. Example: Lv 50 with 300/300 gives
                    // 299/300 + 49 = 49.997. The call omits the second argument, unlike the
                    // non-max branch.
                    smoothFillSprite.SetValue((float)(goddess.Exp >= goddess.MaxExp
                        ? goddess.MaxExp - 1 : goddess.Exp) / goddess.MaxExp + goddess.Level - 1);
                }
                else
                {
                    // The fill value encodes level and progress as one float: (exp / MaxExp) +
                    // Level - 1. Example: Lv 3 with 40/200 gives 0.2 + 2 = 2.2. Exp at or above
                    // MaxExp is clamped to MaxExp - 1 so the fraction never reaches 1 and rolls
                    // into the next level.
                    smoothFillSprite.SetValue((float)(goddess.Exp >= goddess.MaxExp
                        ? goddess.MaxExp - 1 : goddess.Exp) / goddess.MaxExp + goddess.Level - 1, true);
                }

                // Only an owned goddess shows the upgrade cost.
                redrawUpgradeCost();
            }
            else
            {
                buttonPromote.SetActive(false);
                buttonFastPromote.SetActive(false);
                buttonQualityPromote.SetActive(false);
                // A goddess not owned shows the level-1 formula values, the same base redrawSkills
                // uses for its skills.
                labelLevel.text = string.Format("Lv.{0}", 1);
                labelAttack.text = string.Format("{0}", Formulas.CalcGoddessAttack(1));
                labelCriticalHit.text = string.Format("{0}", Formulas.CalcGoddessCriticalHit(1));
                labelCriticalHitDamage.text = string.Format("{0}%", Formulas.CalcGoddessCriticalHitDamage(1) * 100);
                // The attack type comes from config and is cast to AttackType, since there is no
                // goddess instance to read it from.
                AttackType attackType = (AttackType) GoddessCore.Instance.GetGoddessConfig(selectedGoddessID).AttackType;
                labelAttackType.text = attackType == AttackType.MagicAttack ? "魔法攻击" : "物理攻击";
                
                // Recruitability picks which button and honor label show: the active button with
                // the "enough" label, or the grey button with the "not enough" label.
                bool show = character.DidGoddessRecruitable(selectedGoddessID);
                this.buttonConjure.SetActive(show);
                this.labelHonorEnough.gameObject.SetActive(show);
                this.labelTokenEnough.gameObject.SetActive(false);
                this.buttonConjureGrey.SetActive(!show);
                this.labelHonorNotEnough.gameObject.SetActive(!show);
                this.labelTokenNotEnough.gameObject.SetActive(false);

                Config.Goddess goddessConfig = GoddessCore.Instance.GetGoddessConfig(selectedGoddessID);
                string prompt = goddessConfig.Prompt;
                // A goddess gated only by honor level, with no achievement value, shows a
                // generated honor prompt instead of the configured text.
                if (goddessConfig.RequiredHonorLv != 0 && goddessConfig.CompleteValue == 0)
                {
                    prompt = string.Format("荣誉达到【{0}】后开启", 
                        HonorCore.Instance.GetHonorNameByHonorLv(goddessConfig.RequiredHonorLv));
                }
                this.labelHonorNotEnough.text = prompt;
                this.labelHonorEnough.text = prompt;

                string prompt2 = "拥有女神信物";
                this.labelTokenNotEnough.text = prompt2;
                this.labelTokenEnough.text = prompt2;
            }

            // 重排
            buttonQualityPromote.transform.parent.gameObject.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// 女神升级花费女神信物
        /// </summary>
        private void redrawUpgradeCost()
        {
            // The default cost is the per-step tear cost. Example: at the tier cap with 7 tears
            // held, the label shows the quality cost followed by "(现有7)".
            Character character = GameWorld.Instance.CurrentCharacter;
            int costTear = Formulas.CalcGoddessUpgradeTearCost();

            Goddess goddess = character.GetGoddessByID(selectedGoddessID);
            if (goddess != null)
            {
                // At the tier cap the displayed cost switches from the per-step tear cost to the
                // quality-upgrade tear cost.
                if (goddess.Level >= Formulas.CalcGoddessUpgradeQualityLvNeedLevel(goddess.QualityLv))
                {
                    costTear = Formulas.CalcGoddessUpgradeQualityCostTearOfGoddess(goddess.QualityLv);
                }
            }
            
            string text = costTear.ToString();
            // A missing item entry counts as zero tears held.
            int haveTearCount =
                character.Items.ContainsKey(ItemCore.Instance.TearOfGoddessItemId) ? character.Items[ItemCore.Instance.TearOfGoddessItemId] : 0;
            string textHave = "(现有" + haveTearCount + ")";
            resourceAlignment.UpdateResource(text, textHave, "Icon_Tear");
        }

        private void redrawSelectedGoddessModel()
        {
            // The model is loaded once per goddess and cached. A present entry with a null
            // Resource means loading is still in progress, and its OnComplete will update the
            // view.
            if (this.goddessResources.ContainsKey(this.selectedGoddessID) &&
                this.goddessResources[this.selectedGoddessID].Resource != null)
            {
                this.updateSelectedGoddessModel();
            }
            else if (this.goddessResources.ContainsKey(this.selectedGoddessID))
            {
            }
            else
            {
                // An empty model name leaves nothing cached, so a later selection of the same
                // goddess checks again.
                string modelName = GoddessCore.Instance.GetGoddessModelName(this.selectedGoddessID);
                if (modelName == string.Empty)
                {
                    return;
                }
                CharacterResource goddessRes = new CharacterResource(modelName);
                // Only the Combat_Idle clip is requested, the one updateSelectedGoddessModel
                // plays.
                goddessRes.AddAnimationClip("Combat_Idle");
                goddessRes.OnComplete += delegate
                {
                    GameObject goddessModel = goddessRes.Resource;
                    CommonUtils.SetParent(goddessModel, this.goModels.transform);
                    // The model is moved to the CustomUI layer so it renders with the panel's UI
                    // camera setup.
                    CommonUtils.SetLayer(goddessModel, "CustomUI");
                    // Shifts the model so its Bip01 bone sits at the container's origin height.
                    // Models with different pivots then line up in the same place.
                    float zeroPosition = goddessModel.transform.Find("Bip01").localPosition.y -
                                            goddessModel.transform.localPosition.y;
                    goddessModel.transform.localPosition = new Vector3(0, -zeroPosition, 0);
                    // The callback reads selectedGoddessID when it fires. If the user has moved
                    // on, the finished model is hidden rather than shown.
                    this.updateSelectedGoddessModel();
                };
                // Added before loading completes so repeated selection does not start a second
                // load for the same goddess.
                this.goddessResources.Add(this.selectedGoddessID, goddessRes);
            }
        }

        private void resetGoddessList()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
            {
                return;
            }
          
            // allGoddessIDs was sorted by config Index in Awake, so carousel positions map
            // directly to this list.
            int goddessCount = allGoddessIDs.Count;
            // The carousel gets one item per goddess ID.
            goddessList.ItemsCount = goddessCount;

            // Defaults to the first carousel item when no owned goddess is active.
            int index = 0;
            for (int i = 0; i < allGoddessIDs.Count; i++)
            {
                int goddessID = allGoddessIDs[i];
                if (!character.HasGoddess(goddessID))
                {
                    continue;
                }

                Goddess goddess = character.GetGoddessByID(goddessID);
                if (goddess.IsActive)
                {
                    index = i;
                    break;
                }
            }

            // Example: with sorted IDs [4, 1, 7] and goddess 7 owned and active, index is 2 and 7
            // becomes the selection.
            this.selectedGoddessID = allGoddessIDs[index];
            goddessList.SetDefaultItem(index);
        }

        private void onSelectedGoddessChanged(int index)
        {
            OlympusDebug.Assert(index <= this.allGoddessIDs.Count);
            // The carousel index is mapped to a goddess ID, and the whole panel is redrawn for it.
            this.selectedGoddessID = this.allGoddessIDs[index];
            this.redraw();
        }

        #region 提升女神经验

        private void handleOnGoddessGainExp(int multipleIndex, int gainedExp)
        {
            // Closes the pending online operation first, so this runs even if the goddess is no
            // longer found below.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradeGoddess);

            Character character = GameWorld.Instance.CurrentCharacter;
            Goddess goddess = character.GetGoddessByID(this.selectedGoddessID);

            if (goddess == null)
            {
                isPlayingUpgradeAni = false;
                return;
            }

            // A non-negative index marks a single-step result. The animation triggers use it
            // directly.
            this.currentMultipleIndex = multipleIndex;

            this.goHilight.SetActive(true);
            GameObject childEffect = this.goHilight.transform.Find("Anim").gameObject;
            OlympusDebug.Assert(childEffect != null);
            AnimationListener listener = childEffect.GetComponent<AnimationListener>();
            if (listener == null)
            {
                listener = childEffect.AddComponent<AnimationListener>();
            }
            // The highlight's end is routed to hilightAnimationTrigger, which continues the chain.
            listener.RegisterAnimationTriggerDelegate(this.hilightAnimationTrigger);

            if (!multipleIndex2SpirteEffects.ContainsKey(multipleIndex))
            {
                GameObject child = UnityEngine.Object.Instantiate(goSpriteEffectTemplate) as GameObject;
                child.SetActive(false);
                // Parented under the slot's sprite, so the effect plays at the multiplier that was
                // rolled.
                CommonUtils.SetParent(child, multipleIndex2Sprites[multipleIndex].transform);
                multipleIndex2SpirteEffects.Add(multipleIndex, child);
            }

            isGoddessLevelup = false;
            // Predicts a level-up from the pre-gain exp plus the reported gain. Example: 180/200
            // plus 30 gives 210 >= 200, so the level-up preview will be shown.
            if (goddess.Exp + gainedExp >= goddess.MaxExp)
            {
                isGoddessLevelup = true;
            }

            redrawAttributeBeforeGainExp();
            // Only the carousel is redrawn now, to refresh upgrade markers. The full redraw waits
            // for spriteEffectAnimationTrigger.
            this.goddessList.Redraw(this.redrawGoddessItem);

            // Kept for the floating "exp +" tip shown when the effect finishes.
            tempGainedExp = gainedExp;
        }
        private void handleOnGoddessGainExpByOneKey(int[] allMultipleTimes, int gainedExp)
        {
            // The operation is completed before the null check, as in the single-step handler.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradeGoddessByOneKey);

            Character character = GameWorld.Instance.CurrentCharacter;
            Goddess goddess = character.GetGoddessByID(this.selectedGoddessID);
            if (goddess == null)
            {
                isPlayingUpgradeAni = false;
                return;
            }

            // -1 marks a batch upgrade. The animation triggers then walk currentDisplayMultiple
            // instead of using a single multiplier index.
            this.currentMultipleIndex = -1;
            // The server's array is stored as is. Example: [3, 0, 1, 0, 0] gives effects in slots
            // 0 and 2 with labels "x3" and "x1".
            this.currentDisplayMultiple = allMultipleTimes;
            this.goHilight.SetActive(true);
            GameObject childEffect = this.goHilight.transform.Find("Anim").gameObject;
            OlympusDebug.Assert(childEffect != null);
            AnimationListener listener = childEffect.GetComponent<AnimationListener>();
            if (listener == null)
            {
                listener = childEffect.AddComponent<AnimationListener>();
            }
            listener.RegisterAnimationTriggerDelegate(this.hilightAnimationTrigger);

            // The index in allMultipleTimes is the multiplier slot (0..4, matching
            // multipleIndex2Sprites). A zero count means that multiplier never occurred, so it
            // gets no effect.
            for (int i = 0; i < allMultipleTimes.Length; ++i)
            {
                int times = allMultipleTimes[i];
                if (times == 0)
                {
                    continue;
                }

                // Effect and "xN" label objects are created lazily per slot and then reused.
                // Dispose destroys them.
                if (!multipleIndex2SpirteEffects.ContainsKey(i))
                {
                    GameObject child = UnityEngine.Object.Instantiate(goSpriteEffectTemplate) as GameObject;
                    child.SetActive(false);
                    CommonUtils.SetParent(child, multipleIndex2Sprites[i].transform);
                    multipleIndex2SpirteEffects.Add(i, child);
                }

                if (!multipleIndex2GoMultiple.ContainsKey(i))
                {
                    GameObject child = UnityEngine.Object.Instantiate(goMultipleTemplate) as GameObject;
                    child.SetActive(false);
                    CommonUtils.SetParent(child, multipleIndex2Sprites[i].transform);
                    multipleIndex2GoMultiple.Add(i, child);
                }
            }

            isGoddessLevelup = false;
            // Same prediction as the single-step path, using the total exp gained across the whole
            // batch.
            if (goddess.Exp + gainedExp >= goddess.MaxExp)
            {
                isGoddessLevelup = true;
            }

            redrawAttributeBeforeGainExp();
            this.goddessList.Redraw(this.redrawGoddessItem);

            // The batch total is shown in one tip, not per multiplier.
            tempGainedExp = gainedExp;
        }

        private void handleOnGoddessBeActived(int goddessID)
        {
            // Only announces the change when the newly active goddess is the one on display.
            if (goddessID != this.selectedGoddessID)
            {
                return;
            }

            // The tip names the goddess that was just activated.
            string labelText = string.Format("参战女神更换为: 【{0}】", GoddessCore.Instance.GetGoddessName(goddessID));
            this.playTipsTween(labelText);
        }

        /// <summary>
        /// Runs once the highlight's last frame fires. It then starts the per-multiplier sprite
        /// effect, and for a batch also the floating "xN" count for each nonzero slot.
        /// </summary>
        private void hilightAnimationTrigger(AnimationEventBase e)
        {
            // Every animation event reaches this method. Only the last-frame event moves the chain
            // on.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }

            this.goHilight.SetActive(false);

            if (this.currentMultipleIndex != -1)
            {
                // In a single step, only the rolled multiplier's effect plays, with no "xN" label.
                this.displayMultipleSpriteEffect(this.currentMultipleIndex);
            }
            else
            {
                for (int i = 0; i < this.currentDisplayMultiple.Length; ++i)
                {
                    int times = this.currentDisplayMultiple[i];
                    if (times == 0)
                    {
                        continue;
                    }
                    // In a batch, each nonzero slot gets its effect and its count label together.
                    this.displayMultipleSpriteEffect(i);
                    this.displayMultipleTimes(i);
                }
            }
        }

        /// <summary>
        /// The effect's end is routed to spriteEffectAnimationTrigger, and activating the clone
        /// starts it.
        /// </summary>
        private void displayMultipleSpriteEffect(int multipleIndex)
        {
            GameObjectRef spriteEffectRef = multipleIndex2SpirteEffects[multipleIndex].GetComponent<GameObjectRef>();
            GameObject effectAni = spriteEffectRef["EffectAni"];
            OlympusDebug.Assert(effectAni != null);
            UIEffectDisplayer displayer = effectAni.GetComponent<UIEffectDisplayer>();
            displayer.RegisterAnimationTriggerDelegate(this.spriteEffectAnimationTrigger);
            multipleIndex2SpirteEffects[multipleIndex].SetActive(true);
        }

        private void displayMultipleTimes(int multipleIndex)
        {
            GameObjectRef spriteEffectRef = multipleIndex2GoMultiple[multipleIndex].GetComponent<GameObjectRef>();
            UILabel labelMultiple = spriteEffectRef["Label_Multiple"].GetComponent<UILabel>();
            // The count comes from currentDisplayMultiple. Example: a count of 3 shows "x3".
            labelMultiple.text = string.Format("x{0}", currentDisplayMultiple[multipleIndex]);
            multipleIndex2GoMultiple[multipleIndex].SetActive(true);
        }

        /// <summary>
        /// 增加女神经验特效播放完成回调
        /// </summary>
        private void spriteEffectAnimationTrigger(AnimationEventBase e)
        {
            // Only the effect's last frame continues. Earlier events return here.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }


            // Hides the effect or effects that hilightAnimationTrigger started, using the same
            // single-step or batch rule.
            if (this.currentMultipleIndex != -1)
            {
                multipleIndex2SpirteEffects[this.currentMultipleIndex].SetActive(false);

            }
            else
            {
                for (int i = 0; i < this.currentDisplayMultiple.Length; ++i)
                {
                    int times = this.currentDisplayMultiple[i];
                    if (times == 0)
                    {
                        continue;
                    }
                    multipleIndex2SpirteEffects[i].SetActive(false);
                }
            }
         

            // Set before redraw so the exp bar animates from the old value rather than snapping.
            this.smoothFillSprite.SmoothFill = true;
            // The goddess is read again here, so the panel now shows the post-gain values.
            this.redraw();

            // The tip uses tempGainedExp, which the result handler set.
            string labelText = string.Format("女神经验 + {0}", tempGainedExp);
            this.playTipsTween(labelText);

            // 重绘升级属性
            this.redrawAttributeAfterGainExp();

            // The level-up preview opens only when the gained exp crossed MaxExp. The "after"
            // labels were just filled by redrawAttributeAfterGainExp, and the "before" labels were
            // filled when the result arrived.
            goLevelup.SetActive(isGoddessLevelup);
            // The busy flag stays set only when a level-up panel is shown. It is then cleared by
            // levelupAnimationTrigger at the end of that animation. Otherwise input is released
            // right here.
            isPlayingUpgradeAni = isGoddessLevelup;
            // The preview animation's end goes to levelupAnimationTrigger, which releases the busy
            // flag.
            AnimationListener listener = goLevelupAnim.GetComponent<AnimationListener>();
            if (listener == null)
            {
                listener = goLevelupAnim.AddComponent<AnimationListener>();
            }
            listener.RegisterAnimationTriggerDelegate(this.levelupAnimationTrigger);
        }

        /// <summary>
        /// 播放升级经验的飘的label
        /// </summary>
        private void playTipsTween(string labelText)
        {
            // 取没有被使用的对象
            GameObject goTween = null;     
            // A pooled tip is free to reuse whenever it is inactive.
            foreach (GameObject go in this.tipsTweens)
            {
                if (!go.activeSelf)
                 {
                    goTween = go;
                    break;
                }
            }

            // Floating tips are pooled: an inactive copy is reused, otherwise a new one is cloned
            // beside the template and kept for Dispose.
            if (goTween == null)
            {
                goTween = UnityEngine.Object.Instantiate(this.goTipsTween) as GameObject;
                // The clone gets the template's parent, so it floats from the same place.
                CommonUtils.SetParent(goTween, this.goTipsTween.transform.parent);
                goTween.SetActive(false);
                this.tipsTweens.Add(goTween);
            }  
            
            GameObjectRef goRef = goTween.GetComponent<GameObjectRef>();
            UILabel labelTips = goRef["Label_Tips"].GetComponent<UILabel>();
            labelTips.text = labelText;
            // Setting the text first means the tip appears with its new message already in place.
            goTween.SetActive(true);
        }

        private void levelupAnimationTrigger(AnimationEventBase e)
        {
            // Only the last-frame event releases input.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }
            // End of the level-up animation re-enables upgrade input.
            isPlayingUpgradeAni = false;
        }

        /// <summary>
        /// Captures the pre-upgrade stats into the preview's "before" labels. It must run before
        /// any redraw that reads the updated goddess, and only matters when a level-up is expected.
        /// </summary>
        private void redrawAttributeBeforeGainExp()
        {
            // When no level-up is expected, nothing is written, and the "before" labels keep old
            // text.
            if (isGoddessLevelup)
            {
                Character character = GameWorld.Instance.CurrentCharacter;
                Goddess goddess = character.GetGoddessByID(this.selectedGoddessID);

                if (goddess == null)
                {
                    return;
                }

                this.luLabelAtk.text = goddess.Attack.ToString();
                this.luLabelAtkType.text = goddess.AttackType == AttackType.MagicAttack ? "魔法攻击" : "物理攻击";
                this.luLabelCrit.text = goddess.CriticalHit.ToString();
                this.luLabelCritDamage.text = string.Format("{0}%", goddess.CriticalHitDamage * 100);
                this.luLabelLv.text = string.Format("Lv. {0}", goddess.Level);
                // Force here comes from the level formula, while the main panel shows
                // goddess.GoddessForce.
                this.luLabelForce.text = "" + Formulas.CalcGoddessForce(goddess.Level);
            }
        }

        /// <summary>
        /// Fills the preview's "after" labels from the goddess's current data. It runs after the
        /// sprite effect, when the goddess is read again for the post-upgrade values.
        /// </summary>
        private void redrawAttributeAfterGainExp()
        {
            if (isGoddessLevelup)
            {
                Character character = GameWorld.Instance.CurrentCharacter;
                Goddess goddess = character.GetGoddessByID(this.selectedGoddessID);

                if (goddess == null)
                {
                    return;
                }

                // No attack-type "after" label is filled, because the preview has only the
                // "before" one.
                this.luLabelToAtk.text = goddess.Attack.ToString();
                this.luLabelToCrit.text = goddess.CriticalHit.ToString();
                this.luLabelToCritDamage.text = string.Format("{0}%", goddess.CriticalHitDamage * 100);
                this.luLabelToLv.text = string.Format("Lv. {0}", goddess.Level);
                this.luLabelToForce.text = "" + Formulas.CalcGoddessForce(goddess.Level);
            }
        }
        #endregion

        /// <summary>
        /// Reacts only to updates for the goddess on display.
        /// </summary>
        private void handleOnGoddessInfoUpdated(Goddess goddess)
        {
            // Updates for other goddesses are ignored because the panel shows only the selected
            // one.
            if (goddess.ID != this.selectedGoddessID)
            {
                return;
            }

            // 过程中不处理后续消息
            if (isPlayingUpgradeAni)
            {
                // While an upgrade chain runs, spriteEffectAnimationTrigger does the redraw
                // instead.
                return;
            }

            // Smooth fill makes the exp bar animate to the new value.
            this.smoothFillSprite.SmoothFill = true;
            this.redraw();
        }

        #region 女神升阶

        /// <summary>
        /// 女神升阶 
        /// </summary>
        /// <param name="goddess"></param>
        private void handleOnGoddessQualityLvUpgraded(Goddess goddess)
        {
            // Completes the pending operation before any early return, so the request never stays
            // open.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradeGoddessQualityLv);

            goQualityPanel.SetActive(true);
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
            {
                return;
            }

            GameObjectRef goQualityRef = goQualityPanel.GetComponent<GameObjectRef>();
            GameObject goPetItemBefore = goQualityRef["PetItem_Before"].transform.Find("PetItem").gameObject;
            // The goddess already has the upgraded tier here. Example: QualityLv 3 draws the
            // "before" portrait at tier 2 and the "after" portrait at tier 3.
            Goddess oGoddessData = character.GetGoddessByID(selectedGoddessID);
            if (oGoddessData == null)
            {
                return;
            }
            // 以前的品阶显示
            redrawGoddessPortrait(goPetItemBefore, oGoddessData.QualityLv - 1);
            
            // 升级后的品阶显示
            GameObject goPetItemAfter = goQualityRef["PetItem_After"].transform.Find("PetItem").gameObject;
            // The default beforeLv of -1 draws the portrait at the current, upgraded tier.
            redrawGoddessPortrait(goPetItemAfter);

            // 力量值
            UILabel labelForceAfter = goQualityRef["Force_After"].GetComponent<UILabel>();
            labelForceAfter.text = oGoddessData.GoddessForce.ToString();

            UILabel labelForceBefore = goQualityRef["Force_Before"].GetComponent<UILabel>();
            labelForceBefore.text = oGoddessData.GoddessForce.ToString();

            // 升级后光环技能激活
            Transform skillIconPos = goQualityRef["SkillIconPos"].transform;

            int auroSkillID = oGoddessData.AuraSkill;

            goQualityRef["NewSkillItemObj"].SetActive(true);
            UILabel labelSkillText = goQualityRef["Label_Skill"].GetComponent<UILabel>();
            // The tooltip text is built from the aura skill's id, level, attack type and attack.
            string descText = Utils.GenerateSkillTooltipDesc(oGoddessData.AuraSkill, oGoddessData.AuraSkillLevel,
                oGoddessData.AttackType, oGoddessData.Attack);
            labelSkillText.text = descText;

            // A fresh skill icon is created per promotion and kept in skillItemObj.
            // onCloseQualityPanel destroys it.
            GameObject skillItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("SkillItem");
            this.skillItemObj = skillItem;
            CommonUtils.SetParent(skillItem, skillIconPos);
            AttackType attackType = oGoddessData.AttackType;
            int attackValue = oGoddessData.Attack;
            // The goddess's QualityLv is passed as the skill level of the icon.
            redrawSkillItem(skillItem, auroSkillID, oGoddessData.QualityLv, attackType, true, attackValue);
        }

        private void redrawGoddessPortrait(GameObject goParent, int beforeLv = -1)
        {
            // GUIPortraitItem is added on first use and reused after that.
            GUIPortraitItem uiPortraitItem = goParent.GetComponent<GUIPortraitItem>();
            if (uiPortraitItem == null)
            {
                uiPortraitItem = goParent.AddComponent<GUIPortraitItem>();
            }

            // A negative beforeLv draws the portrait at the current tier, and any other value
            // draws it at that tier.
            if (beforeLv < 0)
            {
                uiPortraitItem.RedrawGoddessPortraitItem(selectedGoddessID, false, false);
            }
            else
            {
                uiPortraitItem.RedrawGoddessPortraitItem(selectedGoddessID, false, false, false, false, beforeLv);
            }
        }

        #endregion

        /// <summary>
        ///     更新选中女神模型
        /// </summary>
        private void updateSelectedGoddessModel()
        {
            // Walks every cached model, not only the selected one, so switching the selection
            // hides the previous model.
            Character character = GameWorld.Instance.CurrentCharacter;
            foreach (int goddessID in this.goddessResources.Keys)
            {
                CharacterResource charRes = this.goddessResources[goddessID];
                // Models still loading are skipped. Their OnComplete calls this method again.
                if (charRes.Resource == null)
                {
                    continue;
                }

                // The shader marks ownership: GreyOutlineUI for goddesses not owned, ToonOutlineUI
                // for owned ones.
                if (!character.HasGoddess(goddessID))
                {
                    this.setModelShader(goddessID, "GreyOutlineUI");
                }
                else
                {
                    this.setModelShader(goddessID, "ToonOutlineUI");
                }

                if (goddessID.Equals(this.selectedGoddessID))
                {
                    // Only activating a hidden model resets the spin and restarts idle, so redraws
                    // do not reset an already visible model.
                    if (!charRes.Resource.activeSelf)
                    {
                        this.spinWithMouse.Reset();
                        charRes.Resource.SetActive(true);
                        charRes.Resource.animation.Play("Combat_Idle");
                    }
                }
                else
                {
                    // Deselected models are hidden and their animation stopped, so only the
                    // selected model stays visible and animating.
                    charRes.Resource.SetActive(false);
                    charRes.Resource.animation.Stop();
                }
            }
        }

        /// <summary>
        /// Per-item callback from the carousel. It works out the selected, recruitable and
        /// upgrade-ready states for one portrait.
        /// </summary>
        private void redrawGoddessItem(int itemIndex)
        {
            GameObject goItem = this.goddessList.GetListItem(itemIndex);

            GUIPortraitItem uiPortraitItem = goItem.GetComponent<GUIPortraitItem>();
            if (uiPortraitItem == null)
            {
                uiPortraitItem = goItem.AddComponent<GUIPortraitItem>();
            }

            int goddessID = this.allGoddessIDs[itemIndex];
            bool isSelectedGoddess = goddessID == this.selectedGoddessID;
            Character character = GameWorld.Instance.CurrentCharacter;
            bool hasGoddess = character.HasGoddess(goddessID);
            bool isReadyToConjure = character.DidGoddessRecruitable(goddessID);

            // The recruit sprite appears only when the goddess isn't owned and can be recruited
            // now.
            bool isShowConjureSprite = !hasGoddess && isReadyToConjure;

            bool isReadyUpgrade = false;
            if (!hasGoddess)
            {
                // For a goddess not owned, the upgrade marker shows recruitability instead.
                isReadyUpgrade = isReadyToConjure;
            }
            else
            {
                // 判断升级所需信物是否足够
                Goddess goddess = character.GetGoddessByID(goddessID);
                int toke = ItemCore.Instance.TearOfGoddessItemId;
                int cost = Formulas.CalcGoddessUpgradeTearCost();
                if (goddess != null)
                {
                    // Mirrors redrawUpgradeCost, so the carousel's upgrade marker uses the same
                    // cost the panel displays.
                    if (goddess.Level >= Formulas.CalcGoddessUpgradeQualityLvNeedLevel(goddess.QualityLv))
                    {
                        cost = Formulas.CalcGoddessUpgradeQualityCostTearOfGoddess(goddess.QualityLv);
                    }
                }
                // The marker needs the goddess below both the character level and the max level,
                // plus enough tears for the shown cost.
                isReadyUpgrade = goddess.Level < character.Level
                         && goddess.Level < GoddessCore.Instance.MaxGoddessLevel
                         && character.HasEnoughItem(toke, cost);
            }

            uiPortraitItem.RedrawGoddessPortraitItem(goddessID, isShowConjureSprite, isSelectedGoddess, isReadyUpgrade, false);
        }

        private void setModelShader(int goddessID, string sharderName)
        {
            GameObject goddessModel = this.goddessResources[goddessID].Resource;
            SkinnedMeshRenderer[] renders = goddessModel.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            // Expects exactly one skinned mesh; only the first renderer's material shader is
            // swapped.
            OlympusDebug.Assert(renders.Length == 1);
            SkinnedMeshRenderer curRender = renders[0];
            // The shader is looked up by name on every call and set on that renderer's material.
            Shader shader = ShadersLoader.GetShader(sharderName);
            curRender.material.shader = shader;
        }

        /// <summary>
        /// 比较女神
        /// </summary>
        /// <param name="goddessID1"></param>
        /// <param name="goddessID2"></param>
        /// <returns></returns>
        private int sortByIndex(int goddessID1, int goddessID2)
        {
            // Compares config Index values in ascending order. Example: Index 5 against Index 2
            // returns a positive value, so the second goddess sorts first.
            int index1 = GoddessCore.Instance.GetGoddessConfig(goddessID1).Index;
            int index2 = GoddessCore.Instance.GetGoddessConfig(goddessID2).Index;
            return index1.CompareTo(index2);
        }
    }
}
