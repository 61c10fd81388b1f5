/*
 * Drives a skill-upgrade panel for either the current character or one of its pets, chosen by
 * currentPetID, where -1 means the character itself. Awake caches the widgets and clones five
 * skill-item slots. OnEnable and Redraw rebuild the whole view through redraw, which fills the
 * name, the cost row, the selected skill's details, the slot list and the upgrade button from the
 * owner's SkillsInfo and AllSkills. Clicking upgrade checks the level cap and the blue-soul
 * balance before sending a request. When the character raises an upgrade event, a cloned animation
 * plays; its last frame schedules the upgrade text, plays the level-up tween and redraws. Init
 * must subscribe before events can arrive, Close unsubscribes, and OnDisable discards leftover
 * effect clones and pending text timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.RoundCombat;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Widget references all come from the GameObjectRef on the same object; Init and Close form a
    /// pair that adds and removes the character event handlers.
    /// </summary>
    public class SkillPanel : SubGUIBehaviour
    {

        /// <summary>
        /// Raised from handleOnBlueSoulChanged each time the character reports a change in its blue
        /// soul count, so listeners outside the panel can refresh.
        /// </summary>
        public event Action OnBlueSoulChanged;
        /// <summary>
        /// Raised on each upgrade success event, right after the upgrade animation starts, so
        /// listeners run before the panel itself has redrawn.
        /// </summary>
        public event Action OnSkillUpgraded;

        /// <summary>
        /// Selects whose skills are shown: -1 reads the character's own SkillsInfo and AllSkills,
        /// and any other value is passed to GetPetByID.
        /// </summary>
        private int currentPetID;
        private GameObject goUpgradeButton;
        private GameObject goUpgradeCostRoot;

        private UISprite spriteCost;
        private UILabel labelSkillTips;
        private UILabel labelStrengthOfFaithRemain;
        private UILabel labelStrengthOfFaith;
        private UILabel labelCost;

        private UILabel labelPetName;
        private UILabel labelSkillDamage;
        private UILabel labelUnlockCondition;
        private UILabel labelUnlockTitle;
        private UILabel labelSkillName;
        private UILabel labelkSkillLv;
        private UISprite spriteSkillIcon;
        private UISprite spriteEndSkillIcon;
        private UIGrid gridSkillItems;
        
        /// <summary>
        /// Animation templates used round-robin by redrawSkillUpgradeAnimation; the templates stay
        /// hidden and only their clones play.
        /// </summary>
        private List<GameObject> goAnimationUpgrades;
        /// <summary>
        /// Index of the next template to clone. It wraps to 0 on reaching the count, so with two
        /// templates successive upgrades play Anim_1, Anim_2, Anim_1.
        /// </summary>
        private int idxAnimUpgrade;
        private GameObject goAnimLevelUp;
        private GameObject goSpriteLevelUp;

        private GameObject selectedSkillMask;
        private GameObject selectedEndSkillMask;


        /// <summary>
        /// Skill whose details, cost and upgrade button are shown. It is set from the first entry
        /// of the skill list in SetCurrentCharacterInfo, or by clicking a slot.
        /// </summary>
        private int selectSkillId = 0;

        /// <summary>
        /// The five slot clones created in Awake; skills past the fifth are never shown.
        /// </summary>
        private List<GameObject> goSkills = null;
        private GameObject goSkillItemTemplate = null;
        /// <summary>
        /// Upgrade animation clones. They are destroyed individually when their last frame fires,
        /// or all together by DestroyEffects on disable.
        /// </summary>
        private List<GameObject> goEffects = null;
        /// <summary>
        /// Maps a slot object to the skill it currently shows. Entries are overwritten on each
        /// redrawSkillItems and never removed, and onSelectSkillButton resolves clicks through this
        /// map.
        /// </summary>
        private Dictionary<GameObject, int> skillItem2SkillIds;

        /// <summary>
        /// Milliseconds between successive lines of upgrade text: line i, counted from 0, appears
        /// after (i+1)*300 ms.
        /// </summary>
        private int skillEffectUpgradeShowDelay = 300;
        /// <summary>
        /// Pending timers for that text, kept so they can be closed when the panel is disabled.
        /// </summary>
        private List<Timer> skillEffectUpgradeTimers;


        void Awake()
        {

            // Every widget is looked up by name here. A missing key or component fails at this
            // point, before any redraw.
            GameObjectRef refObj = GetComponent<GameObjectRef>();
            goUpgradeButton = refObj["Button_UpgradeSkill"];
            goUpgradeCostRoot = refObj["UpgradeCostRoot"];
            goAnimLevelUp = refObj["Anim_LevelUp"];
            goSpriteLevelUp = refObj["Sprite_LevelUp"];
            goSkillItemTemplate = refObj["SkillItemTemplate"];
            this.selectedSkillMask = refObj["Skill_Mask"];
            this.selectedEndSkillMask = refObj["EndSkill_Mask"];

            this.labelStrengthOfFaithRemain = refObj["Label_StrengthOfFaith_Remain"].GetComponent<UILabel>();
            this.labelStrengthOfFaith = refObj["Label_StrengthOfFaith"].GetComponent<UILabel>();
            this.labelCost = refObj["Label_Cost"].GetComponent<UILabel>();

            this.labelSkillTips = refObj["Label_SkillTips"].GetComponent<UILabel>();

            this.labelPetName = refObj["Label_PetName"].GetComponent<UILabel>();
            this.spriteCost = refObj["Sprite_Cost"].GetComponent<UISprite>();
            this.labelSkillDamage = refObj["Label_SkillDamage"].GetComponent<UILabel>();
            this.labelUnlockCondition = refObj["Label_UnlockCondition"].GetComponent<UILabel>();
            this.labelUnlockTitle = refObj["Label_UnlockTitle"].GetComponent<UILabel>();

            this.labelSkillName = refObj["Label_SkillName"].GetComponent<UILabel>();
            this.labelkSkillLv = refObj["Label_Lv"].GetComponent<UILabel>();
            this.spriteSkillIcon = refObj["Skill_Icon"].GetComponent<UISprite>();
            this.gridSkillItems = refObj["SkillItems"].GetComponent<UIGrid>();

           
            GameObject goAnim1 = refObj["Anim_1"];
            GameObject goAnim2 = refObj["Anim_2"];
            goAnimationUpgrades = new List<GameObject>
            {
                goAnim1,
                goAnim2
            };
            // The level-up visuals start hidden and are shown only by redrawSkillLevelUpEffect.
            goAnimLevelUp.SetActive(false);
            goSpriteLevelUp.SetActive(false);

            goSkills = new List<GameObject>();
            // The template stays inactive so that only its clones appear in the grid. Each clone
            // takes the template's parent and scale so the UIGrid lays them out as siblings.
            goSkillItemTemplate.SetActive(false);
            for (int i = 0; i < 5; i++)
            {
                GameObject skillItem = Instantiate(this.goSkillItemTemplate) as GameObject;
                skillItem.SetActive(true);
                skillItem.transform.parent = this.goSkillItemTemplate.transform.parent;
                skillItem.transform.localScale = this.goSkillItemTemplate.transform.localScale;
                goSkills.Add(skillItem);
            }
            // Repositions once, after all five clones are parented, so the grid spaces them in a
            // single pass.
            gridSkillItems.Reposition();

            skillItem2SkillIds = new Dictionary<GameObject, int>();
            goEffects = new List<GameObject>();

            skillEffectUpgradeTimers = new List<Timer>();

        }

        void OnEnable()
        {

            // With no current character there is nothing to read, so the panel keeps whatever it
            // showed before.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            // Hides the animation templates themselves, so only clones made by
            // redrawSkillUpgradeAnimation are visible.
            foreach (var animOjb in goAnimationUpgrades)
            {
                animOjb.SetActive(false);
            }
            redraw();
        }


        void OnDisable()
        {
            // Clears effect clones and pending timers, so a later enable starts without stale
            // effects or late text popups.
            DestroyEffects();
            DestorySkillEffectUpgradeTimer();
        }


        public override void Init()
        {
            // Both the pet unique-skill event and the character skill event go to the same
            // handler, so every successful upgrade plays the same animation. If no character
            // exists at this point, nothing is subscribed.
            base.Init();
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character != null)
            {
                character.OnPetUniqueSkillUpgraded += handleOnPetSkillUpgradedSucceeded;
                character.OnSkillUpgraded += handleOnPetSkillUpgradedSucceeded;
                character.OnDemonSoulChanged += handleOnBlueSoulChanged;
            }
        }

        public override void Close()
        {
            base.Close();
            // Deactivating here also runs OnDisable, which clears effects and timers before the
            // handlers are removed.
            this.gameObject.SetActive(false);

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character != null)
            {
                // Removes the same three handlers that Init added on the current character.
                character.OnPetUniqueSkillUpgraded -= handleOnPetSkillUpgradedSucceeded;
                character.OnSkillUpgraded -= handleOnPetSkillUpgradedSucceeded;
                character.OnDemonSoulChanged -= handleOnBlueSoulChanged;
            }
        }


        public void Redraw()
        {
            redraw();
        }

        /// <summary>
        /// Returns early when the same id is given again, so the selection is reset only when the
        /// owner actually changes. Only state changes here; the display updates on the next redraw.
        /// </summary>
        public void SetCurrentCharacterInfo(int currentPetID)
        {
            if (this.currentPetID == currentPetID)
            {
                return;
            }
            this.currentPetID = currentPetID;
            List<int> petSkillIDList = null;
            Character character = GameWorld.Instance.CurrentCharacter;
            // A positive id reads the pet's skill list; zero or a negative id reads the
            // character's own list.
            if (currentPetID > 0)
            {
                Pet pet = character.GetPetByID(currentPetID);
                OlympusDebug.Assert(pet != null);
                petSkillIDList = pet.AllSkills;
            }
            else
            {
                petSkillIDList = character.AllSkills;
            }
            // Indexes element 0, so the owner's skill list must not be empty.
            selectSkillId = petSkillIDList[0];
        }


        /// <summary>
        /// Closing each timer stops its pending text line. The list is then emptied so the same
        /// timers are not closed twice.
        /// </summary>
        public void DestorySkillEffectUpgradeTimer()
        {
            foreach (var item in skillEffectUpgradeTimers)
            {
                item.Close();
            }
            skillEffectUpgradeTimers.Clear();
        }




        public void DestroyEffects()
        {
            foreach (GameObject goEffect in goEffects)
            {
                Destroy(goEffect);
            }
            goEffects.Clear();
        }

        #region User Event Handlers


        /// <summary>
        /// Looks the button up again by name, so the result does not depend on the field cached in
        /// Awake.
        /// </summary>
        public GameObject GetButtonUpgrade()
        {
            GameObjectRef refObj = GetComponent<GameObjectRef>();
            return refObj["Button_UpgradeSkill"];
        }

        private void onSelectSkillButton(GameObject sender)
        {
            // The click comes from a child of the slot, so the slot itself is the sender's parent.
            // That parent is the key in skillItem2SkillIds, and clicks from unregistered objects
            // are ignored.
            GameObject goParent = sender.transform.parent.gameObject;
            if (skillItem2SkillIds.ContainsKey(goParent))
            {
                selectSkillId = skillItem2SkillIds[goParent];
                redraw();
            }
        }


        private void onClickUpgradeButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int skillLv = 0;
            int maxLevel = 0;
            // The required quality level feeds both the level cap and the cost formula.
            int qualityLv = SkillCore.Instance.GetRequiredQualityLevel(selectSkillId);
            if (currentPetID == -1)
            {
                // Indexes SkillsInfo directly, so the selected skill must be present in it;
                // getSkillLevel instead returns -1 for a missing skill.
                skillLv = character.SkillsInfo[selectSkillId];
                // The cap depends on the quality level and on the owner's level: the character's
                // here, the pet's in the other branch.
                maxLevel = Formulas.CalcMaxSkillLevel(qualityLv, character.Level);
            }
            else
            {
                Pet pet = character.GetPetByID(currentPetID);
                skillLv = pet.SkillsInfo[selectSkillId];
                maxLevel = Formulas.CalcMaxSkillLevel(qualityLv, pet.Level);
            }

            // At or above the cap, a text notice is shown and no request is sent.
            if (skillLv >= maxLevel)
            {
                NotifyCore.DisplayTextNotify("■ 技能等级已达到上限 ■");
                return;
            }

            int reqSoul = Formulas.CalcSkillUpgradeCostSoul(skillLv, qualityLv);
            int hasSoul = character.BlueDemonSoul;

            // If the blue soul falls short of the cost, the prompt for acquiring that resource
            // opens instead of sending a request.
            if (hasSoul < reqSoul)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.BlueSoul);
                return;
            }

            // Pet upgrades go through OperationCore as a tracked online operation, which
            // handleOnPetSkillUpgradedSucceeded later completes. Character upgrades are sent
            // straight through NetworkCore with no response callback.
            if (currentPetID != -1)
            {
                Pet pet = character.GetPetByID(currentPetID);
                OperationCore.Instance.DoOnlineOperation(OperationType.UpgradePetUniqueSkill,
                  UpgradePetSkill.Build(pet.UID, selectSkillId), false);
            }
            else
            {
                NetworkCore.Instance.Send(UpgradeSkill.Build(selectSkillId), null);
            }
        }

        #endregion

        #region

        //绘制界面
        private void redraw()
        {
            // The name label's color follows the owner's HallowPowerLv.
            Character character = GameWorld.Instance.CurrentCharacter;

            if (currentPetID == -1)
            {
                labelPetName.text = character.Name;
                GUIHelper.SetAttrColor(character.HallowPowerLv, labelPetName);
            }
            else
            {
                Pet pet = character.GetPetByID(currentPetID);
                labelPetName.text = pet.Name;
                GUIHelper.SetAttrColor(pet.HallowPowerLv, labelPetName);
            }

            // Each sub-step reads the current state on its own, so the order only decides which
            // widgets are updated first.
            redrawUpgradeCost();
            redrawSelectedSkillInfo();

            // 技能列表
            redrawSkillItems();

            // 按钮
            redrawButtons();
        }

        private void redrawUpgradeCost()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int skillLv = getSkillLevel(selectSkillId);

            // Unlearned skills (level 0) and skills absent from SkillsInfo (level -1 from
            // getSkillLevel) hide the whole cost row.
            if (skillLv <= 0)
            {
                goUpgradeCostRoot.SetActive(false);
                return;
            }
            goUpgradeCostRoot.SetActive(true);

            int qualityLv = SkillCore.Instance.GetRequiredQualityLevel(selectSkillId);
            int reqSoul = Formulas.CalcSkillUpgradeCostSoul(skillLv, qualityLv);
            int hasSoul = character.BlueDemonSoul;

            spriteCost.spriteName = "Icon_BlueSoul";

            // The remaining amount is wrapped in parentheses with a leading word, and the required
            // amount is shown on its own.
            this.labelStrengthOfFaithRemain.text = "(现有" + hasSoul.ToString() + ")";
            this.labelStrengthOfFaith.text = reqSoul.ToString();

            // 调整中心位置
            Vector3 strengthOfFaithRemainPos = this.labelStrengthOfFaithRemain.transform.localPosition;

            // Lays the row out right to left, starting from the remaining-amount label. Each
            // element is placed at the previous element's x minus that previous element's width
            // minus 6. For example, a remain label at x=100 with width 40 puts the cost number at
            // 54; if the number is 20 wide, the icon goes to 28.
            this.labelStrengthOfFaith.transform.localPosition = new Vector3(
                strengthOfFaithRemainPos.x - this.labelStrengthOfFaithRemain.width - 6,
                strengthOfFaithRemainPos.y,
                strengthOfFaithRemainPos.z);

            this.spriteCost .transform.localPosition = new Vector3(
                this.labelStrengthOfFaith.transform.localPosition.x - this.labelStrengthOfFaith.width - 6,
                strengthOfFaithRemainPos.y,
                strengthOfFaithRemainPos.z);

            this.labelCost.transform.localPosition = new Vector3(
                this.spriteCost.transform.localPosition.x - this.spriteCost.width - 6,
                strengthOfFaithRemainPos.y,
                strengthOfFaithRemainPos.z);
        }


        /// <summary>
        /// Builds the detail view for selectSkillId, which covers the name, icon, the value line,
        /// the description, the tips, and the level or unlock text.
        /// </summary>
        private void redrawSelectedSkillInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int skillId = this.selectSkillId;
            int skillLv = getSkillLevel(selectSkillId);

            FightingMode fightingMode;
            if (currentPetID == -1)
            {
                fightingMode = character.FightingMode;
            }
            else
            {
                Pet pet = character.GetPetByID(currentPetID);
                fightingMode = pet.FightingMode;
            }

            // Unique skills get the end-skill frame; every other type gets the normal frame.
            bool esMask = (SkillCore.Instance.GetSkillType(skillId) == SkillType.Unique);
            selectedSkillMask.SetActive(!esMask);
            selectedEndSkillMask.SetActive(esMask);

            labelSkillName.text = SkillCore.Instance.GetSkillNameByID(skillId);
            // An unlearned skill (0 or -1) is previewed at level 1. The level is then adjusted by
            // CalcFixSkillLevel using the skill's required quality level, and the adjusted level
            // drives every lookup below.
            int iSkillLv = Math.Max(1, skillLv);
            iSkillLv = Formulas.CalcFixSkillLevel(SkillCore.Instance.GetSkillConfig(skillId).RequiredQualityLevel, iSkillLv);
            string strSkillVal = string.Empty;

            spriteSkillIcon.spriteName = SkillCore.Instance.GetSkillIconByID(skillId);
            SkillType skillType = SkillCore.Instance.GetSkillType(skillId);
            // Passive skills show the EffectValue at the adjusted level, followed by an attribute
            // name chosen from the owner's attack type. Both owner branches build the same text.
            if (skillType == SkillType.Passive)
            {
                string retPassveAttrType = SkillCore.Instance.GetPassiveAttrType(skillId);
                if (currentPetID == -1)
                {
                    int value = SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "EffectValue");
                    string passiveAttr = Utils.GetPassiveAttr(retPassveAttrType, Formulas.CalcAttackTypeByFightingMode(fightingMode));
                    strSkillVal = string.Format("增加 {0}", value) + passiveAttr;
                }
                else
                {
                    int value = SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "EffectValue");
                    string passiveAttr = Utils.GetPassiveAttr(retPassveAttrType, Formulas.CalcAttackTypeByFightingMode(fightingMode));
                    strSkillVal = string.Format("增加 {0}", value) + passiveAttr;
                }
            }
            else if (SkillCore.Instance.IsCureSkillType(skillId))
            {
                // Cure strength is the owner's TotalAtk scaled by this percentage, plus CureValue,
                // passed through CalcFinalDamage with the skill's Range. For example, TotalAtk
                // 1000 at 150 percent gives 1500 before CureValue is added.
                int strengthAddtion = SkillCore.Instance.GetSkillStrengthAddtion(skillId, iSkillLv);

                if (currentPetID == -1)
                {
                    int cureFormula = Formulas.CalcFinalDamage((int)(character.TotalAtk * strengthAddtion / 100.0f) +
                                SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "CureValue"),
                                SkillCore.Instance.GetSkillConfig(skillId).Range);

                    strSkillVal = string.Format("治疗强度 {0}", cureFormula);
                }
                else
                {
                    Pet pet = character.GetPetByID(currentPetID);
                    int cureFormula = Formulas.CalcFinalDamage((int)(pet.TotalAtk * strengthAddtion / 100.0f) +
                                SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "CureValue"),
                                SkillCore.Instance.GetSkillConfig(skillId).Range);

                    strSkillVal = string.Format("治疗强度 {0}", cureFormula);
                }


            }
            else
            {
                // Other skills show only the gain over level 0: the level-0 strength and fixed
                // damage are subtracted first. If the final result is not positive, the value line
                // stays empty.
                int addStrength = SkillCore.Instance.GetSkillStrengthAddtion(skillId, iSkillLv)
                                   - SkillCore.Instance.GetSkillStrengthAddtion(skillId, 0);
                int addFix = SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, iSkillLv)
                                  - SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, 0);
                if (currentPetID == -1)
                {
                    int attackFormula = Formulas.CalcFinalDamage((int)(character.TotalAtk * addStrength / 100.0f) +
                                                        addFix, SkillCore.Instance.GetSkillConfig(skillId).Range);

                    if (attackFormula > 0)
                    {
                        if (Formulas.CalcAttackTypeByFightingMode(fightingMode) == AttackType.PhysicalAttack)
                        {
                            strSkillVal = string.Format("物理伤害增加 {0}", attackFormula);
                        }
                        else
                        {
                            strSkillVal = string.Format("魔法伤害增加 {0}", attackFormula);
                        }
                    }
                }
                else
                {
                    Pet pet = character.GetPetByID(currentPetID);
                    int attackFormula = Formulas.CalcFinalDamage((int)(pet.TotalAtk * addStrength / 100.0f) +
                                                      addFix, SkillCore.Instance.GetSkillConfig(skillId).Range);
                    if (attackFormula > 0)
                    {
                        if (Formulas.CalcAttackTypeByFightingMode(fightingMode) == AttackType.PhysicalAttack)
                        {
                            strSkillVal = string.Format("物理伤害增加 {0}", attackFormula);
                        }
                        else
                        {
                            strSkillVal = string.Format("魔法伤害增加 {0}", attackFormula);
                        }
                    }
                }

            }
            // The value line comes first and the configured description follows on a second line;
            // either can be empty.
            string skillValueDescriptionByID = SkillCore.Instance.GetSkillValueDescriptionByID(skillId, iSkillLv);
            labelSkillDamage.text = string.Format("{0}\n{1}", strSkillVal, skillValueDescriptionByID);
            labelSkillTips.text = Utils.GetSkillDesc(skillId, iSkillLv, Formulas.CalcAttackTypeByFightingMode(fightingMode));

            // Unlearned skills hide the level text and instead name the quality tier that unlocks
            // them, using the color alias for the required quality level.
            if (skillLv <= 0)
            {
                this.labelkSkillLv.text = string.Empty;
                int rlv = SkillCore.Instance.GetRequiredQualityLevel(skillId);
                string tLv = Utils.GetQualityColorAlias(rlv);
                this.labelUnlockTitle.text = string.Format("{0}解锁", tLv);
                this.labelUnlockCondition.text = string.Format("神力进阶至{0}后解锁", tLv);
            }
            else
            {
                this.labelkSkillLv.text = "Lv." + skillLv.ToString();
                this.labelUnlockTitle.text = string.Empty;
                this.labelUnlockCondition.text = string.Empty;
            }
        }

        /// <summary>
        /// Fills the slots in the order of the owner's skill list and records which skill each slot
        /// shows.
        /// </summary>
        private void redrawSkillItems()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            List<int> petSkillIDList = null;
            if (currentPetID == -1)
            {
                petSkillIDList = character.AllSkills;
            }
            else
            {
                petSkillIDList = character.GetPetByID(currentPetID).AllSkills;
            }

            int i = 0;
            foreach (int skillId in petSkillIDList)
            {
                // Skills past the fifth are dropped. At that point every slot is already filled,
                // so skipping the hiding loop below leaves nothing visible that should be hidden.
                if (goSkills.Count <= i)
                {
                    return;
                }

                GameObject goSkillItem = goSkills[i];

                GameObjectRef refObj = goSkillItem.GetComponent<GameObjectRef>();
                // A slot without a GameObjectRef ends the pass, leaving that slot and all later
                // ones as they were.
                if (refObj == null)
                {
                    return;
                }

                // 初始化映射关系
                if (skillItem2SkillIds.ContainsKey(goSkillItem))
                {
                    skillItem2SkillIds[goSkillItem] = skillId;
                }
                else
                {
                    skillItem2SkillIds.Add(goSkillItem, skillId);
                }

                goSkillItem.SetActive(true);

                GameObject csEndSkillMask = refObj["EndSkill_Mask"];
                GameObject csSkillMask = refObj["Skill_Mask"];

                bool esMask = (SkillCore.Instance.GetSkillType(skillId) == SkillType.Unique);
                csSkillMask.SetActive(!esMask);
                csEndSkillMask.SetActive(esMask);

                string iconName = SkillCore.Instance.GetSkillIconByID(skillId);
                UISprite spriteSkillIcon = refObj["Skill_Icon"].GetComponent<UISprite>();
                spriteSkillIcon.spriteName = iconName;

                UISprite spriteSkillIconGrey = refObj["Skill_Icon_Grey"].GetComponent<UISprite>();
                spriteSkillIconGrey.spriteName = iconName;

                int skillLv = getSkillLevel(skillId);
                // Learned skills show the coloured icon, and unlearned ones (0 or -1) show the
                // grey copy.
                spriteSkillIcon.gameObject.SetActive(skillLv > 0);
                spriteSkillIconGrey.gameObject.SetActive(skillLv <= 0);

                // 当前选中技能
                GameObject csSelectEffect = refObj["SelectEffect"].gameObject;
                // Highlights the slot whose skill matches the current selection.
                csSelectEffect.SetActive(selectSkillId == skillId);

                // 技能升级提示
                int qualityLv = SkillCore.Instance.GetRequiredQualityLevel(skillId);
                int pMaxLv = 0;
                if (currentPetID == -1)
                {
                    pMaxLv = character.Level;
                }
                else
                {
                    Pet pet = character.GetPetByID(currentPetID);
                    pMaxLv = pet.Level;
                }

                // The upgrade hint appears only when the skill is learned, is below the cap for
                // the owner's level, and the current blue soul covers the next cost. These are the
                // same checks onClickUpgradeButton makes before sending.
                GameObject csUpgradeTips = refObj["Upgrade_Tips"].gameObject;
                csUpgradeTips.SetActive(skillLv > 0 && skillLv < Formulas.CalcMaxSkillLevel(qualityLv, pMaxLv)
                   && character.BlueDemonSoul >= Formulas.CalcSkillUpgradeCostSoul(skillLv, qualityLv));
                i++;
            }

            // Hides the slots left over when the list is shorter than five; for example, three
            // skills leave slots 3 and 4 inactive.
            for (int j = i; j < goSkills.Count; j++)
            {
                goSkills[j].SetActive(false);
            }
        }


        private void redrawButtons()
        {
            // The button is shown for any learned skill; the cap and cost are only checked when it
            // is clicked.
            int skillLv = getSkillLevel(selectSkillId);
            goUpgradeButton.SetActive(skillLv > 0);
        }

        /// <summary>
        /// Restarts the alpha tween from its beginning and shows both level-up objects. A timer
        /// hides them after the tween's duration, converted from seconds to milliseconds.
        /// </summary>
        private void redrawSkillLevelUpEffect()
        {

            TweenAlpha animAlpha = goSpriteLevelUp.gameObject.GetComponent<TweenAlpha>();
            animAlpha.ResetToBeginning();
            animAlpha.enabled = true;

            goAnimLevelUp.SetActive(true);
            goSpriteLevelUp.SetActive(true);

            Timer.SetTimer(animAlpha.duration * 1000, delegate(object sender, System.Timers.ElapsedEventArgs e)
            {
                goAnimLevelUp.SetActive(false);
                goSpriteLevelUp.SetActive(false);
            });
        }

        /// <summary>
        /// Runs after an upgrade. It uses the formulas of redrawSelectedSkillInfo, but each value
        /// is the difference between the current level and the level below, prefixed with "+".
        /// </summary>
        private void showSkillUpgradeInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int skillId = this.selectSkillId;
            int skillLv = getSkillLevel(selectSkillId);

            FightingMode fightingMode;
            if (currentPetID == -1)
            {
                fightingMode = character.FightingMode;
            }
            else
            {
                Pet pet = character.GetPetByID(currentPetID);
                fightingMode = pet.FightingMode;
            }

            // Applies the same level adjustment as the detail view, so iSkillLv - 1 is the level
            // just before the upgrade.
            int iSkillLv = Math.Max(1, skillLv);
            iSkillLv = Formulas.CalcFixSkillLevel(SkillCore.Instance.GetSkillConfig(skillId).RequiredQualityLevel, iSkillLv);

            string strSkillVal = string.Empty;

            spriteSkillIcon.spriteName = SkillCore.Instance.GetSkillIconByID(skillId);
            SkillType skillType = SkillCore.Instance.GetSkillType(skillId);
            if (skillType == SkillType.Passive)
            {
                string retPassveAttrType = SkillCore.Instance.GetPassiveAttrType(skillId);
                if (currentPetID == -1)
                {

                    int curValue = SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "EffectValue");
                    int formerValue = SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv - 1, "EffectValue");
                    string passiveAttr = Utils.GetPassiveAttr(retPassveAttrType, Formulas.CalcAttackTypeByFightingMode(fightingMode));

                    strSkillVal = passiveAttr + string.Format("增加 {0}", "+"
                        + (curValue - formerValue));
                }
                else
                {

                    int curValue = SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "EffectValue");
                    int formerValue = SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv - 1, "EffectValue");
                    string passiveAttr = Utils.GetPassiveAttr(retPassveAttrType, Formulas.CalcAttackTypeByFightingMode(fightingMode));
                    strSkillVal = passiveAttr + string.Format("增加 {0}", "+"
                        + (curValue - formerValue));
                }
            }
            else if (SkillCore.Instance.IsCureSkillType(skillId))
            {
                // 治疗类攻击
                int strengthAddtion
                    = SkillCore.Instance.GetSkillStrengthAddtion(skillId, iSkillLv);
                // strengthAddtion is taken at the current level for both results, so the strength
                // term is identical in both and only CureValue changes between the two inputs.
                if (currentPetID == -1)
                {
                    int cureFormula
                        = Formulas.CalcFinalDamage((int)(character.TotalAtk * strengthAddtion / 100.0f)
                            + SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "CureValue"),
                        SkillCore.Instance.GetSkillConfig(skillId).Range);
                    int preCureFormula
                        = Formulas.CalcFinalDamage((int)(character.TotalAtk * strengthAddtion / 100.0f)
                            + SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv - 1, "CureValue"),
                        SkillCore.Instance.GetSkillConfig(skillId).Range);

                    strSkillVal = string.Format("治疗强度 {0}", "+" + (cureFormula - preCureFormula));
                }
                else
                {
                    Pet pet = character.GetPetByID(currentPetID);
                    int cureFormula
                        = Formulas.CalcFinalDamage((int)(pet.TotalAtk * strengthAddtion / 100.0f)
                            + SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv, "CureValue"),
                        SkillCore.Instance.GetSkillConfig(skillId).Range);
                    int preCureFormula
                        = Formulas.CalcFinalDamage((int)(pet.TotalAtk * strengthAddtion / 100.0f)
                            + SkillCore.Instance.GetSkillAddtion(skillId, iSkillLv - 1, "CureValue"),
                        SkillCore.Instance.GetSkillConfig(skillId).Range);

                    strSkillVal = string.Format("治疗强度 {0}", "+" + (cureFormula - preCureFormula));
                }
            }
            else
            {
                int addStrength;
                int addFix;
                int addStrength2;
                int addFix2;
                // Non-Normal types measure strength and fixed damage as a gain over level 0, as
                // the detail view does. Normal skills use the absolute values at each level.
                if (skillType != SkillType.Normal)
                {
                    addStrength = SkillCore.Instance.GetSkillStrengthAddtion(skillId, iSkillLv)
                                       - SkillCore.Instance.GetSkillStrengthAddtion(skillId, 0);
                    addFix = SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, iSkillLv)
                                  - SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, 0);
                    addStrength2 = SkillCore.Instance.GetSkillStrengthAddtion(skillId, iSkillLv - 1)
                                       - SkillCore.Instance.GetSkillStrengthAddtion(skillId, 0);
                    addFix2 = SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, iSkillLv - 1)
                                  - SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, 0);
                }
                else
                {
                    addStrength = SkillCore.Instance.GetSkillStrengthAddtion(skillId, iSkillLv);
                    addFix = SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, iSkillLv);
                    addStrength2 = SkillCore.Instance.GetSkillStrengthAddtion(skillId, iSkillLv - 1);
                    addFix2 = SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, iSkillLv - 1);
                }

                if (currentPetID == -1)
                {
                    int attackFormula
                        = Formulas.CalcFinalDamage((int)(character.TotalAtk * addStrength / 100.0f)
                            + addFix, SkillCore.Instance.GetSkillConfig(skillId).Range);
                    int preAttackFormula
                        = Formulas.CalcFinalDamage((int)(character.TotalAtk * addStrength2 / 100.0f)
                            + addFix2, SkillCore.Instance.GetSkillConfig(skillId).Range);
                    // No value line is produced when the gain between the two levels is zero or
                    // negative.
                    if (attackFormula - preAttackFormula > 0)
                    {
                        if (Formulas.CalcAttackTypeByFightingMode(fightingMode) == AttackType.PhysicalAttack)
                        {
                            strSkillVal = string.Format("物理伤害增加 {0}", "+" + (attackFormula - preAttackFormula));

                        }
                        else
                        {
                            strSkillVal = string.Format("魔法伤害增加 {0}", "+" + (attackFormula - preAttackFormula));
                        }
                    }
                }
                else
                {
                    Pet pet = character.GetPetByID(currentPetID);
                    int attackFormula
                        = Formulas.CalcFinalDamage((int)(pet.TotalAtk * addStrength / 100.0f)
                            + addFix, SkillCore.Instance.GetSkillConfig(skillId).Range);
                    int preAttackFormula
                        = Formulas.CalcFinalDamage((int)(pet.TotalAtk * addStrength2 / 100.0f)
                            + addFix2, SkillCore.Instance.GetSkillConfig(skillId).Range);
                    if (attackFormula - preAttackFormula > 0)
                    {
                        if (Formulas.CalcAttackTypeByFightingMode(fightingMode) == AttackType.PhysicalAttack)
                        {
                            strSkillVal = string.Format("物理伤害增加 {0}", "+" + (attackFormula - preAttackFormula));
                        }
                        else
                        {
                            strSkillVal = string.Format("魔法伤害增加 {0}", "+" + (attackFormula - preAttackFormula));
                        }
                    }
                }
            }
            string skillValueDescriptionByID = SkillCore.Instance.GetSkillUpgradeDescriptionByID(skillId, iSkillLv);
            string cHangeStr = string.Format("{0}\n{1}", strSkillVal, skillValueDescriptionByID);

            // Each line of the combined text becomes its own popup. With two lines and a 300 ms
            // delay, they appear at 300 ms and 600 ms.
            string[] effectChanges = cHangeStr.Split("\n".ToCharArray());

            for (int i = 0; i < effectChanges.Length; i++)
            {
                string effectChange = effectChanges[i];

                // effectChange is declared inside the loop body, so each lambda captures its own
                // line rather than the last one.
                Timer curTimer = Timer.SetTimer(
                    (i + 1) * skillEffectUpgradeShowDelay,
                   (sender, e) =>
                   {
                       GUIResource.DisplaySkillEffectChanged(effectChange);
                   });

                // Stored so that DestorySkillEffectUpgradeTimer can close any timers still pending
                // when the panel is disabled.
                skillEffectUpgradeTimers.Add(curTimer);
            }
        }

        //绘制技能升级动画
        private void redrawSkillUpgradeAnimation(AnimationTriggerDelegate todo)
        {
            // Clones the current template under the same parent with the same local transform. It
            // then attaches the given delegate through an AnimationListener, adding one if the
            // clone lacks it, and advances the round-robin index.
            if (goAnimationUpgrades.Count > 0)
            {
                GameObject goEffect = Instantiate(goAnimationUpgrades[idxAnimUpgrade]) as GameObject;

                goEffect.transform.parent = goAnimationUpgrades[idxAnimUpgrade].transform.parent;
                goEffect.transform.localPosition = goAnimationUpgrades[idxAnimUpgrade].transform.localPosition;
                goEffect.transform.localRotation = goAnimationUpgrades[idxAnimUpgrade].transform.localRotation;
                goEffect.transform.localScale = goAnimationUpgrades[idxAnimUpgrade].transform.localScale;

                goEffect.SetActive(true);

                AnimationListener animationListener = goEffect.GetComponent<AnimationListener>();
                if (animationListener == null)
                {
                    animationListener = goEffect.AddComponent<AnimationListener>();
                }
                animationListener.RegisterAnimationTriggerDelegate(todo);

                idxAnimUpgrade++;
                goEffects.Add(goEffect);
            }

            // Wraps the index; with an empty template list it stays at 0 and nothing is cloned.
            if (idxAnimUpgrade >= goAnimationUpgrades.Count)
            {
                idxAnimUpgrade = 0;
            }
        }

        /// <summary>
        /// Completes the tracked pet operation on every success event, including those raised for
        /// character skills. Panel values are refreshed only when the animation's last frame fires.
        /// </summary>
        private void handleOnPetSkillUpgradedSucceeded()
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradePetUniqueSkill);
            // 技能升级动画
            redrawSkillUpgradeAnimation(handleUpgradeSucceededEffectTriggered);

            if (OnSkillUpgraded != null)
            {
                OnSkillUpgraded();
            }
        }


        private void handleOnBlueSoulChanged()
        {
            if (OnBlueSoulChanged != null)
            {
                OnBlueSoulChanged();
            }
        }

        /// <summary>
        /// Only the last-frame event acts. It schedules the upgrade text, destroys the clone, plays
        /// the level-up tween and redraws the panel with the new level.
        /// </summary>
        private void handleUpgradeSucceededEffectTriggered(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                showSkillUpgradeInfo();

                Destroy(e.gameObject);
                redrawSkillLevelUpEffect();
                redraw();
            }
        }

        /// <summary>
        /// Reads the owner's SkillsInfo and returns -1 when the skill is absent. Callers treat -1
        /// like level 0, an unlearned skill, through their &lt;= 0 and &gt; 0 checks.
        /// </summary>
        private int getSkillLevel(int skillId)
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            Dictionary<int, int> skillIDLvlMap;

            if (currentPetID == -1)
            {
                skillIDLvlMap = character.SkillsInfo;
            }
            else
            {
                Pet pet = character.GetPetByID(currentPetID);
                skillIDLvlMap = pet.SkillsInfo;
            }
            if (!skillIDLvlMap.ContainsKey(skillId))
                return -1;
            return skillIDLvlMap[skillId];

        }



        #endregion
    }
}
