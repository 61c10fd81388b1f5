/*
 * Sets up a combat formation against a generated group of monsters, for one of five combat kinds.
 * A Prepare method records the kind plus a mission and step (-1 where unused) and must run before
 * Init. Init generates the monsters from the matching core, turns off dungeon movement on a
 * GridStage and then runs the base setup. The overrides attach a CombatFormationDisplayer to the
 * stage scene, draw the defenders' total force and a grid of monster portraits, and show a tooltip
 * when a monster is pressed. Starting combat or closing the panel confirms the formation, and
 * Dispose frees the monsters and turns dungeon movement back on.
 */
using UnityEngine;
using System.Collections.Generic;
using SolriVio.Base;
using System;

namespace SolriVio.Client.Olympus
{
    public class CombatFormationPanel : BaseFormationPanel
    {
        private GameObject goMonsterGrid;
        private GameObject defenderFormationRoot;
        private GameObject goGoddessSkillDefender;
        private UILabel labelDefenderForce;

        /// <summary>
        /// Maps each portrait sprite in the monster grid to its monster, so a pressed monster can
        /// find the widget its tooltip anchors to.
        /// </summary>
        private Dictionary<GameObject, Monster> portrait2Monsters;

        /// <summary>
        /// Monsters for the current fight; this panel owns them and disposes them in Dispose.
        /// </summary>
        private List<Monster> monsters;
        private CombatFormationType formationType;
        private int currentMission;
        private int currentStep;

        public void PrepareForMission(int mission, int step)
        {
            this.currentMission = mission;
            this.currentStep = step;

            this.formationType = CombatFormationType.Mission;
        }

        public void PrepareForExpedition(int step)
        {
            this.currentMission = -1;
            this.currentStep = step;

            this.formationType = CombatFormationType.Expedition;
        }

        public void PrepareForEliteMission(int mission)
        {
            this.currentMission = mission;
            this.currentStep = -1;

            this.formationType = CombatFormationType.EliteMission;
        }

        public void PrepareForGodTrial()
        {
            this.currentMission = -1;
            this.currentStep = -1;

            this.formationType = CombatFormationType.GodTrial;
        }

        public void PrepareForDragon()
        {
            this.currentMission = -1;
            this.currentStep = -1;

            this.formationType = CombatFormationType.Dragon;
        }

        protected void Awake()
        {
            base.Awake();

            GameObjectRef goRef = GetComponent<GameObjectRef>();
            goMonsterGrid = goRef["MonsterGrid"];
            defenderFormationRoot = goRef["Formation_Cells_Defender"];
            goGoddessSkillDefender = goRef["GoddessSkill_Defender"];
            labelDefenderForce = goRef["Defender_Force"].GetComponent<UILabel>();
            // The defender cells and defender goddess skill start hidden; Refresh shows the cells
            // and Hide hides them again.
            defenderFormationRoot.SetActive(false);
            goGoddessSkillDefender.SetActive(false);

            portrait2Monsters = new Dictionary<GameObject, Monster>();

            monsters = new List<Monster>();
        }

        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Without a character, Init does nothing at all, not even base.Init.
            if (character == null)
                return;

            // A kind that matches no branch keeps the previous monster list.
            if (formationType == CombatFormationType.Mission)
            {
                monsters = MissionCore.Instance.GenerateMissionMonsters(currentMission, currentStep);
            }
            else if (formationType == CombatFormationType.Expedition)
            {
                monsters = ExpeditionCore.Instance.GenerateExpeditionMonsters(currentStep);
            }
            else if (formationType == CombatFormationType.EliteMission)
            {
                monsters = EliteMissionCore.Instance.GenerateEliteMissionMonsters(currentMission);
            }
            else if (formationType == CombatFormationType.GodTrial)
            {
                monsters = GodTrialCore.Instance.GenerateGodTrialMonsters();
            }
            else if (formationType == CombatFormationType.Dragon)
            {
                monsters = DragonCore.Instance.GenerateDragonMonsters();
            }

            // Dungeon movement stays off while the formation is open; Dispose turns it back on.
            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            if (currentStage is GridStage)
            {
                currentStage.Scene.GetComponent<MissionDungeonMovement>().enabled = false;
            }

            // Monsters are generated before base.Init, so the overrides below that read monsters
            // see the new list when the base setup runs.
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();

            if (defenderFormationRoot != null)
                defenderFormationRoot.SetActive(true);
        }

        public override void Hide()
        {
            base.Hide();

            if (defenderFormationRoot != null)
                defenderFormationRoot.SetActive(false);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Monsters are disposed even when no character exists; only restoring movement depends
            // on there being one.
            foreach (var m in monsters)
                m.Dispose();
            monsters.Clear();

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            if (currentStage is GridStage)
            {
                currentStage.Scene.GetComponent<MissionDungeonMovement>().enabled = true;
            }
        }

        public GameObject GetGoGridPetFormation()
        {
            // This getter and the next three return null until a formation displayer exists;
            // otherwise they return the named object from GameObjectRef.
            if (formationDisplayer == null)
                return null;

            GameObjectRef goRef = GetComponent<GameObjectRef>();
            return goRef["Grid_Pet_Formation"];
        }

        public GameObject GetGoMaskGoddess()
        {
            if (formationDisplayer == null)
                return null;

            GameObjectRef goRef = GetComponent<GameObjectRef>();
            return goRef["Mask_Goddess"];
        }

        public GameObject GetGoGridGoddessFormation()
        {
            if (formationDisplayer == null)
                return null;

            GameObjectRef goRef = GetComponent<GameObjectRef>();
            return goRef["Grid_Goddess_Formation"];
        }

        public GameObject GetButtonStartCombat()
        {
            if (formationDisplayer == null)
                return null;

            GameObjectRef goRef = GetComponent<GameObjectRef>();
            return goRef["Button_StartCombat"];
        }

        public bool IsPetInFormation(int itemIndex)
        {
            // itemIndex is 1-based, so 1 maps to sortedPets[0]. An index past the end, an empty
            // slot or a pet not placed in the formation all give false.
            if (itemIndex > sortedPets.Length)
                return false;

            Pet pet = sortedPets[itemIndex - 1];
            if (pet == null)
                return false;

            if (!formationDisplayer.IsPetInFormation(pet))
                return false;

            return true;
        }

        public bool IsGoddessListActive()
        {
            return goGoddessListButtonSelected.activeSelf;
        }

        public bool CanActivateAnyHero()
        {
            // With no displayer yet, this reports true.
            if (formationDisplayer == null)
                return true;

            return formationDisplayer.CanActivateAnyHero();
        }

        protected override void ensureFormationDisplayer(IGameStage currentStage)
        {
            GameObject go = currentStage.Scene;
            formationDisplayer = go.GetComponent<CombatFormationDisplayer>();
            // The press handler is attached only when the component is first added, so a reused
            // displayer is not subscribed twice.
            if (formationDisplayer == null)
            {
                formationDisplayer = go.AddComponent<CombatFormationDisplayer>();
                (formationDisplayer as CombatFormationDisplayer).OnMonsterPressed += handleOnMonsterPressed;
            }

            // The displayer is re-enabled and given the current monsters every time, whether it is
            // new or reused.
            formationDisplayer.enabled = true;
            (formationDisplayer as CombatFormationDisplayer).PrepareForDisplay(monsters);
        }

        protected override void setFormationInfo()
        {
            (formationDisplayer as CombatFormationDisplayer).SetFormationInfo(attackerFormationRoot, defenderFormationRoot, sortedPets, null, sortedGoddesses);
        }

        private void onClickStartCombatButton()
        {
            // When heroes could still join, a message box asks first, and only its first button's
            // callback starts combat.
            if (formationDisplayer.CanActivateAnyHero())
            {
                MessageBox.Instance.Show("■ 喂！还有英雄可以参战啊 ■", MessageBoxButtons.Combat, delegate()
                {
                    startCombat();
                }, MessageBoxButtons.Formation);
            }
            else
            {
                startCombat();
            }
        }

        private void startCombat()
        {
            // The formation is confirmed before the panel closes and before the core starts the
            // fight.
            confirmFormation();
            GUIManager.Instance.CloseGUI(GUIPanel.CombatFormation, true, true);

            if (formationType == CombatFormationType.Mission)
            {
                MissionCore.Instance.StartCombat(currentMission, currentStep);
            }
            else if (formationType == CombatFormationType.Expedition)
            {
                ExpeditionCore.Instance.StartCombat(currentStep);
            }
            else if (formationType == CombatFormationType.EliteMission)
            {
                EliteMissionCore.Instance.StartCombat(currentMission);
            }
            else if (formationType == CombatFormationType.GodTrial)
            {
                GodTrialCore.Instance.StartCombat();
            }
            else if (formationType == CombatFormationType.Dragon)
            {
                DragonCore.Instance.StartCombat();
            }
            // On a GridStage, dungeon movement is given the step, which is -1 for kinds other than
            // Mission and Expedition.
            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            if (currentStage is GridStage)
            {
                currentStage.Scene.GetComponent<MissionDungeonMovement>().SetCombatStep(currentStep);
            }
        }

        protected override void onClickCloseButton()
        {
            // Closing without fighting still confirms the formation, and on a GridStage it also
            // clears the movement target.
            confirmFormation();

            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            if(currentStage is GridStage)
            {
                currentStage.Scene.GetComponent<MissionDungeonMovement>().ClearTarget();
            }

            GUIManager.Instance.CloseGUI(GUIPanel.CombatFormation, true, false);
        }

        protected override void redraw()
        {
            base.redraw();

            redrawDefenderForce();
            initMonsterGrid();
        }

        private void initMonsterGrid()
        {
            // The map is cleared first because Dictionary.Add throws on a duplicate key when the
            // grid is redrawn.
            portrait2Monsters.Clear();

            // Existing items are renamed Item1, Item2 and so on, and those beyond the monster
            // count are hidden. For example, 5 items and 3 monsters hide Item4 and Item5.
            for (int i = 0; i < goMonsterGrid.transform.childCount; i++)
            {
                GameObject goItem = goMonsterGrid.transform.GetChild(i).gameObject;
                goItem.name = "Item" + (i + 1).ToString();
                if (i >= monsters.Count)
                {
                    goItem.SetActive(false);
                    continue;
                }
                goItem.SetActive(true);
            }
            // Missing items are cloned from the first child, which must exist; for example, 3
            // items and 5 monsters add Item4 and Item5. Clones copy its world position, rotation
            // and scale, and UIGrid.Reposition lays them out afterwards.
            GameObject goBaseItem = goMonsterGrid.transform.GetChild(0).gameObject;
            for (int i = goMonsterGrid.transform.childCount; i < monsters.Count; i++)
            {
                GameObject go = Instantiate(goBaseItem) as GameObject;
                go.name = "Item" + (i + 1).ToString();
                go.transform.parent = goMonsterGrid.transform;
                go.transform.position = goBaseItem.transform.position;
                go.transform.rotation = goBaseItem.transform.rotation;
                go.transform.localScale = goBaseItem.transform.localScale;
            }

            // Child i is paired with monsters[i] by hierarchy order, and the portrait component is
            // added on first use.
            for (int i = 0; i < monsters.Count; i++)
            {
                GameObject goItem = goMonsterGrid.transform.GetChild(i).gameObject;
                GUIPortraitItem guiPortraitItem = goItem.GetComponent<GUIPortraitItem>();
                if (guiPortraitItem == null)
                    guiPortraitItem = goItem.AddComponent<GUIPortraitItem>();

                Monster m = monsters[i];

                GameObjectRef goItemRef = goItem.GetComponent<GameObjectRef>();
                GameObject goPortrait = goItemRef["Sprite_Portrait"];
                guiPortraitItem.RedrawMonsterPortraitItem(m);

                portrait2Monsters.Add(goPortrait, m);
            }

            UIGrid uiGrid = goMonsterGrid.GetComponent<UIGrid>();
            uiGrid.Reposition();
        }

        private void redrawDefenderForce()
        {
            int force = 0;
            // The total force is a plain sum; for example, 1200 + 800 + 500 gives 2500.
            foreach (Monster m in monsters)
                force = force + m.Force;

            labelDefenderForce.text = force.ToString();
        }

        private void handleOnMonsterPressed(Monster monster, bool isPressed)
        {
            // Releasing the press clears the tooltip by showing empty text.
            if (isPressed == false)
            {
                UITooltipEx.ShowText(string.Empty, null, null);
                return;
            }

            if (monster == null)
                return;

            string monsterTooltipDesc = Utils.GenerateMonsterTooltipDesc(monster);

            // The tooltip anchors on the parent of the monster's portrait sprite, found through
            // portrait2Monsters.
            GameObject monsterPortraitWidget = getPortraitByMonster(monster);
            UITooltipEx.ShowText(monsterTooltipDesc, null, monsterPortraitWidget.transform.parent.gameObject);
        }

        private GameObject getPortraitByMonster(Monster monster)
        {
            // Linear search by reference; it returns null for a monster that was not drawn in the
            // grid.
            foreach (KeyValuePair<GameObject, Monster> p in portrait2Monsters)
            {
                if (p.Value == monster)
                    return p.Key;
            }

            return null;
        }
    }
}
