/*
 * Runs a formation-editing screen. The main character and pets share one scrollable portrait grid
 * and goddesses have another. Touch gestures on portraits go to a FormationDisplayer on the
 * current stage scene, and the displayer's add, remove, move and swap events come back here to
 * darken portraits, redraw labels, force and head count, and record the newest coordinate per UID.
 * Awake only gathers references; Init then subscribes to the displayer, hands it snapshots of the
 * pets and goddesses, builds both grids and starts a coroutine that measures the scroll extents
 * for the arrows. Update redraws the arrows when the visible list moves. confirmFormation converts
 * and filters the recorded changes against the character's FormationForMission and queues an
 * offline operation, cancelFormation discards them, and Dispose unsubscribes and restores darkened
 * portraits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Formation screen base: keeps portrait/pet/goddess lookup maps in sync with the grids,
    /// forwards touch input to FormationDisplayer, and collects changed positions keyed by UID
    /// until confirm or cancel.
    /// </summary>
    public class BaseFormationPanel : MonoBehaviour {

        /// <summary>
        /// Selects which list is visible and which scroll view and stored extents Update and
        /// refreshArrowShow read.
        /// </summary>
        public enum FormationOperateType 
        {
            /// <summary>
            /// Also covers the main character, whose portrait is child 0 of the pet grid.
            /// </summary>
            Pet,
            Goddess,
        } 
        
        /// <summary>
        /// Tangent of 15 degrees: a drag counts as upward only if its rise is at least this
        /// fraction of its horizontal movement.
        /// </summary>
        private const float ANGEL_THRESHOLD = 0.26795f;  // 15 degree

        /// <summary>
        /// Child 0 is the main character and child i above 0 is sortedPets[i - 1]. The parent holds
        /// the UIScrollView that showPetList hides or shows.
        /// </summary>
        protected GameObject goPetGrid;
        /// <summary>
        /// Child i maps to sortedGoddesses[i]; surplus children are hidden, not destroyed.
        /// </summary>
        protected GameObject goGoddessGrid;
        
        /// <summary>
        /// Shows "members/max" from redrawCountOfHeroesInFormation.
        /// </summary>
        private UILabel labelHeroesInFormation;
        /// <summary>
        /// Shows getTotalForce, redrawn with every add or remove.
        /// </summary>
        private UILabel labelAttackerForce;
        /// <summary>
        /// Cell root handed to the displayer in setFormationInfo; the displayer, not this panel,
        /// fills it.
        /// </summary>
        protected GameObject attackerFormationRoot;
        /// <summary>
        /// The base redrawSpeed hides it; it is protected so a subclass can show it instead.
        /// </summary>
        protected GameObject goSpeed;
        
        /// <summary>
        /// The "Battling" child of pet-grid item 0. redrawCharacterPortraitItemStatus toggles it
        /// and sets its UILabel text.
        /// </summary>
        protected GameObject characterPortraitStatus;
        /// <summary>
        /// Target of redrawAuraSkillEffects; init activates it before the first redraw.
        /// </summary>
        private GameObject goGoddessSkillAttacker;
    
        /// <summary>
        /// Sprite of pet-grid item 0. The character add and remove handlers darken it or restore
        /// it, since it has no entry in the pet maps.
        /// </summary>
        private GameObject characterPortrait;
        /// <summary>
        /// Set again by initPortraitItem(0) after initPetGrid clears it.
        /// </summary>
        private GUIPortraitItem characterGUIPortraitItem;
        
        /// <summary>
        /// Both arrows are hidden at the end of init and shown by refreshArrowShow.
        /// </summary>
        private GameObject goLeftArrow;
        private GameObject goRightArrow;

        /// <summary>
        /// The four pet maps are rebuilt together in initPetGrid; handlers assert a pet is present
        /// in each, so they must stay in step.
        /// </summary>
        private Dictionary<GameObject, Pet> portrait2Pets;          
        /// <summary>
        /// Reverse of portrait2Pets, used by the add and remove handlers to find the portrait to
        /// darken or restore.
        /// </summary>
        private Dictionary<Pet, GameObject> pet2Portraits;
        /// <summary>
        /// Maps each pet to the "Battling" object of its grid item, whose label
        /// redrawPetPortraitItemStatus sets.
        /// </summary>
        protected Dictionary<Pet, GameObject> pet2PortraitStatus;      // Pet/ˈpet/ 宠物  
        /// <summary>
        /// Lets the handlers redraw one pet's item without searching the grid.
        /// </summary>
        private Dictionary<Pet, GUIPortraitItem> pet2GUIPortraitItem;
        
        /// <summary>
        /// Read by clickGoddessPortrait; a portrait missing from it is ignored on click.
        /// </summary>
        protected Dictionary<GameObject, Goddess> portrait2Goddess;     // Goddess/ˈɡäddis/女神
        /// <summary>
        /// Filled together with the other three goddess maps in initGoddessPortraitItem and cleared
        /// together in initGoddessGrid.
        /// </summary>
        private Dictionary<Goddess, GameObject> goddess2Portraits;
        /// <summary>
        /// Read by redrawGoddessPortraitItemStatus, which asserts the goddess is present.
        /// </summary>
        protected Dictionary<Goddess, GameObject> goddess2PortraitStatus;
        /// <summary>
        /// Used by the goddess add and remove handlers to redraw one item.
        /// </summary>
        private Dictionary<Goddess, GUIPortraitItem> goddess2GUIPortraitItem;
        
        /// <summary>
        /// Portraits in this list have their sprite RGB scaled by 0.2; membership is what blocks
        /// press, drag and click on them.
        /// </summary>
        private List<GameObject> darkenPortraits;
        /// <summary>
        /// Kept apart from darkenPortraits so goddess clicks and pet gestures check only their own
        /// list, and each grid rebuild restores only its own portraits.
        /// </summary>
        protected List<GameObject> darkenGoddessPortraits;

        /// <summary>
        /// Snapshot taken in init. Its order fixes the grid mapping, so it must not be replaced
        /// without calling initPetGrid again.
        /// </summary>
        protected Pet[] sortedPets;
        /// <summary>
        /// May be empty; initGoddessGrid treats null as no goddesses.
        /// </summary>
        protected Goddess[] sortedGoddesses;
        /// <summary>
        /// Found or added on the stage scene by ensureFormationDisplayer; every gesture and event
        /// passes through it.
        /// </summary>
        protected FormationDisplayer formationDisplayer;

        /// <summary>
        /// Set by pressPortrait and cleared when a drag starts or on release, so at most one
        /// portrait is pressed at a time.
        /// </summary>
        private GameObject currentPressedPortrait;
        /// <summary>
        /// Set only while an upward drag is in progress; dropPortrait reads and clears it.
        /// </summary>
        private GameObject currentDraggedPortrait;
        /// <summary>
        /// True after the first drag delta of a gesture and reset on release, so the direction is
        /// judged once per gesture.
        /// </summary>
        private bool dragPortraitStarted;
        /// <summary>
        /// Result of that first judgement. While false, later deltas return early and the drag
        /// scrolls the list.
        /// </summary>
        private bool dragPortraitUp;
        
        /// <summary>
        /// Highlight shown together with the pet list by showPetList.
        /// </summary>
        private GameObject goPetListButtonSelected;
        protected GameObject goGoddessListButtonSelected;
    
        /// <summary>
        /// UID to coordinate. -1 means removed and 9 marks the goddess slot until
        /// confirmFormationChangeInfo remaps the values.
        /// </summary>
        protected Dictionary<string, int> formationChangeInfo;

        /// <summary>
        /// The goddess list's scroll view; Update, initArrowDelayed and refreshArrowShow read its
        /// local x.
        /// </summary>
        private UIScrollView goddessScrollView;
        private UIScrollView petScrollView;
        /// <summary>
        /// Scroll x positions at drag amount 0 and 1, measured once in initArrowDelayed;
        /// refreshArrowShow compares the live position against them.
        /// </summary>
        private float petScrollInitaLeftValue;
        private float goddessScrollInitLeftValue;
        private float petScrollInitRightValue;
        private float goddessScrollInitRightValue;
        /// <summary>
        /// Starts on Pet, matching init, which shows the pet list first.
        /// </summary>
        private FormationOperateType currentFormationType = FormationOperateType.Pet;
        /// <summary>
        /// -1 makes the first Update always see a move, so the arrows are refreshed on the first
        /// frame.
        /// </summary>
        private float lastPetScrollX = -1;
        /// <summary>
        /// Same role as lastPetScrollX for the goddess list.
        /// </summary>
        private float lastGoddessScrollX = -1;
        /// <summary>
        /// Only used inside Update to decide whether the arrows need redrawing.
        /// </summary>
        private bool isMoved = false;
        
        /// <summary>
        /// Creates the containers the handlers and grid builders fill, and resolves named children
        /// through GameObjectRef. A subclass that overrides this must call it, or those fields stay
        /// null.
        /// </summary>
        protected virtual void Awake()
        {
            portrait2Pets = new Dictionary<GameObject, Pet>();
            pet2Portraits = new Dictionary<Pet, GameObject>();
            pet2PortraitStatus = new Dictionary<Pet, GameObject>();            // Pet/ˈpet/ 宠物  
            pet2GUIPortraitItem = new Dictionary<Pet, GUIPortraitItem>();
            portrait2Goddess = new Dictionary<GameObject, Goddess>();       // Goddess/ˈɡäddis/女神
            goddess2Portraits = new Dictionary<Goddess, GameObject>();
            goddess2PortraitStatus = new Dictionary<Goddess, GameObject>();
            goddess2GUIPortraitItem = new Dictionary<Goddess, GUIPortraitItem>();
            darkenPortraits = new List<GameObject>();
            darkenGoddessPortraits = new List<GameObject>();

            // Every child below is looked up by name on this object's GameObjectRef, so the prefab
            // must provide each name.
            GameObjectRef goRef = GetComponent<GameObjectRef>();
            goPetGrid = goRef["Grid_Pet_Formation"];
            goGoddessGrid = goRef["Grid_Goddess_Formation"];
            labelHeroesInFormation = goRef["Label_HeroesInFormation"].GetComponent<UILabel>();
            labelAttackerForce = goRef["Attacker_Force"].GetComponent<UILabel>();
            attackerFormationRoot = goRef["Formation_Cells_Attacker"];
            // Kept hidden here; the cells are handed to FormationDisplayer through
            // setFormationInfo.
            attackerFormationRoot.SetActive(false);
            goGoddessSkillAttacker = goRef["GoddessSkill_Attacker"];

            // Created once and cleared in place by resetFormationChangeInfo.
            // confirmFormationChangeInfo replaces it with a new dictionary.
            formationChangeInfo = new Dictionary<string, int>();
            
            goPetListButtonSelected = goRef["Skill_Icon_PetListSelected"];
            goGoddessListButtonSelected = goRef["Skill_Icon_GoddessListSelected"];
            goLeftArrow = goRef["LeftArrow"];
            goRightArrow = goRef["RightArrow"];
            goddessScrollView = goRef["GoddessList"].GetComponent<UIScrollView>();
            petScrollView = goRef["PetList"].GetComponent<UIScrollView>();
            // Found by path under Anchor_TopLeft rather than through GameObjectRef.
            goSpeed = transform.Find("Anchor_TopLeft").Find("Speed").gameObject;
        }

        /// <summary>
        /// The index is ignored here; subclasses can override to use it.
        /// </summary>
        public virtual void Init(int index) 
        {            
            init();
        }    

        /// <summary>
        /// Called after Awake. It does nothing when there is no current character, because init
        /// returns early in that case.
        /// </summary>
        public virtual void Init() 
        {            
            init();
        }
        /// <summary>
        /// Arrows are refreshed only on frames where the visible list's x position changed, not
        /// every frame.
        /// </summary>
        public void Update()
        {
            // Only the visible list is watched; the hidden one keeps its last recorded x.
            if (currentFormationType == FormationOperateType.Pet)
            {
                // Mathf.Approximately keeps float noise from counting as a move.
                isMoved = !Mathf.Approximately(petScrollView.transform.localPosition.x, lastPetScrollX);
                // Stored after the comparison so the next frame compares against this frame's
                // position.
                lastPetScrollX = petScrollView.transform.localPosition.x;
            }
            else if (currentFormationType == FormationOperateType.Goddess)
            {
                isMoved = !Mathf.Approximately(goddessScrollView.transform.localPosition.x, lastGoddessScrollX);
                lastGoddessScrollX = goddessScrollView.transform.localPosition.x;
            }
            // No redraw on still frames; changeFormationType and the coroutine call
            // refreshArrowShow directly when the list changes.
            if (!isMoved){ return; } 
            refreshArrowShow();
        }

        

        /// <summary>
        /// Waits one frame so NGUI panels and anchors have laid out before the scroll extents are
        /// measured.
        /// </summary>
        private IEnumerator initArrowDelayed()
        {
            // In a Unity coroutine, yielding a plain value such as 1 resumes on the next frame.
            yield return 1;
            goddessScrollView.gameObject.SetActive(true);
            goddessScrollView.GetComponent<UIPanel>().ResetAndUpdateAnchors();
            // Snapping to both ends records the x positions at the two extremes. The views are
            // activated first because measuring needs them active; afterwards only the current
            // list is left visible.
            goddessScrollView.SetDragAmount(1, 1, false);
            // Saved as the goddess list's right-end x; refreshArrowShow compares against it.
            goddessScrollInitRightValue = goddessScrollView.transform.localPosition.x;
            goddessScrollView.SetDragAmount(0, 0, false);
            goddessScrollInitLeftValue = goddessScrollView.transform.localPosition.x;
            
            // The pet list is measured the same way; each list keeps its own pair of values.
            petScrollView.gameObject.SetActive(true);
            petScrollView.GetComponent<UIPanel>().ResetAndUpdateAnchors();
            petScrollView.SetDragAmount(1, 1, false);
            petScrollInitRightValue = petScrollView.transform.localPosition.x;
            petScrollView.SetDragAmount(0, 0, false);
            petScrollInitaLeftValue = petScrollView.transform.localPosition.x;
            // Measuring left both lists active; only the current type's list is shown again.
            goddessScrollView.gameObject.SetActive(currentFormationType == FormationOperateType.Goddess);
            petScrollView.gameObject.SetActive(currentFormationType == FormationOperateType.Pet);
            // The first arrow state uses the values just measured.
            refreshArrowShow();
        }
        
        /// <summary>
        /// Shows an arrow only when the list can scroll and has moved more than half an item's
        /// width past that end.
        /// </summary>
        private void refreshArrowShow()
        {
            
            // Each branch picks the visible list with its stored left and right x.
            UIScrollView currentScrollView = null;
            float leftValue = 0;
            float rightValue = 0;
            if (currentFormationType == FormationOperateType.Pet)
            {
                currentScrollView = petScrollView;
                leftValue = petScrollInitaLeftValue;
                rightValue = petScrollInitRightValue;
            }
            else if (currentFormationType == FormationOperateType.Goddess)
            {
                currentScrollView = goddessScrollView;
                leftValue = goddessScrollInitLeftValue;
                rightValue = goddessScrollInitRightValue;
            }
            // Reached only if the type is neither Pet nor Goddess, in which case the arrows keep
            // their current state.
            if (currentScrollView == null)
            {
                return;
            }
            // NGUI's shouldMove properties report whether the content is larger than the panel;
            // when it is not, neither arrow shows.
            bool scrollViewShouldMove = false;
            if (currentScrollView.movement == UIScrollView.Movement.Horizontal)
            {
                scrollViewShouldMove = currentScrollView.shouldMoveHorizontally;
            }
            else if (currentScrollView.movement == UIScrollView.Movement.Vertical)
            {
                scrollViewShouldMove = currentScrollView.shouldMoveVertically;
            }
            else
            {
                OlympusDebug.Log("BaseFormation", "The Pet or Goddess ScrollView is not Horizontal or Vertical");
            }
            // Passing true includes inactive grids. The first grid found is taken as the item
            // container.
            UIGrid[] UIGrids= currentScrollView.GetComponentsInChildren<UIGrid>(true);
                
            // Defaults to 1 so the offset division below never divides by zero when no grid is
            // found.
            int itemCount = 1;
            if (UIGrids.Length > 0)
            {
                // childCount includes the items initPetGrid or initGoddessGrid hid, so surplus
                // children make the offset smaller.
                itemCount = UIGrids[0].transform.childCount;
            }
            // Half the average item width. Example: an extent of 400, a view width 600 and 5 items
            // give (400+600)/10 = 100.
            float offset = (Math.Abs(rightValue - leftValue) + currentScrollView.gameObject.GetComponent<UIPanel>().GetViewSize().x) / (2 * itemCount);
            

            // With leftValue 0 and offset 100, the left arrow appears once x drops below -100.
            bool isLeft = currentScrollView.transform.localPosition.x < leftValue - offset;
            goLeftArrow.SetActive(isLeft && scrollViewShouldMove);

            // With rightValue -800 and offset 100, the right arrow appears once x rises above
            // -700.
            bool isRight = currentScrollView.transform.localPosition.x > rightValue + offset;
            goRightArrow.SetActive(isRight && scrollViewShouldMove);
        }

        
        /// <summary>
        /// Redraws only the stage-side formation; the portrait grids are not rebuilt here.
        /// </summary>
        public virtual void Refresh()
        {
            formationDisplayer.Refresh();                           
        }
        
        /// <summary>
        /// Hides the stage-side formation models and leaves this panel's widgets as they are.
        /// </summary>
        public virtual void Hide()
        {
            formationDisplayer.Hide();
        }

        /// <summary>
        /// Unsubscribes every handler that init added. The early return mirrors init, which
        /// subscribes nothing when there is no character.
        /// </summary>
        public virtual void Dispose()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            if (currentCharacter == null) { return; }

            // Each -= matches a += in init. Without them, a second init on the reused displayer
            // would call every handler twice.
            formationDisplayer.OnAddFormationPet -= handleOnAddFormationPet;
            formationDisplayer.OnAddFormationGoddess -= handleOnAddFormationGoddess;            
            formationDisplayer.OnAddFormationCharacter -= handleOnAddFormationCharacter;
            formationDisplayer.OnRemoveFormationPet -= handleOnRemoveFormationPet;            
            formationDisplayer.OnRemoveFormationGoddess -= handleOnRemoveFormationGoddess;            
            formationDisplayer.OnRemoveFormationCharacter -= handleOnRemoveFormationCharacter;
            formationDisplayer.OnChangePetCoord -= handleOnChangePetCoord;
            formationDisplayer.OnChangeCharacterCoord -= handleOnChangeCharacterCoord;
            formationDisplayer.OnSwapPetCoords -= handleOnSwapPetCoords;
            formationDisplayer.OnSwapCharacterCoord -= handleOnSwapCharacterCoord;

            // The component is disabled before its own Dispose runs; ensureFormationDisplayer
            // enables it again on the next init.
            formationDisplayer.enabled = false;
            formationDisplayer.Dispose();
            
            // Iterates backwards because cancelDarkenPortrait removes the entry from the list
            // being walked.
            for (int i = darkenPortraits.Count - 1; i >= 0; --i)
            {
                cancelDarkenPortrait(darkenPortraits[i]);
            }

            for (int i = darkenGoddessPortraits.Count - 1; i >= 0; --i)
            {
                cancelDarkenGoddessPortrait(darkenGoddessPortraits[i]);
            }
        }

        /// <summary>
        /// Reuses the displayer already on the stage scene, so handlers must be removed in Dispose
        /// to avoid double subscription.
        /// </summary>
        protected virtual void ensureFormationDisplayer(IGameStage currentStage)
        {
            // The displayer lives on the stage scene, not on this panel, so it outlives the panel
            // and is shared across inits.
            GameObject stageScene = currentStage.Scene;
            formationDisplayer = stageScene.GetComponent<FormationDisplayer>();
            if (formationDisplayer == null)
            {
                formationDisplayer = stageScene.AddComponent<FormationDisplayer>();
            }

            // Re-enabled because Dispose leaves it disabled.
            formationDisplayer.enabled = true;
        }

        /// <summary>
        /// Virtual so subclasses can pass a different cell root or slot sets before the displayer's
        /// Init runs.
        /// </summary>
        protected virtual void setFormationInfo()
        {
            // The third argument is null, so the base panel passes nothing for that slot set.
            formationDisplayer.SetFormationInfo(attackerFormationRoot, sortedPets, null, sortedGoddesses);
        }
        
        /// <summary>
        /// Shows the front, middle and back aura bonuses of a goddess on one skill widget, or hides
        /// the widget when isActive is false.
        /// </summary>
        protected void redrawGoddessAuraSkillEffects(GameObject goGoddessSkill, bool isActive, int auraSkillLevel, int auraSkill, AttackType attackType, int attackValue)
        {
            // The labels and background are looked up by name in the widget's own GameObjectRef,
            // so the same method can serve other widgets.
            GameObjectRef goRef = goGoddessSkill.GetComponent<GameObjectRef>();

            UILabel labelFront = goRef["Label_Front"].GetComponent<UILabel>();
            UILabel labelMid = goRef["Label_Mid"].GetComponent<UILabel>();
            UILabel labelBack = goRef["Label_Back"].GetComponent<UILabel>();
            GameObject goSkillBackground = goRef["SkillItem"];

            // Each label's parent is toggled, so a label's backing object shows and hides with its
            // text.
            labelFront.transform.parent.gameObject.SetActive(isActive);
            labelMid.transform.parent.gameObject.SetActive(isActive);
            labelBack.transform.parent.gameObject.SetActive(isActive);
            goSkillBackground.SetActive(isActive);

            // The labels are hidden above before returning, so the zeroed skill values passed for
            // "no goddess" are never shown.
            if (!isActive)
            {
                return;
            }

            // SkillCore gives the attribute type each row boosts, and getAttrAddition turns it and
            // the level into text, which may be empty.
            labelFront.text = getAttrAddition(SkillCore.Instance.GetFrontAddition(auraSkill), auraSkillLevel);
            labelMid.text = getAttrAddition(SkillCore.Instance.GetMiddleAddition(auraSkill), auraSkillLevel);
            labelBack.text = getAttrAddition(SkillCore.Instance.GetBackAddition(auraSkill), auraSkillLevel);
        }

        /// <summary>
        /// Hides the whole scroll view, the grid's parent, and the selected-state highlight
        /// together.
        /// </summary>
        protected void showPetList(bool show)
        {
            goPetGrid.transform.parent.gameObject.SetActive(show);
            goPetListButtonSelected.SetActive(show);
        }

        /// <summary>
        /// Same as showPetList for the goddess scroll view and its highlight.
        /// </summary>
        protected void showGoddessList(bool show)
        {
            goGoddessGrid.transform.parent.gameObject.SetActive(show);
            goGoddessListButtonSelected.SetActive(show);
        }
        
        /// <summary>
        /// Closing discards the recorded changes; nothing is sent.
        /// </summary>
        protected virtual void onClickCloseButton()
        {
            cancelFormation();
        }        

        /// <summary>
        /// Button handler; the switch and arrow redraw happen in changeFormationType.
        /// </summary>
        protected void onClickChangeGoddessButton()
        {
            changeFormationType(FormationOperateType.Goddess);
        }

        /// <summary>
        /// Switches back to the list that holds both the character and the pets.
        /// </summary>
        protected void onClickChangeHeroesButton()
        {
            changeFormationType(FormationOperateType.Pet);
        }

        /// <summary>
        /// Arrows are recomputed at once because each list keeps its own scroll extents.
        /// </summary>
        protected void changeFormationType(FormationOperateType type)
        {
            // Exactly one list is visible after this, because the two calls take opposite flags.
            showGoddessList(type == FormationOperateType.Goddess);
            showPetList(type == FormationOperateType.Pet);
            // Set before refreshArrowShow so it reads the new list's scroll view and extents.
            currentFormationType = type;
            refreshArrowShow();
        }

        /// <summary>
        /// A press is ignored while another portrait is pressed or dragged, so only one portrait is
        /// handled at a time. A release always goes to dropPortrait.
        /// </summary>
        private void pressPortrait(bool isPressed, GameObject goPortrait)
        {
            // A press only records the portrait; the drag or click that follows decides what
            // happens.
            if (isPressed)
            {
                if (currentPressedPortrait != null || currentDraggedPortrait != null)
                {
                    return;
                }
                // Darkened portraits, which are already in the formation or unusable, cannot start
                // a gesture.
                if (darkenPortraits.Contains(goPortrait))
                {
                    return;
                }
                currentPressedPortrait = goPortrait;

                // Tells the displayer a hero press began; placement waits for the drag direction
                // or the click.
                formationDisplayer.StartPressHero();
            }
            else
            {
                // Every release goes to dropPortrait, which ignores portraits that are neither
                // pressed nor dragged.
                dropPortrait(goPortrait);
            }
        }
        
        private void pressGoddessPortrait(bool isPressed, GameObject goPortrait)
        {
        }

        /// <summary>
        /// The first drag delta decides the gesture: mostly upward picks up the hero, otherwise the
        /// drag is left to the scroll view.
        /// </summary>
        private void dragPortrait(Vector2 delta, GameObject goPortrait)        
        {
            // Drag events from any portrait other than the pressed one are ignored.
            if (currentPressedPortrait != null && goPortrait != currentPressedPortrait)
            {
                return;
            }
            // Once a drag is under way, deltas from other portraits are ignored too.
            if (currentDraggedPortrait != null && goPortrait != currentDraggedPortrait)
            {
                return;
            }
            // Keeps darkened portraits from being dragged even without a prior press.
            if (darkenPortraits.Contains(goPortrait))
            {
                return;
            }

            // Once dragging starts the portrait is no longer just pressed, so dropPortrait takes
            // the dragged branch.
            currentPressedPortrait = null;

            if (!dragPortraitStarted)
            {
                dragPortraitStarted = true;
                // Delta (10, 3) counts as upward because 3 >= 10 * 0.26795 = 2.68. Delta (10, 2)
                // does not, and any delta with y <= 0 does not.
                dragPortraitUp = delta.y > 0 && delta.y >= Math.Abs(delta.x) * ANGEL_THRESHOLD;                
                if (dragPortraitUp)
                {
                    // The model drag starts only once per gesture, on the first upward delta.
                    startDragPortrait(goPortrait);
                }
            }
            if (!dragPortraitUp)
            {
                return;
            }
            // From here on dropPortrait takes the placement branch for this portrait.
            currentDraggedPortrait = goPortrait;

            // Each portrait carries the component that forwards drags to the list;
            // initPortraitItem gives it its scroll view.
            UIDragScrollViewEx srollView = (goPortrait.GetComponent<UIDragScrollViewEx>());
            OlympusDebug.Assert(srollView != null);
            // Turning off scroll forwarding keeps the list still while the model follows the
            // finger; dropPortrait turns it back on.
            srollView.enabled = false;
            // Runs on every upward delta so the dragged model follows the finger.
            formationDisplayer.UpdateDraggedModelPos();
        }

        private void dropPortrait(GameObject goPortrait)
        {
            // Reset first so the next gesture re-evaluates its direction even if an early return
            // follows.
            dragPortraitStarted = false;
            dragPortraitUp = false;

            // Released without an upward drag: a hero still held by the displayer is stopped
            // instead of placed.
            if (goPortrait == currentPressedPortrait)
            {
                currentPressedPortrait = null;

                if (formationDisplayer.CurrentDraggedHeroGo == null)
                {
                    return;
                }

                formationDisplayer.StopDragHero();
            }
            // Released after an upward drag: the dragged pet or character is offered to the
            // displayer at the drop.
            if (goPortrait == currentDraggedPortrait)
            {
                // With no model held there is nothing to place, so only the dragged state is
                // cleared.
                if (formationDisplayer.CurrentDraggedHeroGo == null)
                {
                    currentDraggedPortrait = null;
                    return;
                }
                // Any portrait not in the pet map is the main character's, at grid index 0.
                if (portrait2Pets.ContainsKey(currentDraggedPortrait))
                {
                    Pet pet = portrait2Pets[currentDraggedPortrait];
                    // The displayer decides whether the pet is accepted; if it is,
                    // OnAddFormationPet darkens the portrait and records the coordinate.
                    formationDisplayer.TryManualAddFormationPet(pet);
                }
                else
                {
                    formationDisplayer.TryManualAddFormationCharacter();
                }

                currentDraggedPortrait = null;
                
                // Scroll forwarding comes back only after a drop that reached this branch.
                UIDragScrollViewEx srollView = (goPortrait.GetComponent<UIDragScrollViewEx>());
                OlympusDebug.Assert(srollView != null);
                srollView.enabled = true;
            }
        }

        /// <summary>
        /// A tap without a drag asks the displayer to place the hero in a slot of its own choosing.
        /// </summary>
        private void clickPortrait(GameObject goPortrait)
        {
            if (darkenPortraits.Contains(goPortrait))
            {
                return;
            }

            // The same lookup as dropPortrait: pets by map and anything else as the main
            // character.
            if (portrait2Pets.ContainsKey(goPortrait))
            {
                Pet pet = portrait2Pets[goPortrait];
                formationDisplayer.TryAutoAddFormationPet(pet);
            }
            else
            {                
                // Character placement, when accepted, arrives back through
                // handleOnAddFormationCharacter.
                formationDisplayer.TryAutoAddFormationCharacter();
            }
        }

        /// <summary>
        /// Goddess placement is by click only. A portrait missing from portrait2Goddess is ignored
        /// instead of falling back to the character.
        /// </summary>
        protected virtual void clickGoddessPortrait(GameObject goPortrait)
        {
            if (darkenGoddessPortraits.Contains(goPortrait))
            {
                return;
            }

            if (portrait2Goddess.ContainsKey(goPortrait))
            {
                Goddess goddess = portrait2Goddess[goPortrait];
                formationDisplayer.TryAutoAddFormationGoddess(goddess);
            }            
        }

        /// <summary>
        /// Picks which model the displayer lifts for the drag: a mapped pet, or else the main
        /// character.
        /// </summary>
        private void startDragPortrait(GameObject goPortrait)
        {
            if (portrait2Pets.ContainsKey(goPortrait))
            {
                Pet pet = portrait2Pets[goPortrait];
                formationDisplayer.StartDragPet(pet);
            }
            else
            {
                formationDisplayer.StartDragCharacter();
            }
        }

        /// <summary>
        /// Null and repeated portraits are ignored. Example: colour (1, 0.5, 0.25, 0.8) becomes
        /// (0.2, 0.1, 0.05, 1).
        /// </summary>
        protected void darkenPortrait(GameObject portrait)
        {
            if (portrait == null) { return; }
            if (darkenPortraits.Contains(portrait)) { return; }

            UISprite sprite = portrait.GetComponent<UISprite>();
            // Alpha is forced to 1. cancelDarkenPortrait divides by 0.2 to undo this, so darkening
            // twice would not restore the colour, which is why duplicates are rejected.
            sprite.color = new Color(sprite.color.r * 0.2f, sprite.color.g * 0.2f, sprite.color.b * 0.2f, 1f);
            darkenPortraits.Add(portrait);
        }

        /// <summary>
        /// Same rule as darkenPortrait, tracked in the goddess list.
        /// </summary>
        protected void darkenGoddessPortrait(GameObject portrait)
        {
            if (portrait == null) { return; }
            if (darkenGoddessPortraits.Contains(portrait)) { return; }

            UISprite sprite = portrait.GetComponent<UISprite>();
            sprite.color = new Color(sprite.color.r * 0.2f, sprite.color.g * 0.2f, sprite.color.b * 0.2f, 1f);
            darkenGoddessPortraits.Add(portrait);
        }

        /// <summary>
        /// Undoes darkenPortrait. Example: (0.2, 0.1, 0.05) returns to (1, 0.5, 0.25), with alpha
        /// staying at 1.
        /// </summary>
        protected void cancelDarkenPortrait(GameObject portrait)
        {
            if (portrait == null) { return; }

            UISprite sprite = portrait.GetComponent<UISprite>();
            // Reverses the 0.2 scaling. Callers must only pass portraits that are currently
            // darkened, as the assert states.
            sprite.color = new Color(sprite.color.r / 0.2f, sprite.color.g / 0.2f, sprite.color.b / 0.2f, 1f);
            OlympusDebug.Assert(darkenPortraits.Contains(portrait));
            darkenPortraits.Remove(portrait);
        }

        /// <summary>
        /// Goddess counterpart of cancelDarkenPortrait; Dispose and initGoddessGrid call it on each
        /// listed portrait.
        /// </summary>
        protected void cancelDarkenGoddessPortrait(GameObject portrait)
        {
            if (portrait == null) { return; }

            UISprite sprite = portrait.GetComponent<UISprite>();
            sprite.color = new Color(sprite.color.r / 0.2f, sprite.color.g / 0.2f, sprite.color.b / 0.2f, 1f);
            OlympusDebug.Assert(darkenGoddessPortraits.Contains(portrait));
            darkenGoddessPortraits.Remove(portrait);
        }

        /// <summary>
        /// Rebuilds the pet grid from sortedPets. Example: 3 pets and 2 existing children need 4
        /// items, so both children stay active, child 0 is cloned as Item3 and Item4, and items 0
        /// to 3 are initialised.
        /// </summary>
        private void initPetGrid()
        {
            // The grid parent is activated during setup so child activation and Reposition work;
            // its earlier visibility is restored at the end.
            bool isPetListActive = goPetGrid.transform.parent.gameObject.activeSelf;
            goPetGrid.transform.parent.gameObject.SetActive(true);

            // Cleared because initPortraitItem uses Dictionary.Add, which throws when a key is
            // already present.
            portrait2Pets.Clear();
            pet2Portraits.Clear();
            pet2PortraitStatus.Clear();
            pet2GUIPortraitItem.Clear();

            // Cleared because index 0 is reassigned below for the character.
            characterGUIPortraitItem = null;

            // Restored first so every portrait starts from its normal colour; initPortraitItem
            // darkens again only those that need it.
            for (int i = darkenPortraits.Count - 1; i >= 0; --i)
            {
                cancelDarkenPortrait(darkenPortraits[i]);
            }

            bool repositionGrid_Pet = false;

            OlympusDebug.Assert (sortedPets != null);           
            // One extra slot because child 0 is always the main character and pets start at index
            // 1.
            int neededItemCount_Pet = sortedPets.Length + 1;
            for (int i = 0; i < goPetGrid.transform.childCount; ++i)
            {
                GameObject goItem = goPetGrid.transform.GetChild(i).gameObject;
                // Names follow child order from Item1, whatever names the prefab had.
                goItem.name = "Item" + (i + 1);
                // Surplus children are hidden rather than destroyed, so they can be reused on a
                // later rebuild.
                if (i >= neededItemCount_Pet)
                {
                    goItem.SetActive(false);
                }
                else
                {
                    goItem.SetActive(true);
                }
            }
            // Child 0 is the template for new items, so the grid must have at least one child in
            // the scene.
            GameObject goItemBase_Pet = goPetGrid.transform.GetChild(0).gameObject;
            for (int i = goPetGrid.transform.childCount; i < neededItemCount_Pet; ++i)
            {
                GameObject goItem = UnityEngine.Object.Instantiate(goItemBase_Pet) as GameObject;
                goItem.name = "Item" + (i + 1);                
                goItem.transform.parent = goPetGrid.transform;
                // New items start at the template's place; Reposition lays them out below.
                goItem.transform.position = goItemBase_Pet.transform.position;
                goItem.transform.rotation = goItemBase_Pet.transform.rotation;
                goItem.transform.localScale = goItemBase_Pet.transform.localScale;

                repositionGrid_Pet = true;
            }

            // Mapping and darkening come first for each item, then its status label.
            for (int i = 0; i < neededItemCount_Pet; ++i)
            {
                initPortraitItem(i);
                redrawPortraitItemStatus(i);
            }

            UIGrid uiGrid_Pet = goPetGrid.GetComponent<UIGrid>();
            // Layout and collider run only when items were added; reused items keep their earlier
            // positions.
            if (repositionGrid_Pet)
            {
                // Reposition is called once by hand and then UIGrid is disabled, so it does not
                // lay out again every frame.
                uiGrid_Pet.enabled = false;
                uiGrid_Pet.Reposition();
                repositionGrid_Pet = false;
                // The collider is resized after Reposition so it spans only the active items.
                calcCollider(goPetGrid);
            }

            // Restores the visibility the list had before this rebuild.
            goPetGrid.transform.parent.gameObject.SetActive(isPetListActive);
        }

        /// <summary>
        /// Same steps as initPetGrid, except there is no character slot and child i maps to
        /// sortedGoddesses[i].
        /// </summary>
        private void initGoddessGrid()
        {
            bool isGoddessListActive = goGoddessGrid.transform.parent.gameObject.activeSelf;
            goGoddessGrid.transform.parent.gameObject.SetActive(true);

            portrait2Goddess.Clear();
            goddess2Portraits.Clear();
            goddess2PortraitStatus.Clear();
            goddess2GUIPortraitItem.Clear();

            for (int i = darkenGoddessPortraits.Count - 1; i >= 0; --i)
            {
                cancelDarkenGoddessPortrait(darkenGoddessPortraits[i]);
            }

            bool repositionGrid_Goddess = false;

            // A null goddess list is treated as empty, unlike sortedPets, which is asserted
            // non-null.
            int neededItemCount_Goddess = sortedGoddesses != null ? sortedGoddesses.Length : 0;

            for (int i = 0; i < goGoddessGrid.transform.childCount; ++i)
            {
                GameObject goItem = goGoddessGrid.transform.GetChild(i).gameObject;
                goItem.name = "Item" + (i + 1);
                if (i >= neededItemCount_Goddess)
                {
                    goItem.SetActive(false);
                }
                else
                {
                    goItem.SetActive(true);
                }
            }
            // GetChild(0) still needs an existing child even when no goddesses are needed.
            GameObject goItemBase_Goddess = goGoddessGrid.transform.GetChild(0).gameObject;
            // Clones child 0 when there are more goddesses than children.
            for (int i = goGoddessGrid.transform.childCount; i < neededItemCount_Goddess; ++i)
            {
                GameObject goItem = UnityEngine.Object.Instantiate(goItemBase_Goddess) as GameObject;
                goItem.name = "Item" + (i + 1);                
                goItem.transform.parent = goGoddessGrid.transform;
                goItem.transform.position = goItemBase_Goddess.transform.position;
                goItem.transform.rotation = goItemBase_Goddess.transform.rotation;
                goItem.transform.localScale = goItemBase_Goddess.transform.localScale;

                repositionGrid_Goddess = true;
            }

            for (int i = 0; i < neededItemCount_Goddess; ++i)
            {            
                initGoddessPortraitItem(i);
                // The status pass for goddesses takes the goddess itself, not the item index.
                Goddess goddess = sortedGoddesses[i];
                redrawGoddessPortraitItemStatus(goddess);
            }

            UIGrid uiGrid_Goddess = goGoddessGrid.GetComponent<UIGrid>();
            if (repositionGrid_Goddess)
            {
                uiGrid_Goddess.enabled = false;
                uiGrid_Goddess.Reposition();
                repositionGrid_Goddess = false;
                calcCollider(goGoddessGrid);
            }

            goGoddessGrid.transform.parent.gameObject.SetActive(isGoddessListActive);
        }

        /// <summary>
        /// Wires one pet-grid item: finds or adds its GUIPortraitItem, links drag forwarding to the
        /// list, registers gestures, fills the maps and darkens it if needed.
        /// </summary>
        private void initPortraitItem(int itemIndex)
        {
            // Index 0 is the main character; index i above 0 maps to sortedPets[i - 1].
            bool isPet = itemIndex > 0;
            GameObject goItem = goPetGrid.transform.GetChild(itemIndex).gameObject;
            GameObjectRef goRef = goItem.GetComponent<GameObjectRef>();
            GUIPortraitItem guiPortraitItem = goItem.GetComponent<GUIPortraitItem>();
            if (guiPortraitItem == null)
            {
                guiPortraitItem = goItem.AddComponent<GUIPortraitItem>();
            }

            GameObject goPortrait = goRef["Sprite_Portrait"];
            GameObject goBattling = goRef["Battling"];
            UIDragScrollViewEx dragScrollView = goPortrait.GetComponent<UIDragScrollViewEx>();
            // Drags on the portrait scroll this list unless dragPortrait turns the forwarder off.
            dragScrollView.scrollView = goPetGrid.transform.parent.GetComponent<UIScrollView>();
            // Registration checks the existing observers, so reusing grid items on a later init
            // does not add duplicate handlers.
            registerDragEventsForPortrait(goPortrait);
    
            if (isPet)
            {
                Pet pet = sortedPets[itemIndex - 1];
                // A pet listed twice in sortedPets would make this Add throw, because the maps
                // need one portrait per pet.
                portrait2Pets.Add(goPortrait, pet);
                pet2Portraits.Add(pet, goPortrait);
                pet2PortraitStatus.Add(pet, goBattling);
                pet2GUIPortraitItem.Add(pet, guiPortraitItem);
                redrawPetPortraitItem(pet, guiPortraitItem);

                // Pets already placed or unusable start darkened and so cannot be picked.
                if (formationDisplayer.IsPetInFormation(pet) || formationDisplayer.IsPetUnuseable(pet))
                {
                    darkenPortrait(goPortrait);
                }
            }
            else
            {
                // Item 0 goes into single fields rather than the maps; the character handlers read
                // these fields.
                characterPortrait = goPortrait;
                characterPortraitStatus = goBattling;
                characterGUIPortraitItem = guiPortraitItem;
                redrawCharacterPortraitItem(guiPortraitItem);

                if (formationDisplayer.IsCharacterInFormation || formationDisplayer.IsCharacterUnuseable())
                {
                    darkenPortrait(goPortrait);
                }
            }
            
        }
        
        /// <summary>
        /// Goddess counterpart of initPortraitItem; every item index maps straight to
        /// sortedGoddesses.
        /// </summary>
        private void initGoddessPortraitItem(int itemIndex)
        {
            GameObject goItem = goGoddessGrid.transform.GetChild(itemIndex).gameObject;
            GameObjectRef goRef = goItem.GetComponent<GameObjectRef>();
            GUIPortraitItem guiPortraitItem = goItem.GetComponent<GUIPortraitItem>();
            if (guiPortraitItem == null)
            {
                guiPortraitItem = goItem.AddComponent<GUIPortraitItem>();
            }

            GameObject goPortrait = goRef["Sprite_Portrait"];
            GameObject goBattling = goRef["Battling"];
            UIDragScrollViewEx dragScrollView = goPortrait.GetComponent<UIDragScrollViewEx>();
            // Drags on a goddess portrait only scroll the goddess list, since no drag handler is
            // registered for it.
            dragScrollView.scrollView = goGoddessGrid.transform.parent.GetComponent<UIScrollView>();
            registerDragEventsForGoddessPortrait(goPortrait);

            {   
                Goddess goddess = sortedGoddesses[itemIndex];
                portrait2Goddess.Add(goPortrait, goddess);
                goddess2Portraits.Add(goddess, goPortrait);
                goddess2PortraitStatus.Add(goddess, goBattling);
                goddess2GUIPortraitItem.Add(goddess, guiPortraitItem);
                // Portrait contents are drawn before the darken check, so darkening scales the
                // colour just set.
                redrawGoddessPortraitItem(goddess, guiPortraitItem);

                if (formationDisplayer.IsGoddessInFormation(goddess) || formationDisplayer.IsGoddessUnuseable(goddess))
                {
                    darkenGoddessPortrait(goPortrait);
                }
            }
            
        }

        /// <summary>
        /// Redraws the counts, force and speed, then the goddess aura widget; init calls it after
        /// both grids are built.
        /// </summary>
        protected virtual void redraw()
        {
            redrawHeroesInfo();
            redrawAuraSkillEffects();
        }

        /// <summary>
        /// Only the activation flag comes from the displayer; the other arguments are fixed in the
        /// base panel, and subclasses may override.
        /// </summary>
        protected virtual void redrawCharacterPortraitItem(GUIPortraitItem guiPortraitItem)
        {
            guiPortraitItem.RedrawCharacterPortraitItem(
                false, false, formationDisplayer.CanActivateCharacter(), -1,  -1);
        }

        /// <summary>
        /// Called on init and again on each add or remove of this pet, so CanActivatePet is read
        /// fresh each time.
        /// </summary>
        protected virtual void redrawPetPortraitItem(Pet pet, GUIPortraitItem guiPortraitItem)
        {            
            guiPortraitItem.RedrawPetPortraitItem(
                pet, false, false, formationDisplayer.CanActivatePet(pet), -1,  -1);
        }

        /// <summary>
        /// The goddess is passed by ID, and every flag is fixed here.
        /// </summary>
        protected virtual void redrawGoddessPortraitItem(Goddess goddess, GUIPortraitItem guiPortraitItem)
        {            
            guiPortraitItem.RedrawGoddessPortraitItem(
                goddess.ID, false, false, false, false, -1);
        }

        /// <summary>
        /// Same index rule as initPortraitItem: 0 is the character and i is sortedPets[i - 1].
        /// </summary>
        private void redrawPortraitItemStatus(int itemIndex)
        {
            bool isPet = itemIndex > 0;
            if (isPet)
            {
                Pet pet = sortedPets[itemIndex - 1];                
                redrawPetPortraitItemStatus(pet);
            }
            else
            {
                redrawCharacterPortraitItemStatus();
            }
        }

        /// <summary>
        /// The label is shown with its text while the pet is in the formation and hidden otherwise.
        /// </summary>
        protected virtual void redrawPetPortraitItemStatus(Pet pet)
        {
            OlympusDebug.Assert(pet2PortraitStatus.ContainsKey(pet));
            GameObject petPortraitStatusLabel = pet2PortraitStatus[pet];

            bool isPetInFormation = formationDisplayer.IsPetInFormation(pet);
            if (isPetInFormation)
            {
                petPortraitStatusLabel.SetActive(true);
                // The bracketed parts are NGUI colour markup around the status text.
                petPortraitStatusLabel.GetComponent<UILabel>().text = "[ffc800]已上阵[-]";
            }
            else
            {
                petPortraitStatusLabel.SetActive(false);
            }
        }

        /// <summary>
        /// The character's status label, handled like a pet's but read from
        /// characterPortraitStatus.
        /// </summary>
        protected virtual void redrawCharacterPortraitItemStatus()
        {
            GameObject labelMainCharacterPortraitStatus = characterPortraitStatus;

            bool isMainCharacterInFormation = formationDisplayer.IsCharacterInFormation;
            if (isMainCharacterInFormation)
            {
                labelMainCharacterPortraitStatus.SetActive(true);
                labelMainCharacterPortraitStatus.GetComponent<UILabel>().text = "[ffc800]已上阵[-]";
            }
            else
            {
                labelMainCharacterPortraitStatus.SetActive(false);
            }
        }        

        /// <summary>
        /// Goddess counterpart of redrawPetPortraitItemStatus, using the same status text.
        /// </summary>
        protected virtual void redrawGoddessPortraitItemStatus(Goddess goddess)
        {
            OlympusDebug.Assert(goddess2PortraitStatus.ContainsKey(goddess));
            GameObject goddessPortraitStatusLabel = goddess2PortraitStatus[goddess];

            bool isGoddessInFormation = formationDisplayer.IsGoddessInFormation(goddess);
            if (isGoddessInFormation)
            {
                goddessPortraitStatusLabel.SetActive(true);
                goddessPortraitStatusLabel.GetComponent<UILabel>().text = "[ffc800]已上阵[-]";
            }
            else
            {
                goddessPortraitStatusLabel.SetActive(false);
            }
        }        

        protected virtual void redrawAuraSkillEffects()
        {
            // Only one goddess can be in the formation; null means the aura widget is hidden.
            Goddess goddess = formationDisplayer.GoddessInFormation;
                        
            {
                bool isAttackerGoddessSkillActive = goddess != null;
                if (isAttackerGoddessSkillActive)
                {
                    redrawGoddessAuraSkillEffects(goGoddessSkillAttacker, isAttackerGoddessSkillActive, 
                        goddess.AuraSkillLevel, goddess.AuraSkill, goddess.AttackType, goddess.Attack);
                }
                else
                {
                    // Zeros are passed because the parameters are required; the method returns
                    // before reading them.
                    redrawGoddessAuraSkillEffects(goGoddessSkillAttacker, isAttackerGoddessSkillActive, 
                                            0, 0, AttackType.PhysicalAttack, 0);
                }
            }
        }

        /// <summary>
        /// The base panel does not show speed; override to draw it.
        /// </summary>
        protected virtual void redrawSpeed()
        {
            goSpeed.SetActive(false);
        }

        /// <summary>
        /// Sizes the grid's BoxCollider to cover only the active items. Example: 4 active items
        /// with cellWidth 100 give a width of 400 centred at x = 200.
        /// </summary>
        private void calcCollider(GameObject goGrid)
        {
            // Only active children count, so items hidden by the grid rebuild take no collider
            // space.
            int itemCount = 0;            
            foreach (Transform childTransform in goGrid.transform)
            {
                if(childTransform.gameObject.activeSelf)
                itemCount++;
            }
            BoxCollider boxCollider = goGrid.GetComponent<BoxCollider>();  
            UIGrid uiGrid = goGrid.GetComponent<UIGrid>();

            Vector3 colliderSize = boxCollider.size;
            // Only x is resized and re-centred; the collider's y and z are kept.
            colliderSize.x = itemCount * uiGrid.cellWidth;
            boxCollider.size = colliderSize;
            
            Vector3 colliderCenter = boxCollider.center;
            colliderCenter.x = colliderSize.x / 2;
            boxCollider.center = colliderCenter;
        }

        private void redrawHeroesInfo()
        {
            redrawCountOfHeroesInFormation();
            redrawForce();
            redrawSpeed();
        }

        /// <summary>
        /// Example: 3 formation members with MaxCombatHeroNumber 5 show "3/5".
        /// </summary>
        private void redrawCountOfHeroesInFormation()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            labelHeroesInFormation.text = string.Format("{0}/{1}"
                , formationDisplayer.GetFormationMembersCount(), currentCharacter.MaxCombatHeroNumber);
        }
        
        private void redrawForce()
        {
            labelAttackerForce.text = getTotalForce().ToString();
        }
        
        /// <summary>
        /// A fresh DragObject gets all three handlers. A reused one gets only those it reports as
        /// unobserved, so rebuilding the grid does not stack handlers.
        /// </summary>
        private void registerDragEventsForPortrait(GameObject portrait)
        {
            if (portrait == null)
            {
                return;
            }
            DragObject dragObj = portrait.GetComponent<DragObject>();
            if (dragObj == null)
            {
                dragObj = portrait.AddComponent<DragObject>();

                dragObj.OnPressed += pressPortrait;
                dragObj.OnDragged += dragPortrait;
                dragObj.OnClicked += clickPortrait;
            }
            else
            {
                if (!dragObj.IsOnPressedObserved)
                {
                    dragObj.OnPressed += pressPortrait;
                }
                if (!dragObj.IsOnDraggedObserved)
                {
                    dragObj.OnDragged += dragPortrait;
                }
                if (!dragObj.IsOnClickedObserved)
                {
                    dragObj.OnClicked += clickPortrait;
                }
            }            
        }

        /// <summary>
        /// Goddess portraits get no drag handler; pressGoddessPortrait is empty, so they respond
        /// only to clicks.
        /// </summary>
        private void registerDragEventsForGoddessPortrait(GameObject portrait)
        {
            if (portrait == null)
            {
                return;
            }
            // The goddess portrait registers press and click but never drag.
            DragObject dragObj = portrait.GetComponent<DragObject>();
            if (dragObj == null)
            {
                dragObj = portrait.AddComponent<DragObject>();

                dragObj.OnPressed += pressGoddessPortrait;
                dragObj.OnClicked += clickGoddessPortrait;
            }
            else
            {
                if (!dragObj.IsOnPressedObserved)
                {
                    dragObj.OnPressed += pressGoddessPortrait;
                }
                if (!dragObj.IsOnClickedObserved)
                {
                    dragObj.OnClicked += clickGoddessPortrait;
                }
            }            
        }

        /// <summary>
        /// Order: head count and force, darken the portrait, redraw the item and its status, then
        /// record the coordinate the displayer reported.
        /// </summary>
        protected virtual void handleOnAddFormationPet(Pet pet, int coord)
        {
            redrawHeroesInfo();

            // The assert holds only if the pet was in sortedPets when initPetGrid last ran.
            OlympusDebug.Assert(pet2Portraits.ContainsKey(pet));
            GameObject goPortrait = pet2Portraits[pet];
            darkenPortrait(goPortrait);

            OlympusDebug.Assert(pet2GUIPortraitItem.ContainsKey(pet));
            GUIPortraitItem guiPortraitItem = pet2GUIPortraitItem[pet];
            redrawPetPortraitItem(pet, guiPortraitItem);

            redrawPetPortraitItemStatus(pet);

            addFormationChangeInfo(pet.UID, coord);
        }

        /// <summary>
        /// Unlike the pet handlers, this one also redraws the aura widget, and the head count comes
        /// last.
        /// </summary>
        protected virtual void handleOnAddFormationGoddess(Goddess goddess)
        {   
            OlympusDebug.Assert(goddess2Portraits.ContainsKey(goddess));
            GameObject goPortrait = goddess2Portraits[goddess];
            darkenGoddessPortrait(goPortrait);

            OlympusDebug.Assert(goddess2GUIPortraitItem.ContainsKey(goddess));
            GUIPortraitItem guiPortraitItem = goddess2GUIPortraitItem[goddess];
            redrawGoddessPortraitItem(goddess, guiPortraitItem);

            redrawGoddessPortraitItemStatus(goddess);
            redrawAuraSkillEffects();
            // 9 is the goddess slot marker; confirmFormationChangeInfo maps it to 0.
            addFormationChangeInfo(goddess.UID, 9);
            redrawHeroesInfo();
        }

        /// <summary>
        /// The character is recorded under CurrentCharacter.UID, using the same coordinate
        /// numbering as pets.
        /// </summary>
        protected virtual void handleOnAddFormationCharacter(int coord)
        {
            redrawHeroesInfo();

            darkenPortrait(characterPortrait);

            redrawCharacterPortraitItem(characterGUIPortraitItem);

            redrawCharacterPortraitItemStatus();
            addFormationChangeInfo(GameWorld.Instance.CurrentCharacter.UID, coord);
        }

        /// <summary>
        /// Restores the portrait so it can be picked again, and records -1 as the remove marker.
        /// </summary>
        protected virtual void handleOnRemoveFormationPet(Pet pet)
        {
            redrawHeroesInfo();

            OlympusDebug.Assert(pet2Portraits.ContainsKey(pet));
            GameObject goPortrait = pet2Portraits[pet];
            cancelDarkenPortrait(goPortrait);

            OlympusDebug.Assert(pet2GUIPortraitItem.ContainsKey(pet));
            GUIPortraitItem guiPortraitItem = pet2GUIPortraitItem[pet];
            redrawPetPortraitItem(pet, guiPortraitItem);

            redrawPetPortraitItemStatus(pet);
            addFormationChangeInfo(pet.UID, -1);
        }

        /// <summary>
        /// Records -1 and redraws the aura widget, which hides when no goddess remains.
        /// </summary>
        protected virtual void handleOnRemoveFormationGoddess(Goddess goddess)
        {
            OlympusDebug.Assert(goddess2Portraits.ContainsKey(goddess));
            GameObject goPortrait = goddess2Portraits[goddess];
            cancelDarkenGoddessPortrait(goPortrait);

            OlympusDebug.Assert(goddess2GUIPortraitItem.ContainsKey(goddess));
            GUIPortraitItem guiPortraitItem = goddess2GUIPortraitItem[goddess];
            redrawGoddessPortraitItem(goddess, guiPortraitItem);

            redrawGoddessPortraitItemStatus(goddess);
            addFormationChangeInfo(goddess.UID, -1);
            redrawHeroesInfo();
            redrawAuraSkillEffects();
        }
        
        /// <summary>
        /// Character counterpart of handleOnRemoveFormationPet.
        /// </summary>
        protected virtual void handleOnRemoveFormationCharacter()
        {
            redrawHeroesInfo();

            cancelDarkenPortrait(characterPortrait);

            redrawCharacterPortraitItem(characterGUIPortraitItem);

            redrawCharacterPortraitItemStatus();
            addFormationChangeInfo(GameWorld.Instance.CurrentCharacter.UID, -1);
        }
        
        /// <summary>
        /// A move keeps the pet in the formation, so only the coordinate is recorded and the
        /// portraits stay as they are.
        /// </summary>
        protected virtual void handleOnChangePetCoord(Pet pet, int newCoord)
        {
            addFormationChangeInfo(pet.UID, newCoord);
        }

        protected virtual void handleOnChangeCharacterCoord(int newCoord)
        {
            addFormationChangeInfo(GameWorld.Instance.CurrentCharacter.UID, newCoord);
        }

        /// <summary>
        /// A swap produces two entries, one per pet, each holding its new coordinate.
        /// </summary>
        protected virtual void handleOnSwapPetCoords(Pet pet1, int newCoord1, Pet pet2, int newCoord2)
        {
            addFormationChangeInfo(pet1.UID, newCoord1);
            addFormationChangeInfo(pet2.UID, newCoord2);
        }
        
        /// <summary>
        /// A pet traded places with the character, so both UIDs get their new coordinates.
        /// </summary>
        protected virtual void handleOnSwapCharacterCoord(Pet pet, int newPetCoord, int newCharCoord)
        {
            addFormationChangeInfo(pet.UID, newPetCoord);
            addFormationChangeInfo(GameWorld.Instance.CurrentCharacter.UID, newCharCoord);
        }

        /// <summary>
        /// Only the latest coordinate per UID is kept, so repeated moves collapse into one entry.
        /// </summary>
        protected void addFormationChangeInfo(string uid, int newCoord)
        {
            // Example: a pet added at 2 and then moved to 4 is stored as 4; if it is then removed,
            // the entry becomes -1.
            if (!formationChangeInfo.ContainsKey(uid))
            {
                formationChangeInfo.Add(uid, newCoord);
            }
            else
            {
                formationChangeInfo[uid] = newCoord;
            }
        }

        /// <summary>
        /// The change set is cleared after sending, so a second confirm sends nothing.
        /// </summary>
        protected void confirmFormation()
        {
            // Sends first, then clears, so the send sees the recorded changes.
            confirmFormationChange();
            resetFormationChangeInfo();            
        }

        /// <summary>
        /// Clears the recorded changes only; the displayer's on-stage formation is not reverted
        /// here.
        /// </summary>
        protected void cancelFormation()
        {
            resetFormationChangeInfo();
        }

        /// <summary>
        /// Changes matching FormationForMission are dropped first, and no operation is queued when
        /// nothing remains.
        /// </summary>
        protected virtual void confirmFormationChange()
        {
            // The current formation is read to drop changes that would leave it as it is.
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            Dictionary<string, int> currentFormation = currentCharacter.FormationForMission;
            OlympusDebug.Assert(currentFormation != null);
            confirmFormationChangeInfo(currentFormation);

            // When every change was filtered out, no operation is queued.
            if (formationChangeInfo.Count <= 0) { return; }

            // The operation takes the converted, filtered dictionary, and confirmFormation clears
            // it right after.
            OfflineOperation offlineOperation = new OperationChangeMissionFormation(formationChangeInfo);
            OperationCore.Instance.DoOfflineOperation(offlineOperation);
        }

        /// <summary>
        /// Converts to stored coordinates: 9 becomes 0, -1 stays -1, and any other value c becomes
        /// c + 1. Example: a pet moved to 2 is stored as 3. It then removes entries that would not
        /// change the current formation.
        /// </summary>
        protected void confirmFormationChangeInfo(Dictionary<string, int> currentFormation)
        {
            // With no current formation the recorded changes are left unconverted.
            if (currentFormation == null) { return; }

            List<string> uidsShouldRemove = new List<string>();
            Dictionary<string, int> formationInfoToApply = new Dictionary<string, int>();
            foreach (string uid in formationChangeInfo.Keys)
            {
                // Example: {a: 9, b: 2, c: -1} becomes {a: 0, b: 3, c: -1}.
                int coord = formationChangeInfo[uid];
                if (coord == 9)
                {
                    formationInfoToApply.Add(uid, 0);
                }
                else if (coord != -1)
                {
                    formationInfoToApply.Add(uid, coord + 1);
                }
                else
                {
                    formationInfoToApply.Add(uid, -1);
                }
            }
            
            // Replaces the field itself, so this method must run exactly once per confirm; running
            // it twice would shift the coordinates again.
            formationChangeInfo = formationInfoToApply;
            
            foreach (string uid in formationChangeInfo.Keys)
            {
                // Example: if the current formation holds b at 3, b's converted 3 is no change and
                // is dropped; c at -1 is dropped only if c is absent from it.
                if (formationChangeInfo[uid] == -1)
                {
                    // Removing a UID that is not in the current formation is no change.
                    if (!currentFormation.ContainsKey(uid))
                    {
                        uidsShouldRemove.Add(uid);
                    }
                }
                else
                {
                    if (currentFormation.ContainsKey(uid) && currentFormation[uid] == formationChangeInfo[uid])
                    {
                        uidsShouldRemove.Add(uid);
                    }
                }
            }

            // Removal happens after the loop because a Dictionary cannot be changed while its Keys
            // are being enumerated.
            foreach (string uid in uidsShouldRemove)
            {
                formationChangeInfo.Remove(uid);
            }
            
        }

        /// <summary>
        /// Clears in place, so the dictionary object stays the same until the next
        /// confirmFormationChangeInfo.
        /// </summary>
        protected void resetFormationChangeInfo()
        {
            formationChangeInfo.Clear();
        }
        
        /// <summary>
        /// Unlisted attribute types give an empty string. MagicAttack uses the same increment
        /// formula as Attack.
        /// </summary>
        protected string getAttrAddition(AttributeType attrType, int lv)
        {
            string attrAddition = string.Empty;
            // Each case pairs a fixed label with the Formulas increment for level lv.
            switch (attrType)
            {
                case AttributeType.Attack:                    
                    attrAddition = string.Format("物攻 +{0}", Formulas.CalcAuraAttackIncrement(lv));
                    break;
                case AttributeType.Block:
                    attrAddition = string.Format("格挡 +{0}", Formulas.CalcAuraBlockIncrement(lv));
                    break;
                case AttributeType.CriticalHit:
                    attrAddition = string.Format("暴击 +{0}", Formulas.CalcAuraCriticalHitIncrement(lv));
                    break;
                case AttributeType.Defence:
                    attrAddition = string.Format("物防 +{0}", Formulas.CalcAuraDefenseIncrement(lv));
                    break;
                case AttributeType.Dodge:
                    attrAddition = string.Format("闪避 +{0}", Formulas.CalcAuraDodgeIncrement(lv));
                    break;
                case AttributeType.HitBack:
                    attrAddition = string.Format("反击 +{0}", Formulas.CalcAuraHitBackIncrement(lv));
                    break;
                case AttributeType.Hp:
                    attrAddition = string.Format("生命 +{0}", Formulas.CalcAuraHealthIncrement(lv));
                    break;
                case AttributeType.MagicDefence:
                    attrAddition = string.Format("魔防 +{0}", Formulas.CalcAuraMagicDefIncrement(lv));
                    break;
                case AttributeType.MagicAttack:
                    attrAddition = string.Format("魔攻 +{0}", Formulas.CalcAuraAttackIncrement(lv));
                    break;
            }

            return attrAddition;
        }

        /// <summary>
        /// Example: with the character in the formation at 1000, pets at 500 and 300 and a goddess
        /// at 200, the total is 2000. Without the character it is 1000.
        /// </summary>
        protected int getTotalForce()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            
            int force = formationDisplayer.IsCharacterInFormation ? currentCharacter.Force : 0;
            
            foreach (Pet pet in formationDisplayer.PetsInFormation)
            {
                force += pet.Force;
            }

            if (formationDisplayer.GoddessInFormation != null)
            {
                force += formationDisplayer.GoddessInFormation.GoddessForce;
            }
            
            return force;
        }
        
        /// <summary>
        /// Order matters: handlers are subscribed before formationDisplayer.Init and
        /// DisplayFormation so events raised there are caught, and the grids are built afterwards
        /// so the in-formation checks see the displayed formation.
        /// </summary>
        private void init()
        {
            // Without a current character nothing is set up; Dispose returns early in the same
            // case.
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            if (currentCharacter == null) { return; }

            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            
            // The displayer must exist before the handlers below subscribe to it.
            ensureFormationDisplayer(currentStage);
            
            formationDisplayer.OnAddFormationPet += handleOnAddFormationPet;
            formationDisplayer.OnAddFormationGoddess += handleOnAddFormationGoddess;
            formationDisplayer.OnAddFormationCharacter += handleOnAddFormationCharacter;
            formationDisplayer.OnRemoveFormationPet += handleOnRemoveFormationPet;
            formationDisplayer.OnRemoveFormationGoddess += handleOnRemoveFormationGoddess;            
            formationDisplayer.OnRemoveFormationCharacter += handleOnRemoveFormationCharacter;
            formationDisplayer.OnChangePetCoord += handleOnChangePetCoord;            
            formationDisplayer.OnChangeCharacterCoord += handleOnChangeCharacterCoord;
            formationDisplayer.OnSwapPetCoords += handleOnSwapPetCoords;
            formationDisplayer.OnSwapCharacterCoord += handleOnSwapCharacterCoord;

            // Pets are copied with Clone, so changes to the character's array do not reorder the
            // grid's index mapping.
            sortedPets = GameWorld.Instance.CurrentCharacter.Pets.Clone() as Pet[];
            // ToArray also takes a separate snapshot, so the goddess grid mapping stays fixed
            // until the next init.
            sortedGoddesses = GameWorld.Instance.CurrentCharacter.Goddesses.ToArray();

            // Formation data is handed over before the displayer's Init and DisplayFormation,
            // which need it.
            setFormationInfo();
            formationDisplayer.Init();            
            formationDisplayer.DisplayFormation();
 
            // Both lists are activated so ResetPosition can run on each before the grids are
            // built.
            goPetGrid.transform.parent.gameObject.SetActive(true);
            goGoddessGrid.transform.parent.gameObject.SetActive(true);
            goPetGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            goGoddessGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            
            // Activated here; redraw then decides whether its inner labels show.
            goGoddessSkillAttacker.SetActive(true);

            // Built after DisplayFormation so darkening and status labels reflect the formation
            // just shown.
            initPetGrid();
            initGoddessGrid();

            // Ends on the pet list; initArrowDelayed shows only the current list once it has
            // measured both.
            showPetList(true);
            showGoddessList(false);
            currentFormationType = FormationOperateType.Pet;
            // Runs on the next frame, after the synchronous setup below.
            StartCoroutine(initArrowDelayed());
            // First draw of the counts, force, speed and aura widget.
            redraw();
            // Hidden until the delayed coroutine measures the scroll extents and sets the arrows
            // correctly.
            goLeftArrow.SetActive(false);
            goRightArrow.SetActive(false);
        }
    }
}
