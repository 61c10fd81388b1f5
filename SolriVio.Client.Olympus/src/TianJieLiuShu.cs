/*
 * Builds the formation screens for two combat modes, the in-stage overlay for one of them, and
 * that overlay's shop, all reading state from GameWorld.Instance.CurrentCharacter. Each wrapper
 * behaviour (the ones ending in GUIBehaviour and derived from ModalGUIBehaviour) finds or adds its
 * panel on a child named "BaseFormationPanel" and forwards Init, Refresh, Hide and Dispose to it.
 * The formation panels find or add a displayer component on the current stage's scene, hand it the
 * opponent UIDs, and react to its opponent-press events with tooltips. Starting combat or closing
 * a panel first confirms the formation, so edits are queued as an offline operation before the GUI
 * closes. The overlay subscribes to character events in Init and must unsubscribe the same
 * handlers in Dispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus{
    public class TitanFormationPanel : BaseFormationPanel
    {
        /// <summary>
        /// Step index used by startCombat as the key into GridSceneConfig.StepToGridCell; set by
        /// Prepare, which must run before combat starts.
        /// </summary>
        private int currentStep;
        private GameObject goOpponentGrid;
        private GameObject defenderFormationRoot;
        private GameObject goGoddessSkillDefender;
        private UILabel labelDefenderForce;

        /// <summary>
        /// Maps each opponent slot's "Sprite_Portrait" object to the opponent UID shown in it;
        /// rebuilt from scratch by every initOpponentGrid call and searched by value in
        /// getPortraitByUID.
        /// </summary>
        private Dictionary<GameObject, string> portrait2OpponentUID;

        /// <summary>
        /// Opponent UIDs in display order; slot i of the opponent grid shows opponentUIDs[i].
        /// </summary>
        private List<string> opponentUIDs;
        private string opponentGoddessUID;

        public void Prepare(int step)
        {
            currentStep = step;
        }

        /// <summary>
        /// Caches the named child objects from GameObjectRef before base.Awake runs, and hides the
        /// defender cells until Refresh shows them.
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

        /// <summary>
        /// With no current character the method returns early, skipping both the opponent data load
        /// and base.Init.
        /// </summary>
        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
            {
                return;
            }

            // Opponent data is loaded here because ensureFormationDisplayer passes opponentUIDs
            // and opponentGoddessUID to the displayer.
            opponentUIDs = character.GetTitanOpponentUIDs();
            opponentGoddessUID = character.GetTitanOpponentGoddessUID();

            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            // Scene movement is switched off while the panel is open; Dispose switches it back on
            // under the same stage check.
            if (currentStage is TitanStage)
            {
                currentStage.Scene.GetComponent<MissionDungeonMovement>().enabled = false;
            }

            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();

            if (defenderFormationRoot != null)
            {
                defenderFormationRoot.SetActive(true);
            }
        }

        public override void Hide()
        {
            base.Hide();

            if (defenderFormationRoot != null)
            {
                defenderFormationRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Clears the opponent data first, then re-enables scene movement only when a character
        /// exists and the stage is a TitanStage, mirroring the check in Init.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            opponentUIDs.Clear();
            opponentGoddessUID = string.Empty;

            Character character = GameWorld.Instance.CurrentCharacter;

            if (character == null)
            {
                return;
            }

            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            if (currentStage is TitanStage)
            {
                currentStage.Scene.GetComponent<MissionDungeonMovement>().enabled = true;
            }
        }


        /// <summary>
        /// Reuses a displayer already on the scene and adds one only when none exists, so the
        /// OnOpponentPressed handler is attached just once, when the component is added, and
        /// reopening the panel does not stack duplicate subscriptions.
        /// </summary>
        protected override void ensureFormationDisplayer(IGameStage currentStage)
        {
            GameObject scene = currentStage.Scene;
            formationDisplayer = scene.GetComponent<TitanFormationDisplayer>() as FormationDisplayer;
            if (formationDisplayer == null)
            {
                formationDisplayer = scene.AddComponent<TitanFormationDisplayer>();
                (formationDisplayer as TitanFormationDisplayer).OnOpponentPressed += handleOnOpponentPressed;
            }

            // The displayer is re-enabled and re-fed the opponent lists on every call, so a reused
            // component shows the current opponents rather than those of an earlier opening.
            formationDisplayer.enabled = true;

            (formationDisplayer as TitanFormationDisplayer).PrepareForDisplay(opponentUIDs, opponentGoddessUID);
        }

        protected override void setFormationInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Dead UIDs come from the character so the displayer can tell fallen units apart from
            // ones merely left out of the formation; both attacker and defender cell roots are
            // passed along.
            List<string> deadUIDs = character.GetDeadUIDsForTitan();

            (formationDisplayer as TitanFormationDisplayer).SetFormationInfo(attackerFormationRoot, defenderFormationRoot, sortedPets, deadUIDs, sortedGoddesses);
        }

        /// <summary>
        /// Three outcomes: zero or fewer members shows a notification and stops; if any hero could
        /// still be activated, a message box offers to fight anyway (Combat calls startCombat) or
        /// go back to the formation (null action); otherwise combat starts at once.
        /// </summary>
        private void onClickStartCombatButton()
        {
            int defaultFormationMemberCount = formationDisplayer.GetFormationMembersCount();
            if (defaultFormationMemberCount <= 0)
            {
                NotifyCore.DisplayTextNotify("■ 喂！没有英雄不能开战啊 ■");
                return;
            }

            if (formationDisplayer.CanActivateAnyHero())
            {
                MessageBox.Instance.Show("■ 喂！还有英雄可以参战啊 ■", MessageBoxButtons.Combat, startCombat, MessageBoxButtons.Formation, null, false);
                return;
            }

            startCombat();
        }

        /// <summary>
        /// The formation is confirmed before the GUI closes so any change is queued first. The grid
        /// cell for currentStep, which StepToGridCell must contain, gives the name converted into a
        /// battlefield name, and the movement component is then told which step the combat belongs
        /// to.
        /// </summary>
        private void startCombat()
        {
            confirmFormation();
            GUIManager.Instance.CloseGUI(GUIPanel.TitanFormation, true, true);

            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            OlympusDebug.Assert(currentStage is TitanStage);

            GridSceneConfig gridSceneConfig = currentStage.Scene.GetComponent<GridSceneConfig>();
            string currentGrid = gridSceneConfig.StepToGridCell[currentStep].name;
            TitanCore.Instance.StartCombat(currentStep, Utils.GetTitanBattlefieldName(currentGrid));
            currentStage.Scene.GetComponent<MissionDungeonMovement>().SetCombatStep(currentStep);
        }

        /// <summary>
        /// Closing also confirms the formation, so edits are kept even without fighting; the
        /// movement target is cleared only in a TitanStage.
        /// </summary>
        protected override void onClickCloseButton()
        {
            confirmFormation();

            IGameStage currentStage = GameStageManager.Instance.CurrentStage;
            if (currentStage is TitanStage)
            {
                currentStage.Scene.GetComponent<MissionDungeonMovement>().ClearTarget();
            }

            GUIManager.Instance.CloseGUI(GUIPanel.TitanFormation, true, false);
        }

        /// <summary>
        /// confirmFormationChangeInfo fills formationChangeInfo by comparing against
        /// FormationForTitan; an empty result sends nothing, otherwise one
        /// OperationChangeTitanFormation is handed to OperationCore as an offline operation.
        /// </summary>
        protected override void confirmFormationChange()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            var beforeFormationList = character.FormationForTitan;

            OlympusDebug.Assert(beforeFormationList != null);
            confirmFormationChangeInfo(beforeFormationList);
            if (formationChangeInfo.Count <= 0)
            {
                return;
            }

            OfflineOperation operation = new OperationChangeTitanFormation(formationChangeInfo);
            OperationCore.Instance.DoOfflineOperation(operation);
        }

        /// <summary>
        /// After the base redraw, the defender side is rebuilt: force label, opponent portraits,
        /// then the opponent goddess aura effects.
        /// </summary>
        protected override void redraw()
        {
            base.redraw();

            redrawDefenderForce();
            initOpponentGrid();
            redrawOpponentAuraSkillEffects();
        }

        protected override void redrawCharacterPortraitItem(GUIPortraitItem guiPortraitItem)
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            int characterInitRage = character.GetInitRage(CombatSource.Titan);
            // HP ratio is the remaining share of total HP; for example TotalHp 1000 and LostHp 250
            // give (1000 - 250) / 1000 = 0.75. The float cast comes before the division, so the
            // result is not truncated to 0.
            float characterHpRatio = (float)(character.TotalHp - character.TitanConsume.LostHp) / character.TotalHp;

            guiPortraitItem.RedrawCharacterPortraitItem(false, false, formationDisplayer.CanActivateCharacter(), characterInitRage, characterHpRatio);
        }

        protected override void redrawPetPortraitItem(Pet pet, GUIPortraitItem guiPortraitItem)
        {
            int petInitRage = pet.GetInitRage(CombatSource.Titan);
            float petHpRatio = (float)(pet.TotalHp - pet.TitanConsume.LostHp) / pet.TotalHp;

            guiPortraitItem.RedrawPetPortraitItem(pet, false, false, formationDisplayer.CanActivatePet(pet), petInitRage, petHpRatio);
        }

        /// <summary>
        /// Status text priority is "in formation" first, then "dead", else the label is hidden; a
        /// unit shown as in formation never shows the dead text.
        /// </summary>
        protected override void redrawCharacterPortraitItemStatus()
        {
            // goPetGrid第一个对象为主角的头像 注意不要站滑动节点
            GameObject characterPortrait = goPetGrid.transform.GetChild(0).gameObject;
            GameObject goStatus = characterPortrait.transform.Find("Battling").gameObject;

            bool isInFormation = formationDisplayer.IsCharacterInFormation;
            if (isInFormation)
            {
                goStatus.SetActive(true);
                goStatus.GetComponent<UILabel>().text = "[ffc800]已上阵[-]";
            }
            else if ((formationDisplayer as TitanFormationDisplayer).IsCharacterDead())
            {
                goStatus.SetActive(true);
                goStatus.GetComponent<UILabel>().text = "[ffc800]已阵亡[-]";
            }
            else
            {
                goStatus.SetActive(false);
            }
        }

        protected override void redrawPetPortraitItemStatus(Pet pet)
        {
            // pet2PortraitStatus must already hold an entry for this pet; the indexer on the next
            // line throws for a missing key.
            OlympusDebug.Assert(pet2PortraitStatus.ContainsKey(pet));
            GameObject goStatus = pet2PortraitStatus[pet];
            bool isInFormation = formationDisplayer.IsPetInFormation(pet);
            if (isInFormation)
            {
                goStatus.SetActive(true);
                goStatus.GetComponent<UILabel>().text = "[ffc800]已上阵[-]";
            }
            else if ((formationDisplayer as TitanFormationDisplayer).IsPetDead(pet))
            {
                goStatus.SetActive(true);
                goStatus.GetComponent<UILabel>().text = "[ffc800]已阵亡[-]";
            }
            else
            {
                goStatus.SetActive(false);
            }
        }

        /// <summary>
        /// With no opponent or no goddess, the aura widget is still redrawn, passing false and
        /// zeros, so stale effects from an earlier opponent are cleared.
        /// </summary>
        private void redrawOpponentAuraSkillEffects()
        {
            TitanCharacter titanCharacter = GameWorld.Instance.CurrentCharacter.TitanOpponent;

            TitanGoddess titanGoddess = null;
            if (titanCharacter != null)
            {
                titanGoddess = titanCharacter.Goddess;
            }

            bool isGoddessValid = (titanGoddess != null);
            if (isGoddessValid)
            {
                redrawGoddessAuraSkillEffects(goGoddessSkillDefender, isGoddessValid, titanGoddess.AuraSkillLevel, titanGoddess.AuraSkill, titanGoddess.AttackType, titanGoddess.Atk);
            }
            else
            {
                redrawGoddessAuraSkillEffects(goGoddessSkillDefender, isGoddessValid, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Works in three passes over the grid's children: rename and show or hide the existing
        /// slots, clone the first child for any missing slots, then fill one slot per UID. For
        /// example, 3 children and 5 UIDs leave Item1–Item3 active and add clones Item4 and Item5;
        /// 5 children and 3 UIDs hide Item4 and Item5.
        /// </summary>
        private void initOpponentGrid()
        {
            portrait2OpponentUID.Clear();

            for (int index = 0; index < goOpponentGrid.transform.childCount; ++index)
            {
                GameObject portrait = goOpponentGrid.transform.GetChild(index).gameObject;
                portrait.name = "Item" + (index + 1).ToString();

                if (index >= opponentUIDs.Count)
                {
                    portrait.SetActive(false);
                }
                else
                {
                    portrait.SetActive(true);
                }
            }

            // Child 0 serves as the template, so clones carry its components, including the
            // GameObjectRef the fill loop reads; clones are created active only when the template
            // is active.
            GameObject prefabPortrait = goOpponentGrid.transform.GetChild(0).gameObject;
            for (int index = goOpponentGrid.transform.childCount; index < opponentUIDs.Count; ++index)
            {
                GameObject portrait = ((GameObject)GameObject.Instantiate(prefabPortrait));
                portrait.name = "Item" + (index + 1).ToString();
                // The clone takes the template's world position, rotation and scale after
                // reparenting; UIGrid.Reposition at the end of the method lays the slots out
                // properly.
                portrait.transform.parent = goOpponentGrid.transform;
                portrait.transform.position = prefabPortrait.transform.position;
                portrait.transform.rotation = prefabPortrait.transform.rotation;
                portrait.transform.localScale = prefabPortrait.transform.localScale;
            }

            for (int i = 0; i < opponentUIDs.Count; ++i)
            {
                GameObject portrait = goOpponentGrid.transform.GetChild(i).gameObject;

                // GUIPortraitItem is added on demand so slots built without it can still be
                // redrawn.
                GUIPortraitItem guiPortraitItem = portrait.GetComponent<GUIPortraitItem>();
                if (guiPortraitItem == null)
                {
                    guiPortraitItem = portrait.AddComponent<GUIPortraitItem>();
                }

                GameObjectRef portraitRef = portrait.GetComponent<GameObjectRef>();

                GameObject goPortrait = portraitRef["Sprite_Portrait"];
                GameObject goStatus = portraitRef["Battling"];

                string opponentUID = opponentUIDs[i];
                // Dictionary.Add throws on a duplicate key, which is why the map is cleared at the
                // top of the method; each slot contributes its own portrait object.
                portrait2OpponentUID.Add(goPortrait, opponentUID);
                Character character = GameWorld.Instance.CurrentCharacter;

                // A UID is either the opponent character or one of its pets; a UID that is neither
                // trips the assert and leaves titanPet null.
                if (character.IsTitanOpponent(opponentUID))
                {
                    TitanCharacter titanCharacter = character.TitanOpponent;

                    guiPortraitItem.RedrawTitanCharacterPortraitItem(titanCharacter);

                    if (titanCharacter.TitanConsume.Alive == false)
                    {
                        darkenPortrait(goPortrait);
                        goStatus.SetActive(true);
                        goStatus.GetComponent<UILabel>().text = "[ffc800]已阵亡[-]";
                    }
                    else
                    {
                        goStatus.SetActive(false);
                    }
                }
                else
                {
                    TitanPet titanPet = null;

                    bool valid = character.IsTitanOpponentPet(opponentUID, ref titanPet);
                    OlympusDebug.Assert(valid);

                    guiPortraitItem.RedrawTitanPetPortraitItem(titanPet);

                    if (titanPet.TitanConsume.Alive == false)
                    {
                        darkenPortrait(goPortrait);
                        goStatus.SetActive(true);
                        goStatus.GetComponent<UILabel>().text = "[ffc800]已阵亡[-]";
                    }
                    else
                    {
                        goStatus.SetActive(false);
                    }
                }
            }

            UIGrid gridOpponentGrid = goOpponentGrid.GetComponent<UIGrid>();
            gridOpponentGrid.Reposition();
        }

        private void redrawDefenderForce()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int defenderForce = character.GetTitanOpponentTotalForce();
            labelDefenderForce.text = defenderForce.ToString();
        }

        /// <summary>
        /// On release the tooltip is dismissed by showing empty text; on press the description for
        /// that UID is shown.
        /// </summary>
        private void handleOnOpponentPressed(string uid, bool isPressed)
        {
            if (isPressed == false)
            {
                UITooltipEx.ShowText(string.Empty, null, null);
                return;
            }

            showTooltipDesc(uid);
        }

        /// <summary>
        /// Linear search by value over the portrait map; returns null when the UID is not in the
        /// current grid.
        /// </summary>
        private GameObject getPortraitByUID(string uid)
        {
            foreach (var pair in portrait2OpponentUID)
            {
                if (pair.Value == uid)
                {
                    return pair.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Only opponent pets get a generated monster description; for the opponent character desc
        /// stays empty. The tooltip is anchored to the parent of the portrait sprite.
        /// </summary>
        private void showTooltipDesc(string uid)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            string desc = string.Empty;
            if (character.IsTitanOpponent(uid) == true)
            {
            }
            else
            {
                TitanPet titanPet = null;
                if (character.IsTitanOpponentPet(uid, ref titanPet) == true)
                {
                    desc = Utils.GenerateMonsterTooltipDesc(titanPet.ID, titanPet.Name, titanPet.Level, false);
                }
            }

            GameObject portrait = getPortraitByUID(uid);
            UITooltipEx.ShowText(desc, null, portrait.transform.parent.gameObject);
        }
    }
    /// <summary>
    /// Thin wrapper that owns the step index and forwards the GUI lifecycle to the panel on its
    /// "BaseFormationPanel" child.
    /// </summary>
    [ShowCharacterName]
    [ShowOtherCharacters]
    [ShowCharacter(true)]
    public class TitanFormationPanelGUIBehaviour : ModalGUIBehaviour
    {
        private TitanFormationPanel titanFormationPanel;

        private int currentStep;

        protected void Awake()
        {
            GameObject goContent = transform.FindChild("BaseFormationPanel").gameObject;
            titanFormationPanel = goContent.GetComponent<TitanFormationPanel>();
            if (titanFormationPanel == null)
            {
                titanFormationPanel = goContent.AddComponent<TitanFormationPanel>();
            }
        }

        /// <summary>
        /// The panel's Init runs before Prepare copies the step, so Prepare on this wrapper must be
        /// called before Init for the panel to start combat at the right step.
        /// </summary>
        public override void Init()
        {
            titanFormationPanel.Init();
            titanFormationPanel.Prepare(currentStep);

            base.Init();
        }

        /// <summary>
        /// Refresh, Hide and Dispose run the base first and then the panel, while Init runs the
        /// panel first.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            titanFormationPanel.Refresh();
        }

        public override void Hide()
        {
            base.Hide();
            titanFormationPanel.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();
            titanFormationPanel.Dispose();
        }

        public void Prepare(int step)
        {
            currentStep = step;
        }
    }
    public class TitanGUIBehaviour : GUIBehaviour
    {
        /// <summary>
        /// Set to true when the reset request is sent, and false in Awake.
        /// </summary>
        public bool IsResetting { get; set; }
        public Dictionary<int, int> dropInfos;

        private GameObject shopPanel;
        private GameObject randomEventTips;
        private GameObject dropItemTemplete;
        private GameObject goCloseButton;

        private GameObject goAnchorBottomRight;

        private UILabel labelRemainingResetTiems;
        private UILabel labelProgress;
        private TitanShopPanel titanShopPanel;

        private static Action hh;

        /// <summary>
        /// Caches labels and panels from GameObjectRef and attaches a TitanShopPanel to
        /// ShopPanel/Anim/Shop when none is held; that object is activated here, but its visibility
        /// follows shopPanel, which Init hides.
        /// </summary>
        private void Awake()
        {
            GameObjectRef goRef = GetComponent<GameObjectRef>();
            labelRemainingResetTiems = goRef["Label_RemainingResetTimes"].GetComponent<UILabel>();
            labelProgress = goRef["Label_Progress"].GetComponent<UILabel>();
            shopPanel = goRef["ShopPanel"];
            goAnchorBottomRight = goRef["Anchor_BottomRight"];

            IsResetting = false;

            if (titanShopPanel == null)
            {
                GameObject goAnim = shopPanel.transform.Find("Anim").gameObject;
                titanShopPanel = goAnim.transform.Find("Shop").gameObject.AddComponent<TitanShopPanel>();
            }

            titanShopPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Starts in the non-shop layout, draws both labels once, then subscribes to three
        /// character events; each Init needs a matching Dispose, or the handlers are attached more
        /// than once.
        /// </summary>
        public override void Init()
        {
            shopPanel.SetActive(false);
            goAnchorBottomRight.SetActive(true);
            labelProgress.transform.parent.gameObject.SetActive(true);

            redraw();

            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnTitanProgressReset += handleOnTitanProgressReset;
            character.OnTitanResetTimesChanged += handleOnTitanResetTimesChanged;
            character.OnTitanProgressChanged += handleOnTitanProgressChanged;
        }

        /// <summary>
        /// Unsubscribes exactly the handlers added in Init so the character no longer calls back
        /// into this behaviour after it is disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnTitanProgressReset -= handleOnTitanProgressReset;
            character.OnTitanResetTimesChanged -= handleOnTitanResetTimesChanged;
            character.OnTitanProgressChanged -= handleOnTitanProgressChanged;
        }

        /// <summary>
        /// The shop view and the bottom-right anchor plus progress label are shown alternately;
        /// onClickCloseShop reverses each step.
        /// </summary>
        private void onClickOpenShop()
        {
            goAnchorBottomRight.SetActive(false);
            labelProgress.transform.parent.gameObject.SetActive(false);

            shopPanel.SetActive(true);
            titanShopPanel.Init();
        }

        private void onClickCloseShop()
        {
            titanShopPanel.Dispose();
            shopPanel.SetActive(false);
            goAnchorBottomRight.SetActive(true);
            labelProgress.transform.parent.gameObject.SetActive(true);
        }

        private void onClickQuitButton()
        {
            MessageBox.Instance.Show("■ 确定要离开么？离开后还可以回来再战 ■",
                MessageBoxButtons.OK, quitTitan, MessageBoxButtons.Cancel, null, true
            );
        }

        /// <summary>
        /// Resets are refused once used times reach the daily maximum. Otherwise, after
        /// confirmation, IsResetting is set and a ResetTitanProgress message is sent with no
        /// callback; the labels update later through the reset and progress events.
        /// </summary>
        private void onClickResetButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.TitanResetTimes >= character.MaxTitanResetTimes)
            {
                NotifyCore.DisplayTextNotify("■ 今日重置次数已用完 ■");
                return;
            }
            MessageBox.Instance.Show("■ 确定要重置泰坦战争进度么 ■",
                MessageBoxButtons.OK, () =>
                {
                    IsResetting = true;
                    NetworkCore.Instance.Send(ResetTitanProgress.Build(), null);
                }, MessageBoxButtons.Cancel, null, false);
        }

        private void onClickRuleButton()
        {
            //no operation!
        }

        private void onClickRewardButton()
        {
            //no operation!
        }

        /// <summary>
        /// A progress reset changes both the remaining reset count and the progress, so both labels
        /// are redrawn.
        /// </summary>
        private void handleOnTitanProgressReset()
        {
            redrawRemainingResetTimes();
            redrawProgress();
        }

        private void handleOnTitanResetTimesChanged()
        {
            redrawRemainingResetTimes();
        }

        private void handleOnTitanProgressChanged()
        {
            redrawProgress();
        }

        private void redraw()
        {
            redrawRemainingResetTimes();
            redrawProgress();
        }

        private void redrawRemainingResetTimes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Remaining resets equal the maximum minus the times used; for example a maximum of 3
            // with 1 used shows 2.
            int remainingResetTimes = character.MaxTitanResetTimes - character.TitanResetTimes;

            labelRemainingResetTiems.text = string.Format("重置次数：{0}", remainingResetTimes);
        }

        /// <summary>
        /// Progress is shown one-based against the configured opponent count; TitanProgress 2 with
        /// OpponentNum 10 displays "3/10".
        /// </summary>
        private void redrawProgress()
        {
            labelProgress.text = string.Format("{0}/{1}",
                GameWorld.Instance.CurrentCharacter.TitanProgress + 1,
                TitanCore.Instance.TitanConfig.OpponentNum
            );
        }

        /// <summary>
        /// The stage change to CityTown runs as the ExitStage callback, so it happens only after
        /// the stage has finished exiting.
        /// </summary>
        private void quitTitan()
        {
            IGameStage currentStage = GameStageManager.Instance.CurrentStage;

            OlympusDebug.Assert(currentStage is TitanStage);
            (currentStage as TitanStage).ExitStage(delegate() { GameStageManager.Instance.ChangeStage(StageTag.CityTown); });
        }
    }

    public class TitanShopPanel : BaseShopPanel
    {
        /// <summary>
        /// The refresh cost depends on how many times the shop has been bought from; if it exceeds
        /// the character's Feat, a notification is shown and no request is sent, otherwise a
        /// refresh request for the Titan shop type is sent as an int.
        /// </summary>
        protected override void onClickRefresh()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            int refreshCostFeat = Formulas.CalcRefreshTitanShopCostFeat(character.TitanShopBuyTimes);
            if (refreshCostFeat > character.Feat)
            {
                NotifyCore.DisplayTextNotify("功勋不足");
                return;
            }
            NetworkCore.Instance.Send(RefreshShopItems.Build((int)ShopType.Titan), null);
        }

        /// <summary>
        /// Returns null when the character has no sell-item entry for the Titan shop.
        /// </summary>
        protected override Dictionary<int, ShopItemInfo> getShopSellItems()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.ShopSellItems.ContainsKey(ShopType.Titan) == false)
            {
                return null;
            }

            return character.ShopSellItems[ShopType.Titan];
        }

        /// <summary>
        /// Returns null when the character has no buy-item entry for the Titan shop.
        /// </summary>
        protected override List<int> getShopBuyItems()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.ShopBuyItems.ContainsKey(ShopType.Titan) == false)
            {
                return null;
            }

            return character.ShopBuyItems[ShopType.Titan];
        }

        protected override ShopType getShopType()
        {
            return ShopType.Titan;
        }

        /// <summary>
        /// Returns 0 when no next refresh time is stored for the Titan shop.
        /// </summary>
        protected override int getShopNextRefreshTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.ShopNextRefreshTime.ContainsKey(ShopType.Titan) == false)
            {
                return 0;
            }

            return character.ShopNextRefreshTime[ShopType.Titan];
        }

        /// <summary>
        /// Shows the refresh cost in Feat with the Feat icon instead of the base layout; the
        /// remaining-refresh label is hidden, and the ResourceAlignment parent is repositioned last
        /// because the new label text can change widths.
        /// </summary>
        protected override void redrawShopRemainRefreshTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            spriteRes.spriteName = "Icon_Feat";

            labelRemainRefresh.gameObject.SetActive(false);
            labelShopCostGem.text = Formulas.CalcRefreshTitanShopCostFeat(character.TitanShopBuyTimes).ToString();
            labelShopRemainGem.text = string.Format("(现有{0})", character.Feat);
            labelShopCostGem.transform.parent.gameObject.GetComponent<ResourceAlignment>().Reposition();
        }
    }

    /// <summary>
    /// Same displayer setup as the other formation panel, but with TrialSiteFormationDisplayer; the
    /// opponent lists and the press handler come from PVPFormationPanel.
    /// </summary>
    public class TrialSiteFormationPanel : PVPFormationPanel
    {
        protected override void ensureFormationDisplayer(IGameStage currentStage)
        {
            GameObject scene = currentStage.Scene;
            formationDisplayer = scene.GetComponent<TrialSiteFormationDisplayer>() as FormationDisplayer;
            if (formationDisplayer == null)
            {
                // The handler is attached only when the component is first added, so a displayer
                // reused from the scene keeps a single subscription.
                formationDisplayer = scene.AddComponent<TrialSiteFormationDisplayer>();
                (formationDisplayer as TrialSiteFormationDisplayer).OnOpponentPressed += handleOnOpponentPressed;
            }

            formationDisplayer.enabled = true;

            (formationDisplayer as TrialSiteFormationDisplayer).PrepareForDisplay(opponentUIDs, opponentGoddessUID);
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// The base combat start runs first, then the current stage, cast to TrialSiteStage, starts
        /// its challenge.
        /// </summary>
        protected override void startCombat()
        {
            base.startCombat();

            TrialSiteStage trialSiteStage = GameStageManager.Instance.CurrentStage as TrialSiteStage;
            trialSiteStage.StartChallenge();
        }

        /// <summary>
        /// Closes the trial site formation GUI after the base close handling has run.
        /// </summary>
        protected override void onClickCloseButton()
        {
            base.onClickCloseButton();
            GUIManager.Instance.CloseGUI(GUIPanel.TrialSiteFormation, true, false);
        }
    }

    /// <summary>
    /// Forwards the GUI lifecycle to the TrialSiteFormationPanel found or added on the
    /// "BaseFormationPanel" child; unlike the other wrapper it holds no step index.
    /// </summary>
    public class TrialSiteFormationPanelGUIBehaviour : ModalGUIBehaviour
    {
        private TrialSiteFormationPanel trialSiteFormationPanel;

        protected void Awake()
        {
            GameObject goContent = transform.FindChild("BaseFormationPanel").gameObject;
            trialSiteFormationPanel = goContent.GetComponent<TrialSiteFormationPanel>();
            if (trialSiteFormationPanel == null)
            {
                trialSiteFormationPanel = goContent.AddComponent<TrialSiteFormationPanel>();
            }
        }

        /// <summary>
        /// The panel is initialised before the base Init, matching the order used by the other
        /// formation wrapper.
        /// </summary>
        public override void Init()
        {
            trialSiteFormationPanel.Init();

            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();
            trialSiteFormationPanel.Refresh();
        }

        public override void Hide()
        {
            base.Hide();
            trialSiteFormationPanel.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();
            trialSiteFormationPanel.Dispose();
        }
    }
}
