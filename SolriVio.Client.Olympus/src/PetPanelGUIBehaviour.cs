/*
 * Drives a modal pet screen with three tabs, Character, Skill and Quality, on which the player
 * browses their own character, owned pets and, on the Character tab only, pets not yet conjured. A
 * scrollable arc list holds the portraits: slot 0 is the character, then the sorted pets, then the
 * sorted unconjured monsters. Picking a slot sets currentPetID and currentUnconjuredPetID, which
 * the whole panel reads; both at -1 means the character itself is selected. Each change then calls
 * redraw, which refreshes the list, the 3D model, the background colour, the tab buttons and the
 * upgrade hints, and passes the selection to the active sub-panel. Init subscribes to the
 * sub-panels', list's and drag region's events, and Dispose must later undo them and free the
 * loaded models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Client.Config;
using Color = UnityEngine.Color;

namespace SolriVio.Client.Olympus
{
    [ShowCharacterAttribute(true)]
    [ShowCharacterNameAttribute()]
    [ShowOtherCharactersAttribute()]
    public class PetPanelGUIBehaviour : ModalGUIBehaviour
    {
        #region Model
        public enum PetPanelTab
        {
            Character,
            Skill,
            Quality
        }
        #endregion

        #region Field
        private GameObject goCommon;
        private GameObject goCharacterPanel;
        private GameObject goSkillPanel;
        private GameObject goQualityPanel;
        private CharacterPanel characterPanel;
        private SkillPanel skillPanel;
        private QualityPanel qualityPanel;
        /// <summary>
        /// ID of the selected owned pet, or -1. It and currentUnconjuredPetID are kept so that at
        /// most one is not -1; both at -1 selects the player character.
        /// </summary>
        private int currentPetID;
        /// <summary>
        /// Config ID of the selected unconjured monster, or -1. It is only set while the Character
        /// tab is active, because the other tabs leave unconjured pets out of the arc list.
        /// </summary>
        private int currentUnconjuredPetID;
        private GameObject goCharacterDynamic;
        private GameObject goSkillDynamic;
        private GameObject goQualityDynamic;
        private GameObject goCharacterUpgradeTips;
        private GameObject goCharacterSelectUpgradeTips;
        private GameObject goSkillUpgradeTips;
        private GameObject goSkillSelectUpgradeTips;
        private GameObject goQualityUpgradeTips;
        private GameObject goQualitySelectUpgradeTips;
        /// <summary>
        /// The player's own character object; it is hidden while a pet or monster model is shown,
        /// and pet models copy its local position.
        /// </summary>
        private GameObject currentCharacterModel;
        /// <summary>
        /// Last loaded model of an owned pet, handed over by the loadMonster callback; it may be
        /// null until the first load completes.
        /// </summary>
        private GameObject currentModel;
        private GameObject currentUnconjuredModel;
        private GameObject goRotateCharacterRegion;
        private GameObject goCharRoot;
        private UIPlayTweenEx playTweenBackground;
        private TweenColor tcBackgroundHilight;
        private ScrollableArcList petArcList;
        /// <summary>
        /// A sorted copy of the character's pets; arc list slot n (1 to pets.Length) shows pets[n -
        /// 1].
        /// </summary>
        private SolriVio.Client.Pet[] pets;
        private PetPanelTab currentPetPanelTab;
        /// <summary>
        /// Monsters the character has not conjured, sorted by sortUnconjuredPets; slot pets.Length
        /// + 1 + k shows unconjuredPets[k].
        /// </summary>
        private SolriVio.Client.Config.Monster[] unconjuredPets;
        /// <summary>
        /// Set only when a press starts on the rotate region and cleared on release, so drags that
        /// start elsewhere do not spin the model.
        /// </summary>
        private bool shouldSpin;
        private DragObject dragObject;
        /// <summary>
        /// Player character rotation saved in Init and written back in Dispose, undoing any
        /// spinning done while the panel was open.
        /// </summary>
        private Quaternion characterRotation;
        private int selectSkillId;
        /// <summary>
        /// Loaded or loading models keyed by ID. An entry whose Resource is still null is a load in
        /// progress; all entries are released in Dispose.
        /// </summary>
        private Dictionary<int, CharacterResource> monsterResources;
        private List<TweenColor> tcBackgroundList;
        /// <summary>
        /// One-shot flag: when set, the next redrawModel clears it and skips its model work,
        /// leaving the shown model as it is.
        /// </summary>
        private bool isModelUnchanged;
        /// <summary>
        /// Set when a pet has just been obtained so the next pet model load shows it in place
        /// without the usual reset of scale, rotation and shader.
        /// </summary>
        private bool isObtainedPet;
        private EffectResource effectSoulOfPetResource;
        private GameObject effectSoulOfPetObj;
        /// <summary>
        /// Parent that the soul effect attaches to once its pending load completes; later calls
        /// overwrite it, so the last request wins.
        /// </summary>
        private Transform effectSoulOfPetParent;
        #endregion

        #region Property
        /// <summary>
        /// Gives the active tab to outside callers; it changes through SetGUITab and the tab button
        /// handlers.
        /// </summary>
        public PetPanelTab CurrentPetListSouce
        {
            get 
            {
                return currentPetPanelTab;
            }
        }
        #endregion

        #region Public Method
        public void Awake()
        {
            // Finds the four sections by name from the GameObjectRef on this object. Only Common
            // starts active, and redrawCurrentTabInfo later turns on the panel for the active tab.
            GameObjectRef cachedRef = GetComponent<GameObjectRef>();

            goCommon = cachedRef["Common"];
            goCharacterPanel = cachedRef["CharacterPanel"];
            goSkillPanel = cachedRef["SkillPanel"];
            goQualityPanel = cachedRef["QualityPanel"];

            goCommon.SetActive(true);
            goCharacterPanel.SetActive(false);
            goSkillPanel.SetActive(false);
            goQualityPanel.SetActive(false);

            // Each sub-panel component is reused if the prefab already has one and added
            // otherwise, so later calls can always reach it.
            characterPanel = goCharacterPanel.GetComponent<CharacterPanel>();
            if (characterPanel == null)
            {
                characterPanel = goCharacterPanel.AddComponent<CharacterPanel>();
            }

            skillPanel = goSkillPanel.GetComponent<SkillPanel>();
            if (skillPanel == null)
            {
                skillPanel = goSkillPanel.AddComponent<SkillPanel>();
            }

            qualityPanel = goQualityPanel.GetComponent<QualityPanel>();
            if (qualityPanel == null)
            {
                qualityPanel = goQualityPanel.AddComponent<QualityPanel>();
            }

            // initCommon reads through goCommon, so it must run after goCommon has been assigned
            // above.
            initCommon();
        }

        public override void Init()
        {
            SolriVio.Client.Character currentCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            // With no current character the panel stays empty and subscribes to nothing; Dispose
            // checks the same condition before it unsubscribes, so the two stay balanced.
            if (currentCharacter == null)
            {
                return;
            }

            GameObject currentCharacterObj = CharacterManager.Instance.MyCharacter;
            OlympusDebug.Assert(currentCharacterObj != null);
            // Saved before the player can spin the character, so Dispose can put it back.
            characterRotation = currentCharacterObj.transform.rotation;

            // Both lists must be filled before setArcListCount, since the item count is built from
            // their lengths.
            refreshPets();
            refreshUnconjuredPets();

            setArcListCount();
            currentPetID = -1;
            currentUnconjuredPetID = -1;
            // When some monster can be conjured, the opening view selects the first sorted
            // unconjured monster, at slot pets.Length + 1. For example, with 3 pets that is slot
            // 4, which redrawItem maps to unconjuredPets[0]. This reads unconjuredPets[0] and so
            // expects the list to hold at least one entry whenever HasCanConjurePet is true.
            if (currentCharacter.HasCanConjurePet() && currentPetPanelTab == PetPanelTab.Character)
            {
                currentUnconjuredPetID = unconjuredPets[0].ID;
                petArcList.SetDefaultItem(pets.Length + 1);
            }
            else
            {
                currentUnconjuredPetID = -1;
                petArcList.ResetArcList();
            }

            currentCharacterModel = CharacterManager.Instance.MyCharacter;
            // redraw runs before the sub-panels' Init and before the handlers below are attached,
            // so this first draw fires none of this class's handlers.
            redraw();

            characterPanel.Init();
            skillPanel.Init();
            qualityPanel.Init();

            // Each subscription here has a matching removal in Dispose; calling Init twice without
            // Dispose in between would attach each handler twice.
            skillPanel.OnBlueSoulChanged += handleOnBlueSoulChanged;
            skillPanel.OnSkillUpgraded += handleOnSkillUpgraded;

            characterPanel.OnStarLevelChanged += handleOnStarLevelChanged;
            characterPanel.OnUpgradeOrConjureAnimFinished += handleOnUpgradeOrConjureAnimFinished;
            characterPanel.OnPetStarLevelChanged += handleOnPetStarLevelChanged;
            characterPanel.OnObtainedPet += handleOnObtainedPet;

            qualityPanel.OnHallowPowerLvUpgraded += handleOnHallowPowerLvUpgraded;
            qualityPanel.OnHallowPowerItemInstalled += handleOnHallowPowerItemInstalled;
            qualityPanel.OnHallowpowerItemComposed += handleOnHallowpowerItemComposed;

            petArcList.OnCurrentItemSet += handleOnCurrentPetSet;

            dragObject.OnPressed += handleOnPress;
            dragObject.OnDragged += handleOnDragged;
        }

        public override void Refresh()
        {
            redraw();
        }

        public override void Hide()
        {
            // Only the models are hidden; the selection and subscriptions stay, so a later Refresh
            // draws the same state again.
            base.Hide();

            showModel(false);
        }

        public override void Dispose()
        {
            base.Dispose();

            //restore rotation
            CharacterManager.Instance.MyCharacter.transform.rotation = characterRotation;

            SolriVio.Client.Character currentCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            if (currentCharacter == null)
            {
                return;
            }

            // Releases every loaded or pending model, then empties the map so a later Init starts
            // with no cached models.
            foreach (CharacterResource cr in monsterResources.Values)
            {
                cr.Release();
            }
            monsterResources.Clear();

            characterPanel.Close();
            skillPanel.Close();
            qualityPanel.Close();

            skillPanel.OnBlueSoulChanged -= handleOnBlueSoulChanged;
            skillPanel.OnSkillUpgraded -= handleOnSkillUpgraded;

            characterPanel.OnStarLevelChanged -= handleOnStarLevelChanged;
            characterPanel.OnUpgradeOrConjureAnimFinished -= handleOnUpgradeOrConjureAnimFinished;
            characterPanel.OnPetStarLevelChanged -= handleOnPetStarLevelChanged;
            characterPanel.OnObtainedPet -= handleOnObtainedPet;

            qualityPanel.OnHallowPowerLvUpgraded -= handleOnHallowPowerLvUpgraded;
            qualityPanel.OnHallowPowerItemInstalled -= handleOnHallowPowerItemInstalled;
            qualityPanel.OnHallowpowerItemComposed -= handleOnHallowpowerItemComposed;

            petArcList.OnCurrentItemSet -= handleOnCurrentPetSet;

            dragObject.OnPressed -= handleOnPress;
            dragObject.OnDragged -= handleOnDragged;
        }

        public override void SetGUITab(int guiTabIndex)
        {
            // Maps 0, 1 and 2 to the three tabs; negative and larger values leave the tab
            // unchanged. Nothing is redrawn here, so the new tab only takes effect on the next
            // Init or redraw.
            if (guiTabIndex < 0)
            {
                return;
            }

            if (guiTabIndex == 0)
            {
                currentPetPanelTab = PetPanelTab.Character;
            }
            else if (guiTabIndex == 1)
            {
                currentPetPanelTab = PetPanelTab.Skill;
            }
            else if (guiTabIndex == 2)
            {
                currentPetPanelTab = PetPanelTab.Quality;
            }
        }

        //For external call
        public void SelectUpgradablePet()
        {
            // Picks the first pet in sorted order that can raise its star level. If none can,
            // currentPetID keeps its earlier value, and the early return below is taken only when
            // that value is -1.
            foreach (SolriVio.Client.Pet pet in pets)
            {
                if (pet.CanUpgradeStarLevel())
                {
                    currentPetID = pet.ID;
                    break;
                }
            }

            if (currentPetID == -1)
            {
                return;
            }

            currentUnconjuredPetID = -1;
            redraw();
        }

        public void SelectConjurablePet()
        {
            // Selects the first unconjured monster in sorted order, which is the one closest to
            // being affordable. Index 0 is read unconditionally, so the list must not be empty.
            currentUnconjuredPetID = unconjuredPets[0].ID;
            if (currentUnconjuredPetID == -1)
            {
                return;
            }

            currentPetID = -1;
            redraw();
        }

        public void SelectHallowPowerLevelUpgradablePet()
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            // Prefers the character itself when its hallow power level can rise; otherwise picks
            // the first such pet in the character's own pet order, not the sorted pets array. If
            // nothing qualifies, the selection stays as it was.
            if (myCharacter.CanUpgradeHallowPowerLv() == true)
            {
                currentPetID = -1;
                currentUnconjuredPetID = -1;
            }
            else
            {
                foreach (SolriVio.Client.Pet pet in myCharacter.Pets)
                {
                    if (pet.CanUpgradeHallowPowerLv())
                    {
                        currentPetID = pet.ID;
                        currentUnconjuredPetID = -1;
                        break;
                    }
                }
            }

            redraw();
        }

        public GameObject GetButtonSkillStatic()
        {
            // Each call looks the button up again by name through the GameObjectRef on the Common
            // section.
            GameObjectRef cachedRef = goCommon.GetComponent<GameObjectRef>();
            return cachedRef["Skill_Static"];
        }

        public GameObject GetButtonQualityStatic()
        {
            GameObjectRef cachedRef = goCommon.GetComponent<GameObjectRef>();
            return cachedRef["Quality_Static"];
        }

        public GameObject GetCharacterPanelButtonUpgrade()
        {
            return characterPanel.GetButtonUpgrade();
        }

        public GameObject GetSkillPanelButtonUpgrade()
        {
            return skillPanel.GetButtonUpgrade();
        }

        public GameObject GetQualityPanelButtonUpgrade()
        {
            return qualityPanel.GetButtonUpgrade();
        }

        public GameObject GetQualityPanelCanInstallButton()
        {
            return qualityPanel.GetCanInstallButton();
        }

        public GameObject GetQualityPanelButtonConfirm()
        {
            return qualityPanel.GetButtonConfirm();
        }

        public bool IsUpgradeOrConjurePet()
        {
            return characterPanel.IsUpgradeOrConjurePet();
        }

        public bool CanUpgradeCharacterOrPet()
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            if (myCharacter == null)
            {
                return false;
            }

            //soul of hero
            List<int> ids = SolriVio.Client.ItemCore.Instance.GetItemIdsFromType(ItemType.SoulOfHero);
            if (ids != null && ids.Count > 0)
            {
                int id = ids[0];

                int cost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(myCharacter.StarLevel + 1);
                int count = myCharacter.GetItemCount(id);
                if (count >= cost)
                {
                    return true;
                }
            }

            return myCharacter.HasUpgradablePet();
        }

        #endregion

        #region Init And Refresh UI
        protected void initCommon()
        {
            // Gathers the shared widgets from the Common section's GameObjectRef, and builds the
            // empty model cache that Init and loadMonster rely on.
            GameObjectRef cachedRef = goCommon.GetComponent<GameObjectRef>();

            petArcList = cachedRef["ScrollableArcList_Conjured"].GetComponent<ScrollableArcList>();
            goCharacterDynamic = cachedRef["Character_Dynamic"];
            goSkillDynamic = cachedRef["Skill_Dynamic"];
            goQualityDynamic = cachedRef["Quality_Dynamic"];
            goRotateCharacterRegion = cachedRef["Rotate_Character_Region"];
            goCharacterUpgradeTips = cachedRef["CharacterUpgradeTips"];
            goCharacterSelectUpgradeTips = cachedRef["CharacterSelectUpgradeTips"];
            goSkillUpgradeTips = cachedRef["SkillUpgradeTips"];
            goSkillSelectUpgradeTips = cachedRef["SkillSelectUpgradeTips"];
            goQualityUpgradeTips = cachedRef["QualityUpgradeTips"];
            goQualitySelectUpgradeTips = cachedRef["QualitySelectUpgradeTips"];
            playTweenBackground = cachedRef["PlayTween_Background"].GetComponent<UIPlayTweenEx>();
            tcBackgroundHilight = cachedRef["Texture_Background_Hilight"].GetComponent<TweenColor>();

            tcBackgroundList = new List<TweenColor>();
            // Only background children whose name holds a number (GetFirstNumber is not -1) get
            // their colour tweened; other children are skipped.
            foreach (Transform child in playTweenBackground.transform)
            {
                if (CommonUtils.GetFirstNumber(child.gameObject.name) != -1)
                {
                    TweenColor tc = child.GetComponent<TweenColor>();
                    tcBackgroundList.Add(tc);
                }
            }

            petArcList.gameObject.SetActive(true);

            monsterResources = new Dictionary<int, CharacterResource>();

            goRotateCharacterRegion.SetActive(true);
            dragObject = goRotateCharacterRegion.GetComponent<DragObject>();

            // Pet and monster models are attached under this same parent, so copying the
            // character's localPosition puts them on the same spot.
            goCharRoot = CharacterManager.Instance.MyCharacter.transform.parent.gameObject;
        }

        protected void refreshPets()
        {
            // Array.Clone makes a shallow copy, so sorting it leaves the character's own array
            // order alone while the Pet objects stay shared.
            pets = SolriVio.Client.GameWorld.Instance.CurrentCharacter.Pets.Clone() as SolriVio.Client.Pet[];
            Utils.SortPets(pets);
        }

        protected void refreshUnconjuredPets()
        {
            unconjuredPets = SolriVio.Client.GameWorld.Instance.CurrentCharacter.GetUnconjuredPets();
            sortUnconjuredPets();
        }

        protected void setArcListCount()
        {
            // The Character tab lists the character, all pets and all unconjured monsters; other
            // tabs list only the character and pets. For example, 3 pets and 2 unconjured monsters
            // give 6 slots on the Character tab and 4 on the others.
            if (currentPetPanelTab == PetPanelTab.Character)
            {
                petArcList.ItemsCount = pets.Length + unconjuredPets.Length + 1;
            }
            else
            {
                petArcList.ItemsCount = pets.Length + 1;
            }
        }

        protected void sortUnconjuredPets()
        {
            // Sorts by how much of the needed Soul of Hero the player owns: a higher ratio of
            // count to cost goes first. Ratios within 0.001 count as equal, and then the cheaper
            // monster goes first.
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;

            Dictionary<int, float> ratios = new Dictionary<int, float>();
            Dictionary<int, int> costs = new Dictionary<int, int>();
            foreach (SolriVio.Client.Config.Monster monster in unconjuredPets)
            {
                // The assert keeps cost above zero so the division below cannot divide by zero;
                // Dictionary.Add also throws if the same monster ID appears twice.
                int cost = SolriVio.Client.PetCore.Instance.GetCostForSyethesizingHero(monster.ID);
                OlympusDebug.Assert(cost > 0);
                costs.Add(monster.ID, cost);
                int itemID = SolriVio.Client.ItemCore.Instance.GetSoulOfHeroItemID(monster.ID);
                int count = myCharacter.GetItemCount(itemID);
                float ratio = (float)count / (float)cost;
                ratios.Add(monster.ID, ratio);
            }

            // For example, owning 5 of 10 (0.5) beats 8 of 20 (0.4). Two monsters both at 0.5 with
            // costs 10 and 20 put the cost 10 one first; equal ratios and equal costs compare as
            // 0.
            Array.Sort(unconjuredPets, delegate(SolriVio.Client.Config.Monster m1, SolriVio.Client.Config.Monster m2)
            {
                float ratio1 = ratios[m1.ID];
                float ratio2 = ratios[m2.ID];

                //different ratio
                if (System.Math.Abs(ratio1 - ratio2) > 0.001)
                {
                    return ratio1 > ratio2 ? -1 : 1;
                }

                //share the same cost
                if (costs[m1.ID] == costs[m2.ID])
                {
                    return 0;
                }

                //different cost
                return costs[m1.ID] < costs[m2.ID] ? -1 : 1;
            });
        }
        #endregion

        #region UI Register

        protected void onClickOptionCharacter()
        {
            // Switching back to Character widens the list to include unconjured monsters again.
            // The current slot index stays valid, since slot indices of the character and pets are
            // unchanged.
            if (currentPetPanelTab == PetPanelTab.Character)
            {
                return;
            }

            currentPetPanelTab = PetPanelTab.Character;

            setArcListCount();
           
            petArcList.SetDefaultItem(petArcList.GetCurrentItemIndex());
          
            // The selection is unchanged by this switch, so the model is left as it is and only
            // the list, tabs and panel are redrawn.
            isModelUnchanged = true;
            redraw();
        }
        
        protected void onClickOptionQuality()
        {
            if (currentPetPanelTab == PetPanelTab.Quality)
            {
                return;
            }

            // The tab is opened only when its module is unlocked; otherwise a locked notice is
            // shown and nothing changes.
            string moduleName = "HallowPower";
            if (ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName) == false)
            {
                NotifyCore.DisplayTextNotify(Utils.GetModuleLockedTips(moduleName));
                return;
            }

            int tempPetID = currentPetID;
            int tempUnconjuredPetID = currentUnconjuredPetID;

            currentPetPanelTab = PetPanelTab.Quality;

            setArcListCount();
            // The Quality list has no unconjured slots, so an unconjured selection is dropped and
            // the list goes back to its default item, the character. A pet selection keeps its
            // slot index.
            if (currentPetID == -1 && currentUnconjuredPetID == -1)
            {
                petArcList.ResetArcList();
            }
            else if (currentUnconjuredPetID != -1)
            {
                currentUnconjuredPetID = -1;
                petArcList.ResetArcList();
            }
            else if (currentPetID != -1)
            {
                petArcList.SetDefaultItem(petArcList.GetCurrentItemIndex());
            }
            
            // The model is kept only when neither ID changed; dropping an unconjured selection
            // forces a model redraw.
            if (tempPetID == currentPetID && tempUnconjuredPetID == currentUnconjuredPetID)
            {
                isModelUnchanged = true;
            }

            redraw();
        }

        protected void onClickOptionSkill()
        {
            if (currentPetPanelTab == PetPanelTab.Skill)
            {
                return;
            }

            // Follows the same steps as onClickOptionQuality, gated on the PetSkill module
            // instead.
            string moduleName = "PetSkill";
            if (ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName) == false)
            {
                NotifyCore.DisplayTextNotify(Utils.GetModuleLockedTips(moduleName));
                return;
            }

            int tempPetID = currentPetID;
            int tempUnconjuredPetID = currentUnconjuredPetID;

            currentPetPanelTab = PetPanelTab.Skill;

            setArcListCount();
            if (currentPetID == -1 && currentUnconjuredPetID == -1)
            {
                petArcList.ResetArcList();
            }
            else if (currentUnconjuredPetID != -1)
            {
                currentUnconjuredPetID = -1;
                petArcList.ResetArcList();
            }
            else if (currentPetID != -1)
            {
                petArcList.SetDefaultItem(petArcList.GetCurrentItemIndex());
            }

            if (tempPetID == currentPetID && tempUnconjuredPetID == currentUnconjuredPetID)
            {
                isModelUnchanged = true;
            }

            redraw();
        }

        protected void onClickCloseButton()
        {
            // The extra arguments to CloseGUI are passed exactly as given here; this class does
            // not define their meaning.
            GUIManager.Instance.CloseGUI(GUIPanel.Pet, true, false);
        }
        #endregion

        #region GUI Draw
        protected void redraw()
        {
            // Shared parts are drawn first, then the active sub-panel gets the current IDs and
            // redraws itself.
            redrawCommonInfo();
            redrawCurrentTabInfo();
        }

        protected void redrawCommonInfo()
        {
            redrawPetArcList();
            redrawModel();
            redrawBackground();
            redrawButtonTab();
            redrawUpgradeTips();
        }

        protected void redrawCurrentTabInfo()
        {
            // Only the character panel is given the unconjured ID; the skill and quality panels
            // get the pet ID alone, where -1 means the character.
            if (currentPetPanelTab == PetPanelTab.Character)
            {
                characterPanel.SetCurrentCharacterInfo(currentPetID, currentUnconjuredPetID);
                goCharacterPanel.SetActive(true);
                goSkillPanel.SetActive(false);
                goQualityPanel.SetActive(false);
                characterPanel.Redraw();
            }
            else if (currentPetPanelTab == PetPanelTab.Skill)
            {
                skillPanel.SetCurrentCharacterInfo(currentPetID);
                goCharacterPanel.SetActive(false);
                goSkillPanel.SetActive(true);
                goQualityPanel.SetActive(false);
                skillPanel.Redraw();
            }
            else if (currentPetPanelTab == PetPanelTab.Quality)
            {
                qualityPanel.SetCurrentCharacterInfo(currentPetID);
                goCharacterPanel.SetActive(false);
                goSkillPanel.SetActive(false);
                goQualityPanel.SetActive(true);
                qualityPanel.Redraw();
            }
        }

        protected void redrawPetArcList()
        {
            // Marks the list dirty before Redraw, which then calls redrawItem for each slot.
            petArcList.SetDirty();

            petArcList.Redraw(redrawItem);
        }

        protected void redrawModel()
        {
            // Consumes the one-shot flag so only this redraw skips the model; the next one updates
            // it normally.
            if (isModelUnchanged)
            {
                isModelUnchanged = false;
                return;
            }

            if (currentCharacterModel != null)
            {
                // Sets which of the three model slots are visible to match the selection before
                // the model for the selected entry is loaded or updated below.
                currentCharacterModel.SetActive(currentPetID == -1 && currentUnconjuredPetID == -1);
            }
            if (currentModel != null)
            {
                currentModel.SetActive(currentPetID != -1);
            }
            if (currentUnconjuredModel != null)
            {
                currentUnconjuredModel.SetActive(currentUnconjuredPetID != -1);
            }

            if (currentPetID == -1 && currentUnconjuredPetID == -1)
            {
                redrawSelectedCharacterInfo();
            }
            else if (currentPetID != -1)
            {
                redrawSelectedPetInfo();
            }
            //is a unconjured pet
            else
            {
                OlympusDebug.Assert(currentUnconjuredPetID != -1);
                redrawSelectedUnconjuredPetInfo();
            }
        }

        protected void redrawBackground()
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            if (myCharacter == null)
            {
                return;
            }

            int hallowPowerLv = 0;
            // The hallow power level comes from the character, from the selected pet, or, for an
            // unconjured monster, is derived from its config level by formula.
            if (currentPetID == -1 && currentUnconjuredPetID == -1)
            {
                hallowPowerLv = myCharacter.HallowPowerLv;
            }
            else if (currentPetID != -1)
            {
                SolriVio.Client.Pet currentPet = myCharacter.GetPetByID(currentPetID);
                OlympusDebug.Assert(currentPet != null);

                hallowPowerLv = currentPet.HallowPowerLv;
            }
            else
            {
                OlympusDebug.Assert(currentUnconjuredPetID != -1);
                SolriVio.Client.Config.Monster currentMonster = SolriVio.Client.MonsterCore.Instance.GetMonsterByID(currentUnconjuredPetID);
                hallowPowerLv = Formulas.CalcMonsterHallowPowerLv(currentMonster.Level);
            }

            // Both colours come from the same colour index derived from the level: one fills the
            // background pieces and the other is the outline for the highlight texture.
            Color backgroudHilight = GlobalColorInfo.Instance.GetHallowpowerColorByIndex(Utils.GetColorIndexByHallowPower(hallowPowerLv));
            Color backgroudHilightOutLine = GlobalColorInfo.Instance.GetHallowpowerOutLineColorByIndex(Utils.GetColorIndexByHallowPower(hallowPowerLv));

            UITexture ut = null;
            // Each tween starts from the texture's current colour, so repeated redraws blend
            // smoothly instead of jumping from a fixed start colour.
            foreach (TweenColor tc in tcBackgroundList)
            {
                ut = tc.gameObject.GetComponent<UITexture>();
                tc.from = ut.color;
                tc.to = backgroudHilight;
            }

            ut = tcBackgroundHilight.gameObject.GetComponent<UITexture>();
            tcBackgroundHilight.from = ut.color;
            tcBackgroundHilight.to = backgroudHilightOutLine;

            playTweenBackground.Play(true);
        }

        protected void redrawButtonTab()
        {
            goCharacterDynamic.SetActive(currentPetPanelTab == PetPanelTab.Character);
            goSkillDynamic.SetActive(currentPetPanelTab == PetPanelTab.Skill);
            goQualityDynamic.SetActive(currentPetPanelTab == PetPanelTab.Quality);
        }
        
        protected void redrawUpgradeTips()
        {
            redrawCharacterUpgradeTips();
            redrawSkillUpgradeTips();
            redrawQualityUpgradeTips();
        }

        /// <summary>
        /// The Character tab hint shows if any pet can be upgraded, any monster can be conjured, or
        /// the character's own star level can rise. The same result is shown either on the tab
        /// itself when it is active or on its select hint when it is not.
        /// </summary>
        protected void redrawCharacterUpgradeTips()
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            bool hasUpgradable = false;
            if (myCharacter.HasUpgradablePet())
            {
                hasUpgradable = true;
            }
            if (!hasUpgradable)
            {
                if (myCharacter.HasCanConjurePet())
                {
                    hasUpgradable = true;
                }
            }
            if (!hasUpgradable)
            {
                if (myCharacter.CanUpgradeStarLevelForCurrent)
                {
                    hasUpgradable = true;
                }
            }
            goCharacterUpgradeTips.SetActive(currentPetPanelTab == PetPanelTab.Character && hasUpgradable);
            goCharacterSelectUpgradeTips.SetActive(currentPetPanelTab != PetPanelTab.Character && hasUpgradable);
        }
        
        protected void redrawSkillUpgradeTips()
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;

            bool hasUpgradableSkill = false;
            // Stops at the first pet with an upgradable skill, and checks the character's own
            // skills only if no pet has one.
            foreach (SolriVio.Client.Pet pet in myCharacter.Pets)
            {
                if (pet.CanUpgradeSkill)
                {
                    hasUpgradableSkill = true;
                    break;
                }
            }
            if (!hasUpgradableSkill)
            {
                hasUpgradableSkill = myCharacter.CanUpgradeSkill;
            }

            goSkillUpgradeTips.SetActive(currentPetPanelTab == PetPanelTab.Skill && hasUpgradableSkill);
            goSkillSelectUpgradeTips.SetActive(currentPetPanelTab != PetPanelTab.Skill && hasUpgradableSkill);
        }
        
        protected void redrawQualityUpgradeTips()
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            // Counts both the character and its pets: an item to install or a hallow power level
            // to raise on any of them turns the hint on.
            bool hasUpgradable = myCharacter.CanInstallItemForSelfOrPet || myCharacter.CanUpgradeHallowPowerLvForSelfOrPet();
       
            goQualityUpgradeTips.SetActive(currentPetPanelTab == PetPanelTab.Quality && hasUpgradable);
            goQualitySelectUpgradeTips.SetActive(currentPetPanelTab != PetPanelTab.Quality && hasUpgradable);
        }

        /// <summary>
        /// Maps a slot index to its entry: 0 is the character, 1 to pets.Length are pets, and
        /// higher slots are unconjured monsters. For example, with 3 pets slot 5 passes 2, which
        /// redrawUnconjuredPetItem turns into unconjuredPets[1] drawn on list item 5.
        /// </summary>
        protected void redrawItem(int itemIndex)
        {
            if (itemIndex == 0)
            {
                redrawCharacterItem();
            }
            else if (itemIndex < pets.Length + 1)
            {
                redrawPetItem(itemIndex);
            }
            else
            {
                redrawUnconjuredPetItem(itemIndex - pets.Length);
            }
        }

        protected void redrawCharacterItem()
        {
            // A portrait component is added on first use, so list items from the prefab need not
            // carry one.
            GameObject go = petArcList.GetListItem(0);
            GUIPortraitItem gpi = go.GetComponent<GUIPortraitItem>();
            if (gpi == null)
            {
                gpi = go.AddComponent<GUIPortraitItem>();
            }

            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            bool hasTips = false;
            // What the hint dot means depends on the tab: star level on Character, skills on
            // Skill, and items or hallow power on Quality.
            if (currentPetPanelTab == PetPanelTab.Character)
            {
                hasTips = myCharacter.CanUpgradeStarLevelForCurrent;
            }
            else if (currentPetPanelTab == PetPanelTab.Skill)
            {
                hasTips = myCharacter.CanUpgradeSkill;
            }
            else
            {
                hasTips = myCharacter.CanInstallItem || myCharacter.CanUpgradeHallowPowerForCurrent;
            }

            //draw info
            gpi.RedrawCharacterPortraitItem(currentPetID == -1 && currentUnconjuredPetID == -1, hasTips);
        }

        protected void redrawPetItem(int itemIndex)
        {
            GameObject go = petArcList.GetListItem(itemIndex);
            GUIPortraitItem gpi = go.GetComponent<GUIPortraitItem>();
            if (gpi == null)
            {
                gpi = go.AddComponent<GUIPortraitItem>();
            }

            SolriVio.Client.Pet pet = pets[itemIndex - 1];
            bool hasTips = false;
            if (currentPetPanelTab == PetPanelTab.Character)
            {
                hasTips = pet.CanUpgradeStarLevelForCurrent;
            }
            else if (currentPetPanelTab == PetPanelTab.Skill)
            {
                hasTips = pet.CanUpgradeSkill;
            }
            else
            {
                hasTips = pet.CanInstallItem || pet.CanUpgradeHallowPowerForCurrent;
            }

            gpi.RedrawPetPortraitItem(pet, pet.ID == currentPetID, hasTips);
        }
        
        protected void redrawUnconjuredPetItem(int itemIndex)
        {
            // itemIndex here is 1-based within the unconjured part, so adding pets.Length gives
            // back the slot in the list.
            GameObject go = petArcList.GetListItem(itemIndex + pets.Length);
            GUIPortraitItem gpi = go.GetComponent<GUIPortraitItem>();
            if (gpi == null)
            {
                gpi = go.AddComponent<GUIPortraitItem>();
            }

            SolriVio.Client.Config.Monster monster = unconjuredPets[itemIndex - 1];
            SolriVio.Client.Character currentCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;

            //cost
            int cost = SolriVio.Client.PetCore.Instance.GetCostForSyethesizingHero(monster.ID);
            int itemID = SolriVio.Client.ItemCore.Instance.GetSoulOfHeroItemID(monster.ID);
            int count = currentCharacter.GetItemCount(itemID);

            // canSyn compares owned Soul of Hero to the conjuring cost; isConjurable is asked of
            // the character separately and the two are passed on to the portrait as given.
            bool canSyn = (count >= cost);
            bool isSelected = (monster.ID == currentUnconjuredPetID);
            bool isConjurable = currentCharacter.CanConjurePet(monster.ID);

            //draw info
            gpi.RedrawUnconjuredPetPortraitItem(monster, canSyn, isSelected, isConjurable);
        }

        protected void redrawSelectedCharacterInfo()
        {
            // The character is hidden here and then shown again by updateSelectedMonsterModel,
            // which also hides every cached pet model.
            if (currentCharacterModel != null)
            {
                currentCharacterModel.SetActive(false);
            }

            updateSelectedMonsterModel(false);
        }

        protected void redrawSelectedPetInfo()
        {
            // The previous pet model is hidden first; if the new one is already loaded the
            // callback runs at once, otherwise it runs when loading completes.
            if (currentModel != null)
            {
                currentModel.SetActive(false);
            }

            loadMonster
            (
                currentPetID,
                monster =>
                {
                    currentModel = monster;

                    // Just after a pet is obtained the model is only shown and set idle, skipping
                    // the repositioning, and the flag is cleared so the next selection takes the
                    // normal path.
                    if (isObtainedPet)
                    {
                        currentModel.SetActive(true);
                        currentModel.animation.Play("Combat_Idle");
                        isObtainedPet = false;
                    }
                    else
                    {
                        updateSelectedMonsterModel(true);
                    }
                }
            );
        }

        protected void redrawSelectedUnconjuredPetInfo()
        {
            if (currentUnconjuredModel != null)
            {
                currentUnconjuredModel.SetActive(false);
            }

            loadMonster
            (
                currentUnconjuredPetID,
                monster =>
                {
                    currentUnconjuredModel = monster;
                    updateSelectedUnconjuredModel();
                }
            );
        }
        #endregion
        #region Monster Helpers
        protected void loadMonster(int id, System.Action<GameObject> todo)
        {
            if (isMonsterLoaded(id))
            {
                if (todo != null)
                {
                    todo(monsterResources[id].Resource);
                }
            }
            else
            {
                if (monsterResources.ContainsKey(id))
                {
                    return;
                }

                SolriVio.Client.Character currentCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;

                string monsterModelPath = string.Empty;
                // When the character itself is selected the ID is read as an armour model index
                // for the character's role; otherwise it is a monster config ID.
                if (currentPetID == -1 && currentUnconjuredPetID == -1)
                {
                    monsterModelPath = SolriVio.Client.EquipmentCore.Instance.GetEquipmentModelByModelIndex(currentCharacter.Role, EquipmentType.Armour, id);
                }
                else
                {
                    monsterModelPath = SolriVio.Client.MonsterCore.Instance.GetMonsterModelByID(id);
                }

                CharacterResource cr = new CharacterResource(monsterModelPath);
                // Loads the Combat_Idle clip with the model, since every show path plays it by
                // that name.
                cr.AddAnimationClip("Combat_Idle", false);

                cr.OnComplete += delegate 
                {
                    // Parented under the same root as the player character, so local position and
                    // rotation are measured from the same parent.
                    cr.Resource.transform.parent = goCharRoot.transform;

                    Utils.HighlightWithAdditionalCamera(cr.Resource);

                    if (todo != null)
                    {
                        todo(cr.Resource);
                    }
                };

                // Added before the load completes, which lets isMonsterLoaded and the pending
                // check tell a load in progress from a finished one.
                monsterResources.Add(id, cr);
            }
        }
        
        protected bool isMonsterLoaded(int id)
        {
            // A cache entry whose Resource is still null counts as not loaded.
            return monsterResources.ContainsKey(id) && monsterResources[id].Resource != null;
        }
        
        protected void setModelShaderByConjured(GameObject modelObj, bool isConjured)
        {
            string shaderName = string.Empty;
            // Owned pets use the toon outline and unconjured monsters the grey outline.
            if (isConjured)
            {
                shaderName = "ToonOutline";
            }
            else
            {
                shaderName = "GreyOutline";
            }

            setModelShader(modelObj, shaderName);
        }

        protected void setModelShader(GameObject modelObj, string shaderName)
        {
            if (modelObj == null)
            {
                return;
            }

            // The model is expected to have exactly one skinned mesh, counting inactive children;
            // only the first one gets the new shader.
            SkinnedMeshRenderer[] smrs = modelObj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            OlympusDebug.Assert(smrs.Length == 1);
            SkinnedMeshRenderer smr = smrs[0];

            // In Unity, reading renderer.material gives this renderer its own material instance,
            // so the shader change does not touch the shared material.
            smr.material.shader = ShadersLoader.GetShader(shaderName);
        }

        protected void hideEffectSoudOfPet()
        {
            if (effectSoulOfPetObj != null)
            {
                effectSoulOfPetObj.SetActive(false);
            }
        }

        protected void showEffectSoulOfPet(Transform parent)
        {
            // Reuses the loaded effect when there is one and starts a load only the first time; a
            // null parent does nothing.
            if (parent != null)
            {
                if (effectSoulOfPetObj != null)
                {
                    effectSoulOfPetObj.SetActive(true);
                    updateEffectPositionAndPlay(parent);
                }
                else
                {
                    loadEffectSoulOfPet("Effect_UI_018_01", parent);
                }
            }
        }

        protected void updateEffectPositionAndPlay(Transform parent)
        {

            if (parent == null)
            {
                return;
            }

            if (effectSoulOfPetObj != null)
            {
                effectSoulOfPetObj.SetParent(parent);
                effectSoulOfPetObj.SetLayer(parent.gameObject.layer);
                // Placed half a unit above the model's origin and on the parent's layer, so the
                // camera that draws the model also draws the effect.
                effectSoulOfPetObj.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);
                OlympusDebug.Assert(effectSoulOfPetObj.animation != null);
                effectSoulOfPetObj.animation.Play();
            }
        }

        protected void loadEffectSoulOfPet(string effectName, Transform parentTran)
        {
            if (string.IsNullOrEmpty(effectName))
            {
                return;
            }

            // The object is reused once loaded. While a load is pending (no object yet; a loaded
            // object destroyed since is not pending), a call only changes the parent that the
            // effect is attached to when the load completes.
            effectSoulOfPetParent = parentTran;
            if (effectSoulOfPetResource != null && ReferenceEquals(effectSoulOfPetResource.Resource, null))
            {
                return;
            }

            // The handler reads effectSoulOfPetParent when loading completes, not the argument of
            // this call, so a parent set by a later call while loading is the one used.
            effectSoulOfPetResource = new EffectResource(effectName);
            effectSoulOfPetResource.OnComplete += delegate
            {
                parentTran = effectSoulOfPetParent;
                if (parentTran != null)
                {
                    effectSoulOfPetObj = effectSoulOfPetResource.Resource;
                    effectSoulOfPetObj.transform.parent = parentTran;
                    effectSoulOfPetObj.SetActive(true);
                    updateEffectPositionAndPlay(parentTran);
                }
            };
        }

        protected void updateSelectedUnconjuredModel()
        {
            if (currentUnconjuredPetID != -1)
            {
                // Hides the player character, then walks every cached model: the selected monster
                // is shown and placed, and the others are hidden and their animation stopped.
                // Models still loading are skipped.
                currentCharacterModel.SetActive(false);

                foreach (int unconjuredPetID in monsterResources.Keys)
                {
                    CharacterResource cr = monsterResources[unconjuredPetID];
                    if (cr.Resource == null)
                    {
                    }
                    else if (currentUnconjuredPetID == unconjuredPetID)
                    {
                        cr.Resource.SetActive(true);
                        cr.Resource.animation.Play("Combat_Idle");
                        cr.Resource.transform.localScale = Vector3.one;
                        // Unconjured models always face a fixed 138 degree yaw and share the
                        // character's local position, so any spin from an earlier selection is
                        // dropped.
                        cr.Resource.transform.localRotation = Quaternion.Euler(0.0f, 138.0f, 0.0f);
                        cr.Resource.transform.localPosition = currentCharacterModel.transform.localPosition;

                        // The grey shader and the soul effect mark the monster as not yet
                        // conjured.
                        setModelShaderByConjured(cr.Resource.gameObject, false);

                        showEffectSoulOfPet(cr.Resource.transform);
                    }
                    else
                    {
                        cr.Resource.SetActive(false);
                        cr.Resource.animation.Stop();
                    }
                }
            }
        }

        protected void updateSelectedMonsterModel(bool isResetRotation)
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;

            int id;
            // With the character selected it is shown and pet models are left as they are;
            // otherwise the character is hidden and exactly the selected cached model is shown.
            if (currentUnconjuredPetID == -1 && currentPetID == -1)
            {
                id = SolriVio.Client.Character.GetModelIndexBySurface(myCharacter.Surface);
                currentCharacterModel.SetActive(true);
            }
            else
            {
                currentCharacterModel.SetActive(false);

                foreach (int monsterID in monsterResources.Keys)
                {
                    CharacterResource cr = monsterResources[monsterID];
                    if (cr.Resource == null)
                    {
                        continue;
                    }
                    else if (currentPetPanelTab == PetPanelTab.Character && currentUnconjuredPetID != -1)
                    {
                        id = currentUnconjuredPetID;
                    }
                    else
                    {
                        id = currentPetID;
                    }

                    if (monsterID == id)
                    {
                        cr.Resource.SetActive(true);
                        cr.Resource.animation.Play("Combat_Idle");
                        cr.Resource.transform.localScale = Vector3.one;

                        // Rotation is reset only on request, so models the player already spun
                        // keep their angle when asked with false.
                        if (isResetRotation)
                        {
                            cr.Resource.transform.localRotation = Quaternion.Euler(0.0f, 138.0f, 0.0f);
                        }

                        cr.Resource.transform.localPosition = currentCharacterModel.transform.localPosition;

                        setModelShaderByConjured(cr.Resource.gameObject, true);

                        // Owned pets carry no soul effect, so any effect from an unconjured
                        // monster is hidden.
                        hideEffectSoudOfPet();
                    }
                    else
                    {
                        cr.Resource.SetActive(false);
                        cr.Resource.animation.Stop();
                    }
                }
            }
        }
        #endregion 
       
        #region Others
        protected void showModel(bool show)
        {
            if (currentCharacterModel != null)
            {
                currentCharacterModel.SetActive(show);
            }
            if (currentModel != null)
            {
                currentModel.SetActive(show);
            }
            if (currentUnconjuredModel != null)
            {
                currentUnconjuredModel.SetActive(show);
            }
        }
        #endregion

        #region Event Handler
        protected void handleOnCurrentPetSet(int num)
        {
            // num is a slot index that must lie below the full count of character, pets and
            // unconjured monsters.
            OlympusDebug.Assert(pets.Length + unconjuredPets.Length + 1 > num);
            if (num == 0)
            {
                currentPetID = -1;
                currentUnconjuredPetID = -1;
            }
            //is pet
            else if (num - 1 < pets.Length)
            {
                // For example, with 3 pets slot 2 selects pets[1], and slot 4 selects
                // unconjuredPets[0].
                currentPetID = pets[num - 1].ID;
                currentUnconjuredPetID = -1;
            }
            //is unconjured pet
            else
            {
                currentUnconjuredPetID = unconjuredPets[num - 1 - pets.Length].ID;
                currentPetID = -1;
            }

            //release upgrade effect
            if (currentPetPanelTab == PetPanelTab.Skill)
            {
                skillPanel.DestroyEffects();
                skillPanel.DestorySkillEffectUpgradeTimer();
            }
            else if (currentPetPanelTab == PetPanelTab.Quality)
            {
                qualityPanel.OnCurrentPetSet();
            }
            else if (currentPetPanelTab == PetPanelTab.Character)
            {
                characterPanel.HideStarLevelUp();
            }

            redraw();
        }
        
        protected void handleOnPress(bool isPressed, GameObject go)
        {
            if (isPressed)
            {
                if (go != goRotateCharacterRegion)
                {
                    return;
                }

                shouldSpin = true;
            }
            else
            {
                shouldSpin = false;
            }
        }

        /// <summary>
        /// Spins the selected model about the world up axis by minus the horizontal drag; for
        /// example, a drag of 10 to the right turns it by -10 degrees.
        /// </summary>
        protected void handleOnDragged(Vector2 delta, GameObject go)
        {
            if (false == shouldSpin)
            {
                return;
            }

            if (currentPetID == -1 && currentUnconjuredPetID == -1)
            {
                CharacterManager.Instance.MyCharacter.transform.Rotate(Vector3.up, -delta.x, Space.World);
            }
            else if (currentPetID != -1)
            {
                currentModel.transform.Rotate(Vector3.up, -delta.x, Space.World);
            }
            else if (currentUnconjuredPetID != -1)
            {
                currentUnconjuredModel.transform.Rotate(Vector3.up, -delta.x, Space.World);
            }
        }
        
        protected void handleOnStarLevelChanged()
        {
            // Only the character's own star level is handled here; while a pet or monster is
            // selected this event is ignored.
            if (currentPetID != -1 || currentUnconjuredPetID != -1)
            {
                return;
            }

            petArcList.ResetArcList();

            isModelUnchanged = true;
            redraw();

            // Common widgets stay hidden while the upgrade animation plays;
            // handleOnUpgradeOrConjureAnimFinished shows them again.
            goCommon.SetActive(false);
        }

        protected void handleOnUpgradeOrConjureAnimFinished(bool isConjure)
        {
            goCommon.SetActive(true);
            if (isConjure)
            {
                // After a conjure the selected model is shown again with its current rotation
                // kept.
                updateSelectedMonsterModel(false);
            }
        }

        protected void handleOnPetStarLevelChanged(string petUID)
        {
            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            SolriVio.Client.Pet currentPet = myCharacter.GetPetByID(currentPetID);
            // Events for other pets are ignored; the selected pet is looked up by ID and compared
            // by its UID string.
            if (currentPet.UID != petUID)
            {
                return;
            }

            // The star level change may move the pet in the sorted order, so both lists are
            // rebuilt and the list slot recomputed.
            refreshPets();
            refreshUnconjuredPets();

            // IndexOf compares references and returns -1 when not found, which would make the slot
            // 0, the character.
            int index = System.Array.IndexOf(pets, currentPet);
            petArcList.SetDefaultItem(index + 1);

            isModelUnchanged = true;
            redraw();

            goCommon.SetActive(false);
        }

        protected void handleOnObtainedPet(string petUID)
        {
            refreshPets();
            refreshUnconjuredPets();

            SolriVio.Client.Character myCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;

            // The new pet is found by UID and selected, and its slot index is worked out after the
            // lists have been rebuilt and re-sorted.
            currentPetID = myCharacter.GetPetByUID(petUID).ID;
            OlympusDebug.Assert(currentPetID != -1);
            currentUnconjuredPetID = -1;

            SolriVio.Client.Pet pet = myCharacter.GetPetByID(currentPetID);
 
            int index = System.Array.IndexOf(pets, pet);
            petArcList.SetDefaultItem(index + 1);

            // Makes the model callback in redrawSelectedPetInfo show the new pet in place rather
            // than resetting it.
            isObtainedPet = true;

            redraw();

            // Hands the new selection to the character panel directly, since redraw passes it only
            // while the Character tab is active.
            characterPanel.SetCurrentCharacterInfo(currentPetID, currentUnconjuredPetID);

            goCommon.SetActive(false);
        }

        /// <summary>
        /// Hallow power changes keep the current model but redraw everything else, including the
        /// background colour tied to the level.
        /// </summary>
        void handleOnHallowPowerLvUpgraded()
        {
            isModelUnchanged = true;
            redraw();
        }

        void handleOnHallowPowerItemInstalled()
        {
            isModelUnchanged = true;
            redraw();
        }
        
        protected void handleOnBlueSoulChanged()
        {
            isModelUnchanged = true;
            redraw();
        }

        protected void handleOnSkillUpgraded()
        {
            // A skill upgrade changes only the hint dots, so just the portrait list and tab hints
            // are redrawn.
            redrawPetArcList();
            redrawUpgradeTips();
        }
        
        void handleOnHallowpowerItemComposed()
        {
            // Composing an item can change whether something is installable, so the quality hint
            // and the portrait dots are refreshed.
            redrawQualityUpgradeTips();
            redrawPetArcList();
        }
        #endregion
    }
}
