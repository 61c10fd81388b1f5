/*
 * Shows a combat formation: the base FormationDisplayer handles the attacker side, and this class
 * adds a defender side made of monsters. PrepareForDisplay stores the monster list and
 * SetFormationInfo stores the defender source root, and both must be set before the base display
 * path calls displayFormation. That method builds the defender cells, starts loading each monster
 * model, lets the base show the attacker side, then adapts both roots for their side. Presses on
 * defender cells are mapped from model back to Monster and reported through OnMonsterPressed.
 * releaseFormationResources frees the monster models and the defender root.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class CombatFormationDisplayer : FormationDisplayer
    {
        /// <summary>
        /// Raised with the pressed Monster and true when a defender cell holding a loaded monster
        /// model is pressed, and with null and false on every release.
        /// </summary>
        public event Action<Monster, bool> OnMonsterPressed;

        /// <summary>
        /// Clip alias added to every monster resource before it loads and played once the model is
        /// ready, so both uses must match.
        /// </summary>
        private const string idleAniAlias = "Combat_Idle";
        /// <summary>
        /// Defender cells filled by initFormationCells; a monster with FormationIndex n is placed
        /// into element n - 1.
        /// </summary>
        private List<GameObject> defenderFormationCells;

        // 女神格子
        private GameObject defenderGoddessFormationCell;

        /// <summary>
        /// Every monster resource created here, released in releaseFormationResources whether or
        /// not its load finished.
        /// </summary>
        private List<CharacterResource> monsterResources;

        /// <summary>
        /// Maps a loaded monster model back to its Monster for press handling. Entries are added
        /// only when a load completes, so a press during loading finds nothing.
        /// </summary>
        private Dictionary<GameObject, Monster> model2Monsters;

        /// <summary>
        /// Defender root given to SetFormationInfo; initFormationCells builds the displayed
        /// defender root from it into defenderFormationRoot.
        /// </summary>
        private GameObject srcDefenderFormationRoot;

        // 防守方阵容显示根节点，与ArtResource.PVE_FORMATION_DEFENDER的根节点不同，display only
        private GameObject defenderFormationRoot;

        // 战报显示怪物tooltip points
        private Func<int> monsterTooltipDelegate;

        /// <summary>
        /// Set by PrepareForDisplay; loadMonsterModels reads Count, so a null list makes
        /// displayFormation throw.
        /// </summary>
        private List<Monster> monsters;

        // ! 先通过SetFormationInfo设置显示阵容信息 -> PrepareForDisplay(Display()自动调用)

        public void PrepareForDisplay(List<Monster> monsters)
        {
            this.monsters = monsters;
        }

        /// <summary>
        /// Attacker data goes to the base; only the defender source root is kept here, and its
        /// cells are built later in displayFormation.
        /// </summary>
        public void SetFormationInfo(GameObject attackerFormationRoot, GameObject defenderFormationRoot, Pet[] petList, List<string> unuseableUIDs, Goddess[] goddessList)
        {
            base.SetFormationInfo(attackerFormationRoot, petList, unuseableUIDs, goddessList);
            this.srcDefenderFormationRoot = defenderFormationRoot;
        }

        protected void Awake()
        {
            // The lists and the map are created here, before any display or release call uses
            // them.
            base.Awake();
            this.defenderFormationCells = new List<GameObject>();
            this.monsterResources       = new List<CharacterResource>();
            this.model2Monsters         = new Dictionary<GameObject, Monster>();

        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void displayFormation()
        {
            // Defender cells are built before monster loads start, so each load's completion
            // handler has cells to place into.
            this.initDefenderFormationCells(this.srcDefenderFormationRoot);

            this.displayMonsterFormation();

            base.displayFormation();


            // GetComponent before AddComponent keeps a single adapter on the root across repeated
            // displays.
            FormationCellsAdapter attackerAdapter =
                this.attackerFormationRoot.GetComponent<FormationCellsAdapter>();
            if (attackerAdapter == null)
            {
                attackerAdapter = this.attackerFormationRoot.AddComponent<FormationCellsAdapter>();
            }
            attackerAdapter.Adapt(FormationCellsAdapter.AdapterMode.Attacker);


            // With no defender source root no defender root is built, so only the attacker side is
            // adapted.
            if (this.defenderFormationRoot == null)
            {
                return;
            }
            FormationCellsAdapter defenderAdapter =
                this.defenderFormationRoot.GetComponent<FormationCellsAdapter>();
            if (defenderAdapter == null)
            {
                defenderAdapter = this.defenderFormationRoot.AddComponent<FormationCellsAdapter>();
            }
            defenderAdapter.Adapt(FormationCellsAdapter.AdapterMode.Defender);
        }

        protected override void releaseFormationResources()
        {
            base.releaseFormationResources();

            // Resources are released first; the map only holds references to their models and is
            // cleared after.
            foreach (var m in this.monsterResources)
            {
                m.Release();
            }
            this.monsterResources.Clear();
            this.model2Monsters.Clear();

            if (this.defenderFormationRoot != null)
            {
                // Destroys the displayed defender root; the source root given to SetFormationInfo
                // stays in place.
                UnityEngine.Object.Destroy(this.defenderFormationRoot);
            }
            this.defenderFormationCells.Clear();
        }

        private void initDefenderFormationCells(GameObject defenderRoot)
        {
            if (defenderRoot == null)
            {
                return;
            }

            // Empty cells are created under a new defender root from the shared cell resource.
            // Each cell is passed to registerDragEventsForDefenderFormationCell, and the goddess
            // cell comes back through the ref argument.
            var resource = this.formationCellResource.Resource;

            // 添加空格子
            this.initFormationCells(defenderRoot, resource, ref this.defenderFormationRoot,
                                    this.defenderFormationCells, ref this.defenderGoddessFormationCell,
                                    this.registerDragEventsForDefenderFormationCell,
                                    true);
        }

        private void registerDragEventsForDefenderFormationCell(GameObject cell)
        {
            if (cell == null)
            {
                return;
            }

            // Each defender cell gets a DragObject whose press and release both go to
            // pressDefenderFormationCell.
            var draggle = cell.AddComponent<DragObject>();
            draggle.OnPressed += this.pressDefenderFormationCell;
        }

        private void displayMonsterFormation()
        {
            this.loadMonsterModels();
        }

        private void loadMonsterModels()
        {
            for (int i = 0; i < this.monsters.Count; i++)
            {
                this.loadMonsterModelForPos(this.monsters[i]);
            }
        }

        private void loadMonsterModelForPos(Monster monster)
        {
            // The model name comes from the monster's ID. The resource is listed right away, so a
            // later release also covers loads still in progress.
            var modelName  = MonsterCore.Instance.GetMonsterModelByID(monster.ID);
            var character  = new CharacterResource(modelName, null, false);
            character.AddAnimationClip(CombatFormationDisplayer.idleAniAlias, false);
            this.monsterResources.Add(character);

            character.OnComplete += () =>
            {
                // Runs when the model finishes loading; Dictionary.Add throws if the same model
                // object is mapped twice.
                var model = character.Resource;

                // clone 的没有animation,直接用character的
                this.model2Monsters.Add(model, monster);

                // FormationIndex is 1-based: a monster with FormationIndex 3 is placed into
                // defenderFormationCells[2].
                this.placeModelToFormation(model, monster.FormationIndex - 1,
                                           this.defenderFormationCells, model.transform.localScale);

                model.animation.Play(CombatFormationDisplayer.idleAniAlias);

                // Boss scaling happens after placement and multiplies the model's current scale: a
                // scale of 1 with BossModelScale 1.5 ends at 1.5.
                if (monster.IsBoss)
                {
                    model.transform.localScale *=
                        ConfigCore.Instance.CommonConfig.BossModelScale;
                }
            };
        }

        private void pressDefenderFormationCell(bool isPressed, GameObject go)
        {
            if (isPressed)
            {
                var cellContainer = go.GetComponent<FormationCellContainer>();
                OlympusDebug.Assert(cellContainer != null);

                // Pressing an empty cell, or a cell whose model is not a loaded monster, raises
                // nothing.
                if (!cellContainer.HasHero())
                {
                    return;
                }

                var model = cellContainer.currentHero;
                if (!this.model2Monsters.ContainsKey(model))
                {
                    return;
                }

                var monster = this.model2Monsters[model];

                if (this.OnMonsterPressed != null)
                {
                    this.OnMonsterPressed(monster, true);
                }
            }
            else
            {
                // Release raises null and false whatever the cell holds.
                if (this.OnMonsterPressed != null)
                {
                    this.OnMonsterPressed(null, false);
                }
            }
        }
    }
}
