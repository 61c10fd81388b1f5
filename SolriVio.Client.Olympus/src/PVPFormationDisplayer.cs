/*
 * Formation view for PvP that adds a defender grid showing the opponent's models next to the
 * player's own attacker grid. The caller runs PrepareForDisplay (opponent UIDs) and
 * SetFormationInfo (both grid roots); displayFormation then builds the defender cells, starts
 * loading every opponent model, runs the base display and adapts both grids. Each loaded model is
 * recorded against its UID, so pressing a defender cell can report which opponent was pressed
 * through OnOpponentPressed. releaseFormationResources releases all loads, empties the map and
 * destroys the defender grid built from the source root. Subclasses change where the opponent's
 * formation and models come from through the virtual lookups.
 */
using System;
using System.Collections.Generic;
using SolriVio.Client;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class PVPFormationDisplayer : FormationDisplayer
    {
        /// <summary>
        /// Carries the pressed opponent's UID with true on press, and null with false on release.
        /// </summary>
        public event Action<string, bool> OnOpponentPressed;

        /// <summary>
        /// The only clip added to each opponent model; it is played as soon as the model is placed.
        /// </summary>
        private const string idleAniAlias = "Combat_Idle";
        
        private List<GameObject> defenderFormationCells;
        private GameObject defenderGoddessFormationCell;
        
        /// <summary>
        /// Every load started by loadOpponentModelForPos, kept so each can be released even if it
        /// has not finished.
        /// </summary>
        private List<CharacterResource> opponentResources;
        /// <summary>
        /// Loaded model instance to opponent UID; filled only when a load completes, so cells whose
        /// model is still loading have no entry.
        /// </summary>
        private Dictionary<GameObject, string> model2OpponentUID;

        /// <summary>
        /// Grid root passed in by the caller; the working defender grid is built from it, and only
        /// the working one is destroyed on release.
        /// </summary>
        private GameObject srcDefenderFormationRoot;
        private GameObject defenderFormationRoot;
        
        #region Framework

        protected void Awake()
        {
            base.Awake();

            defenderFormationCells = new List<GameObject>();
            opponentResources = new List<CharacterResource>();
            model2OpponentUID = new Dictionary<GameObject, string>();
        }

        public override void Dispose()
        {
            base.Dispose();
            
        }
        
        public override void Refresh()
        {
            base.Refresh();
            
            // Shows and hides the defender grid together with the base formation.
            if (defenderFormationRoot != null) {
                defenderFormationRoot.SetActive(true);
            }
        }

        public override void Hide()
        {
            base.Hide();
            
            if (defenderFormationRoot != null) {
                defenderFormationRoot.SetActive(false);
            }
        }

        private Func<int> opponentTooltipDelegate;
        private List<string> opponentUIDs;
        public string opponentGoddessUID;
        
        /// <summary>
        /// Must run before display: loadOpponentModels iterates `uids` without a null check.
        /// </summary>
        public void PrepareForDisplay(List<string> uids, string goddessUID) {
            opponentUIDs = uids;
            opponentGoddessUID = goddessUID;
        }

        public void SetFormationInfo(
            GameObject attackerFormationRoot, 
            GameObject defenderFormationRoot,
            Pet[] petList, 
            List<string> unuseableUIDs,
            Goddess[] goddessList)
        {
            // The four-argument base overload stores the attacker side; only the defender source
            // root is kept here.
            SetFormationInfo(attackerFormationRoot, petList, unuseableUIDs, goddessList);
            
            srcDefenderFormationRoot = defenderFormationRoot;
        }

        protected override void displayFormation()
        {
            // The defender cells must exist before any model load can complete and be placed into
            // them.
            initDefenderFormationCells(srcDefenderFormationRoot);
            displayOpponentFormation();
            // Adapters run after the base display so both grids exist; each root gets its
            // FormationCellsAdapter only once and is reused on later displays.
            base.displayFormation();

            FormationCellsAdapter adapter = attackerFormationRoot.GetComponent<FormationCellsAdapter>();
            if (adapter == null) {
                adapter = attackerFormationRoot.AddComponent<FormationCellsAdapter>();
            }
            
            adapter.Adapt(FormationCellsAdapter.AdapterMode.Attacker);
            
            FormationCellsAdapter defenderAdapter = defenderFormationRoot.GetComponent<FormationCellsAdapter>();
            if (defenderAdapter == null) {
                defenderAdapter = defenderFormationRoot.AddComponent<FormationCellsAdapter>();
            }
            
            defenderAdapter.Adapt(FormationCellsAdapter.AdapterMode.Defender);
        }
        
        protected override void releaseFormationResources()
        {
            base.releaseFormationResources();
            
            foreach (CharacterResource opponentResource in opponentResources) {
                opponentResource.Release();
            }
            
            opponentResources.Clear();
            model2OpponentUID.Clear();

            // Destroys only the working grid; srcDefenderFormationRoot is left alone, so the next
            // display can rebuild from it.
            if (defenderFormationRoot != null) {
                UnityEngine.Object.Destroy(defenderFormationRoot);
            }
            defenderFormationCells.Clear();
        }
        #endregion
        
        #region Core
        /// <summary>
        /// A null source root skips the defender grid entirely, leaving defenderFormationCells
        /// empty.
        /// </summary>
        private void initDefenderFormationCells(GameObject defenderRoot)
        {
            if (defenderRoot == null) {
                return;
            }
            
            GameObject resource = formationCellResource.Resource;
            // Fills defenderFormationRoot, defenderFormationCells and the goddess cell through the
            // ref and list arguments, and hooks each cell with the press handler below.
            initFormationCells(defenderRoot, resource, ref defenderFormationRoot, defenderFormationCells,
                ref defenderGoddessFormationCell, registerDragEventsForDefenderFormationCell, true);
        }

        private void registerDragEventsForDefenderFormationCell(GameObject cell)
        {
            if (cell == null) {
                return;
            }
            
            // Each defender cell gets a DragObject so its presses reach
            // pressDefenderFormationCell.
            DragObject dragObject = cell.AddComponent<DragObject>();
            dragObject.OnPressed += pressDefenderFormationCell;
        }
        
        protected void displayOpponentFormation()
        {
            loadOpponentModels();
            // Loads the goddess after the units; an empty goddess UID is skipped.
            loadOpponentModelForPos(opponentGoddessUID);
        }

        private void loadOpponentModels()
        {
            foreach (string uid in opponentUIDs) {
                if (isOpponentDead(uid)) {
                    // skip dead opponent
                } else {
                    loadOpponentModelForPos(uid);    
                }
            }
        }

        /// <summary>
        /// Loading is asynchronous: the model is placed only in the OnComplete callback, so the
        /// call returns before anything appears.
        /// </summary>
        private void loadOpponentModelForPos(string uid) 
        {
            if (string.IsNullOrEmpty(uid)) {
                return;
            }
            string modelName = getModelName(uid);
            CharacterResource cr = new CharacterResource(modelName, null, false);
            // Added before the load finishes, so release also covers loads still in flight.
            opponentResources.Add(cr);
            cr.AddAnimationClip(idleAniAlias, false);
            cr.OnComplete += delegate() {
                GameObject modelInstance = cr.Resource;
                model2OpponentUID.Add(modelInstance, uid);
                if (isOpponentGoddess(uid)) {
                    placeModelToFormation(modelInstance, defenderGoddessFormationCell, modelInstance.transform.localScale);
                } else {
                    // Formation values are 1-based, so position 3 goes into cell index 2.
                    placeModelToFormation(modelInstance, getFormationIndex(uid) - 1, defenderFormationCells, modelInstance.transform.localScale);
                }
                modelInstance.animation.Play(idleAniAlias);

                // Subclass hook, called once for each model that finishes placing.
                opponentModelPlacedCallback();
            };
        }

        /// <summary>
        /// Default treats no opponent as dead, so every listed UID is loaded.
        /// </summary>
        protected virtual bool isOpponentDead(string uid)
        {
            return false;
        }

        protected virtual bool isOpponentGoddess(string uid)
        {
            PVPCharacter opponent = GameWorld.Instance.CurrentCharacter.PVPOpponent;

            if (opponent != null && opponent.Goddesses != null) {
                foreach (PVPGoddess goddess in opponent.Goddesses) {
                    if (goddess.UID == uid) {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Resolves the UID against the opponent itself, then its pets, then its goddesses, and
        /// returns an empty string when none match or there is no opponent.
        /// </summary>
        protected virtual string getModelName(string uid)
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.PVPOpponent == null) {
                return string.Empty;
            }
            
            if (character.PVPOpponent.UID.Equals(uid)) {
                return CharacterResource.GetCharacterModelName(character.PVPOpponent.Surface);
            }

            if (character.PVPOpponent.Pets != null) {
                foreach (PVPPet pet in character.PVPOpponent.Pets) {
                    if (pet != null && pet.UID.Equals(uid)) {
                        return MonsterCore.Instance.GetMonsterModelByID(pet.ID);
                    }
                }
            }

            if (character.PVPOpponent.Goddesses != null) {
                foreach (PVPGoddess goddess in character.PVPOpponent.Goddesses) {
                    if (goddess != null && goddess.UID.Equals(uid)) {
                        return CharacterResource.GetCharacterModelName(goddess.Surface);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads only the opponent's first formation (index 0) and returns -1 when the opponent,
        /// that formation or the UID is missing.
        /// </summary>
        protected virtual int getFormationIndex(string uid)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.PVPOpponent == null) {
                return -1;
            }
            if (character.PVPOpponent.Formations == null
                || character.PVPOpponent.Formations[0] == null
                || !character.PVPOpponent.Formations[0].ContainsKey(uid)) {
                return -1;
            }
            return character.PVPOpponent.Formations[0][uid];
        }

        protected virtual void opponentModelPlacedCallback() {}
        
        /// <summary>
        /// A press on an empty cell, or on one whose model is not in model2OpponentUID, reports
        /// nothing; a release always reports null with false.
        /// </summary>
        private void pressDefenderFormationCell(bool isPressed, GameObject go)
        {
            if (isPressed) {
                FormationCellContainer container = go.GetComponent<FormationCellContainer>();

                OlympusDebug.Assert(container != null);

                if (!container.HasHero()) {
                    // return if no opponent in this cell
                    return;
                }

                GameObject goHero = container.currentHero;
                 if (!model2OpponentUID.ContainsKey(goHero)) {
                    // return if the opponent in the cell is dead or not exist
                    return;
                }
                 
                string uid = model2OpponentUID[goHero];
                if (OnOpponentPressed != null) {
                    OnOpponentPressed(uid, true);
                }
            } else {
                if (OnOpponentPressed != null) {
                    OnOpponentPressed(null, false);
                }
            }
        }
        #endregion
    }
}
