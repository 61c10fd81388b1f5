/*
 * Extends the shared formation panel for a PVP battle. Besides the player's own formation, it
 * shows the opponent's total force, a grid of opponent portraits and the opponent goddess's aura
 * effects. Init copies the opponent unit UIDs and goddess UID from the current character before
 * calling base.Init, and the PVP displayer receives them to preload. portrait2OpponentUID is
 * filled while the grid is built and links each portrait sprite to its UID, so a press on an
 * opponent can place a tooltip beside the right cell.
 */
using System.Collections.Generic;

using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class PVPFormationPanel : BaseFormationPanel
    {
        GameObject goOpponentGrid;

        UILabel labelDefenderForce;

        /// <summary>
        /// Maps each grid cell's portrait sprite to the opponent UID drawn in it. It is rebuilt on
        /// every initOpponentGrid and searched by value in getPortraitByUID.
        /// </summary>
        Dictionary<GameObject, string> portrait2OpponentUID;

        /// <summary>
        /// Opponent unit UIDs in grid order; the grid shows one cell per entry.
        /// </summary>
        protected List<string> opponentUIDs;
        protected string opponentGoddessUID;

        protected GameObject defenderFormationRoot;
        protected GameObject goGoddessSkillDefender;

        /// <summary>
        /// Caches scene references and hides the defender cells before base.Awake runs. Both
        /// collections are created here, so they exist before Init.
        /// </summary>
        protected void Awake()
        {
            GameObjectRef goRef = GetComponent<GameObjectRef>();
            goOpponentGrid = goRef["MonsterGrid"];
            defenderFormationRoot = goRef["Formation_Cells_Defender"];
            goGoddessSkillDefender = goRef["GoddessSkill_Defender"];
            labelDefenderForce = goRef["Defender_Force"].GetComponent<UILabel>();

            defenderFormationRoot.SetActive(false);

            portrait2OpponentUID = new Dictionary<GameObject, string>();
            opponentUIDs = new List<string>();

            base.Awake();
        }

        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // With no current character, Init returns without calling base.Init and leaves the
            // opponent data as it was.
            if (character == null)
            {
                return;
            }

            opponentUIDs = character.GetPVPOpponentUIDs();
            opponentGoddessUID = character.GetPVPOpponentGoddessUID();

            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Resets the opponent data that Init copied from the character.
            opponentUIDs.Clear();
            opponentGoddessUID = string.Empty;
        }

        /// <summary>
        /// Subclasses can override this. Here, starting combat only confirms the formation, the
        /// same as closing the panel.
        /// </summary>
        protected virtual void startCombat()
        {
            confirmFormation();
        }

        protected override void ensureFormationDisplayer(IGameStage currentStage)
        {
            // 添加保障用于显示阵型中的角色
            GameObject stageRoot = currentStage.Scene;
            // The displayer lives on the stage scene root and is reused. The press handler is
            // attached only when the component is first added, so reopening the panel does not
            // subscribe it again.
            formationDisplayer = stageRoot.GetComponent<PVPFormationDisplayer>();
            if (formationDisplayer == null)
            {
                formationDisplayer = stageRoot.AddComponent<PVPFormationDisplayer>();
                (formationDisplayer as PVPFormationDisplayer).OnOpponentPressed += handleOnOpponentPressed;
            }
            formationDisplayer.enabled = true;

            // 提前准备PVP角色资源，避免显示时才加载资源而造成闪烁
            (formationDisplayer as PVPFormationDisplayer).PrepareForDisplay(opponentUIDs, opponentGoddessUID);
        }

        /// <summary>
        /// Passes both the attacker and defender cell roots to the PVP displayer, together with the
        /// sorted pets and goddesses.
        /// </summary>
        protected override void setFormationInfo()
        {
            (formationDisplayer as PVPFormationDisplayer).SetFormationInfo(attackerFormationRoot, defenderFormationRoot, sortedPets, null, sortedGoddesses);
        }

        /// <summary>
        /// Closing this panel confirms the current formation rather than discarding it.
        /// </summary>
        protected override void onClickCloseButton()
        {
            confirmFormation();
        }

        /// <summary>
        /// Base drawing comes first, then the opponent force label, the opponent grid and the
        /// opponent aura effects.
        /// </summary>
        protected override void redraw()
        {
            base.redraw();

            redrawDefenderForce();
            initOpponentGrid();
            redrawOpponentAuraSkillEffects();
        }

        protected virtual void onClickStartCombatButton()
        {
            // There are three outcomes. With no members, a notice is shown and nothing starts. If
            // some hero can still join, a message box asks first and its callback starts combat.
            // Otherwise combat starts at once.
            if (formationDisplayer.GetFormationMembersCount() <= 0)
            {
                NotifyCore.DisplayTextNotify("■ 喂！没有英雄不能开战啊 ■");
            }
            else
            {
                if (formationDisplayer.CanActivateAnyHero())
                {
                    MessageBox.Instance.Show("■ 喂！还有英雄可以参战啊 ■", MessageBoxButtons.Combat, () =>
                    {
                        startCombat();
                    }, MessageBoxButtons.Formation);
                }
                else
                {
                    startCombat();
                }
            }
        }

        /// <summary>
        /// Only the opponent's first goddess drives the defender aura display. With a null or empty
        /// goddess list, zeros and AttackType.All are passed with hasGoddess false.
        /// </summary>
        protected virtual void redrawOpponentAuraSkillEffects()
        {
            PVPCharacter host = GameWorld.Instance.CurrentCharacter.PVPOpponent;
            PVPGoddess defaultGoddess = null;
            if ((host.Goddesses != null) && (host.Goddesses.Count > 0))
            {
                defaultGoddess = host.Goddesses[0];
            }
            bool hasGoddess = defaultGoddess != null;
            if (hasGoddess)
            {
                redrawGoddessAuraSkillEffects(goGoddessSkillDefender, hasGoddess, defaultGoddess.AuraSkillLevel, defaultGoddess.AuraSkill, defaultGoddess.AttackType, defaultGoddess.Atk);
            }
            else
            {
                redrawGoddessAuraSkillEffects(goGoddessSkillDefender, hasGoddess, 0, 0, AttackType.All, 0);
            }
        }

        /// <summary>
        /// Rebuilds the opponent grid in three passes: show or hide the existing cells, clone the
        /// first child for any shortfall, then draw a portrait in each used cell. Example: 3
        /// children and 5 UIDs keep Item1 to Item3 active and clone Item4 and Item5. With 5
        /// children and 2 UIDs, Item1 and Item2 stay active and the rest are hidden. The grid needs
        /// at least one child to serve as the template.
        /// </summary>
        void initOpponentGrid()
        {
            // 先重置Grid中的内容
            portrait2OpponentUID.Clear();
            for (int i = 0; i < goOpponentGrid.transform.childCount; ++i)
            {
                GameObject goCell = goOpponentGrid.transform.GetChild(i).gameObject;
                goCell.name = "Item" + (i + 1).ToString();
                if (i < opponentUIDs.Count)
                {
                    goCell.SetActive(true);
                }
                else
                {
                    goCell.SetActive(false);
                }
            }

            // 注意不能在循环中增加或删除孩子：
            GameObject goTemplate = goOpponentGrid.transform.GetChild(0).gameObject;

            // 再对比记录数量信息差异：
            int count = goOpponentGrid.transform.childCount;
            // Starting at the current child count, this adds only the missing cells. Clones copy
            // the template's world position, rotation and scale, and the Reposition call at the
            // end lays them out.
            for (int i = count; i < opponentUIDs.Count; ++i)
            {
                GameObject copyItem = Instantiate(goTemplate) as GameObject;
                copyItem.name = "Item" + (i + 1).ToString();
                copyItem.transform.parent = goOpponentGrid.transform;
                copyItem.transform.position = goTemplate.transform.position;
                copyItem.transform.rotation = goTemplate.transform.rotation;
                copyItem.transform.localScale = goTemplate.transform.localScale;
            }

            // 接着再设置界面显示：
            for (int i = 0; i < opponentUIDs.Count; ++i)
            {
                GameObject goCell = goOpponentGrid.transform.GetChild(i).gameObject;

                GUIPortraitItem item = goCell.GetComponent<GUIPortraitItem>();
                // Cells without a GUIPortraitItem get one added here.
                if (item == null)
                {
                    item = goCell.AddComponent<GUIPortraitItem>();
                }

                GameObjectRef goRef = goCell.GetComponent<GameObjectRef>();
                GameObject goSpritePortrait = goRef["Sprite_Portrait"];
                string opponentUID = opponentUIDs[i];
                // Dictionary.Add throws on a repeated key, and the map is cleared at the start of
                // each rebuild.
                portrait2OpponentUID.Add(goSpritePortrait, opponentUID);

                Character currentChar = GameWorld.Instance.CurrentCharacter;
                // A UID matching the opponent character draws the character portrait. Any other
                // UID must belong to an opponent pet, which the assert checks.
                if (currentChar.IsPVPOpponent(opponentUID))
                {
                    PVPCharacter opponentChar = currentChar.PVPOpponent;
                    item.RedrawPVPCharacterPortraitItem(opponentChar);
                }
                else
                {
                    PVPPet opponentPet = null;
                    OlympusDebug.Assert(currentChar.IsPVPOpponentPet(opponentUID, ref opponentPet));
                    item.RedrawPVPPetPortraitItem(opponentPet);
                }
            }

            // 最后排序：
            UIGrid uiGrid = goOpponentGrid.GetComponent<UIGrid>();
            // Reposition lays out all cells, including newly cloned ones, in grid order.
            uiGrid.Reposition();
        }

        void redrawDefenderForce()
        {
            labelDefenderForce.text = GameWorld.Instance.CurrentCharacter.GetPVPOpponentTotalForce().ToString();
        }

        /// <summary>
        /// Called by the PVP displayer. On release it clears the tooltip text; on press it shows
        /// the description for that UID.
        /// </summary>
        protected void handleOnOpponentPressed(string uid, bool isPressed)
        {
            if (!isPressed)
            {
                // 主动隐藏Tip中的文字：
                UITooltipEx.ShowText(string.Empty);
            }
            else
            {
                showTooltipDesc(uid);
            }
        }

        /// <summary>
        /// Linear search by value; returns null when no cell shows the UID.
        /// </summary>
        GameObject getPortraitByUID(string uid)
        {
            foreach (KeyValuePair<GameObject, string> kvp in portrait2OpponentUID)
            {
                if (kvp.Value == uid)
                {
                    return kvp.Key;
                }
            }
            return null;
        }

        void showTooltipDesc(string uid)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            string desc = string.Empty;
            // For the opponent character itself the description stays empty. Only a pet gets a
            // monster-style tooltip, built from its ID, name and level.
            if (character.IsPVPOpponent(uid))
            {
            }
            else
            {
                PVPPet opponentPet = null;
                if (character.IsPVPOpponentPet(uid, ref opponentPet))
                {
                    desc = Utils.GenerateMonsterTooltipDesc(opponentPet.ID, opponentPet.Name, opponentPet.Level, false);
                }
            }

            // 判断要显示的Tip相对的Portrait：
            GameObject goPortraitSprite = getPortraitByUID(uid);
            // The tooltip is anchored to the portrait sprite's parent, which is the grid cell.
            UITooltipEx.ShowText(desc, null, goPortraitSprite.transform.parent.gameObject);
        }
    }
}
