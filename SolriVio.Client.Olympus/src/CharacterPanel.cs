/*
 * Drives the star-soul panel of the character page. It shows the stats, skills and soul-stone
 * progress of one of three subjects: the main character, an owned pet, or a pet not yet conjured.
 * It also sends the star upgrade or conjure request. The mode comes from the two IDs set by
 * SetCurrentCharacterInfo: both -1 means the main character, a currentPetID other than -1 means an
 * owned pet, and otherwise the unconjured pet is shown. Awake caches the UI references and builds
 * the row pools, Init and Close add and remove the event handlers, and Redraw repaints for the
 * current mode. A click sends an online operation and records the before values; the server's
 * event then completes that operation, redraws and starts the animation, whose last frame either
 * reports a conjure or fills in the after values and opens the star-level-up view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Client.Config;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 角色页面  ================== 星魂激活面板 =======================
    /// </summary>
    public class CharacterPanel : SubGUIBehaviour
    {
        #region Constructors and Destructors

        public CharacterPanel()
        {
        }

        #endregion Constructors and Destructors

        #region Public Events

        /// <summary>
        /// 星级变化时
        /// </summary>
        public event Action OnStarLevelChanged;
        /// <summary>
        /// 动画播放完毕
        /// </summary>
        public event Action<bool> OnUpgradeOrConjureAnimFinished;
        /// <summary>
        /// Raised from handleOnPetStarLevelChanged with the UID the character event passed, before
        /// the panel redraws and starts the animation.
        /// </summary>
        public event Action<string> OnPetStarLevelChanged;
        /// <summary>
        /// Raised from handleOnObtainedPet with the new pet's UID, before the redraw and before
        /// IsObtainedPet is set.
        /// </summary>
        public event Action<string> OnObtainedPet;

        #endregion Public Events

        #region Public Methods and Operators

        /// <summary>
        /// Each Init should be paired with a Close, because a second Init adds the same handlers
        /// again and C# events would then run each of them twice. If there is no current character,
        /// only the ObtainedPet command handler is added.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character != null)
            {
                // Item changes repaint the soul counts, and the three result events below complete
                // the online operations this panel starts.
                character.OnItemChanged += this.handleOnItemChanged;
                character.OnPetStarLevelChanged += this.handleOnPetStarLevelChanged;
                character.OnStarLevelChanged += this.handleOnStarLevelChanged;
                character.OnBuyEliteMissionChallengeTimesResult += this.handleOnBuyEliteMissionChallengeTimesResult;
            }
            // Hooked outside the null check, so this static command event is subscribed even when
            // there is no character.
            SolriVio.Client.Command.ObtainedPet.OnExecute += this.handleOnObtainedPet;
        }

        /// <summary>
        /// Hides the panel and removes the handlers Init added, so a closed panel no longer redraws
        /// on events. Without this the static ObtainedPet event would keep holding a delegate that
        /// points at this panel.
        /// </summary>
        public override void Close()
        {
            base.Close();
            this.gameObject.SetActive(false);
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character != null)
            {
                character.OnItemChanged -= this.handleOnItemChanged;
                character.OnPetStarLevelChanged -= this.handleOnPetStarLevelChanged;
                character.OnStarLevelChanged -= this.handleOnStarLevelChanged;
                character.OnBuyEliteMissionChallengeTimesResult -= this.handleOnBuyEliteMissionChallengeTimesResult;
            }
            SolriVio.Client.Command.ObtainedPet.OnExecute -= this.handleOnObtainedPet;
        }

        /// <summary>
        /// 对自身数据的刷新
        /// </summary>
        public void Redraw()
        {
            // Callers should set the mode with SetCurrentCharacterInfo first, because until then
            // both IDs are 0, and 0 is not -1, so every branch treats it as an owned pet with ID
            // 0.
            this.redraw();
        }

        /// <summary>
        /// 设定本页面正处于哪一生灵的状态下
        /// </summary>
        /// <param name="currentPetID">当前宠物ID: 对应 Monster 表</param>
        /// <param name="currentUnconjuredPetID">当前未召唤宠物ID: 对应 Monster 表</param>
        public void SetCurrentCharacterInfo(int currentPetID, int currentUnconjuredPetID)
        {
            // Only stores the IDs; nothing repaints until Redraw or an event handler calls redraw.
            // Pass -1 for both to show the main character. When both IDs are set, the owned pet
            // wins in most methods, because after the both -1 test they check currentPetID first.
            this.currentPetID = currentPetID;
            this.currentUnconjuredPetID = currentUnconjuredPetID;
        }
        /// <summary>
        /// 设置当前选择的技能ID
        /// </summary>
        /// <param name="selectSkillId"></param>
        public void SetSelectSkillId(int selectSkillId)
        {
            // Read only in main-character mode: redrawCharacterAttributes and onPressTargetType
            // use it to pick the skill whose targeting strategy is shown.
            this.selectSkillId = selectSkillId;
        }

        /// <summary>
        /// 隐藏星级提升面板
        /// </summary>
        public void HideStarLevelUp()
        {
            this.goStarLevelUp.SetActive(false);
        }

        public GameObject GetButtonUpgrade()
        {
            // Looks the button up through the GameObjectRef on every call instead of caching it in
            // Awake like the other references.
            GameObjectRef objectRef = this.GetComponent<GameObjectRef>();
            return objectRef["Button_Upgrade"];
        }

        public bool IsUpgradeOrConjurePet()
        {
            // Lets callers tell that a request is still in progress or its result is still on
            // screen. The flag is set when a request is sent and cleared on the animation's last
            // frame, and the result view stays open until clicked or hidden.
            if (this.isPlayingUpgradeOrConjureAni)
                return true;
            if (this.goStarLevelUp.activeSelf)
                return true;
            return false;
        }
        #endregion Public Methods and Operators
        #region Methods

        private void Awake()
        {
            // Every cached reference that the other methods read is filled here, so none of them
            // work before Awake has run. Each lookup by name assumes the prefab's GameObjectRef
            // has that key.
            GameObjectRef objectRef = this.GetComponent<GameObjectRef>();
            this.anchorConjured = objectRef["Anchor_Conjured"];
            this.anchorUnconjured = objectRef["Anchor_Unconjured"];
            this.spriteButtonConjure = objectRef["Sprite_ButtonConjure"];
            this.spriteButtonUpgrade = objectRef["Sprite_ButtonUpgrade"];
            this.goSoulPrompt = objectRef["Label_Prompt"];
            this.goSoulStone = objectRef["SoulStone"];
            this.goButtons = objectRef["Buttons"];
            this.goSpriteExp = objectRef["Sprite_Exp"];
            this.goExp = objectRef["Exp"];
            this.goExpBar = objectRef["Exp_Bar"];
            this.goTarget = objectRef["Target"];
            this.goUpgradeOrConjure = objectRef["UpgradeOrConjure"];
            this.goUpgradeOrConjureAnim = objectRef["UpgradeOrConjureAnim"];
            this.goStarLevelUp = objectRef["StarLevelUp"];
            this.goAnchorRight = objectRef["Anchor_Right"];
            this.goForceAndLevel = objectRef["Force_And_Level"];
            this.labelNumForce = objectRef["Label_Num_Force"].GetComponent<UILabel>();
            this.labelForce = objectRef["Label_Force"].GetComponent<UILabel>();
            this.labelNumHP = objectRef["Label_Num_HP"].GetComponent<UILabel>();
            this.labelNumATK = objectRef["Label_Num_ATK"].GetComponent<UILabel>();
            this.labelNumDEF = objectRef["Label_Num_DEF"].GetComponent<UILabel>();
            this.labelNumMagicDef = objectRef["Label_Num_MagicDef"].GetComponent<UILabel>();
            this.labelSoulEnough = objectRef["Label_Soul_Enough"].GetComponent<UILabel>();
            this.labelDescription = objectRef["Label_Description"].GetComponent<UILabel>();
            this.labelCrit = objectRef["Label_Crit"].GetComponent<UILabel>();
            this.labelDodge = objectRef["Label_Dodge"].GetComponent<UILabel>();
            this.labelBlock = objectRef["Label_Block"].GetComponent<UILabel>();
            this.labelHitBack = objectRef["Label_HitBack"].GetComponent<UILabel>();
            this.labelLevel = objectRef["Label_Lv"].GetComponent<UILabel>();
            this.labelSoulNotEnough = objectRef["Label_Soul_NotEnough"].GetComponent<UILabel>();
            this.labelExp = objectRef["Label_Exp"].GetComponent<UILabel>();
            this.labelPetName = objectRef["Label_PetName"].GetComponent<UILabel>();
            this.labelTargetType = objectRef["Label_TargetType"].GetComponent<UILabel>();
            this.labelAtk = objectRef["Label_Atk"].GetComponent<UILabel>();
            this.gridSkillItems = objectRef["SkillItems"].GetComponent<UIGrid>();
            this.spriteAtk = objectRef["Sprite_Atk"].GetComponent<UISprite>();
            this.sliderSoulStone = objectRef["Slider_SoulStone"].GetComponent<UISlider>();
            this.sliderExp = objectRef["Slider_Exp"].GetComponent<UISlider>();

            // The unconjured anchor has its own GameObjectRef holding both 'where to get' lists
            // and the description label that setGetConjuredHeroSource toggles.
            GameObjectRef unconjuredRef = this.anchorUnconjured.GetComponent<GameObjectRef>();
            this.goGetHeroConjured = unconjuredRef["GetHero_Conjured"];
            this.goGetHeroUnconjured = unconjuredRef["GetHero_Unconjured"];
            this.goHeroDesc = unconjuredRef["Label_Prompt"];

            GameObjectRef conjuredSourceRef = this.goGetHeroConjured.GetComponent<GameObjectRef>();
            // Each list gets its own DropItem instance, created once here and later repainted by
            // UIDropItem.RedrawDropItem with the current soul item ID.
            this.goSoulMatConjured = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            CommonUtils.SetParent(this.goSoulMatConjured, conjuredSourceRef["MissionDropItemPos"].transform);

            GameObjectRef unconjuredSourceRef = this.goGetHeroUnconjured.GetComponent<GameObjectRef>();
            this.goSoulMatUnconjured = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            CommonUtils.SetParent(this.goSoulMatUnconjured, unconjuredSourceRef["MissionDropItemPos"].transform);

            // Row pools for the two mission lists; they start empty and showMissions grows or
            // shrinks them.
            this.goUnconjuredHeroGetMissions = new List<GameObject>();
            this.goConjuredHeroGetMissions = new List<GameObject>();

            // The animation container and the result view both start hidden; the result handlers
            // and the animation trigger show them later.
            this.goUpgradeOrConjure.SetActive(false);
            this.goStarLevelUp.SetActive(false);

            UIEffectDisplayer effectDisplayer = this.goUpgradeOrConjureAnim.GetComponent<UIEffectDisplayer>();
            // The delegate receives animation events; upgradeOrConjureAnimationTrigger acts only
            // on the last-frame event.
            effectDisplayer.RegisterAnimationTriggerDelegate(new AnimationTriggerDelegate(this.upgradeOrConjureAnimationTrigger));

            // These must come after the lookups above, since they use gridSkillItems and
            // goStarLevelUp.
            this.initAttrSkills();
            this.initStarLevelUp();
        }

        private void initAttrSkills()
        {
            // Builds a fixed pool of five skill slots, all hidden at first. redrawSkill later
            // shows one slot per skill and never adds slots, so skills past the fifth are not
            // drawn.
            this.goAttrSkills = new List<GameObject>();
            for (int index = 0; index < 5; index++)
            {
                GameObject goSkill = MainGameGUIBehaviour.Instance.InstantiateGUIElement("SkillItem");
                goSkill.name = "Skill" + index;
                goSkill.SetActive(false);
                CommonUtils.SetParent(goSkill, this.gridSkillItems.transform);
                this.goAttrSkills.Add(goSkill);
            }
            this.gridSkillItems.Reposition();
        }

        private void initStarLevelUp()
        {
            // The order here fixes which row shows which attribute: row 0 attack, row 1 HP, row 2
            // defence, row 3 magic defence. Entry 0 is later replaced by
            // refreshAttackAttributeType with the attack type for the fighting mode.
            this.attributeTypeList = new List<AttributeType>();
            this.attributeTypeList.Add(AttributeType.Attack);
            this.attributeTypeList.Add(AttributeType.Hp);
            this.attributeTypeList.Add(AttributeType.Defence);
            this.attributeTypeList.Add(AttributeType.MagicDefence);

            GameObjectRef starLevelUp = this.goStarLevelUp.GetComponent<GameObjectRef>();
            GameObject goTemplate = starLevelUp["AttributeTemplate"];
            UIGrid grid = starLevelUp["Grid"].GetComponent<UIGrid>();
            // The template is hidden before cloning, so the clones start inactive and are switched
            // on one by one below, while the template itself stays hidden.
            goTemplate.SetActive(false);

            this.goStarLevelUpAttrList = new List<GameObject>();
            for (int index = 0; index < 4; index++)
            {
                GameObject goAttr = UnityEngine.Object.Instantiate(goTemplate) as GameObject;
                goAttr.name = "Attr" + index;
                goAttr.SetActive(true);
                CommonUtils.SetParent(goAttr, grid.transform);
                this.goStarLevelUpAttrList.Add(goAttr);
            }
            grid.Reposition();
        }

        /// <summary>
        /// Returns whether the character holds enough soul items for the next star level. A
        /// monsterId of -1 selects the main character, which uses the single item of type
        /// SoulOfHero; any other ID uses that pet's own soul item. A zero or negative cost returns
        /// false, and a missing item counts as 0. Example: holding 30 against a cost of 50 returns
        /// false.
        /// </summary>
        private bool hasEnoughSoul(int monsterId)
        {
            var curchar = GameWorld.Instance.CurrentCharacter;
            int costForNextUpgrade = 0;
            int soulId = -1;
            if (monsterId == -1)
            {
                costForNextUpgrade = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(curchar.StarLevel + 1);
                List<int> soulIdList = ItemCore.Instance.GetItemIdsFromType(ItemType.SoulOfHero);
                OlympusDebug.Assert(soulIdList!=null && soulIdList.Count == 1);
                soulId = soulIdList[0];
            }
            else {
                // Precondition: monsterId names a pet the character owns, since curPet is used
                // directly.
                Pet curPet = curchar.GetPetByID(monsterId);
                costForNextUpgrade = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(curPet.StarLevel + 1);
                soulId = ItemCore.Instance.GetSoulOfHeroItemID(monsterId);
            }
            if (costForNextUpgrade <= 0)
            {
                return false;
            }
            int itemCount = 0;
            if( curchar.Items.ContainsKey(soulId))
            {
                itemCount = curchar.Items[soulId];
            }
            if (itemCount < costForNextUpgrade)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the upgrade or conjure button for the current mode. For the main character or an
        /// owned pet: at the maximum star level a notice is shown; without enough soul the 'where
        /// to get' list opens; otherwise the cost is checked again with GetItemCount and the
        /// upgrade request is sent. For an unconjured pet, the synthesis cost is checked, then
        /// ownership, and then the conjure request goes out.
        /// </summary>
        private void onClickUpgradeOrConjureButton()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                // The main character's cap comes from LevelCore, while pets use
                // CommonConfig.MaxPetStarLevel below.
                int maxStarLevel = LevelCore.Instance.MaxCharacterStarLevel;
                if (Character.StarLevel >= maxStarLevel)
                {
                    NotifyCore.DisplayTextNotify("■ 主角已达最大星级啦 ■");
                    return;
                }
                if (!this.hasEnoughSoul(this.currentPetID))
                {
                    // Passing true opens the owned-hero list. showGetConjuredSource looks its
                    // missions up with currentPetID, here -1, and if that gives null,
                    // showMissionsOrTips shows the main-character tip instead.
                    this.showHeroSource(true);
                }
                else
                {
                    List<int> soulIdList = ItemCore.Instance.GetItemIdsFromType(ItemType.SoulOfHero);
                    if( soulIdList == null || soulIdList.Count <= 0 )
                    {
                        return;
                    }
                    int soulId = soulIdList[0];
                    int costForNextUpgrade = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(Character.StarLevel + 1);
                    int itemCount = Character.GetItemCount(soulId);
                    if (itemCount < costForNextUpgrade)
                    {
                        GUIHelper.ResourceAcquireAppear(Resource.SoulOfHero);
                        return;
                    }
                    // Set before sending so that IsUpgradeOrConjurePet reports busy at once; only
                    // upgradeOrConjureAnimationTrigger clears it.
                    this.isPlayingUpgradeOrConjureAni = true;
                    //发送升星请求
                    OperationCore.Instance.DoOnlineOperation(OperationType.UpgradeStarLevel, SolriVio.Message.UpgradeStarLevel.Build(), false);
                }
            }
            else if (this.currentPetID != -1)
            {
                // The pet is looked up by its monster ID, while the request itself carries the
                // pet's UID.
                Pet curPet = Character.GetPetByID(this.currentPetID);
                OlympusDebug.Assert(curPet != null);
                int maxStarLevel = ConfigCore.Instance.CommonConfig.MaxPetStarLevel;
                if (curPet.StarLevel >= maxStarLevel)
                {
                    NotifyCore.DisplayTextNotify("■ 英雄星级已达到上限 ■");
                    return;
                }
                if (!this.hasEnoughSoul(this.currentPetID))
                {
                    this.showHeroSource(true);
                }
                else
                {
                    int monsterId = curPet.ID;
                    int costForNextUpgrade = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(curPet.StarLevel + 1);
                    int soulId = ItemCore.Instance.GetSoulOfHeroItemID(monsterId);
                    int itemCount = Character.GetItemCount(soulId);
                    if (itemCount < costForNextUpgrade)
                    {
                        GUIHelper.ResourceAcquireAppear(Resource.SoulOfHero);
                        return;
                    }
                    this.isPlayingUpgradeOrConjureAni = true;
                    //发送升星请求
                    OperationCore.Instance.DoOnlineOperation(OperationType.UpgradePetStarLevel, SolriVio.Message.UpgradePetStarLevel.Build(curPet.UID), false);
                }
            }
            else if (this.currentUnconjuredPetID != -1)
            {
                // A conjure costs a fixed synthesis amount from PetCore rather than the star-level
                // formula used for upgrades.
                int cost = PetCore.Instance.GetCostForSyethesizingHero(this.currentUnconjuredPetID);
                int soulId = ItemCore.Instance.GetSoulOfHeroItemID(this.currentUnconjuredPetID);
                int itemCount = Character.GetItemCount(soulId);
                if (itemCount < cost)
                {
                    NotifyCore.DisplayTextNotify("星魂不足");
                    return;
                }
                // Checked after the cost, so a player who lacks soul for a hero they already own
                // sees the shortage message first.
                if (Character.HasPet(this.currentUnconjuredPetID))
                {
                    NotifyCore.DisplayTextNotify("■ 已有该英雄 ■");
                    return;
                }

                //英雄召唤
                this.isPlayingUpgradeOrConjureAni = true;
                // The reply comes back through ObtainedPet.OnExecute and is handled by
                // handleOnObtainedPet.
                OperationCore.Instance.DoOnlineOperation(OperationType.SynthesizeHero, SolriVio.Message.SynthesizeHero.Build(this.currentUnconjuredPetID), false);
            }
            // Copies the current portrait, force and four attribute values into the 'before'
            // column while they still show the old state. This also runs after the not-enough-soul
            // branch, but not after any early return.
            this.redrawStarLevelUpBefore();
        }

        /// <summary>
        /// A click on the result view dismisses it.
        /// </summary>
        private void onClickStarLevelUp()
        {
            this.goStarLevelUp.SetActive(false);
        }

        /// <summary>
        /// goGetHeroConjured itself stays active; the next showHeroSource call sets both lists
        /// again.
        /// </summary>
        private void onCloseGetHeroConjuredWay()
        {
            this.anchorUnconjured.SetActive(false);
            this.goHeroDesc.SetActive(true);
        }
        private void onPressTargetType()
        {
            // While the field is pressed, shows the full targeting rule as a tooltip. The skill is
            // the one picked with SetSelectSkillId for the main character, or the monster's unique
            // skill for either kind of pet.
            int skillID = -1;
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                skillID = this.selectSkillId;
            }
            else if (this.currentPetID != -1)
            {
                skillID = MonsterCore.Instance.GetMonsterUniqueSkillID(this.currentPetID);
            }
            else if (this.currentUnconjuredPetID != -1)
            {
                skillID = MonsterCore.Instance.GetMonsterUniqueSkillID(this.currentUnconjuredPetID);
            }

            SkillStrategy strategy = SkillCore.Instance.GetSkillStrategy(skillID);
            string des = getStrategyAlias(strategy);

            UITooltipEx.ShowText(des);
        }

        private void onReleaseTargetType()
        {
            // Pairs with onPressTargetType by replacing the tooltip text with an empty string.
            UITooltipEx.ShowText(string.Empty);
        }
        private void redraw()
        {
            // Switches the visible parts for the mode, then fills them. The main character shows
            // the conjured anchor, the upgrade button, target, force and level, and experience. An
            // owned pet shows the same without experience. An unconjured pet shows the unconjured
            // anchor and the conjure button, with target, force and experience hidden.
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                this.anchorConjured.SetActive(true);
                this.anchorUnconjured.SetActive(false);
                this.spriteButtonUpgrade.SetActive(true);
                this.spriteButtonConjure.SetActive(false);

                this.goTarget.SetActive(true);
                this.goForceAndLevel.SetActive(true);
                this.goExp.SetActive(true);

                this.redrawSelectedCharacterInfo();
            }
            else if (this.currentPetID != -1)
            {
                this.anchorConjured.SetActive(true);
                this.anchorUnconjured.SetActive(false);
                this.spriteButtonUpgrade.SetActive(true);
                this.spriteButtonConjure.SetActive(false);

                this.goTarget.SetActive(true);
                this.goForceAndLevel.SetActive(true);
                this.goExp.SetActive(false);

                this.redrawSelectedPetInfo();
            }
            else
            {
                // Reaching here means currentPetID is -1 and currentUnconjuredPetID is not, so the
                // assert restates the branch condition.
                OlympusDebug.Assert(this.currentUnconjuredPetID != -1);

                this.anchorConjured.SetActive(false);
                this.anchorUnconjured.SetActive(true);
                this.spriteButtonUpgrade.SetActive(false);
                this.spriteButtonConjure.SetActive(true);

                this.goTarget.SetActive(false);
                this.goForceAndLevel.SetActive(false);
                this.goExp.SetActive(false);

                this.redrawSelectedUnconjuredPetInfo();
            }
        }

        /// <summary>
        /// The unconjured path below skips redrawSkill, because that method tells main character
        /// from owned pet only by currentPetID.
        /// </summary>
        private void redrawSelectedCharacterInfo()
        {
            this.redrawCharacterAttributes();
            this.redrawSkill();
            this.redrawCharacterSkillInfo();
        }
        private void redrawSelectedPetInfo()
        {
            this.redrawPetAttributes();
            this.redrawSkill();
            this.redrawPetSkillInfo();
        }
        private void redrawSelectedUnconjuredPetInfo()
        {
            this.redrawUnconjuredPetAttributes();
            this.redrawPetSkillInfo();
        }

        private void redrawCharacterAttributes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            // For the main character the number label next to force is left empty, while owned
            // pets show their brief description there. Name and level are both coloured by
            // HallowPowerLv.
            this.labelPetName.text = character.Name;
            this.labelNumForce.text = string.Empty;
            this.labelLevel.text = "Lv." + character.Level;

            this.labelNumHP.text = character.TotalHp.ToString();
            this.labelNumATK.text = character.TotalAtk.ToString();
            this.labelNumDEF.text = character.TotalDef.ToString();
            this.labelNumMagicDef.text = character.TotalMagicDef.ToString();
            this.labelCrit.text = character.TotalCriticalHit.ToString();
            this.labelDodge.text = character.TotalDodge.ToString();
            this.labelBlock.text = character.TotalBlock.ToString();
            this.labelHitBack.text = character.TotalHitBack.ToString();
            this.labelForce.text = getForceValue();

            GUIHelper.SetAttrColor(character.HallowPowerLv, this.labelPetName);
            GUIHelper.SetAttrColor(character.HallowPowerLv, this.labelLevel);

            // The attack label and icon follow the fighting mode, so they change when the mode
            // changes.
            AttributeType attackAttributeType = Utils.GetAttackAttributeTypeByFightingMode(character.FightingMode);
            this.labelAtk.text = Utils.GetAttributeTypeAlias(attackAttributeType);
            this.spriteAtk.spriteName = Utils.GetAttributeTypeSpriteName(attackAttributeType);

            // Main-character targeting uses the skill chosen with SetSelectSkillId rather than a
            // fixed unique skill.
            int skillID = selectSkillId;
            SkillStrategy strategy = SkillCore.Instance.GetSkillStrategy(skillID);
            this.labelTargetType.text = getStrategyShortAlias(strategy);

            this.redrawCharacterSoulStone();
        }

        private void redrawSkill()
        {
            // Fills the five skill slots for the main character or the owned pet, checking only
            // currentPetID. Slots beyond the skill count are hidden, and skills beyond the fifth
            // are skipped. Example: with 3 skills, slots 0 to 2 are drawn and slots 3 and 4 are
            // hidden.
            Character character = GameWorld.Instance.CurrentCharacter;
            List<int> allSkills;
            FightingMode fightingMode;
            int totalAtk = 0;
            if (this.currentPetID == -1)
            {
                allSkills = character.AllSkills;
                fightingMode = character.FightingMode;
                totalAtk = character.TotalAtk;
            }
            else
            {
                Pet pet = character.GetPetByID(this.currentPetID);
                OlympusDebug.Assert(pet != null);
                allSkills = pet.AllSkills;
                fightingMode = pet.FightingMode;
                totalAtk = pet.TotalAtk;
            }
            for (int index = 0; index < this.goAttrSkills.Count; index++)
            {
                this.goAttrSkills[index].SetActive(index < allSkills.Count);
            }

            int goSkillIndex = 0;
            foreach (int skillId in allSkills)
            {
                if (goSkillIndex >= this.goAttrSkills.Count)
                {
                    break;
                }
                // A skill missing from SkillsInfo gives -1, which redrawSkillItem shows as locked
                // at level 1.
                int skillLevel = this.getSkillLevel(skillId);
                GameObject goSkill = this.goAttrSkills[goSkillIndex];
                redrawSkillItem(goSkill, skillId, skillLevel, Formulas.CalcAttackTypeByFightingMode(fightingMode), totalAtk);
                goSkillIndex++;
            }
            // Repositioned after the visibility changes above, so the grid lays the slots out
            // again.
            this.gridSkillItems.Reposition();
        }

        private void redrawCharacterSkillInfo()
        {
            // Only this method shows the experience parts; redrawPetSkillInfo hides the same four
            // objects. Example: Exp 120 and MaxExp 400 give the label '120/400' and a slider value
            // of 0.3.
            this.goSpriteExp.SetActive(true);
            this.sliderExp.gameObject.SetActive(true);
            this.labelExp.gameObject.SetActive(true);
            this.goExpBar.SetActive(true);
			this.goSoulStone.SetActive(true);
			this.goButtons.SetActive(true);
            this.goSoulPrompt.SetActive(true);
            Character character = GameWorld.Instance.CurrentCharacter;
            this.labelExp.text = character.Exp + "/" + character.MaxExp;
            this.sliderExp.value = (float)character.Exp / (float)character.MaxExp;
        }

        private void redrawPetAttributes()
        {
            // Precondition: currentPetID names a pet the character owns, since pet is used
            // directly.
            Character character = GameWorld.Instance.CurrentCharacter;
            Pet pet = character.GetPetByID(this.currentPetID);

            this.labelPetName.text = pet.Name;
            this.labelNumForce.text = MonsterCore.Instance.GetMonsterBriefDescriptionByID(pet.ID);
            this.labelLevel.text = "Lv." + pet.Level;
            this.labelNumHP.text = pet.TotalHp.ToString();
            this.labelNumATK.text = pet.TotalAtk.ToString();
            this.labelNumDEF.text = pet.TotalDef.ToString();
            this.labelNumMagicDef.text = pet.TotalMagicDef.ToString();
            this.labelCrit.text = pet.TotalCriticalHit.ToString();
            this.labelDodge.text = pet.TotalDodge.ToString();
            this.labelBlock.text = pet.TotalBlock.ToString();
            this.labelHitBack.text = pet.TotalHitBack.ToString();
            this.labelForce.text = getForceValue();

            GUIHelper.SetAttrColor(pet.HallowPowerLv, this.labelPetName);
            GUIHelper.SetAttrColor(pet.HallowPowerLv, this.labelLevel);

            AttributeType attackAttributeType = Utils.GetAttackAttributeTypeByFightingMode(pet.FightingMode);
            this.labelAtk.text = Utils.GetAttributeTypeAlias(attackAttributeType);
            this.spriteAtk.spriteName = Utils.GetAttributeTypeSpriteName(attackAttributeType);

            // Pets always show the targeting of their monster's unique skill, never selectSkillId.
            int skillID = MonsterCore.Instance.GetMonsterUniqueSkillID(pet.ID);
            SkillStrategy strategy = SkillCore.Instance.GetSkillStrategy(skillID);
            this.labelTargetType.text = getStrategyShortAlias(strategy);

            this.redrawPetSoulStone();
        }

        private void redrawPetSkillInfo()
        {
            // Hides the experience parts, which only the main character has, and shows the soul
            // stone, the buttons and the prompt.
            this.goSpriteExp.SetActive(false);
			this.sliderExp.gameObject.SetActive(false);
			this.labelExp.gameObject.SetActive(false);
			this.goExpBar.SetActive(false);
			this.goSoulStone.SetActive(true);
			this.goButtons.SetActive(true);
            this.goSoulPrompt.SetActive(true);
        }
        private void showHeroSource(bool isConjured)
        {
            // Shows exactly one of the two 'where to get' lists: true selects the owned-hero list,
            // false the unconjured one. Each setter fills its list only when it is being shown.
            this.setGetUnconjuredHeroSource(!isConjured);
            this.setGetConjuredHeroSource(isConjured);
        }

        private void setGetUnconjuredHeroSource(bool isShow)
        {
            // Only rebuilds the list when it is being shown; hiding leaves its rows as they are.
            if (this.goGetHeroUnconjured != null)
            {
                this.goGetHeroUnconjured.SetActive(isShow);
                if (isShow)
                {
                    this.showGetUnconjuredSource();
                }
            }
        }
        private void setGetConjuredHeroSource(bool isShow)
        {
            if (this.goGetHeroConjured != null)
            {
                this.goGetHeroConjured.SetActive(isShow);
                // The conjured "where to get" list reuses the unconjured anchor and hides its
                // description label while it shows. onCloseGetHeroConjuredWay undoes both changes.
                this.goHeroDesc.SetActive(!isShow);
                if (isShow)
                {
                    this.anchorUnconjured.SetActive(true);

                    this.showGetConjuredSource();
                }
            }
        }

        private void onClickEliteMission(GameObject sender)
        {
            // Click handler for a mission row. It finds the row's index in the pool for the
            // current mode and takes the same index of the sorted mission list, which matches the
            // order showMissions drew. A locked module or stage stops it. With no challenges left
            // it offers a paid reset through a message box; otherwise it opens the elite mission
            // tab at that stage.
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("EliteMission"))
            {
                NotifyCore.DisplayTextNotify("■ 精英副本未开启 ■");
                return;
            }
            // sender is already a GameObject, so clickGo is the row itself, and its pool index is
            // the mission index.
            GameObject clickGo = sender.gameObject;
            List<GameObject> goMissions= null;
            int monsterId = 0;
            // Clicks do nothing in main-character mode.
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                //主角是一定有星魂进阶任务的
                return;
            }
            else if (this.currentUnconjuredPetID != -1)
            {
                // Unlike most methods, this checks the unconjured pet first, so when both IDs are
                // set the unconjured pool and ID are used.
                goMissions = this.goUnconjuredHeroGetMissions;
                monsterId = this.currentUnconjuredPetID;
            }
            else if (this.currentPetID != -1)
            {
                goMissions = this.goConjuredHeroGetMissions;
                monsterId = this.currentPetID;
            }
            if (goMissions == null)
                return;
            int indexOfItem = goMissions.IndexOf(clickGo);
            List<int> missionList = EliteMissionCore.Instance.GetEliteMissions(monsterId);
            if (missionList == null)
                return;
            // Sorted so that index i matches row i, which showMissions built from a sorted list.
            missionList.Sort();
            if (indexOfItem >= missionList.Count)
                return;
            int missionId = missionList[indexOfItem];
            Character curchar = GameWorld.Instance.CurrentCharacter;

            // Mission IDs are compared as stage numbers: any mission above the highest unlocked
            // elite stage counts as locked.
            int eliteMapUnLockinStage = EliteMissionCore.Instance.GetUnlockedEliteMission(curchar.MaxMission, curchar.MaxEliteMission);
            if (missionId > eliteMapUnLockinStage)
            {
                NotifyCore.DisplayTextNotify("■ 该副本尚未开启 ■");
                return;
            }
            // Remaining equals the per-mission allowance minus the recorded challenges, and a
            // stage with no record has the full allowance. Example: an allowance of 3 with 3
            // recorded gives 0 and opens the reset prompt.
            int remainingTimes = 0;
            if (!curchar.EliteMissionChallengeRecords.ContainsKey(missionId))
            {
                remainingTimes = EliteMissionCore.Instance.ChallengeTimesPerEliteMission;
            }
            else {
                remainingTimes = EliteMissionCore.Instance.ChallengeTimesPerEliteMission - curchar.EliteMissionChallengeRecords[missionId];
            }
            if (remainingTimes <= 0)
            {
                int cost = curchar.GetCostForResetingEliteMission(missionId);
                string content = string.Format("■ 重置关卡进入次数需要花费{0}钻石，是否继续？ ■",cost);

                // Cancel closes with no action. OK runs buyEliteMissionChallengeTimes for the
                // clicked mission, which makes its own checks before sending.
                MessageBox.Instance.Show(content, 
                    MessageBoxButtons.Cancel,
                    null,
                    MessageBoxButtons.OK,
                    () => {
                        buyEliteMissionChallengeTimes(missionId);
                    },
                    false);
                return;
            }
            // The mission panel is told which stage to jump to, with task-mission selection turned
            // off, before the tab opens.
            MissionPanelGUIBehaviour elitePanel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
            elitePanel.SelectTaskMissionFlag = false;
            elitePanel.JumpSelectedEliteMissionStage = missionId;
            GUIManager.Instance.OpenGUI(GUITab.EliteMission, true);
        }

        private void buyEliteMissionChallengeTimes(int missionId)
        {
            // Runs after the player confirms a reset. It checks, in order, the daily resets used
            // against the VIP allowance, the gems against the reset cost, and that no challenges
            // remain. The reply arrives in handleOnBuyEliteMissionChallengeTimesResult.
            var curchar = GameWorld.Instance.CurrentCharacter;
            int resetTimesUsed = curchar.GetEliteMissionResetTimes(missionId);
            int resetTimes = VipCore.Instance.GetEliteResetTimes(curchar.VipLevel);
            if (resetTimesUsed >= resetTimes)
            {
                NotifyCore.DisplayTextNotify("■ 该精英副本今日重置次数已用完 ■");
                return;
            }
            int cost = curchar.GetCostForResetingEliteMission(missionId);
            if (curchar.Gem < cost)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);
                return;
            }
            if (curchar.GetEliteMissionRemainingChallengeTimes(missionId) > 0)
            {
                NotifyCore.DisplayTextNotify("■ 挑战次数尚未用完 ■");
                return;
            }
            byte[] msg = Message.BuyEliteMissionChallengeTimes.Build(missionId);
            OperationCore.Instance.DoOnlineOperation(OperationType.BuyEliteMissionChallengeTimes, msg, false);
        }
        private void handleOnBuyEliteMissionChallengeTimesResult(int stage, bool result)
        {
            // Completes the pending operation first, whatever the result, so it is closed on
            // failure as well; only a success redraws the panel.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.BuyEliteMissionChallengeTimes);
            if (result)
            {
                NotifyCore.DisplayTextNotify("■ 购买成功 ■");
                redraw();
            }
            else {
                NotifyCore.DisplayTextNotify("■ 购买失败 ■");
            }
        }
        private int getCurrentSoulId()
        {
            // Resolves the soul item ID for the current mode. The main character uses the first
            // item of type SoulOfHero, and -1 is returned if that list is null or empty. Both
            // kinds of pet use their own soul item.
            int soulId = -1;
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                var soulIdList = ItemCore.Instance.GetItemIdsFromType(ItemType.SoulOfHero);
                if( soulIdList == null || soulIdList.Count <= 0)
                {
                    return soulId;
                }
                soulId = soulIdList[0];
            }
            else if (this.currentPetID != -1)
            {
                soulId = ItemCore.Instance.GetSoulOfHeroItemID(this.currentPetID);
            }
            else if (this.currentUnconjuredPetID != -1)
            {
                soulId = ItemCore.Instance.GetSoulOfHeroItemID(this.currentUnconjuredPetID);
            }

            return soulId;
        }
        private string getCurrentSoulName()
        {
            // For the main character the item name is a format string filled with the character's
            // name. An owned pet uses the plain name, and an unconjured pet gets an empty string.
            string soulName = string.Empty;
            int soulId = getCurrentSoulId();

            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                soulName = string.Format(ItemCore.Instance.GetItemName(soulId), GameWorld.Instance.CurrentCharacter.Name);
            }
            else if (this.currentPetID != -1)
            {
                soulName = ItemCore.Instance.GetItemName(soulId);
            }
            return soulName;
        }
        private void showMissionsOrTips(List<int> missions, List<GameObject> goMissions, GameObject goGetTips, GameObject goGrid, GameObject template)
        {
            // A non-null list fills the rows. A null list hides the grid and shows a tip instead:
            // for the main character the tip points to a side quest, and for a hero it says the
            // hero cannot be obtained from elite missions.
            if (missions != null)
            {
                goGetTips.SetActive(false);
                showMissions(goMissions, missions, template, goGrid);
            }
            else
            {
                string tips = string.Empty;
                if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
                {
                    tips = "完成【练级达人】支线任务\n可获得该星魂";
                }
                else {
                    tips = "该英雄无法通过精英副本获得";
                }

                goGrid.SetActive(false);
                showTipText(goGetTips, tips);
            }
        }

        private void showGetConjuredSource()
        {
            // Fills the owned-hero list: the mission rows or a tip, the drop item for the current
            // soul, and the soul name label. It reads currentPetID, so in main-character mode the
            // missions are looked up with -1.
            OlympusDebug.Assert(this.goGetHeroConjured != null);
            GameObjectRef missionTable = this.goGetHeroConjured.GetComponent<GameObjectRef>();
            GameObject goGetTips = missionTable["GetTips"];
            GameObject goGrid = missionTable["Grid"];
            GameObject goMissionTemplete = missionTable["MissionTemplete"];
            UILabel soulName = missionTable["MatName"].GetComponent<UILabel>();

            // Hidden so that only its clones appear in the grid.
            goMissionTemplete.gameObject.SetActive(false);

            List<int> missions = EliteMissionCore.Instance.GetEliteMissions(this.currentPetID);

            showMissionsOrTips(missions, this.goConjuredHeroGetMissions, goGetTips, goGrid, goMissionTemplete);

            //redraw dropSoul
            int soulId = getCurrentSoulId();
            UIDropItem.RedrawDropItem(this.goSoulMatConjured, soulId, 0);

            //name
            string name = getCurrentSoulName();
            soulName.text = name;
            
        }
        private void showTipText(GameObject goGetTips,string tip)
        {
            // goGetTips must carry a UILabel on the same object.
            goGetTips.SetActive(true);
            UILabel label = goGetTips.GetComponent<UILabel>();
            label.text = tip;
        }
        private void showGetUnconjuredSource()
        {
            // Works like showGetConjuredSource for the unconjured hero, but this list has no name
            // label to fill.
            OlympusDebug.Assert(this.goGetHeroUnconjured != null);
            GameObjectRef missionTable = this.goGetHeroUnconjured.GetComponent<GameObjectRef>();
            GameObject goGetTips = missionTable["GetTips"];
            GameObject goGrid = missionTable["Grid"];
            GameObject goMissionTemplete = missionTable["MissionTemplete"];
            goMissionTemplete.gameObject.SetActive(false);
            List<int> missions = EliteMissionCore.Instance.GetEliteMissions(this.currentUnconjuredPetID);

            showMissionsOrTips(missions, this.goUnconjuredHeroGetMissions, goGetTips, goGrid, goMissionTemplete);

            //redraw dropSoul
            int soulId = getCurrentSoulId();
            UIDropItem.RedrawDropItem(this.goSoulMatUnconjured, soulId, 0);
        }

        /// <summary>
        /// Sorts the missions in place and resizes the row pool to match, then fills each row. For
        /// example, with 2 rows and 5 missions, three clones named Mission_2 to Mission_4 are
        /// added. With 5 rows and 2 missions, rows 4, 3 and 2 are destroyed from the end.
        /// </summary>
        private void showMissions(List<GameObject> goMissions, List<int> missions, GameObject template, GameObject goGrid)
        {
            if (missions == null)
                return;
            missions.Sort();
            int newMissionCount = missions.Count;
            int currentMissionCount = goMissions.Count;
            if (currentMissionCount < newMissionCount)
            {
                for (int index = 0; index < newMissionCount-currentMissionCount;index++)
                {
                    var go = UnityEngine.Object.Instantiate(template) as GameObject;
                    go.name = string.Format("Mission_{0}", currentMissionCount + index);
                    // After reparenting, the clone copies the template's local scale and position,
                    // so it sits in the grid like the template until Reposition lays the rows out.
                    go.transform.parent = goGrid.transform;
                    go.transform.localScale = template.transform.localScale;
                    go.transform.localPosition = template.transform.localPosition;
                    goMissions.Add(go);
                }
            }
            else if (currentMissionCount > newMissionCount)
            {
                for (int index =currentMissionCount; index > newMissionCount; index--)
                {
                    GameObject goToDelete = goMissions[index - 1];
                    goMissions.Remove(goToDelete);
                    UnityEngine.Object.Destroy(goToDelete);
                }
            }
            // The IDs are copied for reading by index. After the resize above, the pool and this
            // list have the same count.
            List<int> missionIds = new List<int>();
            missionIds.Clear();
            var curchar = GameWorld.Instance.CurrentCharacter;
            for (int index = 0; index < missions.Count; ++index)
            {
                missionIds.Add(missions[index]);
            }
            for (int index = 0; index < goMissions.Count; ++index)
            {
                // Lock rule for each row: the stage is above the highest unlocked elite stage, or
                // the elite module is still locked. Locked and unlocked rows fill different label
                // pairs.
                int eliteMapUnLockinStage = EliteMissionCore.Instance.GetUnlockedEliteMission(curchar.MaxMission, curchar.MaxEliteMission);
                bool isLocked = missionIds[index] > eliteMapUnLockinStage || !ModuleUnlockCore.Instance.IsModuleUnlocked("EliteMission");
                GameObjectRef clickGoRef = goMissions[index].GetComponent<GameObjectRef>();
                GameObject goLocked = clickGoRef["Locked"];
                goLocked.SetActive(isLocked);
                goMissions[index].transform.Find("Unlock").gameObject.SetActive(!isLocked);
                UILabel lbStage = isLocked ? clickGoRef["Label_Mission_Lock"].GetComponent<UILabel>() : clickGoRef["Label_Mission"].GetComponent<UILabel>();
                UILabel chapter = isLocked ? clickGoRef["Label_Section_Lock"].GetComponent<UILabel>() : clickGoRef["Label_Section"].GetComponent<UILabel>();
                UILabel lbLeftTimes = clickGoRef["Label_Times"].GetComponent<UILabel>();
                chapter.text = Utils.GetMissionShortCaption(missionIds[index]);
                // The stage name is wrapped in an NGUI colour tag, closed by [-], ahead of the
                // elite suffix.
                lbStage.text = String.Format("[fff5af]{0}[-] 【精英】", MissionCore.Instance.GetMissionNameByStage(missionIds[index]));

                // Shown as remaining over allowance, for example '2/3' with one recorded challenge
                // and an allowance of 3.
                int timesEachEliteMission = EliteMissionCore.Instance.ChallengeTimesPerEliteMission;
                int stage = missionIds[index];
                if (!curchar.EliteMissionChallengeRecords.ContainsKey(stage))
                {
                    lbLeftTimes.text = string.Format("{0}/{1}", timesEachEliteMission, timesEachEliteMission);
                }
                else
                {
                    lbLeftTimes.text = string.Format("{0}/{1}",
                        (timesEachEliteMission - curchar.EliteMissionChallengeRecords[stage]),
                        timesEachEliteMission);
                }

                // Rows are cloned from a hidden template, so each one is switched on here.
                goMissions[index].SetActive(true);
            }

            template.SetActive(false);

            goGrid.SetActive(true);
            UIGrid grid = goGrid.GetComponent<UIGrid>();
            // Assumes the grid's parent holds a UIScrollView; resetting it returns the list to its
            // start position before the rows are laid out.
            grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            grid.Reposition();
        }

        private void redrawUnconjuredPetAttributes()
        {
            // The unconjured pet is not owned, so its data comes from the Monster config, and the
            // name colour is derived from the monster's level. The method ends by opening the
            // unconjured 'where to get' list.
            Config.Monster monster = MonsterCore.Instance.GetMonsterByID(this.currentUnconjuredPetID);
            this.labelNumForce.text = monster.BriefDescription;
            this.labelDescription.text = monster.Description;
            this.labelPetName.text = monster.Name;
            GUIHelper.SetAttrColor(Formulas.CalcMonsterHallowPowerLv(monster.Level), this.labelPetName);

            int skillID = MonsterCore.Instance.GetMonsterUniqueSkillID(this.currentUnconjuredPetID);
            SkillStrategy strategy = SkillCore.Instance.GetSkillStrategy(skillID);
            this.labelTargetType.text = getStrategyShortAlias(strategy);

            this.redrawUnconjuredPetSoulStone();

            this.showHeroSource(false);
        }

        private void redrawCharacterSoulStone()
        {
            // Main-character soul progress. The label shows the item name filled with the
            // character's name, followed by 'have/cost', in either the enough or the not-enough
            // label. Example: 30 held against a cost of 50 shows '30/50' in the not-enough label
            // and sets the slider to 0.6. If there is no SoulOfHero item, the labels and the
            // slider keep their old values.
            Character character = GameWorld.Instance.CurrentCharacter;
            int cost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(character.StarLevel + 1);
            List<int> soulIdList = ItemCore.Instance.GetItemIdsFromType(ItemType.SoulOfHero);
            if( soulIdList == null || soulIdList.Count <= 0)
            {
                return;
            }
            int soulId = soulIdList[0];
            int itemCount = character.Items.ContainsKey(soulId) ? character.Items[soulId] : 0;
            string text = string.Format(ItemCore.Instance.GetItemName(soulId), character.Name) + " " + string.Format("{0}/{1}", itemCount, cost);
            if (itemCount >= cost)
            {
                this.labelSoulNotEnough.gameObject.SetActive(false);
                this.labelSoulEnough.gameObject.SetActive(true);
                this.labelSoulEnough.text = text;
            }
            else
            {
                this.labelSoulNotEnough.gameObject.SetActive(true);
                this.labelSoulEnough.gameObject.SetActive(false);
                this.labelSoulNotEnough.text = text;
            }

            this.sliderSoulStone.value = (float)itemCount / (float)cost;
        }

        private static void redrawSkillItem(GameObject skillItem, int skillID, int skillLevel, AttackType attackType, int attackValue)
        {
            // Builds the display info for one slot and adds a UISkillItem if the slot lacks one. A
            // level of 0 or less is shown as level 1 but locked; for example, -1 becomes level 1
            // with IsUnlocked false.
            UISkillItem uiSkillItem = skillItem.GetComponent<UISkillItem>();
            if (uiSkillItem == null)
            {
                uiSkillItem = skillItem.AddComponent<UISkillItem>();
            }
            SkillItemInfo skillItemInfo = new SkillItemInfo
                                              {
                                                  SkillID = skillID,
                                                  SkillLevel = Math.Max(1, skillLevel),
                                                  AttackType = attackType,
                                                  IsUnlocked = skillLevel > 0,
                                                  ShowTooltip = true,
                                                  AttackValue = attackValue
                                              };
            uiSkillItem.SetSkillItemInfo(skillItemInfo);
        }

        private void redrawUnconjuredPetSoulStone()
        {
            // An unconjured pet's target is its synthesis cost, not a star-level cost.
            int cost = PetCore.Instance.GetCostForSyethesizingHero(this.currentUnconjuredPetID);
            this.redrawSoulStone(this.currentUnconjuredPetID, cost);
        }

        private void redrawSoulStone(int id, int cost)
        {
            // Shared by both kinds of pet. Unlike the character version it uses the plain item
            // name and GetItemCount. Example: 12 held against 10 uses the enough label with
            // '12/10', and a ratio of 1.2 is passed to the slider.
            Character character = GameWorld.Instance.CurrentCharacter;
            int soulId = ItemCore.Instance.GetSoulOfHeroItemID(id);
            int itemCount = character.GetItemCount(soulId);
            string text = ItemCore.Instance.GetItemName(soulId) + " " + string.Format("{0}/{1}", itemCount, cost);
            if (itemCount >= cost)
            {
                this.labelSoulNotEnough.gameObject.SetActive(false);
                this.labelSoulEnough.gameObject.SetActive(true);
                this.labelSoulEnough.text = text;
            }
            else
            {
                this.labelSoulNotEnough.gameObject.SetActive(true);
                this.labelSoulEnough.gameObject.SetActive(false);
                this.labelSoulNotEnough.text = text;
            }
            this.sliderSoulStone.value = (float)itemCount / (float)cost;
        }

        private void redrawPetSoulStone()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            Pet pet = character.GetPetByID(this.currentPetID);
            // The cost is for the pet's next star level, for example the cost of level 4 while the
            // pet is at level 3.
            int cost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(pet.StarLevel + 1);
            this.redrawSoulStone(this.currentPetID, cost);
        }
        private void redrawStarLevelUpBefore()
        {
            // Called when the request is sent, before the server's reply changes the values, so
            // the 'before' column keeps the old state.
            GameObjectRef starLevelUp = this.goStarLevelUp.GetComponent<GameObjectRef>();
            GameObject goPetItemBefore = starLevelUp["PetItem_Before"];
            this.redrawStarLevelUpPortrait(goPetItemBefore);

            UILabel labelForceBefore = starLevelUp["Label_Force_Before"].GetComponent<UILabel>();
            labelForceBefore.text = this.getForceValue();

            for (int index = 0; index < this.goStarLevelUpAttrList.Count; index++)
            {
                this.redrawStarLevelUpAttrBefore(this.goStarLevelUpAttrList[index], this.attributeTypeList[index]);
            }
        }

        private void redrawStarLevelUpAfter()
        {
            // The animation trigger calls this once the result has been applied, so the same
            // getters now return the new values for the 'after' column.
            GameObjectRef starLevelUp = this.goStarLevelUp.GetComponent<GameObjectRef>();
            GameObject goPetItemBefore = starLevelUp["PetItem_After"];
            this.redrawStarLevelUpPortrait(goPetItemBefore);

            UILabel labelForceAfter = starLevelUp["Label_Force_After"].GetComponent<UILabel>();
            labelForceAfter.text = this.getForceValue();

            for (int index = 0; index < this.goStarLevelUpAttrList.Count; index++)
            {
                this.redrawStarLevelUpAttrAfter(this.goStarLevelUpAttrList[index], this.attributeTypeList[index]);
            }
        }

        private void redrawStarLevelUpPortrait(GameObject goParent)
        {
            // Draws the portrait for the main character or the owned pet. With an unconjured pet
            // neither branch runs, and the portrait keeps whatever it showed before.
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character == null)
            {
                return;
            }
            GameObject goPetItem = goParent.transform.FindChild("PetItem").gameObject;
            GUIPortraitItem guiPortraitItem = goPetItem.GetComponent<GUIPortraitItem>();
            if (guiPortraitItem == null)
            {
                guiPortraitItem = goPetItem.AddComponent<GUIPortraitItem>();
            }

            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                guiPortraitItem.RedrawCharacterPortraitItem(false, false, false, -1, -1.0f);
            }
            else if (this.currentPetID != -1)
            {
                Pet curPet = Character.GetPetByID(this.currentPetID);
                guiPortraitItem.RedrawPetPortraitItem(curPet, false, false, false, -1, -1.0f);
            }
        }

        private void redrawStarLevelUpAttrBefore(GameObject goAttr, AttributeType attributeType)
        {
            GameObjectRef attrRef = goAttr.GetComponent<GameObjectRef>();
            UILabel labelAttrBefore = attrRef["Label_Attr_Before"].GetComponent<UILabel>();
            labelAttrBefore.text = this.getAttributeValue(attributeType);
        }

        private void redrawStarLevelUpAttrAfter(GameObject goAttr, AttributeType attributeType)
        {
            GameObjectRef attrRef = goAttr.GetComponent<GameObjectRef>();
            UILabel labelAttrAfter = attrRef["Label_Attr_After"].GetComponent<UILabel>();
            labelAttrAfter.text = this.getAttributeValue(attributeType);
        }
        private void redrawStarLevelUpAttrName()
        {
            // Entry 0 is refreshed for the fighting mode first, and then each row gets its name
            // and icon. The row and type lists are index-aligned and hold four entries each.
            this.refreshAttackAttributeType();
            for (int index = 0; index < this.goStarLevelUpAttrList.Count; index++)
            {
                GameObject goAttr = this.goStarLevelUpAttrList[index];
                GameObjectRef attrRef = goAttr.GetComponent<GameObjectRef>();
                UILabel labelAttr = attrRef["Label_Attr"].GetComponent<UILabel>();
                UISprite spriteAttr = attrRef["Sprite_Attr"].GetComponent<UISprite>();
                Utils.RedrawAttrName(this.attributeTypeList[index], labelAttr, spriteAttr);
            }
        }

        private string getForceValue()
        {
            // Returns force as text for the main character or the owned pet, and an empty string
            // when there is no character or the pet is not yet conjured.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return string.Empty;
            }
            string text = string.Empty;
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                text = character.Force.ToString();
            }
            else if (this.currentPetID != -1)
            {
                Pet curPet = character.GetPetByID(this.currentPetID);
                text = curPet.Force.ToString();
            }
            return text;
        }
        private string getAttributeValue(AttributeType attributeType)
        {
            // Uses the same mode choice as getForceValue and returns empty text for an unconjured
            // pet.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return string.Empty;
            }
            string text = string.Empty;
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                text = this.getCharacterAttributeValue(attributeType);
            }
            else if (this.currentPetID != -1)
            {
                Pet curPet = character.GetPetByID(this.currentPetID);
                text = this.getPetAttributeValue(attributeType, curPet);
            }
            return text;
        }

        public string getCharacterAttributeValue(AttributeType attributeType)
        {
            // Attack and MagicAttack both show TotalAtk. Rate attributes are scaled to percent
            // with one decimal, so 0.1234 becomes '12.3%'. Any type not listed gives empty text.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return string.Empty;
            }
            string text = string.Empty;
            switch (attributeType)
            {
                case AttributeType.Attack:
                case AttributeType.MagicAttack:
                    text = character.TotalAtk.ToString();
                    break;
                case AttributeType.Defence:
                    text = character.TotalDef.ToString();
                    break;
                case AttributeType.Hp:
                    text = character.TotalHp.ToString();
                    break;
                case AttributeType.MagicDefence:
                    text = character.TotalMagicDef.ToString();
                    break;
                case AttributeType.HitBack:
                    text = (character.TotalHitBack * 100).ToString("0.0") + "%";
                    break;
                case AttributeType.CriticalHit:
                    text = (character.TotalCriticalHit * 100).ToString("0.0") + "%";
                    break;
                case AttributeType.Dodge:
                    text = (character.TotalDodge * 100).ToString("0.0") + "%";
                    break;
                case AttributeType.Block:
                    text = (character.TotalBlock * 100).ToString("0.0") + "%";
                    break;
                default:
                    break;
            }
            return text;
        }

        public string getPetAttributeValue(AttributeType attributeType, Pet pet)
        {
            // Pet version of getCharacterAttributeValue with the same formatting; pet must not be
            // null.
            string text = string.Empty;
            switch (attributeType)
            {
                case AttributeType.Attack:
                case AttributeType.MagicAttack:
                    text = pet.TotalAtk.ToString();
                    break;
                case AttributeType.Defence:
                    text = pet.TotalDef.ToString();
                    break;
                case AttributeType.Hp:
                    text = pet.TotalHp.ToString();
                    break;
                case AttributeType.MagicDefence:
                    text = pet.TotalMagicDef.ToString();
                    break;
                case AttributeType.HitBack:
                    text = (pet.TotalHitBack * 100).ToString("0.0") + "%";
                    break;
                case AttributeType.CriticalHit:
                    text = (pet.TotalCriticalHit * 100).ToString("0.0") + "%";
                    break;
                case AttributeType.Dodge:
                    text = (pet.TotalDodge * 100).ToString("0.0") + "%";
                    break;
                case AttributeType.Block:
                    text = (pet.TotalBlock * 100).ToString("0.0") + "%";
                    break;
                default:
                    break;
            }
            return text;
        }

        private void refreshAttackAttributeType()
        {
            // Only entry 0 changes; the rows for HP, defence and magic defence at indexes 1 to 3
            // stay fixed.
            this.attributeTypeList[0] = this.getAttackAttributeType();
        }

        private AttributeType getAttackAttributeType()
        {
            // Falls back to Attack when there is no character. For an unconjured pet the mode
            // stays FightingMode.None, and that value is what gets mapped.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return AttributeType.Attack;
            }
            FightingMode fightingMode = FightingMode.None;
            if (this.currentPetID == -1 && this.currentUnconjuredPetID == -1)
            {
                fightingMode = character.FightingMode;
            }
            else if (this.currentPetID != -1)
            {
                Pet curPet = character.GetPetByID(this.currentPetID);
                fightingMode = curPet.FightingMode;
            }
            return Utils.GetAttackAttributeTypeByFightingMode(fightingMode);
        }

        private void refreshSoulStone()
        {
            // Covers only the two pet modes; the main character's soul stone is redrawn through
            // redraw.
            if (this.currentPetID != -1)
            {
                this.redrawPetSoulStone();
            }
            else if (this.currentUnconjuredPetID != -1)
            {
                this.redrawUnconjuredPetSoulStone();
            }
        }
        /// <summary>
        /// 升级/召唤 动画播放完毕回调
        /// </summary>
        private void upgradeOrConjureAnimationTrigger(AnimationEventBase e)
        {
            // Every event except the animation's last frame is ignored.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }

            bool isConjured = false;
            Character curchar = GameWorld.Instance.CurrentCharacter;
            // A conjure is reported only if handleOnObtainedPet set the flag and a pet is
            // selected. Otherwise, including a conjure while currentPetID is still -1, the
            // star-level-up result view opens with the 'after' values.
            if (this.IsObtainedPet && this.currentPetID != -1)
            {
                this.IsObtainedPet = false;
                isConjured = true;
                Pet curPet = curchar.GetPetByID(this.currentPetID);
                NotifyCore.DisplayTextNotify(string.Format("召唤【{0}】成功",curPet.Name));
            }
            else {
                this.redrawStarLevelUpAfter();
                this.redrawStarLevelUpAttrName();
                this.goStarLevelUp.SetActive(true);
            }
            // Hides the animation and restores the right-hand anchor that the result handlers hid,
            // then tells listeners whether this was a conjure. The busy flag is cleared last, so
            // listeners still see IsUpgradeOrConjurePet return true.
            this.goUpgradeOrConjure.SetActive(false);
            this.goAnchorRight.SetActive(true);
            if (this.OnUpgradeOrConjureAnimFinished != null)
                this.OnUpgradeOrConjureAnimFinished(isConjured);
            this.isPlayingUpgradeOrConjureAni = false;
        }

        private int getSkillLevel(int skillId)
        {
            // Returns the learned level of a skill, or -1 if it is not learned. Like redrawSkill,
            // it tells only the main character and the owned pet apart.
            Character character = GameWorld.Instance.CurrentCharacter;
            Dictionary<int, int> skillsInfo;
            if (this.currentPetID == -1)
            {
                skillsInfo = character.SkillsInfo;
            }
            else
            {
                Pet curPet = character.GetPetByID(this.currentPetID);
                skillsInfo = curPet.SkillsInfo;
            }
            if (!skillsInfo.ContainsKey(skillId))
            {
                return -1;
            }
            return skillsInfo[skillId];
        }

        private static string getStrategyShortAlias(SkillStrategy strategy)
        {
            // Two-character label for the target-type field. LowHpFirst and WeakFirst share one
            // label, and any strategy not listed falls to the nearest-distance label.
            string result = string.Empty;
            switch (strategy)
            {
                case SkillStrategy.LowHpFirst:
                    result = "虚弱";
                    break;
                case SkillStrategy.WeakFirst:
                    result = "虚弱";
                    break;
                case SkillStrategy.FranticFirst:
                    result = "怒高";
                    break;
                case SkillStrategy.BuffFirst:
                    result = "增益";
                    break;
                case SkillStrategy.DebuffFirst:
                    result = "减益";
                    break;
                case SkillStrategy.HighAtkFirst:
                    result = "攻高";
                    break;
                case SkillStrategy.HighDefFirst:
                    result = "防高";
                    break;
                case SkillStrategy.Random:
                    result = "随机";
                    break;
                default:
                    result = "近距";
                    break;
            }
            return result;
        }

        private static string getStrategyAlias(SkillStrategy strategy)
        {
            // Long tooltip text: the chosen phrase is placed into a sentence saying that targets
            // with that trait are picked first, and any strategy not listed means the nearest
            // target.
            string result = string.Empty;
            switch (strategy)
            {
                case SkillStrategy.LowHpFirst:
                    result = "血量最低";
                    break;
                case SkillStrategy.WeakFirst:
                    result = "血量百分比最低";
                    break;
                case SkillStrategy.FranticFirst:
                    result = "怒气最高";
                    break;
                case SkillStrategy.BuffFirst:
                    result = "拥有增益状态";
                    break;
                case SkillStrategy.DebuffFirst:
                    result = "拥有减益状态";
                    break;
                case SkillStrategy.HighAtkFirst:
                    result = "攻击（物攻/魔攻）最高";
                    break;
                case SkillStrategy.HighDefFirst:
                    result = "防御（物防/魔防）最高";
                    break;
                case SkillStrategy.Random:
                    result = "随机";
                    break;
                default:
                    result = "距离最近";
                    break;
            }
            result = string.Format("优先选取{0}的目标", result);
            return result;
        }
        #region EventHandleOfOtherModule

        private void handleOnItemChanged()
        {
            // Any item change can alter soul counts, so the pet soul stone and then the whole
            // panel are redrawn.
            this.refreshSoulStone();
            this.redraw();
        }

        private void handleOnStarLevelChanged()
        {
            // Completes the upgrade operation before the mode check, so it is closed even while
            // the panel shows a pet. Only in main-character mode does it raise OnStarLevelChanged,
            // redraw, and start the animation by showing goUpgradeOrConjure and hiding the right
            // anchor.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradeStarLevel);


            if (this.currentPetID != -1 || this.currentUnconjuredPetID != -1)
            {
                return;
            }
            if (this.OnStarLevelChanged != null)
            {
                this.OnStarLevelChanged();
            }
            this.redraw();
            this.goUpgradeOrConjure.SetActive(true);
            this.goAnchorRight.SetActive(false);
        }
        private void handleOnPetStarLevelChanged(string petUID)
        {
            // Unlike the main-character handler, this starts the animation whatever mode is shown,
            // without comparing petUID with the selected pet.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradePetStarLevel);

            if (this.OnPetStarLevelChanged != null)
            {
                this.OnPetStarLevelChanged(petUID);
            }
            this.redraw();
            this.goUpgradeOrConjure.SetActive(true);
            this.goAnchorRight.SetActive(false);
        }

        private void handleOnObtainedPet(string petUID)
        {
            // IsObtainedPet is set after the listeners and the redraw have run; the animation
            // trigger reads it when the last frame plays.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.SynthesizeHero);

            if (this.OnObtainedPet != null)
            {
                this.OnObtainedPet(petUID);
            }
            this.redraw();
            this.IsObtainedPet = true;
            this.goUpgradeOrConjure.SetActive(true);
            this.goAnchorRight.SetActive(false);
        }
        private void handleOnForceChanged(int value)
        {
            Debug.Log("force :" + value);
        }
        #endregion EventHandleOfOtherModule
        #endregion Methods
        #region Fields

        /// <summary>
        /// -1 means no owned pet is selected.
        /// </summary>
        private int currentPetID;

        /// <summary>
        /// Monster ID of a pet not yet owned, or -1.
        /// </summary>
        private int currentUnconjuredPetID;

        private int selectSkillId;

        private GameObject anchorConjured;

        private GameObject anchorUnconjured;

        private GameObject spriteButtonConjure;
        private GameObject spriteButtonUpgrade;

        private GameObject goSoulPrompt;

        private GameObject goSoulStone;

        private GameObject goButtons;

        private GameObject goSpriteExp;

        private GameObject goExp;

        private GameObject goTarget;

        /// <summary>
        /// Animation container, shown by the result handlers and hidden on the animation's last
        /// frame.
        /// </summary>
        private GameObject goUpgradeOrConjure;

        private GameObject goUpgradeOrConjureAnim;

        /// <summary>
        /// Result view with before and after columns; while it is active, IsUpgradeOrConjurePet
        /// returns true.
        /// </summary>
        private GameObject goStarLevelUp;

        private GameObject goAnchorRight;

        private GameObject goGetHeroConjured;

        private GameObject goGetHeroUnconjured;

        /// <summary>
        /// Description label in the unconjured anchor, hidden while the owned-hero list is shown
        /// there.
        /// </summary>
        private GameObject goHeroDesc;

		/// <summary>
		/// DropItem instance created in Awake under the owned-hero list's MissionDropItemPos.
		/// </summary>
		private GameObject goSoulMatConjured;

		/// <summary>
		/// DropItem instance created in Awake under the unconjured list's MissionDropItemPos.
		/// </summary>
		private GameObject goSoulMatUnconjured;

        private GameObject goExpBar;

        private GameObject goForceAndLevel;

        private UILabel labelNumForce;

        private UILabel labelForce;

        private UILabel labelNumHP;

        private UILabel labelNumATK;

        private UILabel labelNumDEF;

        private UILabel labelNumMagicDef;

        private UILabel labelSoulEnough;

        private UILabel labelSoulNotEnough;

        private UILabel labelDescription;

        private UILabel labelCrit;

        private UILabel labelDodge;

        private UILabel labelBlock;

        private UILabel labelHitBack;

        private UILabel labelLevel;

        private UILabel labelExp;

        private UILabel labelPetName;

        private UILabel labelTargetType;

        private UILabel labelAtk;

        private UISprite spriteAtk;

        private UISlider sliderExp;

        private UISlider sliderSoulStone;

        private UIGrid gridSkillItems;

        /// <summary>
        /// The five skill slots from initAttrSkills, in grid order.
        /// </summary>
        private List<GameObject> goAttrSkills;

        /// <summary>
        /// Index-aligned with goStarLevelUpAttrList.
        /// </summary>
        private List<AttributeType> attributeTypeList;

        private List<GameObject> goStarLevelUpAttrList;

        /// <summary>
        /// Row pools grown and shrunk by showMissions. Row i stands for the i-th smallest mission
        /// ID, and onClickEliteMission relies on that.
        /// </summary>
        private List<GameObject> goUnconjuredHeroGetMissions;
        private List<GameObject> goConjuredHeroGetMissions;

        /// <summary>
        /// Set by handleOnObtainedPet and cleared by the animation trigger when it reports the
        /// conjure.
        /// </summary>
        private bool IsObtainedPet = false;

        /// <summary>
        /// 标记 是否正在（升级/召唤）动画播放过程中
        /// </summary>
        private bool isPlayingUpgradeOrConjureAni = false;
        #endregion Fields
    }
}
