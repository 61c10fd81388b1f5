/*
 * Builds a copy of the attacker formation layout, fills its cells with the character, pet and
 * goddess models, and keeps the formation state in step with what the player does to them. After
 * SetFormationInfo and Init, DisplayFormation waits for the cell effect to load, then builds the
 * cells and places every member. From then on, click-to-add, drag from a portrait and drag between
 * cells all change the same petsInFormation, petCoords, characterCoord and goddessInFormation
 * state. Models load asynchronously, so state and events change at once, while each model is
 * placed only when its load completes. model2Resources is how removals and Dispose release models.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The attacker formation grid on the stage scene: one cell per child of the attacker root
    /// (a child whose name contains "Goddess" is the goddess cell), the models of the character,
    /// pets and goddess placed in them, and the drag and drop that changes the formation. The
    /// formation starts from the "Before" setup (by default the mission formation); every change
    /// is reported through the events with 0-based cell coordinates.
    /// </summary>
    public class FormationDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Coordinates passed to these events are 0-based cell indices. OnSwapPetCoords gives each
        /// pet with its new cell, and OnSwapCharacterCoord gives the pet, the pet's new cell and
        /// the character's new cell. Each event is raised only after the fields here already hold
        /// the new state, and only if it has a subscriber.
        /// </summary>
        public event Action<Pet, int> OnAddFormationPet;
        public event Action<Goddess> OnAddFormationGoddess;
        public event Action<int> OnAddFormationCharacter;
        public event Action<Pet> OnRemoveFormationPet;
        public event Action<Goddess> OnRemoveFormationGoddess;
        public event Action OnRemoveFormationCharacter;
        public event Action<Pet, int> OnChangePetCoord;
        public event Action<int> OnChangeCharacterCoord;
        public event Action<Pet, int, Pet, int> OnSwapPetCoords;
        public event Action<Pet, int, int> OnSwapCharacterCoord;

        /// <summary>
        /// Name of the effect asset copied onto every anchor to form a cell; it is loaded once in
        /// Init and kept until Dispose.
        /// </summary>
        private const string formationCellEffectName = "Effect_Other_015_01";
        /// <summary>
        /// Clip that loadModel registers on every model and plays as soon as that model is ready.
        /// </summary>
        private const string idleAniAlias = "Combat_Idle";
        // A dropped model joins the nearest cell within this distance on the ground plane.
        private const float cellPickRadius = 1.0f;

        /// <summary>
        /// The shown copy of srcAttackerFormationRoot, built by displayFormation; it is null before
        /// that and after releaseFormationResources, which is why Refresh and Hide check it.
        /// </summary>
        protected GameObject attackerFormationRoot;
        protected EffectResource formationCellResource;

        /// <summary>
        /// Template set by SetFormationInfo; it is only copied here, never shown itself.
        /// </summary>
        private GameObject srcAttackerFormationRoot;
        /// <summary>
        /// Pets the player owns, scanned by CanActivateAnyHero; SetFormationInfo turns a null array
        /// into an empty one, so that scan needs no null check.
        /// </summary>
        private Pet[] petList;
        /// <summary>
        /// UIDs that may not join; a null list means nothing is blocked, as isUnuseable checks.
        /// </summary>
        private List<string> unuseableUIDs;

        /// <summary>
        /// Non-goddess cells in anchor order; a cell's index in this list is its Coord and the
        /// coordinate used everywhere else in this class.
        /// </summary>
        private List<GameObject> attackerFormationCells;
        private GameObject attackerGoddessFormationCell;

        /// <summary>
        /// petsInFormation and petCoords always change together: every pet in the list has an entry
        /// in petCoords that maps it to its 0-based cell.
        /// </summary>
        private List<Pet> petsInFormation;
        private Dictionary<Pet, int> petCoords;
        /// <summary>
        /// characterCoord is -1 whenever characterInFormation is false.
        /// </summary>
        private bool characterInFormation;
        private int characterCoord;
        private Goddess goddessInFormation;

        /// <summary>
        /// Filled when a model finishes loading (see loadModel); releaseModel finds a model's
        /// resource here, so a model that is not in the map is not released through it.
        /// </summary>
        private Dictionary<GameObject, CharacterResource> model2Resources;
        /// <summary>
        /// pet2Models and characterModel record only models already placed, so removing a hero
        /// whose model is still loading finds nothing to take off the grid.
        /// </summary>
        private Dictionary<Pet, GameObject> pet2Models;
        private GameObject characterModel;
        private GameObject goddessModel;

        // A new hero dragged up from a portrait (its model may still be loading).
        private CharacterResource draggedResource;
        /// <summary>
        /// Set only for a pet drag; TryManualAddFormationCharacter relies on it being null to tell
        /// a character drag from a pet drag.
        /// </summary>
        private Pet draggedPet;
        // A placed hero dragged from its cell.
        private FormationCellContainer draggedFromCell;

        /// <summary>
        /// The model following the touch: either a portrait drag's freshly loaded model or a placed
        /// model picked up from a cell. It is null while nothing is dragged or while the dragged
        /// model is still loading.
        /// </summary>
        public GameObject CurrentDraggedHeroGo { get; private set; }

        public bool IsCharacterInFormation { get { return characterInFormation; } }

        public IEnumerable<Pet> PetsInFormation { get { return petsInFormation; } }

        public Goddess GoddessInFormation { get { return goddessInFormation; } }

        /// <summary>
        /// Offset added to the grid root's position after the grid is built; it is zero here, so
        /// the grid sits where the template does unless a subclass overrides it.
        /// </summary>
        protected virtual Vector3 formationCenter { get { return Vector3.zero; } }

        protected void Awake()
        {
            attackerFormationCells = new List<GameObject>();
            petsInFormation = new List<Pet>();
            petCoords = new Dictionary<Pet, int>();
            model2Resources = new Dictionary<GameObject, CharacterResource>();
            pet2Models = new Dictionary<Pet, GameObject>();
            // characterCoord starts at -1, the value used throughout for no cell.
            characterCoord = -1;
        }

        public void SetFormationInfo(GameObject attackerFormationRoot, Pet[] petList, List<string> unuseableUIDs, Goddess[] goddessList)
        {
            // Must run before Init and DisplayFormation: displayFormation copies this template
            // root, and CanActivateAnyHero scans petList.
            this.srcAttackerFormationRoot = attackerFormationRoot;
            this.petList = petList ?? new Pet[0];
            this.unuseableUIDs = unuseableUIDs;
        }

        /// <summary>
        /// Takes the formation from the "Before" setup and starts loading the cell effect.
        /// </summary>
        public void Init()
        {
            // Rereads the starting formation through the virtual Before members, so a subclass
            // decides which saved formation is used; only state is set here and no model is
            // loaded.
            Character character = GameWorld.Instance.CurrentCharacter;
            petsInFormation.Clear();
            petCoords.Clear();
            Pet[] before = GetActivePetsBefore();
            if (before != null)
            {
                petsInFormation.AddRange(before);
            }
            foreach (Pet pet in petsInFormation)
            {
                // Each pet's cell comes from getPetFormationCoord, which by default turns the
                // 1-based saved index into a 0-based coord.
                petCoords[pet] = getPetFormationCoord(pet);
            }
            characterInFormation = IsCharacterInFormationBefore();
            characterCoord = characterInFormation ? getCharacterFormationCoord() : -1;
            goddessInFormation = GetActiveGoddessBefore();
            OlympusDebug.Log("Formation", "{0} pets, character {1}, goddess {2} in formation of {3}",
                petsInFormation.Count, characterInFormation, goddessInFormation != null, character.UID);

            // The cell effect is created once and reused by later Init calls until Dispose
            // releases it.
            if (formationCellResource == null)
            {
                formationCellResource = new EffectResource(formationCellEffectName);
            }
        }

        public void DisplayFormation()
        {
            // Init must have run first, since it creates formationCellResource; the grid itself is
            // built by displayFormation only once the effect has loaded.
            formationCellResource.OnComplete += displayFormation;
        }

        public virtual void Refresh()
        {
            if (attackerFormationRoot != null)
            {
                attackerFormationRoot.SetActive(true);
            }
        }

        public virtual void Hide()
        {
            if (attackerFormationRoot != null)
            {
                attackerFormationRoot.SetActive(false);
            }
        }

        public virtual void Dispose()
        {
            releaseFormationResources();
            if (formationCellResource != null)
            {
                formationCellResource.Release();
                formationCellResource = null;
            }
        }

        #region Framework
        /// <summary>
        /// False by default: the character cannot be pushed out by a dropped hero or dragged off
        /// the grid, and a drop on the character's cell is refused.
        /// </summary>
        public virtual bool AllowCharacterOutOfFormation()
        {
            return false;
        }

        public virtual Pet[] GetActivePetsBefore()
        {
            return GameWorld.Instance.CurrentCharacter.GetFormationPets(FormationType.Mission);
        }

        public virtual Goddess GetActiveGoddessBefore()
        {
            return GameWorld.Instance.CurrentCharacter.GetFormationGoddess(FormationType.Mission);
        }

        public virtual bool IsCharacterInFormationBefore()
        {
            return GameWorld.Instance.CurrentCharacter.IsCharacterInFormation(FormationType.Mission);
        }

        /// <summary>
        /// Example: a saved index of 3 gives cell 2, the third non-goddess cell.
        /// </summary>
        protected virtual int getPetFormationCoord(Pet pet)
        {
            return GameWorld.Instance.CurrentCharacter.GetFormationIndex(FormationType.Mission, pet.UID) - 1;
        }

        protected virtual int getCharacterFormationCoord()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            return character.GetFormationIndex(FormationType.Mission, character.UID) - 1;
        }

        protected virtual void removeFormationGoddessByClick(FormationCellContainer container, GameObject goHero, Action<GameObject> todo)
        {
            container.RemoveHero(null, todo);
        }
        #endregion

        #region Queries
        public bool IsPetInFormation(Pet pet)
        {
            return petsInFormation.Contains(pet);
        }

        public bool IsGoddessInFormation(Goddess goddess)
        {
            return goddess != null && goddessInFormation == goddess;
        }

        public bool IsPetUnuseable(Pet pet)
        {
            return isUnuseable(pet.UID);
        }

        public bool IsCharacterUnuseable()
        {
            return isUnuseable(GameWorld.Instance.CurrentCharacter.UID);
        }

        public bool IsGoddessUnuseable(Goddess goddess)
        {
            return isUnuseable(goddess.UID);
        }

        /// <summary>
        /// Heroes are the character and the pets; the goddess has her own cell and is not counted.
        /// </summary>
        public int GetFormationMembersCount()
        {
            // Example: three pets plus the character count as 4, which hasRoomForHero compares
            // with MaxCombatHeroNumber.
            return petsInFormation.Count + (characterInFormation ? 1 : 0);
        }

        /// <summary>
        /// A pet can join by click only if it is not already placed, not blocked, and the hero
        /// count is below the maximum. This does not check for a free cell; the callers do that.
        /// </summary>
        public bool CanActivatePet(Pet pet)
        {
            return !IsPetInFormation(pet) && !IsPetUnuseable(pet) && hasRoomForHero();
        }

        public bool CanActivateCharacter()
        {
            return !characterInFormation && !IsCharacterUnuseable() && hasRoomForHero();
        }

        /// <summary>
        /// Needs SetFormationInfo to have set petList; the character is checked first, then the
        /// pets in list order, stopping at the first that can join.
        /// </summary>
        public bool CanActivateAnyHero()
        {
            if (CanActivateCharacter())
            {
                return true;
            }
            foreach (Pet pet in petList)
            {
                if (CanActivatePet(pet))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Add by click
        public void TryAutoAddFormationPet(Pet pet)
        {
            // firstFreeCoord is -1 when every cell is taken or when the grid has not been built
            // yet, because the cell list stays empty until displayFormation runs.
            int coord = firstFreeCoord();
            if (!CanActivatePet(pet) || coord < 0)
            {
                return;
            }
            // The formation state and OnAddFormationPet change at once; the model is placed in its
            // cell only when the load started by loadPetModel completes.
            addPet(pet, coord, loadPetModel(pet));
        }

        public void TryAutoAddFormationCharacter()
        {
            int coord = firstFreeCoord();
            if (!CanActivateCharacter() || coord < 0)
            {
                return;
            }
            addCharacter(coord, loadCharacterModel());
        }

        /// <summary>
        /// A goddess already in the cell is replaced.
        /// </summary>
        public void TryAutoAddFormationGoddess(Goddess goddess)
        {
            if (goddess == null || IsGoddessInFormation(goddess) || IsGoddessUnuseable(goddess))
            {
                return;
            }
            // Unlike pets, a new goddess never fails for lack of room: the current one is removed
            // first, raising OnRemoveFormationGoddess before OnAddFormationGoddess.
            if (goddessInFormation != null)
            {
                removeGoddess();
            }
            goddessInFormation = goddess;
            CharacterResource resource = loadModel(new CharacterResource(goddess.Surface));
            resource.OnComplete += () =>
            {
                goddessModel = resource.Resource;
                placeModelToFormation(goddessModel, attackerGoddessFormationCell, goddessModel.transform.localScale);
            };
            if (OnAddFormationGoddess != null)
            {
                OnAddFormationGoddess(goddess);
            }
        }
        #endregion

        #region Drag from portrait
        /// <summary>
        /// A press on a portrait starts by dropping any drag still in progress, including a model
        /// that is still loading.
        /// </summary>
        public void StartPressHero()
        {
            cancelDrag();
        }

        public void StartDragPet(Pet pet)
        {
            cancelDrag();
            draggedPet = pet;
            // The model loads off the grid, and onDraggedModelLoaded attaches it once it is ready;
            // until then CurrentDraggedHeroGo stays null and a drop is refused.
            draggedResource = loadPetModel(pet);
            draggedResource.OnComplete += onDraggedModelLoaded;
        }

        public void StartDragCharacter()
        {
            cancelDrag();
            draggedResource = loadCharacterModel();
            draggedResource.OnComplete += onDraggedModelLoaded;
        }

        /// <summary>
        /// Moves the dragged model with the touch's last movement, keeping its depth from the
        /// camera.
        /// </summary>
        public void UpdateDraggedModelPos()
        {
            if (CurrentDraggedHeroGo == null || UICamera.currentTouch == null)
            {
                return;
            }
            Camera camera = Camera.main;
            Vector2 delta = UICamera.currentTouch.delta;
            Vector3 viewport = camera.WorldToViewportPoint(CurrentDraggedHeroGo.transform.position);
            // The touch delta is in pixels, so it is divided by the screen size to move in
            // viewport units: 96 pixels on a 1920-wide screen moves 0.05. Viewport z, the distance
            // from the camera, is left unchanged.
            viewport.x += delta.x / Screen.width;
            viewport.y += delta.y / Screen.height;
            CurrentDraggedHeroGo.transform.position = camera.ViewportToWorldPoint(viewport);
        }

        /// <summary>
        /// Ends any drag without a drop and releases a model loaded for a portrait drag.
        /// </summary>
        public void StopDragHero()
        {
            cancelDrag();
        }

        public void TryManualAddFormationPet(Pet pet)
        {
            int coord = dropCoord();
            // The conditions run left to right, and canTakeCell runs last because it has a side
            // effect: on an occupied cell it removes the pet or character there before returning
            // true. The draggedPet check makes sure the drop belongs to the pet whose drag was
            // started.
            if (draggedResource == null || draggedPet != pet || coord < 0 || !canTakeCell(coord, !IsPetInFormation(pet) && !IsPetUnuseable(pet)))
            {
                cancelDrag();
                return;
            }
            // The fields are cleared before addPet so that a later cancelDrag does not release a
            // model that now belongs to the formation.
            CharacterResource resource = draggedResource;
            draggedResource = null;
            CurrentDraggedHeroGo = null;
            draggedPet = null;
            addPet(pet, coord, resource);
        }

        public void TryManualAddFormationCharacter()
        {
            int coord = dropCoord();
            // draggedPet must be null here, so a pet drag cannot be dropped as the character.
            if (draggedResource == null || draggedPet != null || coord < 0 || !canTakeCell(coord, !characterInFormation && !IsCharacterUnuseable()))
            {
                cancelDrag();
                return;
            }
            CharacterResource resource = draggedResource;
            draggedResource = null;
            CurrentDraggedHeroGo = null;
            addCharacter(coord, resource);
        }
        #endregion

        #region Protected helpers
        protected virtual void displayFormation()
        {
            // Runs once the cell effect has loaded. The grid is built before any model load
            // starts, so the cells exist when each placement callback runs.
            initFormationCells(srcAttackerFormationRoot, formationCellResource.Resource, ref attackerFormationRoot,
                attackerFormationCells, ref attackerGoddessFormationCell, registerDragEventsForAttackerFormationCell, false);
            attackerFormationRoot.transform.position += formationCenter;

            foreach (Pet pet in petsInFormation)
            {
                // The per-iteration copy is what the lambda captures. The cell is read from
                // petCoords when the load completes, not when it starts.
                Pet placed = pet;
                CharacterResource resource = loadPetModel(pet);
                resource.OnComplete += () => placeHeroModel(resource.Resource, petCoords[placed], placed);
            }
            if (characterInFormation)
            {
                CharacterResource resource = loadCharacterModel();
                resource.OnComplete += () => placeHeroModel(resource.Resource, characterCoord, null);
            }
            if (goddessInFormation != null)
            {
                CharacterResource resource = loadModel(new CharacterResource(goddessInFormation.Surface));
                resource.OnComplete += () =>
                {
                    goddessModel = resource.Resource;
                    placeModelToFormation(goddessModel, attackerGoddessFormationCell, goddessModel.transform.localScale);
                };
            }
        }

        protected virtual void releaseFormationResources()
        {
            cancelDrag();
            // Iterates a copy of the values, so the dictionary itself is not enumerated while each
            // Release runs; the map is cleared afterwards.
            foreach (CharacterResource resource in new List<CharacterResource>(model2Resources.Values))
            {
                resource.Release();
            }
            model2Resources.Clear();
            pet2Models.Clear();
            characterModel = null;
            goddessModel = null;
            if (attackerFormationRoot != null)
            {
                // Destroying the root also destroys the cell copies under it, so only the lists
                // need clearing.
                UnityEngine.Object.Destroy(attackerFormationRoot);
                attackerFormationRoot = null;
            }
            attackerFormationCells.Clear();
            attackerGoddessFormationCell = null;
        }

        /// <summary>
        /// Builds the shown copy of <paramref name="src"/> under this object and puts one cell
        /// (a copy of <paramref name="cellResource"/> holding a FormationCellContainer) on each of
        /// its children, in child order; the child named "...Goddess..." gets the goddess cell.
        /// Defender cells are turned round so that their models face the attackers.
        /// </summary>
        protected void initFormationCells(GameObject src, GameObject cellResource, ref GameObject root, List<GameObject> cells,
            ref GameObject goddessCell, Action<GameObject> registerDragEvents, bool isDefender)
        {
            // The copy keeps the template's name and world pose but is parented to this object.
            root = UnityEngine.Object.Instantiate(src) as GameObject;
            root.name = src.name;
            root.transform.parent = transform;
            root.transform.position = src.transform.position;
            root.transform.rotation = src.transform.rotation;
            root.SetActive(true);

            cells.Clear();
            // Example: anchors A, Goddess and B give A Coord 0 and B Coord 1, while the goddess
            // cell gets no place in cells, so coordinates skip the goddess anchor.
            for (int i = 0; i < root.transform.childCount; i++)
            {
                Transform anchor = root.transform.GetChild(i);
                GameObject cell = UnityEngine.Object.Instantiate(cellResource) as GameObject;
                cell.SetParent(anchor);
                cell.transform.SetTransformToIdentity();
                if (isDefender)
                {
                    cell.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
                FormationCellContainer container = cell.AddComponent<FormationCellContainer>();
                container.GoDragEffect = cell;
                if (anchor.name.Contains("Goddess"))
                {
                    goddessCell = cell;
                }
                else
                {
                    container.Coord = cells.Count;
                    cells.Add(cell);
                }
                // Drag events are registered on the goddess cell too, so clicks on it reach
                // clickAttackerFormationCell; pressAttackerFormationCell ignores that cell.
                if (registerDragEvents != null)
                {
                    registerDragEvents(cell);
                }
                cell.SetActive(true);
            }
        }

        protected void placeModelToFormation(GameObject model, GameObject cell, Vector3 scale)
        {
            if (model == null || cell == null)
            {
                return;
            }
            FormationCellContainer container = cell.GetComponent<FormationCellContainer>();
            OlympusDebug.Assert(container != null);
            model.transform.localScale = scale;
            model.SetActive(true);
            // An occupied cell has its model replaced, with releaseModel passed to ReplaceHero; an
            // empty cell simply takes the model.
            if (container.HasHero())
            {
                container.ReplaceHero(model, releaseModel);
            }
            else
            {
                container.AddHero(model);
            }
        }

        protected void placeModelToFormation(GameObject model, int index, List<GameObject> cells, Vector3 scale)
        {
            // An out-of-range index, such as -1 from a saved index of 0, is logged and the model
            // is left unplaced.
            if (index < 0 || index >= cells.Count)
            {
                OlympusDebug.LogWarning("Formation", "No cell {0} for model {1}", index, model.name);
                return;
            }
            placeModelToFormation(model, cells[index], scale);
        }
        #endregion

        #region Internal
        private bool isUnuseable(string uid)
        {
            return unuseableUIDs != null && unuseableUIDs.Contains(uid);
        }

        private bool hasRoomForHero()
        {
            return GetFormationMembersCount() < GameWorld.Instance.CurrentCharacter.MaxCombatHeroNumber;
        }

        private bool isCoordTaken(int coord)
        {
            // A cell is taken by the character at characterCoord or by any pet mapped to it; the
            // goddess cell is never counted.
            return (characterInFormation && characterCoord == coord) || petCoords.ContainsValue(coord);
        }

        private int firstFreeCoord()
        {
            // Scans in Coord order, so the lowest free cell is chosen: with cells 0 and 2 taken,
            // it returns 1.
            for (int i = 0; i < attackerFormationCells.Count; i++)
            {
                if (!isCoordTaken(i))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A new hero that may join takes a free cell while there is room for one more, or pushes
        /// out the pet or (where allowed) the character in a taken cell, which keeps the number of
        /// heroes.
        /// </summary>
        private bool canTakeCell(int coord, bool mayJoin)
        {
            if (!mayJoin)
            {
                return false;
            }
            // Example with MaxCombatHeroNumber 5 and five heroes placed: a drop on a free cell
            // fails. A drop on a pet's cell removes that pet (count 4), and the caller then adds
            // the new hero (count 5).
            if (!isCoordTaken(coord))
            {
                return hasRoomForHero();
            }
            // The character is pushed out only where AllowCharacterOutOfFormation allows it;
            // otherwise the drop is refused and nothing is removed.
            if (characterInFormation && characterCoord == coord)
            {
                if (!AllowCharacterOutOfFormation())
                {
                    return false;
                }
                removeCharacter();
                return true;
            }
            removePet(petAt(coord));
            return true;
        }

        /// <summary>
        /// Returns null for an empty cell or for the character's cell.
        /// </summary>
        private Pet petAt(int coord)
        {
            foreach (KeyValuePair<Pet, int> pair in petCoords)
            {
                if (pair.Value == coord)
                {
                    return pair.Key;
                }
            }
            return null;
        }

        private int dropCoord()
        {
            return CurrentDraggedHeroGo == null ? -1 : nearestCoord(CurrentDraggedHeroGo.transform.position);
        }

        /// <summary>
        /// Compares distances on the ground plane only, ignoring height. best starts at
        /// cellPickRadius and only shrinks, so a cell 1.2 away is never picked; with cells at 0.7
        /// and 0.4, the 0.4 cell wins. On equal distances the later cell wins because of the &lt;=
        /// test.
        /// </summary>
        private int nearestCoord(Vector3 position)
        {
            int nearest = -1;
            float best = cellPickRadius;
            for (int i = 0; i < attackerFormationCells.Count; i++)
            {
                Vector3 offset = attackerFormationCells[i].transform.position - position;
                offset.y = 0;
                if (offset.magnitude <= best)
                {
                    best = offset.magnitude;
                    nearest = i;
                }
            }
            return nearest;
        }

        private CharacterResource loadModel(CharacterResource resource)
        {
            // Every completed model is recorded in model2Resources here, which is how releaseModel
            // later finds its resource.
            resource.AddAnimationClip(idleAniAlias, false);
            resource.OnComplete += () =>
            {
                model2Resources[resource.Resource] = resource;
                resource.Resource.animation.Play(idleAniAlias);
            };
            return resource;
        }

        private CharacterResource loadPetModel(Pet pet)
        {
            // Pets load the model that MonsterCore gives for their ID; the character and goddess
            // load their Surface.
            return loadModel(new CharacterResource(MonsterCore.Instance.GetMonsterModelByID(pet.ID), null, false));
        }

        private CharacterResource loadCharacterModel()
        {
            return loadModel(new CharacterResource(GameWorld.Instance.CurrentCharacter.Surface));
        }

        private void releaseModel(GameObject model)
        {
            // Models missing from the map, such as ones still loading, are ignored. The entry is
            // removed before Release, so the map never holds a released resource.
            if (model != null && model2Resources.ContainsKey(model))
            {
                CharacterResource resource = model2Resources[model];
                model2Resources.Remove(model);
                resource.Release();
            }
        }

        /// <summary>
        /// A null pet means the model is the character's.
        /// </summary>
        private void placeHeroModel(GameObject model, int coord, Pet pet)
        {
            if (pet != null)
            {
                pet2Models[pet] = model;
            }
            else
            {
                characterModel = model;
            }
            placeModelToFormation(model, coord, attackerFormationCells, model.transform.localScale);
        }

        private void addPet(Pet pet, int coord, CharacterResource resource)
        {
            // No check is made here: the caller must already have confirmed that the pet may join
            // and that the cell is free or was cleared by canTakeCell.
            petsInFormation.Add(pet);
            petCoords[pet] = coord;
            resource.OnComplete += () => placeHeroModel(resource.Resource, coord, pet);
            if (OnAddFormationPet != null)
            {
                OnAddFormationPet(pet, coord);
            }
        }

        private void addCharacter(int coord, CharacterResource resource)
        {
            characterInFormation = true;
            characterCoord = coord;
            resource.OnComplete += () => placeHeroModel(resource.Resource, coord, null);
            if (OnAddFormationCharacter != null)
            {
                OnAddFormationCharacter(coord);
            }
        }

        private void removePet(Pet pet)
        {
            // State is cleared first, then the placed model if there is one, and
            // OnRemoveFormationPet fires last.
            petsInFormation.Remove(pet);
            petCoords.Remove(pet);
            GameObject model;
            if (pet2Models.TryGetValue(pet, out model))
            {
                pet2Models.Remove(pet);
                removeModelFromCell(model);
            }
            if (OnRemoveFormationPet != null)
            {
                OnRemoveFormationPet(pet);
            }
        }

        private void removeCharacter()
        {
            characterInFormation = false;
            characterCoord = -1;
            removeModelFromCell(characterModel);
            characterModel = null;
            if (OnRemoveFormationCharacter != null)
            {
                OnRemoveFormationCharacter();
            }
        }

        private void removeGoddess()
        {
            // The goddess is kept in a local so the event can still pass her after the field is
            // cleared.
            Goddess goddess = goddessInFormation;
            goddessInFormation = null;
            FormationCellContainer container = attackerGoddessFormationCell == null ? null : attackerGoddessFormationCell.GetComponent<FormationCellContainer>();
            if (container != null && container.HasHero())
            {
                removeFormationGoddessByClick(container, container.currentHero, releaseModel);
            }
            else
            {
                releaseModel(goddessModel);
            }
            goddessModel = null;
            if (OnRemoveFormationGoddess != null)
            {
                OnRemoveFormationGoddess(goddess);
            }
        }

        private void removeModelFromCell(GameObject model)
        {
            if (model == null)
            {
                return;
            }
            // The model is taken out through its cell only while it is that cell's current hero;
            // otherwise its resource is released directly.
            FormationCellContainer container = model.transform.parent == null ? null : model.transform.parent.GetComponent<FormationCellContainer>();
            if (container != null && container.currentHero == model)
            {
                container.RemoveHero(null, releaseModel);
            }
            else
            {
                releaseModel(model);
            }
        }

        private void onDraggedModelLoaded()
        {
            // Returns when the drag was cancelled before the load finished.
            if (draggedResource == null || draggedResource.Resource == null)
            {
                return;
            }
            // The model appears at the grid's centre and follows the touch from there.
            CurrentDraggedHeroGo = draggedResource.Resource;
            // Parented to the grid root when the root exists, so a local position of zero is the
            // grid's centre; otherwise the model goes under this object.
            CurrentDraggedHeroGo.transform.parent = attackerFormationRoot == null ? transform : attackerFormationRoot.transform;
            CurrentDraggedHeroGo.transform.localPosition = Vector3.zero;
            CurrentDraggedHeroGo.SetActive(true);
        }

        private void cancelDrag()
        {
            // Releases the loaded model through model2Resources and then the resource itself, so
            // an unfinished load is released too. Clearing draggedFromCell also abandons a drag
            // that started from a cell.
            if (draggedResource != null)
            {
                if (draggedResource.Resource != null)
                {
                    releaseModel(draggedResource.Resource);
                }
                draggedResource.Release();
            }
            draggedResource = null;
            draggedPet = null;
            CurrentDraggedHeroGo = null;
            draggedFromCell = null;
        }

        private void registerDragEventsForAttackerFormationCell(GameObject cell)
        {
            DragObject dragObject = cell.AddComponent<DragObject>();
            dragObject.OnPressed += pressAttackerFormationCell;
            // Every drag on a cell moves CurrentDraggedHeroGo, which is the model picked up from
            // that cell.
            dragObject.OnDragged += (delta, go) => UpdateDraggedModelPos();
            dragObject.OnClicked += clickAttackerFormationCell;
        }

        private void clickAttackerFormationCell(GameObject cell)
        {
            // A click on the goddess cell removes the goddess; clicks on hero cells do nothing
            // here.
            if (cell == attackerGoddessFormationCell && goddessInFormation != null)
            {
                removeGoddess();
            }
        }

        /// <summary>
        /// Pressing a placed hero picks it up; releasing it moves it to the cell it is over, swaps
        /// it with the hero there, or takes it out of the formation when it is over no cell (the
        /// character only where AllowCharacterOutOfFormation).
        /// </summary>
        private void pressAttackerFormationCell(bool isPressed, GameObject cell)
        {
            FormationCellContainer container = cell.GetComponent<FormationCellContainer>();
            if (cell == attackerGoddessFormationCell || container == null)
            {
                return;
            }
            if (isPressed)
            {
                // A cell's hero is picked up only when no portrait drag holds draggedResource, so
                // the two kinds of drag never share CurrentDraggedHeroGo.
                if (draggedResource == null && container.HasHero())
                {
                    draggedFromCell = container;
                    CurrentDraggedHeroGo = container.currentHero;
                }
                return;
            }
            // Only the release on the cell that started the drag is handled.
            if (draggedFromCell != container)
            {
                return;
            }
            GameObject model = CurrentDraggedHeroGo;
            int from = container.Coord;
            int to = nearestCoord(model.transform.position);
            draggedFromCell = null;
            CurrentDraggedHeroGo = null;
            // A null pet means the dragged hero is the character, since only a hero with a cell
            // can be picked up.
            Pet pet = petAt(from);

            if (to < 0)
            {
                if (pet != null)
                {
                    removePet(pet);
                }
                else if (AllowCharacterOutOfFormation())
                {
                    removeCharacter();
                }
                else
                {
                    // The character stays when it may not leave: its model is handed back to its
                    // own cell with PlaceHero.
                    container.PlaceHero();
                }
                return;
            }
            if (to == from)
            {
                container.PlaceHero();
                return;
            }
            FormationCellContainer target = attackerFormationCells[to].GetComponent<FormationCellContainer>();
            Pet other = petAt(to);
            bool otherIsCharacter = characterInFormation && characterCoord == to;
            // Models move first: a swap when the target holds a hero; otherwise the model leaves
            // its cell, with no release callback, and joins the empty one.
            if (target.HasHero())
            {
                target.SwapHero(container);
            }
            else
            {
                container.RemoveHero(null, null);
                target.AddHero(model);
            }

            // The coordinates then follow one of four cases: pet with pet, pet with character in
            // either direction, a pet to an empty cell, or the character to an empty cell.
            if (pet != null && other != null)
            {
                petCoords[pet] = to;
                petCoords[other] = from;
                if (OnSwapPetCoords != null) { OnSwapPetCoords(pet, to, other, from); }
            }
            else if (otherIsCharacter || (pet == null && other != null))
            {
                // Example: a pet in cell 1 dropped on the character in cell 3 gives the pet cell 3
                // and the character cell 1, raising OnSwapCharacterCoord(pet, 3, 1). The character
                // in cell 3 dropped on a pet in cell 1 gives the pet cell 3 and the character cell
                // 1 as well.
                Pet swapped = pet ?? other;
                int petCoord = pet != null ? to : from;
                petCoords[swapped] = petCoord;
                characterCoord = pet != null ? from : to;
                if (OnSwapCharacterCoord != null) { OnSwapCharacterCoord(swapped, petCoord, characterCoord); }
            }
            else if (pet != null)
            {
                petCoords[pet] = to;
                if (OnChangePetCoord != null) { OnChangePetCoord(pet, to); }
            }
            else
            {
                characterCoord = to;
                if (OnChangeCharacterCoord != null) { OnChangeCharacterCoord(to); }
            }
        }
        #endregion
    }
}
