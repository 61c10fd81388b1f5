/*
 * Drives a modal panel for the equipment of the current character or one of its pets. The
 * strengthen tab raises an item's level and the upgrade tab raises its quality. Awake looks up
 * named scene objects once and clones the icon, drop-item and effect widgets. Init snapshots the
 * pets, selects the character's weapon and subscribes to character events, and Dispose removes
 * those subscriptions. Portrait, tab and icon clicks change the shared selection fields
 * (currentPet, currentTab, currentEquipmentType, currentEquipment), then call redraw, which
 * repaints every part from that state. Confirm buttons check the request locally and queue an
 * offline operation; the character events that follow play effects, show notices or redraw.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Collections.Generic;
using System;
using SolriVio.Message;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    [ShowCharacter]
    [ShowCharacterName]
    [ShowOtherCharacters]
    public class EquipmentPanelGUIBehaviour : ModalGUIBehaviour
    {
        /// <summary>
        /// Current character, read again from GameWorld in Init and Dispose; the event handlers are
        /// added to and removed from this instance.
        /// </summary>
        private Character character;
        /// <summary>
        /// Sorted copy of the character's pets taken in Init; arc-list item n (n ≥ 1) maps to
        /// pets[n-1], so this order must stay the same while the panel is open.
        /// </summary>
        private Pet[] pets;
        /// <summary>
        /// Pet whose equipment is shown, or null when the character itself is selected; it decides
        /// which equipment getter, cost table, icon type and operation type the other methods use.
        /// </summary>
        private Pet currentPet;

        /// <summary>
        /// The numeric values match the guiTabIndex accepted by SetGUITab: 0 selects strengthen, 1
        /// selects upgrade.
        /// </summary>
        private enum Tab
        {
            Strengthen = 0,
            Upgrade = 1
        }

        private Tab currentTab;
        /// <summary>
        /// currentEquipment is always fetched through getEquipmentFromType(currentEquipmentType),
        /// so after the pet or type changes both fields must be reassigned before redraw.
        /// </summary>
        private EquipmentType currentEquipmentType;
        private Equipment currentEquipment;

        // Strengthen related
        private GameObject strengthenLv;
        private GameObject StrengthenLvArrow;

        private GameObject StrengthenLimit;
        private GameObject StrengthenLimitArrow;
        
        private GameObject goAnchorEquipment;
        private GameObject goEquipmentTemplate;
        private GameObject goAttribute;

        private GameObject tabStrengthenColor;
        private GameObject tabUpgradeColor;

        private GameObject tabStrengthenGrey;
        private GameObject tabUpgradeGrey;

        private GameObject goButtonStrengthen;
        private GameObject goButtonUpgrade;

        private GameObject goEffectStrengthen;
        private GameObject goEffectStrengthenButton;
        private GameObject goEffectStrengthenButtonOneKey;
        private GameObject goEffectUpgradeButton;

        private GameObject goExhibitionStrengthenInfo;
        private GameObject goExhibitionUpgradeInfo;
        private GameObject leftEquipMat;
        private GameObject rightEquipMat;
        private GameObject equipmentEffect;
        private GameObject wheel;
        private GameObject goMaterials;

        private GameObject goSelectStrengthenTips;
        private GameObject goStrengthenTips;
        private GameObject goSelectUpgradeTips;
        private GameObject goUpgradeTips;

        private GameObject goUpgradeEffectAnim;
        private GameObject goUpgradePanel;
        private GameObject goEquipmentBefore;
        private GameObject goEquipmentAfter;
        private GameObject goButtonOneKey;

        private UILabel label_EquipmentName;

        private UILabel label_Money;
        private UILabel label_Money_Remain;
        private UILabel label_Cost;
        private UILabel labelEquipmentLv;
        private UILabel labelStrengthenReachMaxLv;
        private UILabel labelEquipmentLock;
        private UILabel labelEquipmentLockDescribe;

        private UILabel labelStrengthenLvFrom;
        private UILabel labelStrengthenLvTo;

        private UILabel labelStrengthenLimitFrom;
        private UILabel labelStrengthenLimitTo;

        private UISprite res_Cost;
        private UISprite spriteExhibitionIcon;

        private UILabel label_Money_Upgrade;
        private UILabel label_Money_Remain_Upgrade;
        private UILabel label_Cost_Upgrade;
        private UISprite res_Cost_Upgrade;

        /// <summary>
        /// Component added in Awake; it is opened for a material id when a material slot is
        /// clicked, and its ComposeCallBack repaints the material and tab info.
        /// </summary>
        private SynthesisPanel synthesisPanel;
        
        private ScrollableArcList scrollableArcList;
        /// <summary>
        /// Index of the selected portrait: 0 is the character and n ≥ 1 is pets[n-1]; each arc-list
        /// item compares its own index with this one to draw its highlight.
        /// </summary>
        private int currentItemIndex;

        /// <summary>
        /// Module unlock flags cached in Init; redrawTabInfo asserts the flag of whichever tab is
        /// active.
        /// </summary>
        private bool strengthenUnlocked;
        private bool upgradeUnlocked;

        /// <summary>
        /// True from the moment the upgrade result animation is shown until its last-frame event
        /// fires; while it is true, clicks on the effect do not dismiss it.
        /// </summary>
        private bool isPlayingUpgradeEffect;
        /// <summary>
        /// Item ids of the required upgrade materials, in the order of the visible material slots;
        /// handleOnDropItemClicked maps a slot index to an id through this list, so it is rebuilt
        /// whenever the slots are redrawn.
        /// </summary>
        List<int> mats;

        /// <summary>
        /// Effect objects that are destroyed and cleared on tab switches and in Dispose.
        /// </summary>
        List<GameObject> strengthenEffects;
        List<GameObject> upgradeEffects;

        /// <summary>
        /// DropItem widgets, one per child of Materials and in the same child order, so index i
        /// belongs to slot i.
        /// </summary>
        List<GameObject> equipMatList;

        /// <summary>
        /// Hidden effect clones, one per child of UpgradeEffectPos; displayUpgradeEffect indexes
        /// this list by material slot position.
        /// </summary>
        List<GameObject> upgradeEffectList;

        /// <summary>
        /// Equipment types sorted by the screen position of their anchors, top row first and then
        /// left to right; handleOnCurrentPetSet walks it to pick a fallback when the selected type
        /// is locked for a newly chosen owner.
        /// </summary>
        private List<EquipmentType> orderedEquipmentTypes;

        /// <summary>
        /// Maps each equipment type to its cloned icon widget; the keys come from the anchor names
        /// under Anchor_Equipment.
        /// </summary>
        private Dictionary<EquipmentType, GameObject> typeToItem;
    
        /// <summary>
        /// Every name looked up here is dereferenced without a check, so each must exist in the
        /// GameObjectRef of the panel or of the sub-object being read.
        /// </summary>
        public void Awake()
        {
            GameObjectRef objectRef = this.gameObject.GetComponent<GameObjectRef>();
            goAttribute = objectRef["Attribute"];
            goExhibitionStrengthenInfo = objectRef["Strengthen"];
            goExhibitionUpgradeInfo = objectRef["Upgrade"];
            leftEquipMat = objectRef["Left_EquipMat"];
            rightEquipMat = objectRef["Right_EquipMat"];
            equipmentEffect = objectRef["Equipment_Effect"];
            wheel = objectRef["Wheel"];
            goMaterials = objectRef["Materials"];
            StrengthenLimit = objectRef["StrengthenLimit"];
            strengthenLv = objectRef["StrengthenLv"];
            StrengthenLimitArrow = objectRef["StrengthenLimit_Arrow"];
            StrengthenLvArrow = objectRef["StrengthenLv_Arrow"];

            goStrengthenTips = objectRef["StrengthenTips"];
            goUpgradeTips = objectRef["UpgradeTips"];
            goSelectStrengthenTips = objectRef["StrengthenSelectTips"];
            goSelectUpgradeTips = objectRef["UpgradeSelectTips"];

            goAnchorEquipment = objectRef["Anchor_Equipment"];
            goEquipmentTemplate = objectRef["EquipmentTemplate"];

            tabStrengthenColor = objectRef["LabelStrengthen"];
            tabUpgradeColor = objectRef["LabelUpgrade"];
            tabUpgradeGrey = objectRef["Tab_Upgrade_Grey"];
            tabStrengthenGrey = objectRef["Tab_Strengthen_Grey"];

            goEffectStrengthen = objectRef["Effect_Strengthen"];
            goEffectStrengthenButton = objectRef["Effect_Strengthen_Button"];
            goEffectStrengthenButtonOneKey = objectRef["Effect_Strengthen_Button_OneKey"];
            goEffectUpgradeButton = objectRef["Effect_Upgrade_Button"];

            goUpgradeEffectAnim = objectRef["UpgradeEffect_Anim"];
            goUpgradePanel = objectRef["UpgradePanel"];

            // The entry named "1" is used as the one-key strengthen button;
            // redrawStrengthenCostInfo shows it by VIP privilege level and repositions its parent
            // grid.
            goButtonOneKey = objectRef["1"];


            label_EquipmentName = objectRef["Label_EquipmentName"].GetComponent<UILabel>();

            label_Money = objectRef["Label_Money"].GetComponent<UILabel>();
            label_Money_Remain = objectRef["Label_Money_Remain"].GetComponent<UILabel>();
            label_Cost = objectRef["Label_Cost"].GetComponent<UILabel>();

            label_Money_Upgrade = objectRef["Upgrade_Label_Money"].GetComponent<UILabel>();
            label_Money_Remain_Upgrade = objectRef["Upgrade_Label_Money_Remain"].GetComponent<UILabel>();
            label_Cost_Upgrade = objectRef["Upgrade_Label_Cost"].GetComponent<UILabel>();

            labelEquipmentLv = objectRef["Label_EquipmentLv"].GetComponent<UILabel>();
            labelStrengthenReachMaxLv = objectRef["EquipmentReachMaxLv"].GetComponent<UILabel>();
            labelEquipmentLock = objectRef["EquipmentLock"].GetComponent<UILabel>();
            labelEquipmentLockDescribe = objectRef["EquipmentLockDescription"].GetComponent<UILabel>();

            labelStrengthenLvFrom = objectRef["StrengthenLv_Label_From"].GetComponent<UILabel>();
            labelStrengthenLvTo = objectRef["StrengthenLv_Label_To"].GetComponent<UILabel>();

            labelStrengthenLimitFrom = objectRef["StrengthenLimit_Label_From"].GetComponent<UILabel>();
            labelStrengthenLimitTo = objectRef["StrengthenLimit_Label_To"].GetComponent<UILabel>();

            res_Cost = objectRef["Res_Cost"].GetComponent<UISprite>();

            res_Cost_Upgrade = objectRef["Upgrade_Res_Cost"].GetComponent<UISprite>();


            spriteExhibitionIcon = objectRef["Icon_Exhibition"].GetComponent<UISprite>();
            // AddComponent attaches a SynthesisPanel each time Awake runs; it starts hidden
            // through Init.
            synthesisPanel = objectRef["SynthesisPanel"].AddComponent<SynthesisPanel>();


            scrollableArcList = objectRef["ScrollableArcList"].GetComponent<ScrollableArcList>();
            GameObject goAnchorStrengthen = objectRef["Anchor_Strengthen"];
            GameObject goAnchorUpgrade = objectRef["Anchor_Upgrade"];

            // Each anchor must have a direct child named "Button"; only one of the two buttons is
            // active at a time, chosen by redrawTabInfo.
            goButtonStrengthen = goAnchorStrengthen.transform.Find("Button").gameObject;
            goButtonUpgrade = goAnchorUpgrade.transform.Find("Button").gameObject;
            // Portrait selection in the arc list flows into handleOnCurrentPetSet with the
            // selected item index.
            scrollableArcList.OnCurrentItemSet += handleOnCurrentPetSet;

            // The template is hidden so only its clones show; each clone is activated explicitly
            // after Instantiate because it copies the inactive state.
            goEquipmentTemplate.SetActive(false);

            typeToItem = new Dictionary<EquipmentType, GameObject>();
            foreach (Transform anchor in goAnchorEquipment.transform)
            {
                // Each child of Anchor_Equipment must be named exactly after an EquipmentType
                // value: Enum.Parse throws otherwise, and a repeated name throws in
                // Dictionary.Add.
                EquipmentType type = (EquipmentType)Enum.Parse(typeof(EquipmentType), anchor.name);
                GameObject equipmentObject = Instantiate(goEquipmentTemplate) as GameObject;
                equipmentObject.name = "Equipment_" + type.ToString();

                equipmentObject.SetActive(true);
                equipmentObject.SetParent(anchor);
                typeToItem.Add(type, equipmentObject);
            }

            orderedEquipmentTypes = new List<EquipmentType>();
            
            foreach (EquipmentType type in typeToItem.Keys)
            {
                orderedEquipmentTypes.Add(type);
            }
            
            // Orders by anchor world position: a higher y comes first, and on equal y a smaller x
            // comes first. Example: anchors at (0,100), (50,100) and (0,0) sort in that order,
            // giving row-by-row reading order.
            orderedEquipmentTypes.Sort(
                delegate (EquipmentType t1, EquipmentType t2)
                {
                    Vector3 scrollLocalPos1 = typeToItem[t1].transform.parent.position;
                    Vector3 scrollLocalPos2 = typeToItem[t2].transform.parent.position;

                    if (scrollLocalPos1.y != scrollLocalPos2.y)
                    {
                        return scrollLocalPos1.y > scrollLocalPos2.y ? -1 : 1;
                    }
                    else
                    {
                        return scrollLocalPos1.x < scrollLocalPos2.x ? -1 : 1;
                    }
                }
            );
            
            mats = new List<int>();
            goEffectStrengthen.SetActive(false);
            strengthenEffects = new List<GameObject>();
            upgradeEffects = new List<GameObject>();
            equipMatList = new List<GameObject>();
            // One DropItem widget is placed under the DropItemPos of each material slot; every
            // slot needs a GameObjectRef with that entry.
            foreach (Transform mat in goMaterials.transform)
            {
                GameObjectRef matRef = mat.GetComponent<GameObjectRef>();
                GameObject go_DropItemPos = matRef["DropItemPos"];
                GameObject go_DropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
                go_DropItem.SetParent(go_DropItemPos.transform);
                equipMatList.Add(go_DropItem);
            }
            goUpgradeEffectAnim.SetActive(false);
            upgradeEffectList = new List<GameObject>();
            GameObjectRef upgradeAnimRef = goUpgradeEffectAnim.GetComponent<GameObjectRef>();
            GameObject go_UpgradeEffectPos = upgradeAnimRef["UpgradeEffectPos"];
            GameObject go_UpgradeEffectTemplate = upgradeAnimRef["UpgradeEffectTemplate"];
            // One hidden effect clone per position under UpgradeEffectPos; displayUpgradeEffect
            // later shows the ones whose material slot was visible.
            foreach (Transform upgradeEffectPos in go_UpgradeEffectPos.transform)
            {
                GameObject go = Instantiate(go_UpgradeEffectTemplate) as GameObject;
                go.SetActive(false);
                go.SetParent(upgradeEffectPos);
                upgradeEffectList.Add(go);
            }

            GameObjectRef goUpgradePanelRef = goUpgradePanel.GetComponent<GameObjectRef>();
            // Two extra icon widgets for the upgrade result panel: Before is filled just before
            // the upgrade request and After once the equipment change event arrives.
            goEquipmentBefore = Instantiate(goEquipmentTemplate) as GameObject;
            goEquipmentBefore.SetActive(true);
            goEquipmentAfter = Instantiate(goEquipmentTemplate) as GameObject;
            goEquipmentAfter.SetActive(true);
            goEquipmentBefore.SetParent(goUpgradePanelRef["Equipment_Before"].transform);
            goEquipmentAfter.SetParent(goUpgradePanelRef["Equipment_After"].transform);
        }

        /// <summary>
        /// Returns early with nothing set up when there is no current character. Otherwise it
        /// resets to the character's weapon on the first portrait, paints everything and then
        /// subscribes; each Init adds handlers, so it must be paired with Dispose to avoid
        /// duplicate calls.
        /// </summary>
        public override void Init()
        {
            character = GameWorld.Instance.CurrentCharacter;
            if (character == null) return;

            synthesisPanel.gameObject.SetActive(false);
            isPlayingUpgradeEffect = false;
            strengthenUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("StrengthenEquipment");
            upgradeUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("UpgradeEquipment");

            // Cloning the array lets sorting leave character.Pets in its own order; pets added
            // later appear only after the next Init.
            pets = character.Pets.Clone() as Pet[];
            Utils.SortPets(pets);

            // One extra item holds the character portrait at index 0, ahead of all pets.
            scrollableArcList.ItemsCount = pets.Length + 1;
            scrollableArcList.ResetArcList();

            // Init as the character's equipment panel.
            currentPet = null;
            currentItemIndex = 0;
            currentEquipmentType = EquipmentType.Weapon;
            // Weapon is the starting type; currentPet is already null here, so the character's
            // weapon is fetched.
            currentEquipment = getEquipmentFromType(currentEquipmentType);

            // Painting happens before the subscriptions, so no handler runs during this first
            // redraw.
            redraw();
            character.OnEquipmentIDChanged += handleEquipmentIDChanged;
            character.OnPetEquipmentIDChanged += handlePetEquipmentIDChanged;

            character.OnEquipmentLevelChanged += handleEquipmentLevelChanged;
            character.OnPetEquipmentLevelChanged += handlePetEquipmentLevelChanged;
            character.OnMoneyChanged += handleOnMoneyChanged;
            synthesisPanel.ComposeCallBack += handleEquipMatComposed;
        }

        /// <summary>
        /// Marks the arc list dirty, repaints every part and refreshes the synthesis panel, keeping
        /// the current selection.
        /// </summary>
        public override void Refresh()
        {
            scrollableArcList.SetDirty();
            redraw();
            synthesisPanel.Refresh();
        }

        /// <summary>
        /// Calls the base first. With no current character it returns, which also skips removing
        /// the handlers. Otherwise it resets the tweens, destroys the effect objects, clears the
        /// material ids and effect flag, removes every handler Init added and closes the synthesis
        /// panel.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            resetCenterToBeginning();

            foreach (GameObject go in strengthenEffects)
            {
                GameObject.Destroy(go);
            }
            strengthenEffects.Clear();
            foreach (GameObject go in upgradeEffects)
            {
                GameObject.Destroy(go);
            }
            upgradeEffects.Clear();

            mats.Clear();
            isPlayingUpgradeEffect = false;

            character.OnEquipmentIDChanged -= handleEquipmentIDChanged;
            character.OnPetEquipmentIDChanged -= handlePetEquipmentIDChanged;

            character.OnEquipmentLevelChanged -= handleEquipmentLevelChanged;
            character.OnPetEquipmentLevelChanged -= handlePetEquipmentLevelChanged;
            character.OnMoneyChanged -= handleOnMoneyChanged;
            synthesisPanel.ComposeCallBack -= handleEquipMatComposed;
            synthesisPanel.Close();
        }

        /// <summary>
        /// Only records the tab, with no redraw; negative values and values above 1 leave
        /// currentTab unchanged.
        /// </summary>
        public override void SetGUITab(int guiTabIndex)
        {
            if (guiTabIndex < 0) return;
            if (guiTabIndex == 0)
            {
                currentTab = Tab.Strengthen;
            }
            else if (guiTabIndex == 1)
            {
                currentTab = Tab.Upgrade;
            }
        }
        /// <summary>
        /// Returns the wheel and the visible material slots to their starting tween pose and hides
        /// the upgrade info, so a reopened panel starts from the strengthen layout.
        /// </summary>
        private void resetCenterToBeginning()
        {
            goExhibitionUpgradeInfo.SetActive(false);
            TweenRotation wheelTweenRotation = wheel.GetComponent<TweenRotation>();
            wheelTweenRotation.ResetToBeginning();
            foreach (Transform mat in goMaterials.transform)
            {
                if (mat.gameObject.activeSelf)
                {
                    TweenScale matTweenScale = mat.gameObject.GetComponent<TweenScale>();
                    matTweenScale.ResetToBeginning();
                    TweenPosition matTweenPos = mat.gameObject.GetComponent<TweenPosition>();
                    matTweenPos.ResetToBeginning();
                }
            }
        }

        private void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Equipment);

        }

        /// <summary>
        /// Switching to strengthen plays the wheel tween backwards, resets each visible material
        /// slot and plays it in reverse, then destroys upgrade effects before redrawing.
        /// </summary>
        private void onClickTabStrengthen()
        {
            if (currentTab == Tab.Strengthen) return;
            currentTab = Tab.Strengthen;
            TweenRotation wheelTweenRotation = wheel.GetComponent<TweenRotation>();
            wheelTweenRotation.PlayReverse();
            foreach (Transform mat in goMaterials.transform)
            {
                if (mat.gameObject.activeSelf)
                {
                    TweenScale matTweenScale = mat.gameObject.GetComponent<TweenScale>();
                    TweenPosition matTweenPos = mat.gameObject.GetComponent<TweenPosition>();
                    matTweenScale.ResetToBeginning();
                    matTweenPos.ResetToBeginning();
                    matTweenScale.PlayReverse();
                    matTweenPos.PlayReverse();
                }
            }
            this.destroyAllUpgradeEffects();
            // Reapplying the current index keeps the same portrait selected across the tab switch.
            scrollableArcList.SetDefaultItem(scrollableArcList.GetCurrentItemIndex());
            redraw();
        }

        /// <summary>
        /// Switching to upgrade shows the upgrade info, plays the wheel tween and the tweens of
        /// every material slot forward (hidden slots included), then destroys strengthen effects
        /// before redrawing.
        /// </summary>
        private void onClickTabUpgrade()
        {
            if (this.currentTab == Tab.Upgrade)
            {
                return;
            }
            // The upgrade info is hidden by resetCenterToBeginning, so it is shown again here
            // before the tweens run.
            if (!goExhibitionUpgradeInfo.activeSelf)
            {
                goExhibitionUpgradeInfo.SetActive(true);
            }
            this.currentTab = Tab.Upgrade;
            TweenRotation wheelTweenRotation = wheel.GetComponent<TweenRotation>();
            wheelTweenRotation.PlayForward();
            foreach (Transform mat in goMaterials.transform)
            {
                TweenScale matTweenScale = mat.gameObject.GetComponent<TweenScale>();
                TweenPosition matTweenPos = mat.gameObject.GetComponent<TweenPosition>();
                matTweenScale.PlayForward();
                matTweenPos.PlayForward();
            }
            this.destroyAllStrengthenEffects();
            scrollableArcList.SetDefaultItem(scrollableArcList.GetCurrentItemIndex());
            redraw();
        }


        //制证小图标点击进入切换不同装备
        private void onClickArmourIcon()
        {
            if (currentEquipmentType == EquipmentType.Armour)
            {
                return;
            }
            else
            {
                Equipment equipment = getEquipmentFromType(EquipmentType.Armour);
                currentEquipmentType = EquipmentType.Armour;
                currentEquipment = equipment;
                redraw();
            }
        }
        private void onClickBootsIcon()
        {
            if (currentEquipmentType == EquipmentType.Boots)
            {
                return;
            }
            else
            {
                Equipment equipment = getEquipmentFromType(EquipmentType.Boots);
                currentEquipmentType = EquipmentType.Boots;
                currentEquipment = equipment;
                redraw();
            }
        }
        private void onClickGlovesIcon()
        {
            if (currentEquipmentType == EquipmentType.Gloves)
            {
                return;
            }
            else
            {
                Equipment equipment = getEquipmentFromType(EquipmentType.Gloves);
                currentEquipmentType = EquipmentType.Gloves;
                currentEquipment = equipment;
                redraw();
            }
        }
        private void onClickHelmetIcon()
        {
            if (currentEquipmentType == EquipmentType.Helmet)
            {
                return;
            }
            else
            {
                Equipment equipment = getEquipmentFromType(EquipmentType.Helmet);
                currentEquipmentType = EquipmentType.Helmet;
                currentEquipment = equipment;
                redraw();
            }
        }
        private void onClickWeaponIcon()
        {
            if (currentEquipmentType == EquipmentType.Weapon)
            {
                return;
            }
            else
            {
                Equipment equipment = getEquipmentFromType(EquipmentType.Weapon);
                currentEquipmentType = EquipmentType.Weapon;
                currentEquipment = equipment;
                redraw();
            }
        }

        private void onClickRingIcon()
        {
            if (currentEquipmentType == EquipmentType.Ring)
            {
                return;
            }
            else
            {
                Equipment equipment = getEquipmentFromType(EquipmentType.Ring);
                currentEquipmentType = EquipmentType.Ring;
                currentEquipment = equipment;
                redraw();
            }
        }

        //强化点击
        private void onClickStrengthenConfirmButton()
        {
            if (!currentEquipment.Unlocked)
            {
                NotifyCore.DisplayTextNotify("■ 装备未开启 ■");
                return;
            }

            //如果等级大于该品质等级上线，直接return了
            int qualityLevel = currentEquipment.QualityLv;
            // Either cap stops the request: the cap for the current quality or the global max
            // equipment level. Example: quality cap 40 and level 40 shows the cap notice even with
            // enough money.
            int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(qualityLevel);
            if (currentEquipment.Level >= strengthenMaxLevelForQuality ||
                currentEquipment.Level >= EquipmentCore.Instance.MaxEquipmentLevel)
            {
                NotifyCore.DisplayTextNotify("■ 此装备已强化至极限 ■\n通过升阶才能突破极限哈");
                return;
            }
            
            // Equipment level may not reach the character level: an item at level 20 on a level-20
            // character is rejected.
            if (currentEquipment.Level >= character.Level)
            {
                NotifyCore.DisplayTextNotify("■ 强化等级不能够超过角色等级呀");
                return;
            }
            
            // Only the cost of the next single level is compared with the character's money, on
            // this path and on the one-key path below.
            int costStrengthen = currentEquipment.GetCostForLevelUp();

            if (character.Money < costStrengthen)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Money);
                return;
            }

            // The owner decides the operation: character equipment is sent by equipment UID, pet
            // equipment by pet UID plus equipment UID.
            if (currentPet == null)
            {
                OfflineOperation op = new OperationStrengthenEquipment(currentEquipment.UID);
                OperationCore.Instance.DoOfflineOperation(op);
            }
            else
            {
                OfflineOperation op = new OperationStrengthenPetEquipment(currentPet.UID, currentEquipment.UID);
                OperationCore.Instance.DoOfflineOperation(op);
            }
        }

        //一键强化
        private void onClickStrengthenByOneKeyConfirmButton()
        {
            if (!currentEquipment.Unlocked)
            {
                NotifyCore.DisplayTextNotify("■ 装备未开启 ■");
                return;
            }

            //如果等级大于该品质等级上线，直接return了
            int qualityLevel = currentEquipment.QualityLv;
            int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(qualityLevel);
            if (currentEquipment.Level >= strengthenMaxLevelForQuality ||
                currentEquipment.Level >= EquipmentCore.Instance.MaxEquipmentLevel)
            {
                NotifyCore.DisplayTextNotify("■ 此装备已强化至极限 ■\n通过升阶才能突破极限哈");
                return;
            }
            if (currentEquipment.Level >= character.Level)
            {
                NotifyCore.DisplayTextNotify("■ 强化等级不能够超过角色等级呀");
                return;
            }
            int costStrengthen = currentEquipment.GetCostForLevelUp();

            if (character.Money < costStrengthen)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Money);
                return;
            }

            if (currentPet == null)
            {
                OfflineOperation op = new OperationStrengthenEquipmentByOneKey(currentEquipment.UID);
                OperationCore.Instance.DoOfflineOperation(op);
            }
            else
            {
                OfflineOperation op = new OperationStrengthenPetEquipmentByOneKey(currentPet.UID, currentEquipment.UID);
                OperationCore.Instance.DoOfflineOperation(op);
            }
        }

        //升阶点击
        private void onClickUpgradeConfirmButton()
        {
            if (!currentEquipment.Unlocked)
            {
                NotifyCore.DisplayTextNotify("■ 装备未开启 ■");
                return;
            }

            int equipmentQuality = currentEquipment.QualityLv;
            int equipmentQualityMaxLevel = EquipmentCore.Instance.MaxEquipmentQualityLevel;
            // At maximum quality no further upgrade exists, so the request stops before any cost
            // lookup.
            if (currentEquipment.QualityLv >= equipmentQualityMaxLevel)
            {
                NotifyCore.DisplayTextNotify("■ 升阶等级已达到上限 ■");
                return;
            }

            int costUpgradeMoney = 0;
            if (currentPet == null)
            {
                costUpgradeMoney = EquipmentCore.Instance.GetMoneyCostForCharacterEquipmentUpgrade(equipmentQuality,
                    currentEquipment.RoleRequire, currentEquipment.Type);
            }
            else
            {
                costUpgradeMoney = EquipmentCore.Instance.GetMoneyCostForPetEquipmentUpgrade(equipmentQuality,
                    currentPet.FightingMode,
                    currentEquipment.Type);
            }
            if (character.Money < costUpgradeMoney)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Money);
                return;
            }
            Dictionary<int, int> requiredMats = null;
            if (currentPet == null)
            {
                requiredMats = EquipmentCore.Instance.GetRequiredMatForCharacterEquipmentUpgrade(
                    currentEquipment.QualityLv,
                    currentEquipment.RoleRequire, currentEquipment.Type);
            }
            else
            {
                requiredMats = EquipmentCore.Instance.GetRequiredMatForPetEquipmentUpgrade(currentEquipment.QualityLv,
                    currentPet.FightingMode,
                    currentEquipment.Type);
            }

            // A single short material stops the request; every entry in the table must be covered.
            foreach (int itemId in requiredMats.Keys)
            {
                if (!character.HasEnoughItem(itemId, requiredMats[itemId]))
                {
                    NotifyCore.DisplayTextNotify("■ 升阶材料不够啦 ■\n亲可以通关普通副本获得材料哈");
                    return;
                }
            }

            // Used for the steady speed of the force value. Fit for the effect.
            this.redrawUpgradeInfoBefore();

            if (currentPet == null)
            {
                OfflineOperation op = new OperationUpgradeEquipmentQuality(currentEquipment.UID);
                OperationCore.Instance.DoOfflineOperation(op);
            }
            else
            {
                OfflineOperation op = new OperationUpgradePetEquipmentQuality(currentPet.UID, currentEquipment.UID);
                OperationCore.Instance.DoOfflineOperation(op);
            }
        }

        /// <summary>
        /// Dismisses the upgrade result only after its animation has reached its last frame, then
        /// hides it and repaints with the new values.
        /// </summary>
        private void onClickUpgradeEffect()
        {
            if (isPlayingUpgradeEffect)
            {
                return;
            }
            goUpgradeEffectAnim.SetActive(false);
            this.redraw();
        }

        #region Redraw related functions

        /// <summary>
        /// Every part reads currentPet, currentTab and currentEquipment, so those must agree before
        /// this is called. The portrait list is repainted first and the tab tips last.
        /// </summary>
        private void redraw()
        {
            scrollableArcList.Redraw(redrawArcListItem);
            redrawName();
            redrawMaxStrengthenLevel();
            redrawTabInfo();
            redrawEquipmentItems();
            redrawExhibitionInfo();
            redrawEquipmentEffect();
            redrawTips();
        }

        /// <summary>
        /// Tints every sprite child of Equipment_Effect with the colour chosen for the current
        /// quality level.
        /// </summary>
        private void redrawEquipmentEffect()
        {
            int colorIndex = EquipmentCore.Instance.GetEquipmentEffectColorIndex(currentEquipment.QualityLv);
            Color color = GlobalColorInfo.Instance.GetColorByIndex(colorIndex);
            foreach (Transform anchor in equipmentEffect.transform)
            {
                anchor.gameObject.GetComponent<UISprite>().color = color;
            }
         }

        /// <summary>
        /// Called by the arc list for each item: item 0 is the character, item n is pets[n-1]. The
        /// portrait's badge uses the availability check of the active tab, and the highlight goes
        /// to the item equal to currentItemIndex.
        /// </summary>
        private void redrawArcListItem(int itemIndex)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            bool isPetPortrait = (itemIndex > 0) ;

            GameObject go = scrollableArcList.GetListItem(itemIndex);
            GUIPortraitItem portraitItem = go.GetComponent<GUIPortraitItem>();
            
            if (portraitItem == null)
            {
                portraitItem = go.AddComponent<GUIPortraitItem>();
            }
            
            Pet pet = null;
            if (isPetPortrait)
            {
                pet = pets[itemIndex - 1];
            }
            
            bool enhanceAvailable = false;
            if (currentTab == Tab.Strengthen)
            {
                enhanceAvailable =
                    isPetPortrait ? pet.CanStrengthenEquipment() : character.CanStrengthenEquipment();
            }
            else if (currentTab == Tab.Upgrade)
            {
                enhanceAvailable =
                    isPetPortrait ? pet.CanUpgradeEquipmentQuality() : character.CanUpgradeEquipmentQuality();
            }

            if (!isPetPortrait)
            {
                portraitItem.RedrawCharacterPortraitItem(itemIndex == currentItemIndex,
                    enhanceAvailable, false);
            }
            else
            {
                portraitItem.RedrawPetPortraitItem(pet, itemIndex == currentItemIndex,
                    enhanceAvailable,  false);
            }
        }

        /// <summary>
        /// Each tab shows its plain tip when some work can be done there while another tab is
        /// active, and its selected tip when it is the active tab. The character is checked first;
        /// pets are checked only when the character has nothing to do.
        /// </summary>
        private void redrawTips()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            bool enhanceAvailable = false;
            if (character.CanStrengthenEquipment())
            {
                enhanceAvailable = true;
            }
            else
            {
                // Test pets.
                foreach (Pet pet in character.Pets)
                {
                    if (pet.CanStrengthenEquipment())
                    {
                        enhanceAvailable = true;
                        break;
                    }
                }
            }

            // Example: a pet can strengthen while the upgrade tab is active, so StrengthenTips is
            // on and StrengthenSelectTips is off.
            goStrengthenTips.SetActive(enhanceAvailable && currentTab != Tab.Strengthen);
            goSelectStrengthenTips.SetActive(enhanceAvailable && currentTab == Tab.Strengthen);

            bool upgradeAvailable = false;
            if (character.CanUpgradeEquipmentQuality())
            {
                upgradeAvailable = true;
            }
            else
            {
                // Test pets.
                foreach (Pet pet in character.Pets)
                {
                    if (pet.CanUpgradeEquipmentQuality())
                    {
                        upgradeAvailable = true;
                        break;
                    }
                }
            }

            goUpgradeTips.SetActive(upgradeAvailable && currentTab != Tab.Upgrade);
            goSelectUpgradeTips.SetActive(upgradeAvailable && currentTab == Tab.Upgrade);
        }

        /// <summary>
        /// The name text and its outline use the same quality colour index as the effect tint.
        /// </summary>
        private void redrawName()
        {
            label_EquipmentName.text = currentEquipment.Name.ToString();
            int colorIndex = EquipmentCore.Instance.GetEquipmentEffectColorIndex(currentEquipment.QualityLv);
            label_EquipmentName.color = GlobalColorInfo.Instance.GetColorByIndex(colorIndex);
            label_EquipmentName.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(colorIndex);
            
        }
        /// <summary>
        /// Shows the strengthen cap that belongs to the current quality, tinted with the quality
        /// colour.
        /// </summary>
        private void redrawMaxStrengthenLevel()
        {
            int equipmentQuality = currentEquipment.QualityLv;
            int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(equipmentQuality);
            labelEquipmentLv.text = "(强化上限 " + strengthenMaxLevelForQuality + ")";
            int colorIndex = EquipmentCore.Instance.GetEquipmentEffectColorIndex(currentEquipment.QualityLv);
            labelEquipmentLv.color = GlobalColorInfo.Instance.GetColorByIndex(colorIndex);
            labelEquipmentLv.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(colorIndex);
        }

        /// <summary>
        /// Every prompt widget is hidden first, and then the active tab reveals its own. Cost info
        /// is drawn even for locked equipment, while locked items get the lock prompt in place of
        /// attributes and level prompts.
        /// </summary>
        private void redrawTabInfo()
        {
            tabStrengthenGrey.SetActive(strengthenUnlocked);
            tabUpgradeGrey.SetActive(upgradeUnlocked);

            labelEquipmentLock.gameObject.SetActive(false);
            labelEquipmentLockDescribe.gameObject.SetActive(false);
            labelStrengthenReachMaxLv.gameObject.SetActive(false);
            labelStrengthenLvTo.gameObject.SetActive(false);
            labelStrengthenLvFrom.gameObject.SetActive(false);
            goAttribute.SetActive(false);
            StrengthenLvArrow.SetActive(false);
            StrengthenLimit.SetActive(false);
            strengthenLv.SetActive(false);

            switch (currentTab)
            {
                case Tab.Strengthen:
                    // Expects the strengthen module to be unlocked whenever this tab is active;
                    // the upgrade case asserts the same for its module.
                    OlympusDebug.Assert(strengthenUnlocked);
                    tabStrengthenColor.SetActive(true);
                    tabUpgradeColor.SetActive(false);
                    goButtonStrengthen.SetActive(true);
                    goButtonUpgrade.SetActive(false);
                    goExhibitionStrengthenInfo.SetActive(true);
                    redrawStrengthenCostInfo();
                    if (!currentEquipment.Unlocked)
                    {
                        redrawEquipmentLockPrompt();
                    }
                    else
                    {
                        redrawStrengthenAttributes();
                        redrawStrengthenPrompt();
                    }

                    break;

                case Tab.Upgrade:
                    OlympusDebug.Assert(upgradeUnlocked);
                    tabStrengthenColor.SetActive(false);
                    tabUpgradeColor.SetActive(true);
                    goButtonStrengthen.SetActive(false);
                    goButtonUpgrade.SetActive(true);
                    goExhibitionStrengthenInfo.SetActive(false);
                    redrawUpgradeCostInfo();
                    if (!currentEquipment.Unlocked)
                    {
                        redrawEquipmentLockPrompt();
                    }
                    else
                    {
                        redrawUpgradeAttributes();
                        redrawStrengthenLimit();
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The buttons glow when the character can strengthen this equipment, and the one-key
        /// button shows only at the VIP level that grants "StrengthenOneKey". The cost is shown
        /// only below the quality cap and when unlocked, otherwise "0".
        /// </summary>
        private void redrawStrengthenCostInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            Equipment equipment = currentEquipment;

            goEffectStrengthenButton.SetActive(character.CanStrengthenEquipment(equipment));
            goEffectStrengthenButtonOneKey.SetActive(character.CanStrengthenEquipment(equipment));
            goButtonOneKey.SetActive(character.VipLevel >= VipCore.Instance.GetPrivilegeVipLevel("StrengthenOneKey"));

            int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(equipment.QualityLv);
            if (equipment.Level < strengthenMaxLevelForQuality && equipment.Unlocked)
            {
                int nextLevel = equipment.GetCostForLevelUp();
                label_Money.text = nextLevel.ToString();
            }
            else
            {
                label_Money.text = "0";
            }
            
            // The cost row is laid out right to left from the remaining-money label: each element
            // is placed at the previous element's x minus its width minus 6. Example: remaining at
            // x=200 with width 80 puts money at 114; money width 30 puts the icon at 78; icon
            // width 20 puts the cost label at 52.
            label_Money_Remain.text = "(现有" + Utils.FormatMoneyStr(character.Money) + ")";
            Vector3 position_Money_Remain = label_Money_Remain.transform.localPosition;
            label_Money.transform.localPosition = new Vector3(position_Money_Remain.x - label_Money_Remain.width - 6f, position_Money_Remain.y, position_Money_Remain.z);
            res_Cost.transform.localPosition = new Vector3(label_Money.transform.localPosition.x - label_Money.width - 6f, position_Money_Remain.y, position_Money_Remain.z);
            label_Cost.transform.localPosition = new Vector3(res_Cost.transform.localPosition.x - res_Cost.width - 6f, position_Money_Remain.y, position_Money_Remain.z);
            // The grid is repositioned because the one-key button may just have been shown or
            // hidden.
            goButtonOneKey.transform.parent.gameObject.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// All stats share one attribute row, which is written for each non-zero stat in the order
        /// HP, attack, defence, magic defence, so the last non-zero stat stays on screen. At the
        /// cap the next-level values stay zero and the target is hidden. Example: Def 10 with next
        /// 12 and no other stats shows defence 10 → 12.
        /// </summary>
        private void redrawStrengthenAttributes()
        {
            Equipment equipment = currentEquipment;
            goAttribute.SetActive(true);
            int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(equipment.QualityLv);
            AttributesInfo attributesNextLevel = new AttributesInfo(0, 0, 0, 0, 0);
            if (equipment.Level < strengthenMaxLevelForQuality)
            {
                attributesNextLevel = equipment.GetAttributesForNextLevel();
            }
            GameObjectRef goAttributeRef = goAttribute.GetComponent<GameObjectRef>();
            GameObject goArrow = goAttributeRef["Sprite_Arrow"];
            UILabel labelFrom = goAttributeRef["Label_From"].GetComponent<UILabel>();
            UILabel labelTo = goAttributeRef["Label_To"].GetComponent<UILabel>();
            UILabel labelAttr = goAttributeRef["Label_Attr"].GetComponent<UILabel>();
            UISprite spriteAttr = goAttributeRef["Sprite_Attr"].GetComponent<UISprite>();
            if (equipment.Hp != 0 || attributesNextLevel.Hp != 0)
            {
                labelAttr.text = Utils.GetAttributeTypeAlias(AttributeType.Hp);
                spriteAttr.spriteName = Utils.GetAttributeTypeSpriteName(AttributeType.Hp);
                labelFrom.text = equipment.Hp.ToString();
                labelTo.text = attributesNextLevel.Hp.ToString();
            }
            if (equipment.Atk != 0 || attributesNextLevel.Atk != 0)
            {
                // The attack stat's label and icon follow the owner's fighting mode: the
                // character's when no pet is selected, the pet's otherwise.
                FightingMode fightingModeToJudge = FightingMode.MeleeAttack;
                if (currentPet == null)
                {
                    fightingModeToJudge = character.FightingMode;
                }
                else
                {
                    fightingModeToJudge = currentPet.FightingMode;
                }
                AttributeType atkType = Utils.GetAttackAttributeTypeByFightingMode(fightingModeToJudge);
                labelAttr.text = Utils.GetAttributeTypeAlias(atkType);
                spriteAttr.spriteName = Utils.GetAttributeTypeSpriteName(atkType);
                labelFrom.text = equipment.Atk.ToString();
                labelTo.text = attributesNextLevel.Atk.ToString();
            }
            if (equipment.Def != 0 || attributesNextLevel.Def != 0)
            {
                labelAttr.text = Utils.GetAttributeTypeAlias(AttributeType.Defence);
                spriteAttr.spriteName = Utils.GetAttributeTypeSpriteName(AttributeType.Defence);
                labelFrom.text = equipment.Def.ToString();
                labelTo.text = attributesNextLevel.Def.ToString();
            }
            if (equipment.MagicDef != 0 || attributesNextLevel.MagicDef != 0)
            {
                labelAttr.text = Utils.GetAttributeTypeAlias(AttributeType.MagicDefence);
                spriteAttr.spriteName = Utils.GetAttributeTypeSpriteName(AttributeType.MagicDefence);
                labelFrom.text = equipment.MagicDef.ToString();
                labelTo.text = attributesNextLevel.MagicDef.ToString();
            }

            // Arrow and target value are hidden once the equipment reaches the cap for its
            // quality.
            goArrow.SetActive(equipment.Level < strengthenMaxLevelForQuality);
            labelTo.gameObject.SetActive(equipment.Level < strengthenMaxLevelForQuality);
        }

        /// <summary>
        /// The glow uses the owner-specific upgrade check. The cost is looked up as in the confirm
        /// handler, shown only below maximum quality and when unlocked, otherwise "0", and then
        /// laid out right to left like the strengthen row.
        /// </summary>
        private void redrawUpgradeCostInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            Equipment equipment = currentEquipment;

            if (currentPet != null)
            {
                goEffectUpgradeButton.SetActive(character.CanUpgradeEquipmentQualityForPet(equipment, currentPet));
            }
            else
            {
                goEffectUpgradeButton.SetActive(character.CanUpgradeEquipmentQuality(equipment));
            }

            int equipmentQuality = EquipmentCore.Instance.MaxEquipmentQualityLevel;
            if (equipment.QualityLv < equipmentQuality && equipment.Unlocked)
            {
                int costUpgradeMoney = 0;
                if (currentPet == null)
                {
                    costUpgradeMoney = EquipmentCore.Instance.GetMoneyCostForCharacterEquipmentUpgrade(
                        equipment.QualityLv,
                        equipment.RoleRequire, equipment.Type);
                }
                else
                {
                    costUpgradeMoney = EquipmentCore.Instance.GetMoneyCostForPetEquipmentUpgrade(equipment.QualityLv,
                        currentPet.FightingMode,
                        equipment.Type);
                }
                label_Money_Upgrade.text = costUpgradeMoney.ToString();
            }
            else
            {
                label_Money_Upgrade.text = "0";
            }

            
            label_Money_Remain_Upgrade.text = "(现有" + Utils.FormatMoneyStr(character.Money) + ")";
            Vector3 position_Money_Remain = label_Money_Remain_Upgrade.transform.localPosition;
            label_Money_Upgrade.transform.localPosition = new Vector3(position_Money_Remain.x - label_Money_Remain_Upgrade.localSize.x - 6f, position_Money_Remain.y, position_Money_Remain.z);
            res_Cost_Upgrade.transform.localPosition = new Vector3(label_Money_Upgrade.transform.localPosition.x - label_Money_Upgrade.width - 6f, position_Money_Remain.y, position_Money_Remain.z);
            label_Cost_Upgrade.transform.localPosition = new Vector3(res_Cost_Upgrade.transform.localPosition.x - res_Cost_Upgrade.width - 6f, position_Money_Remain.y, position_Money_Remain.z);
        }

        /// <summary>
        /// The shared attribute row shows the quality prefix name of the current and next quality;
        /// the target and arrow are hidden at maximum quality.
        /// </summary>
        private void redrawUpgradeAttributes()
        {
            Equipment equipment = currentEquipment;
            goAttribute.SetActive(true);
            int equipmentQuality = EquipmentCore.Instance.MaxEquipmentQualityLevel;
            GameObjectRef goAttributeRef = goAttribute.GetComponent<GameObjectRef>();
            GameObject goArrow = goAttributeRef["Sprite_Arrow"];
            UILabel labelFrom = goAttributeRef["Label_From"].GetComponent<UILabel>();
            UILabel labelTo = goAttributeRef["Label_To"].GetComponent<UILabel>();
            UILabel labelAttr = goAttributeRef["Label_Attr"].GetComponent<UILabel>();
            UISprite spriteAttr = goAttributeRef["Sprite_Attr"].GetComponent<UISprite>();
            labelAttr.text = "品质";
            spriteAttr.spriteName = "Word_HP";
            labelFrom.text = EquipmentCore.Instance.GetPrefixName(equipment.QualityLv);
            labelTo.text = EquipmentCore.Instance.GetPrefixName(equipment.QualityLv + 1);

            goArrow.SetActive(equipment.QualityLv < equipmentQuality);
            labelTo.gameObject.SetActive(equipment.QualityLv < equipmentQuality);
        }
        private void redrawEquipmentItems()
        {
            // Redraw Equipment Item.
            foreach (KeyValuePair<EquipmentType, GameObject> pair in typeToItem)
            {
                redrawEquipmentItem(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Builds the display flags for one icon from the tab and unlock state. The optional
        /// parameters let the Before and After result widgets skip the selection frame and the tip
        /// badge.
        /// </summary>
        private void redrawEquipmentItem(EquipmentType type, GameObject goEquipment, bool isSelectedDisplay = true, bool isUpgradeTipsDisplay = true)
        {
            Equipment equipment = getEquipmentFromType(type);

            EquipmentInfo equpmentInfo;
            equpmentInfo = new EquipmentInfo();
            equpmentInfo.IconName = getEquipmentIconName(equipment);
            equpmentInfo.Level = equipment.Level;
            equpmentInfo.QualityLv = equipment.QualityLv;
            
            equpmentInfo.requiredStarLv = getRequiredStarLv(equipment);

            // The strengthen tab shows the level badge and the upgrade tab the quality badge;
            // locked items show only the lock.
            equpmentInfo.IsUpgroundDisplay = equipment.Unlocked && currentTab == Tab.Strengthen;
            equpmentInfo.IsQualityDisplay = equipment.Unlocked && currentTab == Tab.Upgrade;
            equpmentInfo.IsLockedDisplay = !equipment.Unlocked;
            equpmentInfo.IsStarDisplay = equipment.Unlocked;
            equpmentInfo.IsSelectedDisplay =
                isSelectedDisplay && equipment.Type == currentEquipmentType;
            equpmentInfo.IsUpgradeTipsDisplay =
                isUpgradeTipsDisplay && isEquipmentTipsActive(equipment);
            redrawEquipmentItem(goEquipment, equpmentInfo);
        }

        /// <summary>
        /// Applies the prepared info to the widget's parts by their GameObjectRef names; the
        /// quality label is tinted with the same colour index used elsewhere.
        /// </summary>
        private void redrawEquipmentItem(GameObject goEquipment, EquipmentInfo equipmentInfo)
        {
            GameObjectRef goEquipmentRef = goEquipment.GetComponent<GameObjectRef>();
            GameObject goLocked = goEquipmentRef["Locked"];
            GameObject goSelected = goEquipmentRef["Selected"];
            GameObject goQualityLevel = goEquipmentRef["Quality"];
            GameObject goUpground = goEquipmentRef["Upground"];
            GameObject goUpgradeTips = goEquipmentRef["Upgrade_Tips"];
            UISprite equipmentImage = goEquipmentRef["Sprite_Equipment"].GetComponent<UISprite>();
            UILabel labelEquipmentLevel = goEquipmentRef["Label_Level"].GetComponent<UILabel>();
            UILabel labelEquipmentQuality = goEquipmentRef["Label_Quality"].GetComponent<UILabel>();
            ChildNodeSpawn spawnEquipmentStars = goEquipmentRef["Stars"].GetComponent<ChildNodeSpawn>();

            goUpground.SetActive(equipmentInfo.IsUpgroundDisplay);
            goQualityLevel.SetActive(equipmentInfo.IsQualityDisplay);
            goLocked.SetActive(equipmentInfo.IsLockedDisplay);
            goSelected.SetActive(equipmentInfo.IsSelectedDisplay);
            goUpgradeTips.SetActive(equipmentInfo.IsUpgradeTipsDisplay);

            equipmentImage.spriteName = equipmentInfo.IconName;
            spawnEquipmentStars.SetDisplayNumber(equipmentInfo.requiredStarLv);
            labelEquipmentLevel.text = equipmentInfo.Level.ToString();
            labelEquipmentQuality.text = EquipmentCore.Instance.GetPrefixName(equipmentInfo.QualityLv);
            int colorIndex = EquipmentCore.Instance.GetEquipmentEffectColorIndex(equipmentInfo.QualityLv);
            labelEquipmentQuality.color = GlobalColorInfo.Instance.GetColorByIndex(colorIndex);
            labelEquipmentQuality.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(colorIndex);
        }

        private void redrawExhibitionInfo()
        {
            redrawExhibitionIcon();
            redrawEquipMatInfo();
        }

        private void redrawExhibitionIcon()
        {
            string iconName = getEquipmentIconName(currentEquipment);
            spriteExhibitionIcon.spriteName = iconName;
        }

        /// <summary>
        /// Hides every material slot, then on the upgrade tab below maximum quality shows one slot
        /// per required material. The material table depends on the owner in the same way as the
        /// upgrade cost.
        /// </summary>
        private void redrawEquipMatInfo()
        {
            foreach (Transform goMat in goMaterials.transform)
            {
                goMat.gameObject.SetActive(false);
            }

            if (currentTab == Tab.Upgrade)
            {
                Equipment equipment = currentEquipment;
                int maxEquipmentQuality = EquipmentCore.Instance.MaxEquipmentQualityLevel;
                bool isMaxQualityLevelReached = equipment.QualityLv >= maxEquipmentQuality;
                leftEquipMat.SetActive(!isMaxQualityLevelReached);
                rightEquipMat.SetActive(!isMaxQualityLevelReached);
                if (!isMaxQualityLevelReached)
                {
                    Dictionary<int, int> requiredMats = null;
                    if (currentPet == null)
                    {
                        requiredMats = EquipmentCore.Instance.GetRequiredMatForCharacterEquipmentUpgrade(
                            equipment.QualityLv,
                            equipment.RoleRequire,
                            equipment.Type);
                    }
                    else
                    {
                        requiredMats = EquipmentCore.Instance.GetRequiredMatForPetEquipmentUpgrade(
                            equipment.QualityLv,
                            currentPet.FightingMode,
                            equipment.Type);
                    }

                    List<Transform> goMatList = new List<Transform>();
                    foreach (Transform goMat in goMaterials.transform)
                    {
                        goMatList.Add(goMat);
                    }

                    // Slots are filled from index 0 in the table's enumeration order, and mats
                    // records the ids in that same order so a slot index can be mapped back to its
                    // id.
                    OlympusDebug.Assert(goMatList.Count >= requiredMats.Count);
                    int i = 0;
                    this.mats.Clear();
                    foreach (int itemId in requiredMats.Keys)
                    {
                        GameObjectRef goMatRef = goMatList[i].gameObject.GetComponent<GameObjectRef>();
                        goMatList[i].gameObject.SetActive(true);

                        int requiredAmount = requiredMats[itemId];
                        int count = 0;
                        // A material the character does not hold counts as 0.
                        if (character.Items.ContainsKey(itemId))
                        {
                            count = character.Items[itemId];
                        }

                        UIDropItem.RedrawDropItem(equipMatList[i], itemId, count, requiredAmount, handleOnDropItemClicked);
                        GameObject goAddIcon = goMatRef["Add"];
                        // The add icon appears when the stock is short: needing 5 while holding 3
                        // shows it, holding 5 hides it.
                        goAddIcon.SetActive(count < requiredAmount);
                        this.mats.Add(itemId);
                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the level step from current to next, or the max-level label at the cap. Example:
        /// level 7 below a cap of 10 shows 7 → 8.
        /// </summary>
        private void redrawStrengthenPrompt()
        {
            if (!currentEquipment.Unlocked)
            {
                return;
            }

            strengthenLv.SetActive(true);
            int qualityLevel = currentEquipment.QualityLv;
            int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(qualityLevel);
            if ((currentEquipment.Level >= strengthenMaxLevelForQuality ||
                currentEquipment.Level >= EquipmentCore.Instance.MaxEquipmentLevel))
            {
                labelStrengthenReachMaxLv.gameObject.SetActive(true);
            }
            else
            {
                int currentLevel = currentEquipment.Level;
                int nextLevel = currentEquipment.Level + 1;
                labelStrengthenLvFrom.text = currentLevel.ToString();
                labelStrengthenLvTo.text = nextLevel.ToString();
                labelStrengthenLvTo.gameObject.SetActive(true);
                labelStrengthenLvFrom.gameObject.SetActive(true);
                StrengthenLvArrow.SetActive(true);
            }
        }

        /// <summary>
        /// Reads the required star level from the pet's growth template; it asserts that a pet is
        /// selected, so a locked item is expected only while a pet is shown.
        /// </summary>
        private void redrawEquipmentLockPrompt()
        {
            OlympusDebug.Assert(currentEquipment != null);
            EquipmentType type = currentEquipment.Type;

            OlympusDebug.Assert(currentPet != null);
            int starLevel = EquipmentCore.Instance.GetRequiredStarLevelToUnlockEquipment
                (currentPet.GrowthFactorTemplate, type);

            labelEquipmentLock.text = string.Format("{0}星开启", starLevel);
            labelEquipmentLockDescribe.text = string.Format("■ 英雄{0}星后自动开启此装备 ■", starLevel);
            labelEquipmentLock.gameObject.SetActive(true);
            labelEquipmentLockDescribe.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the strengthen cap of the current quality and, below maximum quality, the cap the
        /// next quality would give. Example: quality 2 with cap 30 and quality 3 with cap 40 shows
        /// 30 → 40.
        /// </summary>
        private void redrawStrengthenLimit()
        {
            if (!currentEquipment.Unlocked)
            {
                return;
            }
            
            // Next quality equipment strengthen level limit.
            int equipmentQuality = EquipmentCore.Instance.MaxEquipmentQualityLevel;
            int currentQualityLevel = currentEquipment.QualityLv;

            int currentStrengthenLimit = EquipmentCore.Instance.GetMaxStrengthenLv(currentQualityLevel);
            labelStrengthenLimitFrom.text = currentStrengthenLimit.ToString();

            labelStrengthenLimitTo.gameObject.SetActive(false);
            StrengthenLimitArrow.SetActive(false);
            if (currentEquipment.QualityLv < equipmentQuality)
            {
                int nextQualityLevel = currentEquipment.QualityLv + 1;
                int nextStrengthenLimit = EquipmentCore.Instance.GetMaxStrengthenLv(nextQualityLevel);
                labelStrengthenLimitTo.text = nextStrengthenLimit.ToString();
                labelStrengthenLimitTo.gameObject.SetActive(true);
                StrengthenLimitArrow.SetActive(true);
            }
            StrengthenLimit.SetActive(true);
        }

        /// <summary>
        /// Fills the Before side of the result panel with the total force of the character, or the
        /// pet's force, and the icon of the current type without selection frame or tip.
        /// </summary>
        private void redrawUpgradeInfoBefore()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            GameObjectRef upgradeRef = goUpgradePanel.GetComponent<GameObjectRef>();
            UILabel labelForceBefore = upgradeRef["Label_Force_Before"].GetComponent<UILabel>();

            if (currentPet == null)
            {
                labelForceBefore.text = character.GetTotalForce().ToString();
            }
            else
            {
                labelForceBefore.text = currentPet.Force.ToString();
            }
            redrawEquipmentItem(currentEquipmentType, goEquipmentBefore, false, false);
        }
        /// <summary>
        /// Fills the After side in the same way; displayUpgradeEffect calls it once the effect is
        /// ready, after the upgrade has changed the equipment.
        /// </summary>
        private void redrawUpgradeInfoAfter()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            GameObjectRef upgradeRef = goUpgradePanel.GetComponent<GameObjectRef>();
            UILabel labelForceAfter = upgradeRef["Label_Force_After"].GetComponent<UILabel>();

            if (currentPet == null)
            {
                labelForceAfter.text = character.GetTotalForce().ToString();
            }
            else
            {
                labelForceAfter.text = currentPet.Force.ToString();
            }
            redrawEquipmentItem(currentEquipmentType, goEquipmentAfter, false, false);
        }

        /// <summary>
        /// A locked icon shows a star number only when unlocking needs exactly the pet's next star
        /// level. Example: pet at 3 stars, unlock at 4 shows 4; unlock at 5 shows 0, so no star
        /// count is displayed.
        /// </summary>
        private int getRequiredStarLv(Equipment equipment)
        {
            if (equipment == null)
            {
                return 0;
            }

            if (!equipment.Unlocked)
            {
                OlympusDebug.Assert(currentPet != null);
                int starLevel = EquipmentCore.Instance.GetRequiredStarLevelToUnlockEquipment
                    (currentPet.GrowthFactorTemplate, equipment.Type);
                starLevel = starLevel == (currentPet.StarLevel + 1) ? starLevel : 0;
                return starLevel;
            }

            return 0;
        }

        /// <summary>
        /// On the strengthen tab the tip follows the character's strengthen check for this item; on
        /// the upgrade tab it follows the pet-specific or the character check, chosen by the
        /// selected owner.
        /// </summary>
        private bool isEquipmentTipsActive(Equipment equipment)
        {
            if (equipment == null)
            {
                return false;
            }
            
            if (currentTab == Tab.Strengthen)
            {
                Character character = GameWorld.Instance.CurrentCharacter;
                return character.CanStrengthenEquipment(equipment);
            }

            if (currentPet != null)
            {
                return character.CanUpgradeEquipmentQualityForPet(equipment, currentPet);
            }

            return character.CanUpgradeEquipmentQuality(equipment);
        }
        #endregion

        /// <summary>
        /// Registers the last-frame listener, adding it if absent. It shows each effect clone whose
        /// material slot was visible, hides the slots, and once the effect displayers are ready
        /// shows the animation and fills the After side.
        /// </summary>
        private void displayUpgradeEffect()
        {
            AnimationListener goAnimationListener = goUpgradeEffectAnim.GetComponent<AnimationListener>();
            #region  Deal with missing listener
            // If it's possible that the anim listener is missing..
            if (goAnimationListener == null)
            {
                goAnimationListener = goUpgradeEffectAnim.AddComponent<AnimationListener>();
            }
            #endregion
            goAnimationListener.RegisterAnimationTriggerDelegate(handleUpgradeEffectTriggered, false);
            int index = 0;
            foreach (Transform matPos in goMaterials.transform)
            {
                // The effect at index i pairs with material slot i, so UpgradeEffectPos needs at
                // least as many children as Materials.
                upgradeEffectList[index].SetActive(matPos.gameObject.activeSelf && matPos.gameObject.activeInHierarchy);
                matPos.gameObject.SetActive(false);
                ++index;
            }
            // The flag is set and the After side filled inside the callback, only after the effect
            // displayers are initialised.
            UIEffectDisplayer.InitAllEffectDisplayer(goUpgradeEffectAnim, delegate ()
            {
                goUpgradeEffectAnim.SetActive(true);
                isPlayingUpgradeEffect = true;
                redrawUpgradeInfoAfter();
            }
            );
        }

        private void displayStrengthenEffect()
        {
            GUIHelper.ShowMultipleEffect(goEffectStrengthen);
        }

        /// <summary>
        /// Returns an empty name when there is no equipment or character. The weapon and armour
        /// icon styles come from the character's role, or from the pet's fighting mode when a pet
        /// is selected.
        /// </summary>
        private string getEquipmentIconName(Equipment equipment)
        {
            if (equipment == null) return string.Empty;

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return string.Empty;

            WeaponIconType weaponIconType = WeaponIconType.Sword;
            ArmorIconType armorIconType = ArmorIconType.Heavy;
            if (currentPet == null)
            {
                weaponIconType =
                    EquipmentCore.Instance.GetWeaponIconTypeForCharacter(character.Role);
                armorIconType =
                    EquipmentCore.Instance.GetArmorIconTypeForCharacter(character.Role);
            }
            else
            {
                weaponIconType =
                    EquipmentCore.Instance.GetWeaponIconTypeForPet(currentPet.FightingMode);
                armorIconType =
                    EquipmentCore.Instance.GetArmorIconTypeForPet(currentPet.FightingMode);
            }

            return getEquipmentIconName(equipment, weaponIconType, armorIconType);
        }

        /// <summary>
        /// Weapon and armour names include the icon style: a quality-3 weapon of style Sword gives
        /// "Equipment_Sword_Weapon_3". Other types use type and quality only, as in
        /// "Equipment_Boots_2".
        /// </summary>
        private string getEquipmentIconName(Equipment equipment, WeaponIconType weaponIconType, ArmorIconType armorIconType)
        {
            if (equipment.Type == EquipmentType.Weapon)
            {
                return string.Format("Equipment_{0}_{1}_{2}",
                    weaponIconType.ToString(),
                    equipment.Type.ToString(),
                    equipment.QualityLv.ToString());
            }
            else if (equipment.Type == EquipmentType.Armour)
            {
                return string.Format("Equipment_{0}_{1}_{2}",
                    armorIconType.ToString(),
                    equipment.Type.ToString(),
                    equipment.QualityLv.ToString());
            }
            else if (equipment.Type == EquipmentType.Ring)
            {
                // Rings reuse the gloves art: a quality-2 ring gives "Equipment_Gloves_2".
                return string.Format("Equipment_{0}_{1}",
                    EquipmentType.Gloves.ToString(),
                    equipment.QualityLv.ToString());
            }
            else
            {
                return string.Format("Equipment_{0}_{1}",
                    equipment.Type.ToString(),
                    equipment.QualityLv.ToString());
            }
        }

        private void destroyAllStrengthenEffects()
        {
            foreach (GameObject go in strengthenEffects)
            {
                GameObject.Destroy(go);
            }
            strengthenEffects.Clear();
        }
        private void destroyAllUpgradeEffects()
        {
            foreach (GameObject go in upgradeEffects)
            {
                GameObject.Destroy(go);
            }
            upgradeEffects.Clear();
        }

        /// <summary>
        /// The equipment source follows currentPet: the character's item when it is null, otherwise
        /// the pet's item of that type.
        /// </summary>
        private Equipment getEquipmentFromType(EquipmentType type)
        {
            if (currentPet == null)
            {
                return character.GetEquipment(type);
            }

            return currentPet.GetEquipment(type);
        }

        /// <summary>
        /// The material id is set before Init so the panel's Init can read it.
        /// </summary>
        private void openSynthesisPanel(int matId)
        {
            synthesisPanel.currentMatId = matId;
            synthesisPanel.gameObject.SetActive(true);
            synthesisPanel.Init();
        }

        /// <summary>
        /// Maps the arc-list index to an owner, then keeps the selected type if that owner has it
        /// unlocked. Otherwise it switches to the first unlocked type in orderedEquipmentTypes,
        /// then refetches the item and redraws.
        /// </summary>
        private void handleOnCurrentPetSet(int num)
        {
            // Example: index 0 selects the character and index 3 selects pets[2].
            currentPet = num <= 0 ? null : pets[num - 1];
            currentItemIndex = num;
            Equipment equipment = getEquipmentFromType(currentEquipmentType);
            if (!equipment.Unlocked)
            {
                // The locked type itself is skipped; when no other type is unlocked,
                // currentEquipmentType stays the same and the assertion below fails.
                for (int i = 0; i < orderedEquipmentTypes.Count; ++i)
                {
                    EquipmentType type = orderedEquipmentTypes[i];
                    if (type == equipment.Type)
                    {
                        continue;
                    }
                    
                    Equipment other = getEquipmentFromType(type);
                    if (other.Unlocked)
                    {
                        currentEquipmentType = other.Type;
                        break;
                    }
                }

                OlympusDebug.Assert(currentEquipmentType != equipment.Type);
            }
            currentEquipment = getEquipmentFromType(currentEquipmentType);
            redraw();
        }

        /// <summary>
        /// The equipment-change event is compared by reference with the shown item and plays the
        /// upgrade effect only on the upgrade tab; the pet variant below does the same without
        /// using the pet UID.
        /// </summary>
        private void handleEquipmentIDChanged(Equipment equipment)
        {
            if (equipment == currentEquipment && currentTab == Tab.Upgrade)
            {
                displayUpgradeEffect();
            }
        }

        private void handlePetEquipmentIDChanged(string petUID, Equipment equipment)
        {
            if (equipment == currentEquipment && currentTab == Tab.Upgrade)
            {
                displayUpgradeEffect();
            }
        }

        /// <summary>
        /// Refresh type None is ignored. The strengthen effect plays only for the shown item on the
        /// strengthen tab, and a Normal refresh also shows the new level in a notice.
        /// </summary>
        private void handleEquipmentLevelChanged(Equipment equipment, EquipmentLVRefreshType freshType)
        {
            if (freshType == EquipmentLVRefreshType.None)
                return;

            if (equipment == currentEquipment && currentTab == Tab.Strengthen)
            {
                displayStrengthenEffect();
            }
            
            // The cap is read from the shown item's quality, and the notice is skipped at or above
            // it. Example: cap 30 and new level 29 shows the notice; level 30 does not.
            if (freshType == EquipmentLVRefreshType.Normal)
            {
                int equipmentQuality = currentEquipment.QualityLv;
                int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(equipmentQuality);
                
                if (equipment.Level < strengthenMaxLevelForQuality)
                {
                    NotifyCore.DisplayTextNotify(string.Format("■ 已经将这件装备强化至{0}级啦 ■", equipment.Level));
                }
            }
        }

        /// <summary>
        /// Same steps as the character handler for a pet's equipment; the pet UID is not used.
        /// </summary>
        private void handlePetEquipmentLevelChanged(string petUID, Equipment equipment, EquipmentLVRefreshType refreshType)
        {
            if (refreshType == EquipmentLVRefreshType.None)
                return;
            
            if (equipment == currentEquipment && currentTab == Tab.Strengthen)
            {
                displayStrengthenEffect();
            }
            
            if (refreshType == EquipmentLVRefreshType.Normal)
            {
                int equipmentQuality = currentEquipment.QualityLv;
                int strengthenMaxLevelForQuality = EquipmentCore.Instance.GetMaxStrengthenLv(equipmentQuality);
                
                if (equipment.Level < strengthenMaxLevelForQuality)
                {
                    NotifyCore.DisplayTextNotify(string.Format("■ 已经将这件装备强化至{0}级啦 ■", equipment.Level));
                }
            }
        }
        /// <summary>
        /// Only the last-frame event of the animation clears the flag, after which a click on the
        /// effect can dismiss it.
        /// </summary>
        private void handleUpgradeEffectTriggered(AnimationEventBase e)
        {
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }
            this.isPlayingUpgradeEffect = false;
        }

        /// <summary>
        /// After a material is composed, the material stock, the tab state and the portrait badges
        /// are repainted; the rest of the panel keeps its current drawing.
        /// </summary>
        private void handleEquipMatComposed()
        {
            this.redrawEquipMatInfo();
            this.redrawTabInfo();
            scrollableArcList.Redraw(redrawArcListItem);
        }
        /// <summary>
        /// Finds which material slot contains the clicked widget and opens the synthesis panel for
        /// the id recorded at that slot's index. A click with no recorded ids, or on a slot past
        /// the recorded ones, does nothing.
        /// </summary>
        private void handleOnDropItemClicked(GameObject sender)
        {
            if (this.mats.Count <= 0)
            {
                return;
            }
            int index = 0;
            foreach (Transform matTrans in this.goMaterials.transform)
            {
                if (sender.transform.IsChildOf(matTrans))
                {
                    if (index >= this.mats.Count)
                    {
                        return;
                    }
                    this.openSynthesisPanel(this.mats[index]);
                }
                index++;
            }
        }

        /// <summary>
        /// A money change can alter costs, glows and tips on every part, so the whole panel is
        /// repainted.
        /// </summary>
        private void handleOnMoneyChanged()
        {
            this.redraw();
        }
    }
}
