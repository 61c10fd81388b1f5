/*
 * Draws one inventory or reward slot from an item ID, or from a monster ID that is turned into
 * that hero's soul item, choosing a frame layout by item type and showing a count or owned/needed
 * ratio and a piece mark. Callers either hold the component and call SetItemInfo or
 * SetMonsterInfo, or use the static RedrawDropItem and RedrawMonsterItem helpers, which add the
 * component on first use. Every setter stores its values and calls redraw, which waits while the
 * slot is hidden and resumes from OnEnable. HallowPower items load an effect asynchronously and
 * parent it under the item sprite, where Update keeps replaying its animation. Pressing the slot
 * builds a tooltip from item or monster data unless a click handler is attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// One item slot: picks icon and frame by item type, shows count or owned/needed, a shard mark,
    /// and a tooltip on press unless a click handler is attached.
    /// </summary>
    public class UIDropItem : MonoBehaviour
    {
        /// <summary>
        /// Set only when an effect load completes and cleared on disable; Update uses it to loop
        /// the effect's animation.
        /// </summary>
        private GameObject currentHallowEffect;
        /// <summary>
        /// Each layout method turns on exactly one of these four frame objects and turns off the
        /// other three.
        /// </summary>
        private GameObject goFrameHallowPower;
        private GameObject goFrameSoul;
        private GameObject goFrameNormal;
        private GameObject goFrameEquipMat;
        private GameObject goShapePiece;
        private GameObject goNumRoot;
        private UISprite spriteEquipMat;
        private UISprite spriteItem;
        private UISprite spriteEquipMatBackground;
        private UILabel labelNum;
        /// <summary>
        /// itemID, itemCount and costCount keep the last values passed to a setter, so a deferred
        /// redraw draws with them later.
        /// </summary>
        private int itemID;
        private int itemCount;
        private int costCount; //item所需要的数量
        /// <summary>
        /// Stays 0 until SetMonsterInfo; any value above 0 switches both redraw and the tooltip
        /// over to monster data.
        /// </summary>
        private int monsterID;
        /// <summary>
        /// Set when redraw is asked for while the slot is inactive in the hierarchy, and cleared by
        /// the redraw that OnEnable then runs.
        /// </summary>
        private bool redrawPending;
        /// <summary>
        /// Every effect load started by redraw is held here so it can be released on the next
        /// redraw or on destroy.
        /// </summary>
        private List<HallowPowerEffectResource> hallowEffectResources;

        /// <summary>
        /// A non-null handler turns the slot into a button: the press and release handlers then
        /// skip the tooltip, and onClickDropItem forwards the clicked object to it.
        /// </summary>
        public event Action<GameObject> OnDropItemClicked;
        
        /// <summary>
        /// Looks up the slot's parts by name from the GameObjectRef on the same object, then draws
        /// once with the current fields, which are all 0 unless a setter ran first.
        /// </summary>
        private void Awake()
        {
            // Created before any redraw, because releaseHallowPowerEffects iterates it on every
            // redraw and in OnDestroy.
            hallowEffectResources = new List<HallowPowerEffectResource>();
            GameObjectRef reference = gameObject.GetComponent<GameObjectRef>();
            goFrameNormal = reference["Frame_Normal"];
            goFrameHallowPower = reference["Frame_HallowPower"];
            goFrameSoul = reference["Frame_Soul"];
            goFrameEquipMat = reference["Frame_EquipMat"];
            goShapePiece = reference["Shape_Piece"];
            goNumRoot = reference["NumRoot"];
            labelNum = reference["Label_Num"].GetComponent<UILabel>();
            spriteEquipMatBackground = reference["Sprite_EquipMat_Background"].GetComponent<UISprite>();
            spriteEquipMat = reference["Sprite_EquipMat"].GetComponent<UISprite>();
            spriteItem = reference["Sprite_Item"].GetComponent<UISprite>();
            redraw();
        }

        /// <summary>
        /// Releases every effect resource still held in the list when the slot is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            releaseHallowPowerEffects();
        }

        private void OnEnable()
        {
            // A redraw skipped while the slot was hidden is done once it shows again.
            if(redrawPending) { redraw(); }
        }

        private void OnDisable()
        {
            // Dropping the reference stops Update from replaying the effect while hidden; it is
            // set again only when an effect load completes.
            currentHallowEffect = null;
        }

        private void Update()
        {
            if(currentHallowEffect == null) { return; }
            // A layout method detaches and deactivates an old effect without clearing this
            // reference, so this check keeps Update from replaying it.
            if(!currentHallowEffect.activeInHierarchy) { return; }
            // Replays the effect whenever its animation finishes, so it loops while visible.
            if(currentHallowEffect.animation.isPlaying) { return; }
            currentHallowEffect.animation.Play();
        }

        /// <summary>
        /// Public entry for a press callback wired from outside; onPressItem decides between
        /// showing a tooltip and doing nothing.
        /// </summary>
        public void OnPressbutton(GameObject button)
        {
            onPressItem(button);
        }

        /// <summary>
        /// Showing empty text is how the tooltip is cleared; the call needs no slot instance.
        /// </summary>
        public static void OnReleaseItem()
        {
            UITooltipEx.ShowText(string.Empty, null, null);
        }


        //类方法：直正需要该功能
        //某段UI界面上：所有物品统一：点击事件：那不合适，物品各自有自己的功能。
        //预留功能点击后的OnDropItemclicked接口，由外层Binding这事件
        public static void RedrawDropItem(GameObject dropItem, int itemId, int itemCount)
        {
            // Passes a cost of 0 and no handler, so the count shows only when itemCount is above
            // 1.
            RedrawDropItem(dropItem, itemId, itemCount, 0, null);
        }   

        public static void RedrawDropItem(GameObject dropItem, int itemId)
        {
            // Defaults the count to 1, which keeps the count label hidden.
            RedrawDropItem(dropItem, itemId, 1);
        }
        
        public static void RedrawDropItem(GameObject dropItem, int itemId, int itemCount,Action<GameObject> onDropItemClicked)
        {
            RedrawDropItem(dropItem, itemId, itemCount, 0, onDropItemClicked);
        }
        
      
        public static void RedrawDropItem(GameObject dropItem, int itemId, int itemCount, int costCount)
        {
            RedrawDropItem(dropItem, itemId, itemCount, costCount, null);
        }

        public static void RedrawDropItem(GameObject goDropItem, int itemId, int itemCount, int costCount, Action<GameObject> onDropItemClicked)
        {
            // The handler is only attached when the component is first added; on an existing
            // component the passed handler is ignored.
            UIDropItem dropItem = goDropItem.GetComponent<UIDropItem>();
            if(dropItem == null)
            {
                dropItem = goDropItem.AddComponent<UIDropItem>();
                // Passing a null handler leaves the event null, since adding null to an empty
                // event keeps it null, so such a slot still shows tooltips.
                dropItem.OnDropItemClicked += onDropItemClicked;
            }
            dropItem.SetItemInfo(itemId, itemCount, costCount);
        }

        /// <summary>
        /// Unlike RedrawDropItem, this adds no handler, so a newly added component shows tooltips
        /// on press.
        /// </summary>
        public static void RedrawMonsterItem(GameObject dropItem, int itemId)
        {
            UIDropItem rewardItem = dropItem.GetComponent<UIDropItem>();
            if(rewardItem == null)
            {
                rewardItem = dropItem.AddComponent<UIDropItem>();
            }
            rewardItem.SetMonsterInfo(itemId);
        }

        /// <summary>
        /// A count of 1 with no cost keeps the count label hidden.
        /// </summary>
        public void SetItemInfo(int itemID)
        {
            SetItemInfo(itemID, 1);
        }

        public void SetItemInfo(int itemID, int itemCount)
        {
            // A cost of 0 means no owned/needed display.
            SetItemInfo(itemID, itemCount, 0);
        }

        /// <summary>
        /// All three values are stored before redraw, so a hidden slot still has them for its
        /// deferred redraw.
        /// </summary>
        public void SetItemInfo(int itemID, int itemCount,int costCount)
        {
            this.itemID = itemID;
            this.itemCount = itemCount;
            this.costCount = costCount;
            redraw();
        }

        public void SetMonsterInfo(int monsterID)
        {
            // itemCount and costCount keep whatever earlier setters stored; on a new component
            // they are 0, so no count shows.
            this.monsterID = monsterID;
            // After this, monsterID stays above 0, so later SetItemInfo calls still draw the hero
            // portrait.
            itemID = ItemCore.Instance.GetSoulOfHeroItemID(monsterID);
            redraw();
        }

        /// <summary>
        /// Order: release old loads, draw the count, pick one layout, then set the piece mark; each
        /// layout sets its own icon and frames.
        /// </summary>
        private void redraw()
        {
            //不启用时不刷新，防止刷新特效闪烁bug
            if(!gameObject.activeInHierarchy) { redrawPending = true; return; }
            // Cleared before drawing so OnEnable does not redraw a second time.
            redrawPending = false;

            // Loads started for an earlier item are released before new ones start.
            releaseHallowPowerEffects();

            // Count is drawn before the type branch so it applies to every type.
            redrawItemCount();
            

            ItemType itemType = ItemCore.Instance.GetItemType(itemID);

            // The monster check comes before the type check, so a monster slot always uses the
            // hero layout.
            if(monsterID > 0)
            {
                redrawHeroItem();
            }
            else if (itemType == ItemType.HallowPower)
            {
                redrawHallowPowerItem();
            }
            else if (itemType == ItemType.SoulOfHero)
            {
                redrawSoulOfHeroItem();
            }
            else if (itemType == ItemType.SoulOfCharacter)
            {
                redrawSoulOfCharacterItem();
            }
            else if (itemType == ItemType.EquipMaterial)
            {
                redrawEquipMaterialItem();
            }
            else if (itemType == ItemType.ExchangeMoney)
            {
                redrawExchangeMoneyItem();
            }
            else
            {
                redrawNormalItem();
            }
            // Runs for every layout, monster slots included, using the stored itemID.
            redrawItemShape();
        }

        private void redrawItemCount()
        {
            // Shown for a stack above 1 or when a cost is set; e.g. 3 owned of cost 5 shows "3/5"
            // in color index 7, 5 of 5 in index 1.
            goNumRoot.SetActive(itemCount > 1 || costCount>0);
            // The cost branch wins over the stack branch, so 4 owned of cost 2 shows "4/2" rather
            // than "4"; with neither set the label keeps its old text, but its root is hidden.
            if(costCount > 0)
            {
                labelNum.text = string.Format("{0}/{1}", itemCount,costCount);
                labelNum.color = (itemCount >= costCount ? GlobalColorInfo.Instance.GetColorByIndex(1) : GlobalColorInfo.Instance.GetColorByIndex(7));
            }
            else if(itemCount > 1)
            {
                labelNum.text = itemCount.ToString();
                labelNum.color = GlobalColorInfo.Instance.GetColorByIndex(1);
            }
        }

        private void redrawEquipMaterialItem()
        {
            // A hallow effect left from an earlier redraw is detached so it no longer shows under
            // this icon or gets found by name again.
            Transform hallowPowerTransform = spriteItem.transform.Find("HallowPower");
            if (hallowPowerTransform != null)
            {
                hallowPowerTransform.gameObject.SetActive(false);
                hallowPowerTransform.parent = null;
            }

            string imageName = ItemCore.Instance.GetItemIcon(itemID);
            spriteItem.spriteName = imageName;

            // Both lookups return color indices for GlobalColorInfo; the material sprite and its
            // background are tinted separately.
            int matColor = EquipmentCore.Instance.GetEquipMatColor(itemID);
            int backgroundColor = EquipmentCore.Instance.GetEquipMatBackgroundColor(itemID);
            spriteEquipMat.color = GlobalColorInfo.Instance.GetColorByIndex(matColor);
            spriteEquipMatBackground.color = GlobalColorInfo.Instance.GetColorByIndex(backgroundColor);

            goFrameNormal.SetActive(false);
            goFrameHallowPower.SetActive(false);
            goFrameSoul.SetActive(false);
            goFrameEquipMat.SetActive(true);
        }
        /// <summary>
        /// Same layout as equipment materials, except that the two color indices come from
        /// ExchangeCore.
        /// </summary>
        private void redrawExchangeMoneyItem()
        {
            Transform hallowPowerTransform = spriteItem.transform.Find("HallowPower");
            if (hallowPowerTransform != null)
            {
                hallowPowerTransform.gameObject.SetActive(false);
                hallowPowerTransform.parent = null;
            }

            string imageName = ItemCore.Instance.GetItemIcon(itemID);
            spriteItem.spriteName = imageName;

            int matColor = ExchangeCore.Instance.GetItemColor(itemID);
            int backgroundColor = ExchangeCore.Instance.GetItemBackgroundColor(itemID);
            spriteEquipMat.color = GlobalColorInfo.Instance.GetColorByIndex(matColor);
            spriteEquipMatBackground.color = GlobalColorInfo.Instance.GetColorByIndex(backgroundColor);

            goFrameNormal.SetActive(false);
            goFrameHallowPower.SetActive(false);
            goFrameSoul.SetActive(false);
            goFrameEquipMat.SetActive(true);
        }
        /// <summary>
        /// A piece-shaped item shows the piece mark and every other shape hides it, so a reused
        /// slot loses a stale mark.
        /// </summary>
        private void redrawItemShape()
        {
            ShapeType shape = ItemCore.Instance.GetItemShape(itemID);
            goShapePiece.SetActive(shape == ShapeType.Piece);
        }

        /// <summary>
        /// Default layout for any item type without its own branch in redraw.
        /// </summary>
        private void redrawNormalItem()
        {
            Transform hallowPowerTransform = spriteItem.transform.Find("HallowPower");
            if (hallowPowerTransform != null)
            {
                hallowPowerTransform.gameObject.SetActive(false);
                hallowPowerTransform.parent = null;
            }

            string imageName = ItemCore.Instance.GetItemIcon(itemID);
            spriteItem.spriteName = imageName;

            goFrameNormal.SetActive(true);
            goFrameHallowPower.SetActive(false);
            goFrameSoul.SetActive(false);
            goFrameEquipMat.SetActive(false);    
        }

        private void redrawHallowPowerItem()
        {
            // The icon is cleared because the loaded effect takes its place, under the same sprite
            // transform.
            spriteItem.spriteName = string.Empty;
            // This hides the material sprite, and no other layout here turns it back on.
            spriteEquipMat.gameObject.SetActive(false);

            goFrameNormal.SetActive(false);
            goFrameHallowPower.SetActive(true);
            goFrameSoul.SetActive(false);
            goFrameEquipMat.SetActive(false);

            string imageName = ItemCore.Instance.GetItemIcon(itemID);
            string effectPath = string.Format("Effect_UI_HallowPower_{0}",imageName);
            // Each redraw of this layout starts a new load; adding it to the list lets the next
            // redraw or OnDestroy release it.
            HallowPowerEffectResource hallowEffectResource = new HallowPowerEffectResource(effectPath);
            // Runs when loading finishes, which can be after later redraws, so it removes any
            // older "HallowPower" child first.
            hallowEffectResource.OnComplete += delegate
            {
                Transform hallowPowerTransform = spriteItem.transform.Find("HallowPower");
                if (hallowPowerTransform != null)
                {
                    hallowPowerTransform.gameObject.SetActive(false);
                    hallowPowerTransform.parent = null;
                }

                // The loaded object is moved under the item sprite at zero offset and unit scale,
                // so it sits where the icon would be.
                GameObject effect = hallowEffectResource.Resource;
                effect.SetActive(true);
                effect.transform.parent = spriteItem.transform;
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
                // The fixed name is what the other layouts search for to detach it.
                effect.name = "HallowPower";
                currentHallowEffect = effect;
                // The effect is given an AutoRenderQueue component if it lacks one; nothing here
                // configures it.
                AutoRenderQueue queueScript = effect.GetComponent<AutoRenderQueue>();
                if (queueScript == null)
                {
                    queueScript = effect.AddComponent<AutoRenderQueue>();
                }
            };
            hallowEffectResources.Add(hallowEffectResource); 
        }

        /// <summary>
        /// The local monsterID shadows the field; the portrait is found from itemID, which
        /// SetMonsterInfo set to the hero's soul item, and the normal frame is used.
        /// </summary>
        private void redrawHeroItem()
        {
            Transform hallowPowerTransform = spriteItem.transform.Find("HallowPower");
            if (hallowPowerTransform != null)
            {
                hallowPowerTransform.gameObject.SetActive(false);
                hallowPowerTransform.parent = null;
            }

            int monsterID = ItemCore.Instance.GetMonsterId(itemID);
            string imageName = Utils.GetMonsterPortraitName(monsterID);
            spriteItem.spriteName = imageName;

            goFrameNormal.SetActive(true);
            goFrameHallowPower.SetActive(false);
            goFrameSoul.SetActive(false);
            goFrameEquipMat.SetActive(false); 
        }

        /// <summary>
        /// Same portrait lookup as the hero layout, but with the soul frame.
        /// </summary>
        private void redrawSoulOfHeroItem()
        {
            Transform hallowPowerTransform = spriteItem.transform.Find("HallowPower");
            if (hallowPowerTransform != null)
            {
                hallowPowerTransform.gameObject.SetActive(false);
                hallowPowerTransform.parent = null;
            }

            int monsterID = ItemCore.Instance.GetMonsterId(itemID);
            string imageName = Utils.GetMonsterPortraitName(monsterID);
            spriteItem.spriteName = imageName;

            goFrameNormal.SetActive(false);
            goFrameHallowPower.SetActive(false);
            goFrameSoul.SetActive(true);
            goFrameEquipMat.SetActive(false);   
        }

        private void redrawSoulOfCharacterItem()
        {
            Transform hallowPowerTransform = spriteItem.transform.Find("HallowPower");
            if (hallowPowerTransform != null)
            {
                hallowPowerTransform.gameObject.SetActive(false);
                hallowPowerTransform.parent = null;
            }

            // The character is read from GameWorld at draw time, so the portrait follows whichever
            // character is current when redraw runs.
            Character me = GameWorld.Instance.CurrentCharacter;
            // The portrait comes from the current character's role, whatever the item ID is.
            string imageName = Utils.GetCharacterPortraitName(me.Role);
            spriteItem.spriteName = imageName;

            goFrameNormal.SetActive(false);
            goFrameHallowPower.SetActive(false);
            goFrameSoul.SetActive(true);
            goFrameEquipMat.SetActive(false);
        }

        /// <summary>
        /// Releases each held load and then empties the list, so a later call does not release the
        /// same resources again.
        /// </summary>
        private void releaseHallowPowerEffects()
        {
            foreach(HallowPowerEffectResource resource in hallowEffectResources)
            {
                resource.Release();
            }
            hallowEffectResources.Clear();
        }

        /// <summary>
        /// Builds the tooltip from a name, a function text and a description, taken from ItemCore
        /// for items or MonsterCore for monster slots, with item texts adjusted by type.
        /// </summary>
        private void onPressItem(GameObject button)
        {
            // With a click handler attached, the slot is a button and shows no tooltip.
            if(OnDropItemClicked != null) { return; }
            string name = string.Empty;
            string description = string.Empty;
            string function = string.Empty;
            if (monsterID <= 0)
            {
                name = ItemCore.Instance.GetItemName(itemID);
                description = ItemCore.Instance.GetItemDescribe(itemID);
                function = ItemCore.Instance.GetItemFunction(itemID);
                ItemType itemType = ItemCore.Instance.GetItemType(itemID);
                if (itemType == ItemType.SoulOfHero)
                {
                    // For a hero soul, the function text is filled with how many souls the linked
                    // hero needs: the star upgrade cost if the pet is owned, otherwise the
                    // summoning cost.
                    int objectMonsterID = ItemCore.Instance.GetMonsterId(itemID);
                    int neededCount = 0;
                    string monsterName = MonsterCore.Instance.GetMonsterNameByID(objectMonsterID);
                    Character me = GameWorld.Instance.CurrentCharacter;
                    string baseString = string.Empty;
                    string extraString = string.Empty;
                    if (me.HasPet(objectMonsterID))
                    {
                        Pet lovedPet = me.GetPetByID(objectMonsterID);
                        // Cost is for reaching the next star, so a 2 star pet uses the cost for
                        // level 3.
                        neededCount = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(lovedPet.StarLevel + 1);
                        baseString = "提升";
                        extraString = "星级";
                    }
                    else
                    {
                        // The suffix stays empty for a hero that is not owned, so the fourth
                        // format slot prints nothing.
                        neededCount = PetCore.Instance.GetCostForSyethesizingHero(objectMonsterID);
                        baseString = "召唤";

                    }
                    // The function text is a format string taking needed count, verb, monster name
                    // and suffix in that order.
                    function = string.Format(function, neededCount, baseString, monsterName, extraString);
                }
                else if (itemType == ItemType.SoulOfCharacter)
                {
                    Character me = GameWorld.Instance.CurrentCharacter;
                    // For a character soul, the name template takes the character's name, and the
                    // cost is for the character's next star level, using the same formula as pets.
                    name = string.Format(name, me.Name);
                    int neededCount = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(me.StarLevel + 1);
                    function = string.Format(function, neededCount);
                }
                else if (itemType == ItemType.EquipMaterial
                            && !ModuleUnlockCore.Instance.IsModuleUnlocked("UpgradeEquipment"))
                {
                    // Unlock hints are added only while the module is locked, naming the mission
                    // whose task ID unlocks it.
                    int taskID = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName("UpgradeEquipment");
                    string unlockText = string.Format("\n\n[ff0000]■ 用于【装备升阶】\n通关副本【{0}】后开启【升阶系统】[-]",
                                                                                            Utils.GetTaskMissionShortCaptionAndName(taskID));
                    // Appended to the description, so the hint shows after the function text, in
                    // the description's color.
                    description += unlockText;
                }
                else if (itemType == ItemType.HallowPower
                            && !ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower"))
                {
                    int taskID = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName("HallowPower");
                    string unlockText = string.Format("\n\n[ff0000]■ 用于【神力注入】\n通关副本【{0}】后开启【神力系统】[-]", 
                                                                                            Utils.GetTaskMissionShortCaptionAndName(taskID));
                    description += unlockText;
                }
                else if (itemType == ItemType.ExchangeMoney
                            && !ModuleUnlockCore.Instance.IsModuleUnlocked("Exchange"))
                {
                    int taskID = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName("Exchange");
                    string unlockText = string.Format("\n\n[ff0000]■ 用于【兑换金钱】\n通关副本【{0}】后开启【兑换系统】[-]",
                                                                                            Utils.GetTaskMissionShortCaptionAndName(taskID));
                    description += unlockText;
                }
            }
            else
            {
                // Monster slots use the monster's own texts, so the item type branches above are
                // skipped.
                name = MonsterCore.Instance.GetMonsterNameByID(monsterID);
                description = MonsterCore.Instance.GetMonsterDescriptionByID(monsterID);
                function = MonsterCore.Instance.GetMonsterBriefDescriptionByID(monsterID);
            }
            // An empty name means no tooltip data, so nothing is shown.
            if(name == string.Empty) { return; }
            // The owned count is read for monster slots too, but it is shown only for items.
            int existCount = GameWorld.Instance.CurrentCharacter.GetItemCount(itemID);
            string existCountText = string.Empty;
            // Owned count is only shown for items, not monsters.
            if(monsterID <= 0) { existCountText = string.Format("   拥有数量：{0}",existCount); }
            // Name and owned count go on the first line and the function text below it in one
            // color, then a blank line and the description in another.
            string text = string.Format("[6699FF]【{0}】{1}\n{2}[-]\n\n[999999]{3}[-]",
                                        name, existCountText, function,
                                        description);
            UITooltipEx.ShowText(text, null, null);
        }

        /// <summary>
        /// Same clearing as the static OnReleaseItem, skipped for slots with a click handler,
        /// because onPressItem showed no tooltip for them.
        /// </summary>
        private void onReleaseItem(GameObject sender)
        {
            if(OnDropItemClicked != null) { return; }
            UITooltipEx.ShowText(string.Empty, null, null);
        }

        /// <summary>
        /// Forwards the sender rather than this slot to the handler; nothing happens when no
        /// handler is attached.
        /// </summary>
        private void onClickDropItem(GameObject sender)
        {
            if(OnDropItemClicked != null)
            {
                OnDropItemClicked(sender);
            }
        }
    }

}
