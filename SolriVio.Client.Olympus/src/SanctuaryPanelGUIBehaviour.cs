/*
 * Drives the sanctuary ranking screen. Awake looks up prefab objects and clones one opponent card
 * for each numbered child under "Opponents". It also builds three attack rows, three guard rows
 * and three result rows, each filled with cloned portrait slots. Init clears the click lock and
 * the silent-refresh flag, redraws the labels, hides the reward, shop and result roots, subscribes
 * to the current character's events, and then sends the guard formation and total point requests.
 * A click goes through selectOpponent, which checks state and asks the server for the opponent's
 * line-up; the character's events then move the panel through line-up, combat rounds and the
 * result screen. SelectedOpponentIndex carries the chosen opponent between those steps, and
 * hasPanelOpened tells listeners when a sub-panel or the cooldown banner opens or closes.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;

#endregion

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Every redraw reads GameWorld.Instance.CurrentCharacter afresh. Apart from the UID and rank
    /// cached on each opponent card, the panel keeps no copy of the character's data, so a label is
    /// only as current as the last redraw or event handler that touched it.
    /// </summary>
    public class SanctuaryPanelGUIBehaviour : GUIBehaviour
    {
        #region 子类型

        /// <summary>
        /// One opponent card. Parent is the numbered slot under "Opponents". The labels sit inside
        /// the clone of the opponent template placed under that slot's "Anim" child. UID and
        /// SanctuaryRanking are copied from a ChallengeCharacter by RedrawOpponent, and
        /// StartChallenge sends them later.
        /// </summary>
        private class SanctuaryOpponentInfo
        {
            public UnityEngine.Transform Parent;

            /// <summary>
            /// Stays null until RedrawOpponent fills this card. It is the ID that the line-up info
            /// request and the challenge start send for this card.
            /// </summary>
            public String UID;

            public UILabel LabelName;
            public UILabel LabelLv;
            public UILabel LabelForce;

            /// <summary>
            /// The opponent's rank as it was at the card's last RedrawOpponent. StartChallenge
            /// sends it together with the player's own rank.
            /// </summary>
            public Int32 SanctuaryRanking;
            public UILabel LabelRanking;
        }

        #endregion

        #region 共有数据

        /// <summary>
        /// Index into both opponentInfos and the character's SanctuaryOpponents; -1 means no
        /// opponent is chosen. Awake and OnClickCloseButton set it to -1. selectOpponent sets it
        /// once its lock and panel checks pass, even when a later check refuses the click.
        /// </summary>
        public int SelectedOpponentIndex { get; private set; }

        #endregion

        #region 公共事件

        /// <summary>
        /// Raised with true when the shop, the attack or guard line-up, the cooldown banner or the
        /// gem shop prompt is shown. Raised with false when one of them is closed, or when Refresh
        /// finds no sub-panel open.
        /// </summary>
        public event Action<bool> hasPanelOpened;

        public event Action<bool> OnShowBuyChallengeTimesDialog;

        public event Action<int> OnSelectedOpponentChanged;

        /// <summary>
        /// Raised by OnClickCloseButton before the stage change, while the panel and its selection
        /// still exist.
        /// </summary>
        public event Action OnPreClosePanel;

        #endregion

        #region nGUI

        /// <summary>
        /// Three separate rank displays. redrawCharacterRanking writes the same rank into the
        /// Label_Ranking child of each one.
        /// </summary>
        private UnityEngine.GameObject goLabelRanking = null;
        private UnityEngine.GameObject goLabelRanking1 = null;
        private UnityEngine.GameObject goLabelRanking2 = null;
        /// <summary>
        /// Colour and grey versions of the reward icon. redrawReward shows the colour one and hides
        /// the grey one.
        /// </summary>
        private UnityEngine.GameObject goRewardColor = null;
        private UnityEngine.GameObject goRewardGrey = null;
        private UILabel labelCharacterForce = null;
        /// <summary>
        /// Source for the opponent cards. Awake clones it once for each numbered slot.
        /// </summary>
        private UnityEngine.GameObject goOppoentTemplate = null;
        /// <summary>
        /// Cooldown banner root. redrawCoolingInfo shows and hides it; onClickOpenShop and
        /// handleOnCanSanctuaryCombatRequested also hide it.
        /// </summary>
        private UnityEngine.GameObject goCoolingRoot = null;
        private UILabel labelCoolingDuration = null;
        private UILabel labelCoolingInfo = null;
        /// <summary>
        /// Ranking reward root, hidden by Init and onClickCloseRewardButton. Its Grid child carries
        /// the UICommonReward found or added in Awake.
        /// </summary>
        private UnityEngine.GameObject goRankingReward = null;
        private UILabel labelTimes = null;
        private UILabel labelTotalSanctuaryPoint = null;
        private UILabel labelSanctuaryPointPerHour = null;
        /// <summary>
        /// Shop root. Its active state counts in HasPanelActived and in the banner check of
        /// redrawCoolingInfo. The SanctuaryShopPanel component sits on its Anim/Shop child.
        /// </summary>
        private UnityEngine.GameObject shopPanel;
        private UICommonReward commonReward;
        /// <summary>
        /// Holds one entry for each child of the Opponents root. The entry's index is the number in
        /// the child's name minus one, and the same index is used into the character's
        /// SanctuaryOpponents array.
        /// </summary>
        private SanctuaryOpponentInfo[] opponentInfos;
        /// <summary>
        /// The five anchors and the opponent root are hidden together while the shop is open and
        /// shown again when it closes.
        /// </summary>
        private UnityEngine.GameObject goAnchorBottom;
        private UnityEngine.GameObject goAnchorCenter;
        private UnityEngine.GameObject goAnchorRight;
        private UnityEngine.GameObject goAnchorTopRight;
        private UnityEngine.GameObject goAnchorTopLeft;
        private UnityEngine.GameObject goOpponentRoot;

        #endregion

        #region Private Data

        /// <summary>
        /// Info request saved by selectOpponent when no attempts are left.
        /// handleOnSanctuaryChallengeTimeBuyed runs it once and clears it. A later refused
        /// selection replaces it with the request for the newer opponent.
        /// </summary>
        private Action startChallengeHander;

        private SanctuaryShopPanel sanctuaryShopPanel;

        private List<Int32> rankingRewardIndexs;

        private List<RewardType> rewardRule;

        /// <summary>
        /// Set for one second after an info request is sent; while it is set, selectOpponent
        /// returns at once. Init also clears it.
        /// </summary>
        private Boolean challengeLocked;

        private Int32 rankingDisplayIndex;

        private Int32 nextRecieveTime;

        private Int32 rankingNumOverlap;

        /// <summary>
        /// Set by handleOnCanSanctuaryCombatRequested. handleOnPVPOppoentInfoEnd clears it on the
        /// next reply and skips opening the line-up panel for that reply. Init also clears it.
        /// </summary>
        private Boolean isUpdateOpponent;

        #endregion

        #region Unity Interface

        /// <summary>
        /// Runs before Init. Each lookup uses a key of the prefab's GameObjectRef, so every key
        /// here must match a name registered there. Awake fills nine lists of portrait slots:
        /// twelve for each of the three attack rows, split into attack and defence; six for each of
        /// the three guard rows; and twelve for each of the three result rows.
        /// </summary>
        void Awake()
        {
            // Get reference of all game objects in prefabs
            GameObjectRef gameObjectReference = GetComponent<GameObjectRef>();

            goLabelRanking = gameObjectReference["Current_Ranking"];
            goLabelRanking1 = gameObjectReference["Current_Ranking_1"];
            goLabelRanking2 = gameObjectReference["Current_Ranking_2"];
            goRewardColor = gameObjectReference["Color"];
            goRewardGrey = gameObjectReference["Grey"];
            goOppoentTemplate = gameObjectReference["Opponent_Template"];
            goCoolingRoot = gameObjectReference["CoolDown"];
            goRankingReward = gameObjectReference["RankingReward"];
            shopPanel = gameObjectReference["ShopPanel"];
            goAnchorBottom = gameObjectReference["Anchor_Bottom"];
            goAnchorCenter = gameObjectReference["Anchor_Center"];
            goAnchorRight = gameObjectReference["Anchor_Right"];
            goAnchorTopRight = gameObjectReference["Anchor_TopRight"];
            goAnchorTopLeft = gameObjectReference["Anchor_TopLeft"];
            // The line-up, guard and result fields assigned from here on are declared in their own
            // regions further down.
            goAttackSetTeam = gameObjectReference["AttackSetTeam"];
            goTeamTemplete = gameObjectReference["TeamTempalt"];
            goPetItem = gameObjectReference["PetItem"];
            goDefSetTeam = gameObjectReference["DefSetTeam"];
            goResultSetTeam = gameObjectReference["Result"];
            goBattle = gameObjectReference["Battle"];
            // The round title is the panel's own Label_Title_Win entry. The result screen's win
            // title is looked up separately under the Result root below.
            labelCurrentRound = gameObjectReference["Label_Title_Win"].GetComponent<UILabel>();
            labelCoolingDuration = gameObjectReference["Label_CoolDown"].GetComponent<UILabel>();
            labelCoolingInfo = gameObjectReference["Label_Info"].GetComponent<UILabel>();

            labelCharacterForce = gameObjectReference["Label_Force"].GetComponent<UILabel>();
            labelTimes = gameObjectReference["Label_Times_Num"].GetComponent<UILabel>();
            labelTotalSanctuaryPoint = gameObjectReference["Label_Total_Num"].GetComponent<UILabel>();
            labelSanctuaryPointPerHour = gameObjectReference["Label_Reward_PerHour_Num"].GetComponent<UILabel>();

            // The template is deactivated before the loop, so each clone starts inactive and is
            // activated in the loop. The template itself stays hidden.
            goOppoentTemplate.SetActive(false);

            // Init opponents
            goOpponentRoot = gameObjectReference["Opponents"];
            int childCount = goOpponentRoot.transform.childCount;
            // The array is sized by the child count, so every opponent child needs a distinct
            // number from 1 up to that count.
            opponentInfos = new SanctuaryOpponentInfo[childCount];
            foreach (Transform child in gameObjectReference["Opponents"].transform)
            {
                // Opponent slots are matched by the first number in the child's name, counted from
                // 1. Children with no number are skipped and leave a null entry in the array. A
                // number larger than the child count would go past the end of the array.
                Int32 index = CommonUtils.GetFirstNumber(child.gameObject.name);
                if (index == -1)
                {
                    continue;
                }

                Int32 pos = index - 1;
                // pos is index - 1, so a child named "Opponent3" fills opponentInfos[2].
                opponentInfos[pos] = new SanctuaryOpponentInfo { Parent = child };

                // Each card is parented under its slot's Anim child, so the slot's Parent
                // transform contains every object of the card. onClickOpponent relies on this when
                // it matches clicks with IsChildOf.
                UnityEngine.Transform anim = child.Find("Anim");

                UnityEngine.GameObject goOpponent = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(goOppoentTemplate);
                goOpponent.SetActive(true);
                CommonUtils.SetParent(goOpponent, anim);

                // Label paths inside the clone: Player/Label_NameLv/Name and Lv,
                // Player/Label_Force/Force, and for the rank Player/Label_Ranking/Force.
                Transform nameAndLv = goOpponent.transform.Find("Player").Find("Label_NameLv");
                Transform nameLabel = nameAndLv.Find("Name");
                opponentInfos[pos].LabelName = nameLabel.GetComponent<UILabel>();
                Transform lvLabel = nameAndLv.Find("Lv");
                opponentInfos[pos].LabelLv = lvLabel.GetComponent<UILabel>();

                Transform forceLabel = goOpponent.transform.Find("Player").Find("Label_Force").Find("Force");
                opponentInfos[pos].LabelForce = forceLabel.GetComponent<UILabel>();

                Transform rankingLabel = goOpponent.transform.Find("Player").Find("Label_Ranking").Find("Force");
                opponentInfos[pos].LabelRanking = rankingLabel.GetComponent<UILabel>();
            }
            // Opponents stay hidden until RedrawOpponent fills in each one that has data.
            HideOpponents();
            // -1 marks that no opponent is chosen yet. StartChallenge needs a real selection
            // before it runs.
            SelectedOpponentIndex = -1;

            //init ranking Rewards
            GameObjectRef gameObjectReference1 = goRankingReward.GetComponent<GameObjectRef>();
            // The Grid's existing UICommonReward is used when it has one. A new one is added only
            // when none is found.
            commonReward = gameObjectReference1["Grid"].GetComponent<UICommonReward>();
            if (commonReward == null)
            {
                commonReward = gameObjectReference1["Grid"].AddComponent<UICommonReward>();
            }

            #region init shop

            // The field is null at this point, so the shop component is added to Anim/Shop under
            // the shop root. onClickOpenShop and onClickCloseShop later call Init and Dispose on
            // it.
            if (sanctuaryShopPanel == null)
            {
                sanctuaryShopPanel = shopPanel.transform.Find("Anim").Find("Shop")
                                              .gameObject.AddComponent<SanctuaryShopPanel>();
            }
            // The shop component's own object is switched on. Whether the shop shows depends on
            // shopPanel, which Init hides.
            sanctuaryShopPanel.gameObject.SetActive(true);

            #endregion

            // 布阵
            goTeams = new List<UnityEngine.GameObject>();
            // Attack rows are keyed "1" to "3" in AttackSetTeam. Their position 0 to 2 in goTeams
            // is the round index that redrawTeamInfos and onClickSettingFormation use.
            GameObjectRef gor = goAttackSetTeam.GetComponent<GameObjectRef>();
            goTeams.Add(gor["1"]);
            goTeams.Add(gor["2"]);
            goTeams.Add(gor["3"]);

            //init sanctuary opponent pets
            goAttackLists = new List<UnityEngine.GameObject>[3];
            goDefenceLists = new List<UnityEngine.GameObject>[3];
            int i = 0;
            foreach (UnityEngine.GameObject goTeam in goTeams)
            {
                // Each row gets its own clone of the team template. The clone is named TeamInfo
                // below, so the redraw methods can find it with Find("TeamInfo").
                UnityEngine.GameObject goTeamInstance =
                    (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(goTeamTemplete);
                GameObjectRef goNewRef = goTeamInstance.GetComponent<GameObjectRef>();
                List<UnityEngine.GameObject> goSpriteArray = new List<UnityEngine.GameObject>();
                goSpriteArray.Add(goNewRef["Atk1"]);
                goSpriteArray.Add(goNewRef["Atk2"]);
                goSpriteArray.Add(goNewRef["Atk3"]);
                goSpriteArray.Add(goNewRef["Atk4"]);
                goSpriteArray.Add(goNewRef["Atk5"]);
                goSpriteArray.Add(goNewRef["Atk6"]);
                goSpriteArray.Add(goNewRef["Def1"]);
                goSpriteArray.Add(goNewRef["Def2"]);
                goSpriteArray.Add(goNewRef["Def3"]);
                goSpriteArray.Add(goNewRef["Def4"]);
                goSpriteArray.Add(goNewRef["Def5"]);
                goSpriteArray.Add(goNewRef["Def6"]);
                goAttackLists[i] = new List<UnityEngine.GameObject>();
                goDefenceLists[i] = new List<UnityEngine.GameObject>();

                for (int j = 0; j < goSpriteArray.Count; ++j)
                {
                    UnityEngine.GameObject DetailPetItemGO =
                        (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(goPetItem);
                    DetailPetItemGO.transform.parent = goSpriteArray[j].transform;
                    // Setting transform.parent keeps the world position and scale. Both are reset
                    // here so the item sits exactly on its slot at unit scale.
                    DetailPetItemGO.transform.localPosition = UnityEngine.Vector3.zero;
                    DetailPetItemGO.transform.localScale = UnityEngine.Vector3.one;
                    DetailPetItemGO.SetActive(true);
                    // The first half of the twelve slots, Atk1 to Atk6, holds the attack
                    // portraits. The rest, Def1 to Def6, holds the defence portraits. This relies
                    // on the order in which the slots were added above.
                    if (j < goSpriteArray.Count/2)
                    {
                        goAttackLists[i].Add(DetailPetItemGO);
                    }
                    else
                    {
                        goDefenceLists[i].Add(DetailPetItemGO);
                    }
                }
                // The row is parented to its slot only after all twelve items are placed, and it
                // gets the same local reset.
                goTeamInstance.transform.parent = goTeam.transform;
                goTeamInstance.transform.localPosition = UnityEngine.Vector3.zero;
                goTeamInstance.transform.localScale = UnityEngine.Vector3.one;
                goTeamInstance.name = "TeamInfo";
                goTeamInstance.SetActive(true);
                ++i;
            }

            // 守卫阵型
            goDefTeams = new List<UnityEngine.GameObject>();
            // Guard rows use the same "1" to "3" keys inside DefSetTeam. Their list position is
            // the team index given to the guard formation panel.
            GameObjectRef gor1 = goDefSetTeam.GetComponent<GameObjectRef>();
            goDefTeams.Add(gor1["1"]);
            goDefTeams.Add(gor1["2"]);
            goDefTeams.Add(gor1["3"]);
            // The guard template is looked up inside the guard root, unlike the attack template,
            // which comes from the panel's own references.
            goDefTeamTemplete = gor1["TeamDefTempalt"];
            // Guard rows show only the player's own units, so each row holds six slots and has no
            // defence list.
            goDefAttackLists = new List<UnityEngine.GameObject>[3];
            i = 0;
            foreach (UnityEngine.GameObject goTeam in goDefTeams)
            {
                UnityEngine.GameObject goTeamInstance =
                    (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(goDefTeamTemplete);
                GameObjectRef goNewRef = goTeamInstance.GetComponent<GameObjectRef>();
                List<UnityEngine.GameObject> goSpriteArray = new List<UnityEngine.GameObject>();
                // Only Atk1 to Atk6 are taken from the guard template, and all six clones go to
                // goDefAttackLists.
                goSpriteArray.Add(goNewRef["Atk1"]);
                goSpriteArray.Add(goNewRef["Atk2"]);
                goSpriteArray.Add(goNewRef["Atk3"]);
                goSpriteArray.Add(goNewRef["Atk4"]);
                goSpriteArray.Add(goNewRef["Atk5"]);
                goSpriteArray.Add(goNewRef["Atk6"]);
                goDefAttackLists[i] = new List<UnityEngine.GameObject>();

                for (int j = 0; j < goSpriteArray.Count; ++j)
                {
                    UnityEngine.GameObject DetailPetItemGO =
                        (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(goPetItem);
                    DetailPetItemGO.transform.parent = goSpriteArray[j].transform;
                    DetailPetItemGO.transform.localPosition = UnityEngine.Vector3.zero;
                    DetailPetItemGO.transform.localScale = UnityEngine.Vector3.one;
                    DetailPetItemGO.SetActive(true);
                    goDefAttackLists[i].Add(DetailPetItemGO);
                }
                goTeamInstance.transform.parent = goTeam.transform;
                goTeamInstance.transform.localPosition = UnityEngine.Vector3.zero;
                goTeamInstance.transform.localScale = UnityEngine.Vector3.one;
                goTeamInstance.name = "TeamInfo";
                goTeamInstance.SetActive(true);
                ++i;
            }

            //战斗结果
            goResultTeams = new List<UnityEngine.GameObject>();
            // Result rows sit under the Result root with the same three keys. The win and lose
            // titles come from the same GameObjectRef.
            GameObjectRef gor3 = goResultSetTeam.GetComponent<GameObjectRef>();
            goResultWin = gor3["Label_Title_Win"];
            goResultLose = gor3["Label_Title_Lose"];
            goResultTeams.Add(gor3["1"]);
            goResultTeams.Add(gor3["2"]);
            goResultTeams.Add(gor3["3"]);
            // The gradients from the win and lose titles are saved here. Result labels reuse them
            // so that a "胜" or "负" label gets the matching colours.
            colorgradientBottomLose = goResultLose.GetComponent<UILabel>().gradientBottom;
            colorgradientBottomWin = goResultWin.GetComponent<UILabel>().gradientBottom;
            colorgradientTopLose = goResultLose.GetComponent<UILabel>().gradientTop;
            colorgradientTopWin = goResultWin.GetComponent<UILabel>().gradientTop;
            // Result rows use the attack template and the same twelve-slot split as the attack
            // rows. They are kept in lists of their own, so a result redraw does not touch the
            // line-up rows.
            goResultAttackLists = new List<UnityEngine.GameObject>[3];
            goResultDefenceLists = new List<UnityEngine.GameObject>[3];
            i = 0;
            foreach (UnityEngine.GameObject goTeam in goResultTeams)
            {
                UnityEngine.GameObject goTeamInstance =
                    (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(goTeamTemplete);
                GameObjectRef goNewRef = goTeamInstance.GetComponent<GameObjectRef>();
                List<UnityEngine.GameObject> goSpriteArray = new List<UnityEngine.GameObject>();
                goSpriteArray.Add(goNewRef["Atk1"]);
                goSpriteArray.Add(goNewRef["Atk2"]);
                goSpriteArray.Add(goNewRef["Atk3"]);
                goSpriteArray.Add(goNewRef["Atk4"]);
                goSpriteArray.Add(goNewRef["Atk5"]);
                goSpriteArray.Add(goNewRef["Atk6"]);
                goSpriteArray.Add(goNewRef["Def1"]);
                goSpriteArray.Add(goNewRef["Def2"]);
                goSpriteArray.Add(goNewRef["Def3"]);
                goSpriteArray.Add(goNewRef["Def4"]);
                goSpriteArray.Add(goNewRef["Def5"]);
                goSpriteArray.Add(goNewRef["Def6"]);
                // Result rows only show the outcome, so the set-formation button is hidden here.
                goNewRef["Button_Set"].SetActive(false);
                goResultAttackLists[i] = new List<UnityEngine.GameObject>();
                goResultDefenceLists[i] = new List<UnityEngine.GameObject>();
                for (int j = 0; j < goSpriteArray.Count; ++j)
                {
                    UnityEngine.GameObject DetailPetItemGO =
                        (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(goPetItem);
                    DetailPetItemGO.transform.parent = goSpriteArray[j].transform;
                    DetailPetItemGO.transform.localPosition = UnityEngine.Vector3.zero;
                    DetailPetItemGO.transform.localScale = UnityEngine.Vector3.one;
                    DetailPetItemGO.SetActive(true);
                    if (j < goSpriteArray.Count/2)
                    {
                        goResultAttackLists[i].Add(DetailPetItemGO);
                    }
                    else
                    {
                        goResultDefenceLists[i].Add(DetailPetItemGO);
                    }
                }
                goTeamInstance.transform.parent = goTeam.transform;
                goTeamInstance.transform.localPosition = UnityEngine.Vector3.zero;
                goTeamInstance.transform.localScale = UnityEngine.Vector3.one;
                goTeamInstance.name = "TeamInfo";
                goTeamInstance.SetActive(true);
                ++i;
            }
        }

        #endregion

        #region Base Override

        /// <summary>
        /// Does nothing when there is no current character; in that case no handlers are registered
        /// either.
        /// </summary>
        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            // Both flags are reset, so a lock or a pending silent refresh from an earlier opening
            // does not carry over.
            challengeLocked = false;
            isUpdateOpponent = false;

            // Redraw runs before the hides below, so the cooldown check inside it reads the shop
            // panel's state from before this Init.
            Redraw();

            // The reward, shop and result roots start hidden. goBattle and the two line-up roots
            // keep whatever state they had.
            goRankingReward.SetActive(false);
            shopPanel.SetActive(false);
            goResultSetTeam.SetActive(false);

            RegisterEventHandlers();

            // Handlers are registered before these requests, so their replies are caught by this
            // panel.
            NetworkCore.Instance.Send(RequestFormationForSanctuaryGuard.Build());
            NetworkCore.Instance.Send(RequestTotalSanctuaryPoint.Build());
        }

        /// <summary>
        /// Redraws every label from the current character. If the cooldown banner is visible,
        /// redrawCoolingInfo raises hasPanelOpened(true) first, and the check below can raise false
        /// right after, because the banner is not one of the roots in HasPanelActived.
        /// </summary>
        public override void Refresh()
        {
            Redraw();

            // When no sub-panel is open, listeners are told the panel is closed, so outside state
            // is reset after a redraw.
            if (!HasPanelActived())
            {
                if (hasPanelOpened != null)
                {
                    hasPanelOpened(false);
                }
            }
        }

        public override void Dispose()
        {
            // Handlers are removed from the same current character they were added to. If the
            // character has changed since, the old subscriptions stay.
            base.Dispose();

            DeregisterEventHandlers();

            // The cards are hidden last, so a later opening shows no card until RedrawOpponent
            // fills one.
            HideOpponents();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns at once while opponentInfos is still null, as it is before Awake has run.
        /// </summary>
        public void HideOpponents()
        {
            if (opponentInfos == null)
            {
                return;
            }

            // This loop has no null check, so every entry in opponentInfos must be filled by Awake
            // before this runs.
            foreach (SanctuaryOpponentInfo o in opponentInfos)
            {
                o.Parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Copies one opponent from the character's SanctuaryOpponents into the card at the same
        /// index and shows that card. Each guard returns without touching the card, so an index
        /// with no data leaves the card as it was, which is hidden after HideOpponents. Example:
        /// index 2 reads SanctuaryOpponents[2] into opponentInfos[2], the slot whose child name
        /// holds the number 3.
        /// </summary>
        public void RedrawOpponent(int index)
        {
            if (index < 0)
            {
                return;
            }

            ChallengeCharacter[] sanctuaryOpponents = GameWorld.Instance.CurrentCharacter.SanctuaryOpponents;
            if (sanctuaryOpponents == null)
            {
                return;
            }

            if (index >= sanctuaryOpponents.Length)
            {
                return;
            }

            ChallengeCharacter opponent = sanctuaryOpponents[index];
            if (opponent == null)
            {
                return;
            }

            // Both asserts expect Awake to have built a card at this index.
            OlympusDebug.Assert(index < opponentInfos.Length);
            SanctuaryOpponentInfo optionInfo = opponentInfos[index];
            OlympusDebug.Assert(optionInfo != null);
            optionInfo.UID = opponent.UID;
            optionInfo.LabelName.text = opponent.Name;
            // Example: level 35 shows as "Lv.35".
            optionInfo.LabelLv.text = "Lv." + opponent.Level;
            optionInfo.LabelForce.text = opponent.Force.ToString();
            optionInfo.SanctuaryRanking = opponent.Ranking;
            optionInfo.LabelRanking.text = opponent.Ranking.ToString();

            // The card is shown only after every label and cached value is set.
            optionInfo.Parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Subscribes seventeen handlers to the current character, or none when there is no
        /// character. Each call adds another subscription, because C# events keep duplicates, so
        /// every call must be paired with one DeregisterEventHandlers call.
        /// </summary>
        public void RegisterEventHandlers()
        {
            Character c = GameWorld.Instance.CurrentCharacter;
            if (c == null)
            {
                return;
            }

            c.OnSanctuaryChallengeTimesChanged += handleOnSanctuaryChallengeTimesChanged;
            c.OnSanctuaryRankingChanged += handleOnRankingChanged;
            c.OnSanctuaryChallengeInvalid += handleOnSanctuaryChallengeInvalid;
            c.OnSanctuaryCoolingEliminated += handleOnSanctuaryCoolingEliminated;
            c.OnSanctuaryCoolingDurationSet += handleOnSanctuaryCoolingDurationSet;
            c.OnIsInSanctuaryCoolingChanged += handleOnIsInSanctuaryCoolingChanged;
            // This gem-cost change event is the one that completes the purchase of an attempt. Its
            // handler finishes the buy operation and runs any stored info request.
            c.OnSanctuaryChallengeTimeNeedGemChanged += handleOnSanctuaryChallengeTimeBuyed;
            c.OnSanctuaryReceivedReward += handleOnReceivedReward;
            c.OnPVPOppoentInfoEnd += handleOnPVPOppoentInfoEnd;
            c.OnSanctuaryChangeFormationSucceed += handleOnSanctuaryChangeFormationSucceed;
            c.OnSanctuaryRoundRefreshed += handleOnSanctuaryRoundRefreshed;
            c.OnSanctuaryChangedGuardFormationClientSucceed += handleOnSanctuaryChangedGuardFormationClientSucceed;
            c.OnSanctuaryChangeFormationFailed += handleOnSanctuaryChangeFormationFailed;
            c.OnTotalSanctuaryPointChanged += handleOnTotalSanctuaryPointChanged;
            c.OnCanSanctuaryCombatRequested += handleOnCanSanctuaryCombatRequested;
            c.OnSanctuaryChangedGuardFormationSucceed += handleOnSanctuaryChangedGuardFormationSucceed;
            c.OnSanctuaryChangedGuardFormationFailed += handleOnSanctuaryChangedGuardFormationFailed;
        }

        /// <summary>
        /// Removes the same seventeen handlers from whichever character is current at the time of
        /// the call.
        /// </summary>
        public void DeregisterEventHandlers()
        {
            Character c = GameWorld.Instance.CurrentCharacter;
            if (c == null)
            {
                return;
            }

            c.OnSanctuaryChallengeTimesChanged -= handleOnSanctuaryChallengeTimesChanged;
            c.OnSanctuaryRankingChanged -= handleOnRankingChanged;
            c.OnSanctuaryChallengeInvalid -= handleOnSanctuaryChallengeInvalid;
            c.OnSanctuaryCoolingEliminated -= handleOnSanctuaryCoolingEliminated;
            c.OnSanctuaryCoolingDurationSet -= handleOnSanctuaryCoolingDurationSet;
            c.OnIsInSanctuaryCoolingChanged -= handleOnIsInSanctuaryCoolingChanged;
            c.OnSanctuaryChallengeTimeNeedGemChanged -= handleOnSanctuaryChallengeTimeBuyed;
            c.OnSanctuaryReceivedReward -= handleOnReceivedReward;
            c.OnPVPOppoentInfoEnd -= handleOnPVPOppoentInfoEnd;
            c.OnSanctuaryChangeFormationSucceed -= handleOnSanctuaryChangeFormationSucceed;
            c.OnSanctuaryRoundRefreshed -= handleOnSanctuaryRoundRefreshed;
            c.OnSanctuaryChangedGuardFormationClientSucceed -= handleOnSanctuaryChangedGuardFormationClientSucceed;
            c.OnSanctuaryChangeFormationFailed -= handleOnSanctuaryChangeFormationFailed;
            c.OnTotalSanctuaryPointChanged -= handleOnTotalSanctuaryPointChanged;
            c.OnCanSanctuaryCombatRequested -= handleOnCanSanctuaryCombatRequested;
            c.OnSanctuaryChangedGuardFormationSucceed -= handleOnSanctuaryChangedGuardFormationSucceed;
            c.OnSanctuaryChangedGuardFormationFailed -= handleOnSanctuaryChangedGuardFormationFailed;
        }

        #region Challenge

        /// <summary>
        /// 开始挑战
        /// </summary>
        public void StartChallenge()
        {
            // Sends the challenge start for the chosen card as an online operation.
            // handleOnCanSanctuaryCombatRequested completes it on acceptance and
            // handleOnSanctuaryChallengeInvalid on rejection.
            Character self = GameWorld.Instance.CurrentCharacter;
            if (self == null)
            {
                return;
            }

            OlympusDebug.Assert(SelectedOpponentIndex < opponentInfos.Length);
            // SelectedOpponentIndex must be 0 or more here. If it is -1, the array access throws.
            SanctuaryOpponentInfo opponentInfo = opponentInfos[SelectedOpponentIndex];

            // Both ranks are sent as the client sees them: the player's current rank and the
            // card's rank cached at its last redraw.
            OperationCore.Instance.DoOnlineOperation(OperationType.SanctuaryChallengeStart,
                                                     SanctuaryChallengeStart.Build(opponentInfo.UID, self.SanctuaryRanking,
                                                                                   opponentInfo.SanctuaryRanking));
        }

        #endregion

        /// <summary>
        /// 判断是否在显示对手信息
        /// </summary>
        /// <returns></returns>
        public bool IsDisplayingOpponent()
        {
            // Returns true as soon as one card slot is active, and false when opponentInfos is
            // null or every slot is hidden.
            if (opponentInfos == null)
            {
                return false;
            }

            foreach (SanctuaryOpponentInfo info in opponentInfos)
            {
                if (info.Parent.gameObject.activeSelf)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 阵型，商店，结果
        /// </summary>
        /// <returns></returns>
        public bool HasPanelActived()
        {
            // True when any of five roots is active: shop, battle, attack line-up, guard line-up
            // or result. The cooldown banner and the reward root are not checked. selectOpponent
            // and Refresh both rely on this test.
            return shopPanel.activeSelf || goBattle.activeSelf || goAttackSetTeam.activeSelf || goDefSetTeam.activeSelf ||
                   goResultSetTeam.activeSelf;
        }

        public void RepositionCombatResult()
        {
            if (goResultSetTeam.activeSelf)
            {
                // The grid on the Pos child is repositioned only while the result screen is
                // active; otherwise the call does nothing.
                goResultSetTeam.transform.Find("Pos").GetComponent<UIGrid>().Reposition();
            }
        }

        #endregion

        #region 布阵

        /// <summary>
        /// Row template cloned in Awake, three times for attack rows and three times for result
        /// rows.
        /// </summary>
        private UnityEngine.GameObject goTeamTemplete;
        private UnityEngine.GameObject goAttackSetTeam;
        /// <summary>
        /// Portrait item cloned into every slot of every row. Awake makes 36 + 18 + 36 = 90 clones
        /// in all.
        /// </summary>
        private UnityEngine.GameObject goPetItem;
        private List<UnityEngine.GameObject> goTeams;
        /// <summary>
        /// For each round, six slots for the player's line-up; goDefenceLists holds the opponent's
        /// six slots for the same round.
        /// </summary>
        private List<UnityEngine.GameObject>[] goAttackLists;
        private List<UnityEngine.GameObject>[] goDefenceLists;

        /// <summary>
        /// Hides the attack line-up and reports the close. Nothing is sent to the server here.
        /// </summary>
        private void onClickCloseSetTeam()
        {
            goAttackSetTeam.SetActive(false);

            if (hasPanelOpened != null)
            {
                hasPanelOpened(false);
            }
        }

        #endregion

        #region 选择对手

        /// <summary>
        /// Checks a chosen opponent and asks the server for that opponent's line-up. The reply, in
        /// handleOnPVPOppoentInfoEnd, opens the attack line-up panel. The checks run in this order:
        /// lock, open sub-panel, character, own rank, index, cooldown, opponent present, and not
        /// the player. Example: index 1 with two attempts left sends the info request for card 1,
        /// locks clicks for one second and raises hasPanelOpened(true).
        /// </summary>
        public void selectOpponent(int index)
        {
            // 请求太频繁，稍等会
            if (challengeLocked)
            {
                return;
            }

            // 有窗口显示出来了
            if (HasPanelActived())
            {
                return;
            }

            // The index is stored only once the lock and panel checks pass, so a refused click
            // keeps the opponent whose line-up StartChallenge and
            // handleOnCanSanctuaryCombatRequested go on with.
            SelectedOpponentIndex = index;

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            // 冠军之战排名小于0
            if (character.SanctuaryRanking <= 0)
            {
                // Unranked players get no notice; the click is simply dropped.
                return;
            }

            // Index -1 comes from onClickOpponent or onClickChallengeButton when the clicked
            // object lies under no card.
            if (index < 0)
            {
                NotifyCore.DisplayTextNotify("■ 请选择挑战对手 ■");
                return;
            }

            if (character.IsInSanctuaryCooling)
            {
                NotifyCore.DisplayTextNotify("■ 冠军之战挑战冷却中 ■");
                return;
            }

            ChallengeCharacter[] opponents = character.SanctuaryOpponents;
            // A null list and an index past its end both show the same missing-opponent notice.
            if (opponents == null || index >= opponents.Length)
            {
                NotifyCore.DisplayTextNotify("■ 挑战对手不存在 ■");
                return;
            }

            ChallengeCharacter opponent = opponents[index];

            if (opponent == null)
            {
                NotifyCore.DisplayTextNotify("■ 挑战对手不存在 ■");
                return;
            }

            // character.UID must not be null here, because Equals is called on it.
            if (character.UID.Equals(opponent.UID))
            {
                NotifyCore.DisplayTextNotify("■ 自己打自己是很不成熟的想法呦 ■");
                return;
            }

            // The info request is held in a delegate so it can run now, or after an extra attempt
            // has been bought.
            Action action = delegate
                                {
                                    // The card is read when the delegate runs, not when it is
                                    // made. After a purchase, the request therefore uses the
                                    // card's UID at that later time.
                                    OlympusDebug.Assert(index < opponentInfos.Length);
                                    SanctuaryOpponentInfo opponentInfo = opponentInfos[index];
                                    OperationCore.Instance.DoOnlineOperation(
                                        OperationType.RequestPVPOppoentInfo,
                                        RequestPVPOppoentInfo.Build(opponentInfo.UID, CombatSource.Sanctuary));
                                };
            // With no attempts left, the request is stored and runs only after the purchase is
            // confirmed in handleOnSanctuaryChallengeTimeBuyed.
            if (character.SanctuaryChallengeTimes < 1)
            {
                // 弹出提示框，点击购买挑战次数
                MessageBox.Instance.Show(
                    string.Format("挑战次数不足，消耗{0}钻石购买一次挑战机会？", character.BuySanctuaryChallengeTimeNeedGem),
                    MessageBoxButtons.Cancel, null, MessageBoxButtons.OK, delegate
                                                                              {
                                                                                  onClickBuyTimesConfirmButton();
                                                                              },
                    true);
                // The request is stored after the box is shown. OK calls
                // onClickBuyTimesConfirmButton, which may open the gem shop instead of buying; the
                // request then stays stored until a purchase succeeds.
                startChallengeHander = action;
            }
            else
            {
                // The request runs at once. The one-second lock is set only on this branch, so
                // showing the purchase prompt does not lock clicks.
                action();

                challengeLocked = true;
                // The timer callback clears the lock after 1000 ms, so clicks within one second of
                // a request are ignored.
                Timer.SetTimer(1000, delegate(System.Object sender, System.Timers.ElapsedEventArgs e)
                                         {
                                             challengeLocked = false;
                                         }, false);
                if (hasPanelOpened != null)
                {
                    hasPanelOpened(true);
                }
            }
        }

        #endregion

        #region 战斗结果

        /// <summary>
        /// Result screen root. Its Pos child holds the grid that RepositionCombatResult lays out.
        /// </summary>
        private UnityEngine.GameObject goResultSetTeam;
        private List<UnityEngine.GameObject> goResultTeams;
        private List<UnityEngine.GameObject>[] goResultAttackLists;
        private List<UnityEngine.GameObject>[] goResultDefenceLists;
        /// <summary>
        /// Win and lose titles. redrawResultTeamInfos shows one and hides the other, and Awake
        /// copies their label gradients into the four colour fields below.
        /// </summary>
        private UnityEngine.GameObject goResultWin;
        private UnityEngine.GameObject goResultLose;
        /// <summary>
        /// Battle root. handleOnCanSanctuaryCombatRequested shows it, and it is hidden when a
        /// series result is shown.
        /// </summary>
        private UnityEngine.GameObject goBattle;
        /// <summary>
        /// Round title, written by redrawCurrentRound as the played round plus one.
        /// </summary>
        private UILabel labelCurrentRound;
        private Color colorgradientBottomWin;
        private Color colorgradientBottomLose;
        private Color colorgradientTopWin;
        private Color colorgradientTopLose;

        private void onClicklCloseResult()
        {
            goResultSetTeam.SetActive(false);

            // character is used without a null check, so the close button is expected to be
            // reachable only while a character exists.
            Character character = GameWorld.Instance.CurrentCharacter;
            // The round state is reset before the cooldown is reported, so later redraws no longer
            // take the series as running.
            character.ResetSanctuaryRound();

            // After a series, the seconds spent in cooldown are reported. Example: a cooldown that
            // started 90.7 s ago sends 90, because the cast to Int32 truncates.
            if (GameWorld.Instance.CurrentCharacter.IsInSanctuaryCooling)
            {
                Int32 elapsedSeconds =
                    (Int32)(DateTime.Now - GameWorld.Instance.CurrentCharacter.SanctuaryCoolingStartTime).TotalSeconds;
                NetworkCore.Instance.Send(SanctuaryCoolingDelay.Build(elapsedSeconds));
            }

            if (hasPanelOpened != null)
            {
                hasPanelOpened(false);
            }
        }

        #endregion

        #region 守卫

        private UnityEngine.GameObject goDefTeamTemplete;
        private UnityEngine.GameObject goDefSetTeam;
        private List<UnityEngine.GameObject> goDefTeams;
        private List<UnityEngine.GameObject>[] goDefAttackLists;

        private void onClickSettingDefFormation(UnityEngine.GameObject go)
        {
            // The button sits four levels below the team root: button, then TeamInfo instance,
            // then team slot. If the prefab depth changes, IndexOf returns -1 and the click is
            // ignored.
            Int32 i = goDefTeams.IndexOf(go.transform.parent.parent.parent.parent.gameObject);
            if (i == -1)
            {
                return;
            }
            // The guard formation panel is given the team index, 0 to 2, before it is opened.
            SanctuaryGuardFormationPanelGUIBehaviour p =
                GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryGuardFormation) as
                SanctuaryGuardFormationPanelGUIBehaviour;
            p.Prepare(i);
            GUIManager.Instance.OpenGUI(GUITab.SanctuaryGuardFormation);
        }

        private void onClickCloseChangeGuard()
        {
            // All three guard line-ups are always sent before the end message, which completes the
            // operation on success or failure.
            for (Int32 i = 0; i < 3; i++)
            {
                // Example: team 1 sends FormationForSanctuaryGuard[1]. The loop expects three
                // guard formations on the character.
                NetworkCore.Instance.Send(
                    ChangeSanctuaryGuardFormation.Build(i,
                                                        GameWorld.Instance.CurrentCharacter.
                                                                  FormationForSanctuaryGuard[i]));
            }

            // Completed by handleOnSanctuaryChangedGuardFormationSucceed or by
            // handleOnSanctuaryChangedGuardFormationFailed.
            OperationCore.Instance.DoOnlineOperation(OperationType.ChangeSanctuaryGuardFormationEnd,
                                                     ChangeSanctuaryGuardFormationEnd.Build());
        }

        private void onClickStartCombatButton()
        {
            Character c = GameWorld.Instance.CurrentCharacter;
            // Every round needs at least one unit placed. An empty line-up stops the challenge
            // before anything is sent.
            foreach (Dictionary<string, int> challengeFormation in c.FormationForSanctuary)
            {
                if (challengeFormation.Count <= 0)
                {
                    NotifyCore.DisplayTextNotify("布阵信息有误");
                    return;
                }
            }
            // StartChallenge uses SelectedOpponentIndex from the earlier selectOpponent call that
            // opened this line-up.
            StartChallenge();
        }

        /// <summary>
        /// Called from handleOnCanSanctuaryCombatRequested once the challenge is accepted.
        /// </summary>
        public void RequestSanctuaryombat()
        {
            // The timer callback runs after 1000 ms and sends the combat request once, because the
            // last argument is false.
            Timer.SetTimer(1000, (sim, e) => NetworkCore.Instance.Send(RequestSanctuaryCombat.Build()), false);
        }

        /// <summary>
        /// Opens the guard line-up and fills its three rows from FormationForSanctuaryGuard, then
        /// reports the open panel. While this root is active, redrawCoolingInfo keeps the banner
        /// hidden.
        /// </summary>
        private void onClickGuardFormation()
        {
            goDefSetTeam.SetActive(true);
            redrawDefTeamInfos();

            if (hasPanelOpened != null)
            {
                hasPanelOpened(true);
            }
        }

        #endregion

        #region 选择别人

        /// <summary>
        /// Asks for a new opponent list. Unlike selectOpponent, no lock or panel check applies.
        /// </summary>
        private void OnClickRefreshButton()
        {
            NetworkCore.Instance.Send(RefreshSanctuaryOpponents.Build());
        }

        private void onClickSettingFormation(UnityEngine.GameObject go)
        {
            // This uses the same four-parent climb as the guard buttons. The index found is the
            // round, 0 to 2, given to the formation panel.
            Int32 i = goTeams.IndexOf(go.transform.parent.parent.parent.parent.gameObject);
            if (i == -1)
            {
                return;
            }
            SanctuaryFormationPanelGUIBehaviour p =
                GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryFormation) as SanctuaryFormationPanelGUIBehaviour;
            // The formation panel is given the round index before it is opened.
            p.SetRound(i);
            GUIManager.Instance.OpenGUI(GUITab.SanctuaryFormation);
        }

        /// <summary>
        /// Finds the card that contains the clicked object by walking opponentInfos in order; the
        /// first card whose Parent is an ancestor wins. Example: a click on a label inside the
        /// clone under slot 3 gives index 2. When no card matches, -1 goes to selectOpponent.
        /// </summary>
        private void onClickOpponent(UnityEngine.GameObject go)
        {
            Character self = GameWorld.Instance.CurrentCharacter;
            if (self == null)
            {
                return;
            }

            Int32 index = -1;
            for (Int32 i = 0; i < opponentInfos.Length; ++i)
            {
                if (go.transform.IsChildOf(opponentInfos[i].Parent))
                {
                    index = i;
                    break;
                }
            }

            selectOpponent(index);
        }

        /// <summary>
        /// Uses the same lookup as onClickOpponent, without the character check, and also ends in
        /// selectOpponent.
        /// </summary>
        private void onClickChallengeButton(UnityEngine.GameObject go)
        {
            Int32 index = -1;
            for (Int32 i = 0; i < opponentInfos.Length; ++i)
            {
                if (go.transform.IsChildOf(opponentInfos[i].Parent))
                {
                    index = i;
                    break;
                }
            }

            selectOpponent(index);
        }

        private void onClickBuyTimesConfirmButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }
            // The gem check is done on the client only to open the gem shop early. The purchase
            // itself is still sent to the server.
            if (character.Gem < character.BuySanctuaryChallengeTimeNeedGem)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);

                if (hasPanelOpened != null)
                {
                    hasPanelOpened(true);
                }
                return;
            }
            // Completed in handleOnSanctuaryChallengeTimeBuyed, which also runs the stored info
            // request.
            OperationCore.Instance.DoOnlineOperation(OperationType.BuySanctuaryChallengeTime, BuySanctuaryChallengeTime.Build());
        }

        #endregion

        #region 关闭

        private void OnClickCloseButton()
        {
            if (OnPreClosePanel != null)
            {
                OnPreClosePanel();
            }
            // The selection is reset before leaving, so a stale index is not reused next time.
            SelectedOpponentIndex = -1;

            // The stage change leaves this screen after listeners have been told and the selection
            // cleared.
            GameStageManager.Instance.ChangeStage(StageTag.CityTown);
        }

        /// <summary>
        /// Hides the reward root and shows the centre anchor again. redrawCharacterRanking also
        /// shows that anchor on every Redraw.
        /// </summary>
        private void onClickCloseRewardButton()
        {
            goRankingReward.SetActive(false);
            goAnchorCenter.SetActive(true);
            if (hasPanelOpened != null)
            {
                hasPanelOpened(false);
            }
        }

        /// <summary>
        /// 消除冷却
        /// </summary>
        private void onClickEliminateCoolingButton()
        {
            // Works like onClickBuyTimesConfirmButton: too few gems opens the gem shop and reports
            // an open panel instead of sending the request.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.Gem < SanctuaryCore.Instance.SanctuaryConfig.EliminateCoolingCost)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);

                if (hasPanelOpened != null)
                {
                    hasPanelOpened(true);
                }
                return;
            }
            // Completed in handleOnSanctuaryCoolingEliminated, which then redraws the banner.
            OperationCore.Instance.DoOnlineOperation(OperationType.EliminateSanctuaryCooling, EliminateSanctuaryCooling.Build());
        }

        #endregion

        #region 领取奖励

        private void onClickReward()
        {
            Character c = GameWorld.Instance.CurrentCharacter;

            // Points can be collected only with a rank and a positive balance. The whole balance
            // is sent with the request.
            if (c.SanctuaryRanking <= 0)
            {
                NotifyCore.DisplayTextNotify("还没有冠军之战的排名");
                return;
            }

            if (c.TotalSanctuaryPoint <= 0)
            {
                return;
            }

            // Completed in handleOnReceivedReward.
            OperationCore.Instance.DoOnlineOperation(OperationType.RecieveSanctuaryRankReward,
                                                     RecieveSanctuaryRankReward.Build(c.TotalSanctuaryPoint));
        }

        #endregion

        #region 兑换商店

        private void onClickOpenShop()
        {
            shopPanel.SetActive(true);
            // The shop component is initialised only after its root is active.
            sanctuaryShopPanel.Init();
            // All other anchors and the opponent root are hidden while the shop is open.
            // onClickCloseShop shows them again but does not restore the cooldown banner;
            // redrawCoolingInfo brings it back later.
            goAnchorBottom.SetActive(false);
            goAnchorCenter.SetActive(false);
            goAnchorRight.SetActive(false);
            goAnchorTopRight.SetActive(false);
            goAnchorTopLeft.SetActive(false);
            goCoolingRoot.SetActive(false);
            goOpponentRoot.SetActive(false);
            if (hasPanelOpened != null)
            {
                hasPanelOpened(true);
            }
        }

        private void onClickCloseShop()
        {
            // The shop component is disposed before its root is hidden, in the reverse order of
            // onClickOpenShop.
            sanctuaryShopPanel.Dispose();
            shopPanel.SetActive(false);
            goAnchorBottom.SetActive(true);
            goAnchorCenter.SetActive(true);
            goAnchorRight.SetActive(true);
            goAnchorTopRight.SetActive(true);
            goAnchorTopLeft.SetActive(true);
            goOpponentRoot.SetActive(true);
            if (hasPanelOpened != null)
            {
                hasPanelOpened(false);
            }
        }

        #endregion

        #region Redraw

        /// <summary>
        /// Redraws every label that comes from the current character. The team rows are not part of
        /// it: they are redrawn only by their own clicks and events.
        /// </summary>
        private void Redraw()
        {
            redrawCharacterRanking();
            redrawReward();
            redrawEffectForSelectedOpponent();
            redrawCoolingInfo();
            redrawChallengeTimes();
            redrawSanctuarayPointPerHour();
            redrawTotalSanctuaryPoint();
        }

        /// <summary>
        /// Writes the total force and the rank into all three rank displays, then shows the centre
        /// anchor.
        /// </summary>
        private void redrawCharacterRanking()
        {
            Character c = GameWorld.Instance.CurrentCharacter;
            if (c == null)
            {
                return;
            }

            labelCharacterForce.text = c.GetTotalForce().ToString();

            redrawLabelRanking(goLabelRanking, c.SanctuaryRanking);
            redrawLabelRanking(goLabelRanking1, c.SanctuaryRanking);
            redrawLabelRanking(goLabelRanking2, c.SanctuaryRanking);
            goAnchorCenter.SetActive(true);
        }

        /// <summary>
        /// The parameter shadows the field of the same name, so each call writes to the display
        /// passed in.
        /// </summary>
        private void redrawLabelRanking(UnityEngine.GameObject goLabelRanking, Int32 rank)
        {
            GameObjectRef gameObjectReference = goLabelRanking.GetComponent<GameObjectRef>();
            UILabel labelRanking = gameObjectReference["Label_Ranking"].GetComponent<UILabel>();
            labelRanking.text = rank.ToString();
        }

        /// <summary>
        /// Shows the colour icon and hides the grey one, whatever the character's state.
        /// </summary>
        private void redrawReward()
        {
            goRewardColor.SetActive(true);
            goRewardGrey.SetActive(false);
        }

        private void redrawEffectForSelectedOpponent()
        {
            for (int i = 0; i < opponentInfos.Length; i++)
            {
                if (opponentInfos[i] == null)
                {
                    continue;
                }
            }
        }

        private void redrawCoolingInfo()
        {
            // character is used without a null check. Init checks for a character before its
            // Redraw.
            Character character = GameWorld.Instance.CurrentCharacter;
            // The cooldown banner stays hidden while the shop, battle or guard panels are shown,
            // and during a series (current round above 0). Otherwise it shows whenever cooldown is
            // active or time is left.
            if ((!character.IsInSanctuaryCooling && character.SanctuaryCoolingDuration <= TimeSpan.Zero)
                || shopPanel.activeSelf || character.SanctuaryCurrentRound > 0 ||
                goBattle.activeSelf || goDefSetTeam.activeSelf)
            {
                goCoolingRoot.SetActive(false);
            }
            else
            {
                goCoolingRoot.SetActive(true);
                redrawCoolingDuration();
                redrawCoolingPrompt();
                // Showing the cooldown banner counts as an open panel for listeners.
                if (hasPanelOpened != null)
                {
                    hasPanelOpened(true);
                }
            }
        }

        private void redrawCoolingDuration()
        {
            TimeSpan CoolingDuration = GameWorld.Instance.CurrentCharacter.SanctuaryCoolingDuration;
            // Only minutes and seconds are shown, so a cooldown must be under one hour. Example: 5
            // min 3 s shows "05:03".
            OlympusDebug.Assert(CoolingDuration < TimeSpan.FromHours(1));
            labelCoolingDuration.text = string.Format("{0:00}:{1:00}", CoolingDuration.Minutes, CoolingDuration.Seconds);
        }

        private void redrawCoolingPrompt()
        {
            // The prompt shows only the elimination cost from the sanctuary config. The parent's
            // ResourceAlignment is repositioned after the text is set, so it works from the new
            // text.
            labelCoolingInfo.text = string.Format("{0}",
                                                  SanctuaryCore.Instance.SanctuaryConfig.EliminateCoolingCost.
                                                                ToString());
            ((labelCoolingInfo.transform.parent)).gameObject.GetComponent<ResourceAlignment>().Reposition();
        }

        /// <summary>
        /// 重新绘制当前战斗
        /// </summary>
        private void redrawCurrentRound()
        {
            // Rounds are counted from 0 but shown from 1. Round 0 shows "第1战".
            labelCurrentRound.text = string.Format("第{0}战",
                                                   (GameWorld.Instance.CurrentCharacter.SanctuaryCurrentRound + 1));
        }

        /// <summary>
        /// Fills the three attack rows against the opponent held in PVPOpponent. For each round it
        /// sets the result labels, lays the opponent's formation into the defence slots and the
        /// player's FormationForSanctuary into the attack slots, and then writes both force totals.
        /// Example: keys [petA, goddessB, selfUID] are reordered to [petA, selfUID, goddessB] and
        /// fill slots 0, 1 and 2.
        /// </summary>
        private void redrawTeamInfos()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // round counts 0 to 2 in step with goTeams. It indexes SanctuaryRounds, both
            // formations and both slot lists.
            Int32 round = 0;
            foreach (UnityEngine.GameObject goTeam in goTeams)
            {
                UnityEngine.GameObject goTeamInfo = goTeam.transform.Find("TeamInfo").gameObject;
                GameObjectRef goNewRef = goTeamInfo.GetComponent<GameObjectRef>();
                UILabel labelNum = goNewRef["Label_Num"].GetComponent<UILabel>();
                labelNum.text = string.Format("第{0}战", (round + 1));
                UILabel labelAtkForce = goNewRef["Atk_Label_Num"].GetComponent<UILabel>();
                UILabel labelDefForce = goNewRef["Def_Label_Num"].GetComponent<UILabel>();
                UILabel labelWin = goNewRef["Label_Win"].GetComponent<UILabel>();
                UILabel labelLose = goNewRef["Label_Lose"].GetComponent<UILabel>();
                // Round result codes: -1 means not played and hides both labels, 1 means the
                // attacker won, 0 means the attacker lost. For any other value the labels keep
                // their earlier state.
                if (character.SanctuaryRounds[round] == -1)
                {
                    labelWin.gameObject.SetActive(false);
                    labelLose.gameObject.SetActive(false);
                }
                else if (character.SanctuaryRounds[round] == 1)
                {
                    labelWin.gameObject.SetActive(true);
                    labelLose.gameObject.SetActive(true);
                    labelWin.text = "胜";
                    labelLose.text = "负";
                }
                else if (character.SanctuaryRounds[round] == 0)
                {
                    labelWin.gameObject.SetActive(true);
                    labelLose.gameObject.SetActive(true);
                    labelWin.text = "负";
                    labelLose.text = "胜";
                }
                int defenceCounter = 0;
                int defenceForce = 0;
                List<String> DefenceIDs = new List<string>();
                // Only the formation's keys are used, as unit IDs. Their order is the dictionary's
                // enumeration order.
                foreach (KeyValuePair<String, int> item in character.PVPOpponent.Formations[round])
                {
                    DefenceIDs.Add(item.Key);
                }
                int Index = -1;
                // Goddesses are checked in the opponent's list order, so when two are in the
                // formation, only the one listed first is moved.
                foreach (PVPGoddess goddess in character.PVPOpponent.Goddesses)
                {
                    Index = DefenceIDs.IndexOf(goddess.UID);
                    if (Index != -1)
                    {
                        break;
                    }
                }
                // The first goddess found in the formation is moved to the end of the ID list, so
                // her portrait fills the last used slot after the pets and the character.
                if (Index != -1)
                {
                    // Adding the copy before RemoveAt keeps the value readable, since removing it
                    // first would shift the entry at that index.
                    DefenceIDs.Add(DefenceIDs[Index]);
                    DefenceIDs.RemoveAt(Index);
                }

                // Each ID can fill at most one slot. Each loop stops at its first match, and the
                // later checks for goddess and character only match IDs of other kinds. The slot
                // counter must stay below the six slots of the list, or the indexer throws.
                foreach (String id in DefenceIDs)
                {
                    foreach (PVPPet pet in character.PVPOpponent.Pets)
                    {
                        if (pet.UID == id)
                        {
                            goDefenceLists[round][defenceCounter].SetActive(true);
                            GUIPortraitItem pi = goDefenceLists[round][defenceCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goDefenceLists[round][defenceCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawPVPPetPortraitItem(pet);
                            ++defenceCounter;
                            // Each placed unit adds its force, so the total matches the portraits
                            // shown.
                            defenceForce += pet.Force;
                            break;
                        }
                    }
                    foreach (PVPGoddess goddess in character.PVPOpponent.Goddesses)
                    {
                        if (goddess.UID == id)
                        {
                            goDefenceLists[round][defenceCounter].SetActive(true);
                            GUIPortraitItem pi = goDefenceLists[round][defenceCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goDefenceLists[round][defenceCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawPVPGoddessPortraitItem(goddess);
                            ++defenceCounter;
                            defenceForce += goddess.GoddessForce;
                            break;
                        }
                    }
                    // The opponent character counts as a unit when its own UID appears in the
                    // formation.
                    if (character.PVPOpponent.UID == id)
                    {
                        goDefenceLists[round][defenceCounter].SetActive(true);
                        GUIPortraitItem pi = goDefenceLists[round][defenceCounter].GetComponent<GUIPortraitItem>();
                        if (pi == null)
                        {
                            pi = goDefenceLists[round][defenceCounter].AddComponent<GUIPortraitItem>();
                        }
                        pi.RedrawPVPCharacterPortraitItem(character.PVPOpponent);
                        defenceForce += character.PVPOpponent.Force;
                        ++defenceCounter;
                    }
                }
                // Slots after the last filled one are hidden, so portraits left from an earlier,
                // larger formation do not stay on screen.
                for (int i = defenceCounter; i < goDefenceLists[round].Count; ++i)
                {
                    goDefenceLists[round][i].SetActive(false);
                }

                // The attack side repeats the same steps with the player's pets, goddesses and
                // character, and fills goAttackLists for this round.
                int attackCounter = 0;
                int attackForce = 0;
                // DefenceIDs is cleared and refilled with the player's IDs for the same round.
                DefenceIDs.Clear();
                foreach (KeyValuePair<string, int> item in character.FormationForSanctuary[round])
                {
                    DefenceIDs.Add(item.Key);
                }
                Index = -1;
                foreach (Goddess goddess in character.Goddesses)
                {
                    Index = DefenceIDs.IndexOf(goddess.UID);
                    if (Index != -1)
                    {
                        break;
                    }
                }
                if (Index != -1)
                {
                    DefenceIDs.Add(DefenceIDs[Index]);
                    DefenceIDs.RemoveAt(Index);
                }

                foreach (String id in DefenceIDs)
                {
                    foreach (Pet pet in character.Pets)
                    {
                        if (pet.UID == id)
                        {
                            goAttackLists[round][attackCounter].SetActive(true);
                            GUIPortraitItem pi = goAttackLists[round][attackCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goAttackLists[round][attackCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawPetPortraitItem(pet);
                            ++attackCounter;
                            attackForce += pet.Force;
                            break;
                        }
                    }
                    foreach (Goddess goddess in character.Goddesses)
                    {
                        if (goddess.UID == id)
                        {
                            goAttackLists[round][attackCounter].SetActive(true);
                            GUIPortraitItem pi = goAttackLists[round][attackCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goAttackLists[round][attackCounter].AddComponent<GUIPortraitItem>();
                            }
                            // Player goddesses are drawn from goddess.ID, while the opponent's
                            // goddesses pass the whole PVPGoddess.
                            pi.RedrawGoddessPortraitItem(goddess.ID, false, true);
                            ++attackCounter;
                            attackForce += goddess.GoddessForce;
                            break;
                        }
                    }
                    if (character.UID == id)
                    {
                        goAttackLists[round][attackCounter].SetActive(true);
                        GUIPortraitItem pi = goAttackLists[round][attackCounter].GetComponent<GUIPortraitItem>();
                        if (pi == null)
                        {
                            pi = goAttackLists[round][attackCounter].AddComponent<GUIPortraitItem>();
                        }
                        pi.RedrawCharacterPortraitItem();
                        attackForce += character.Force;
                        ++attackCounter;
                    }
                }
                for (int i = attackCounter; i < goAttackLists[round].Count; ++i)
                {
                    goAttackLists[round][i].SetActive(false);
                }

                // round is raised before the force labels are set. The labels are locals already
                // taken for this team, so the totals still go to the right team.
                ++round;
                // Example: a pet of force 1200 and the character at 3000 give 4200.
                labelAtkForce.text = attackForce.ToString();
                labelDefForce.text = defenceForce.ToString();
            }
        }

        /// <summary>
        /// Fills the three guard rows from FormationForSanctuaryGuard. It uses the same
        /// goddess-last ordering as redrawTeamInfos but only the player's own units, and each row
        /// title carries a team number.
        /// </summary>
        private void redrawDefTeamInfos()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            int team = 0;
            foreach (UnityEngine.GameObject goTeam in goDefTeams)
            {
                UnityEngine.GameObject goTeamInfo = goTeam.transform.Find("TeamInfo").gameObject;
                GameObjectRef goNewRef = goTeamInfo.GetComponent<GameObjectRef>();
                UILabel labelNum = goNewRef["Label_Num"].GetComponent<UILabel>();
                // Example: team 0 is titled with the number 1.
                labelNum.text = string.Format("第{0}队", (team + 1));

                UILabel labelAtkForce = goNewRef["Atk_Label_Num"].GetComponent<UILabel>();

                int attackCounter = 0;
                int attackForce = 0;
                List<String> DefenceIDs = new List<string>();
                foreach (KeyValuePair<String, int> item in character.FormationForSanctuaryGuard[team])
                {
                    DefenceIDs.Add(item.Key);
                }
                int Index = -1;
                foreach (Goddess goddess in character.Goddesses)
                {
                    Index = DefenceIDs.IndexOf(goddess.UID);
                    if (Index != -1)
                    {
                        break;
                    }
                }
                if (Index != -1)
                {
                    DefenceIDs.Add(DefenceIDs[Index]);
                    DefenceIDs.RemoveAt(Index);
                }

                foreach (String id in DefenceIDs)
                {
                    foreach (Pet pet in character.Pets)
                    {
                        if (pet.UID == id)
                        {
                            goDefAttackLists[team][attackCounter].SetActive(true);
                            GUIPortraitItem pi = goDefAttackLists[team][attackCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goDefAttackLists[team][attackCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawPetPortraitItem(pet);
                            ++attackCounter;
                            attackForce += pet.Force;
                            break;
                        }
                    }
                    foreach (Goddess goddess in character.Goddesses)
                    {
                        if (goddess.UID == id)
                        {
                            goDefAttackLists[team][attackCounter].SetActive(true);
                            GUIPortraitItem pi = goDefAttackLists[team][attackCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goDefAttackLists[team][attackCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawGoddessPortraitItem(goddess.ID, false, true);
                            ++attackCounter;
                            attackForce += goddess.GoddessForce;
                            break;
                        }
                    }
                    if (character.UID == id)
                    {
                        goDefAttackLists[team][attackCounter].SetActive(true);
                        GUIPortraitItem pi = goDefAttackLists[team][attackCounter].GetComponent<GUIPortraitItem>();
                        if (pi == null)
                        {
                            pi = goDefAttackLists[team][attackCounter].AddComponent<GUIPortraitItem>();
                        }
                        pi.RedrawCharacterPortraitItem();
                        attackForce += character.Force;
                        ++attackCounter;
                    }
                }
                for (int i = attackCounter; i < goDefAttackLists[team].Count; ++i)
                {
                    goDefAttackLists[team][i].SetActive(false);
                }

                // team is raised before the label is set; labelAtkForce was already taken for the
                // current row.
                ++team;
                labelAtkForce.text = attackForce.ToString();
            }
        }

        /// <summary>
        /// Shows the win or the lose title and fills only the rows for rounds already played. It
        /// uses the unit layout of redrawTeamInfos and adds coloured result labels.
        /// </summary>
        private void redrawResultTeamInfos(bool win)
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            goResultWin.SetActive(win);
            goResultLose.SetActive(!win);

            int round = 0;
            foreach (UnityEngine.GameObject goTeam in goResultTeams)
            {
                // Only rounds already played are shown. With current round 2, teams 0 and 1 are
                // visible and team 2 is hidden.
                if (character.SanctuaryCurrentRound <= round)
                {
                    goTeam.SetActive(false);
                    continue;
                }
                goTeam.SetActive(true);
                UnityEngine.GameObject goTeamInfo = goTeam.transform.Find("TeamInfo").gameObject;
                GameObjectRef goNewRef = goTeamInfo.GetComponent<GameObjectRef>();
                UILabel labelNum = goNewRef["Label_Num"].GetComponent<UILabel>();
                labelNum.text = string.Format("第{0}战", (round + 1));
                UILabel labelAtkForce = goNewRef["Atk_Label_Num"].GetComponent<UILabel>();
                UILabel labelDefForce = goNewRef["Def_Label_Num"].GetComponent<UILabel>();
                UILabel labelWin = goNewRef["Label_Win"].GetComponent<UILabel>();
                UILabel labelLose = goNewRef["Label_Lose"].GetComponent<UILabel>();
                if (character.SanctuaryRounds[round] == -1)
                {
                    labelWin.gameObject.SetActive(false);
                    labelLose.gameObject.SetActive(false);
                }
                else if (character.SanctuaryRounds[round] == 1)
                {
                    // On a win, the left label is yellow with the win gradients and the right one
                    // red with the lose gradients. For code 0 the two swap.
                    labelWin.gameObject.SetActive(true);
                    labelLose.gameObject.SetActive(true);
                    labelWin.text = "胜";
                    labelWin.color = Color.yellow;
                    labelWin.gradientBottom = this.colorgradientBottomWin;
                    labelWin.gradientTop = this.colorgradientTopWin;
                    labelLose.text = "负";
                    labelLose.color = Color.red;
                    labelLose.gradientBottom = this.colorgradientBottomLose;
                    labelLose.gradientTop = this.colorgradientTopLose;
                }
                else if (character.SanctuaryRounds[round] == 0)
                {
                    labelWin.gameObject.SetActive(true);
                    labelLose.gameObject.SetActive(true);
                    labelWin.text = "负";
                    labelWin.color = Color.red;
                    labelWin.gradientBottom = this.colorgradientBottomLose;
                    labelWin.gradientTop = this.colorgradientTopLose;
                    labelLose.text = "胜";
                    labelLose.color = Color.yellow;
                    labelLose.gradientBottom = this.colorgradientBottomWin;
                    labelLose.gradientTop = this.colorgradientTopWin;
                }
                // From here each row is laid out as in redrawTeamInfos, but into the result slot
                // lists.
                int defenceCounter = 0;
                int defenceForce = 0;
                List<String> DefenceIDs = new List<string>();
                foreach (KeyValuePair<String, int> item in character.PVPOpponent.Formations[round])
                {
                    DefenceIDs.Add(item.Key);
                }
                int Index = -1;
                foreach (PVPGoddess goddess in character.PVPOpponent.Goddesses)
                {
                    Index = DefenceIDs.IndexOf(goddess.UID);
                    if (Index != -1)
                    {
                        break;
                    }
                }
                if (Index != -1)
                {
                    DefenceIDs.Add(DefenceIDs[Index]);
                    DefenceIDs.RemoveAt(Index);
                }

                foreach (String id in DefenceIDs)
                {
                    foreach (PVPPet pet in character.PVPOpponent.Pets)
                    {
                        if (pet.UID == id)
                        {
                            goResultDefenceLists[round][defenceCounter].SetActive(true);
                            GUIPortraitItem pi =
                                goResultDefenceLists[round][defenceCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goResultDefenceLists[round][defenceCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawPVPPetPortraitItem(pet);
                            ++defenceCounter;
                            defenceForce += pet.Force;
                            break;
                        }
                    }
                    foreach (PVPGoddess goddess in character.PVPOpponent.Goddesses)
                    {
                        if (goddess.UID == id)
                        {
                            goResultDefenceLists[round][defenceCounter].SetActive(true);
                            GUIPortraitItem pi =
                                goResultDefenceLists[round][defenceCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goResultDefenceLists[round][defenceCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawPVPGoddessPortraitItem(goddess);
                            ++defenceCounter;
                            defenceForce += goddess.GoddessForce;
                            break;
                        }
                    }
                    if (character.PVPOpponent.UID == id)
                    {
                        goResultDefenceLists[round][defenceCounter].SetActive(true);
                        GUIPortraitItem pi = goResultDefenceLists[round][defenceCounter].GetComponent<GUIPortraitItem>();
                        if (pi == null)
                        {
                            pi = goResultDefenceLists[round][defenceCounter].AddComponent<GUIPortraitItem>();
                        }
                        pi.RedrawPVPCharacterPortraitItem(character.PVPOpponent);
                        defenceForce += character.PVPOpponent.Force;
                        ++defenceCounter;
                    }
                }
                for (int i = defenceCounter; i < goResultDefenceLists[round].Count; ++i)
                {
                    goResultDefenceLists[round][i].SetActive(false);
                }

                int attackCounter = 0;
                int attackForce = 0;
                DefenceIDs.Clear();
                foreach (KeyValuePair<string, int> item in character.FormationForSanctuary[round])
                {
                    DefenceIDs.Add(item.Key);
                }
                Index = -1;
                foreach (Goddess goddess in character.Goddesses)
                {
                    Index = DefenceIDs.IndexOf(goddess.UID);
                    if (Index != -1)
                    {
                        break;
                    }
                }
                if (Index != -1)
                {
                    DefenceIDs.Add(DefenceIDs[Index]);
                    DefenceIDs.RemoveAt(Index);
                }

                foreach (String id in DefenceIDs)
                {
                    foreach (Pet pet in character.Pets)
                    {
                        if (pet.UID == id)
                        {
                            goResultAttackLists[round][attackCounter].SetActive(true);
                            GUIPortraitItem pi = goResultAttackLists[round][attackCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goResultAttackLists[round][attackCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawPetPortraitItem(pet);
                            ++attackCounter;
                            attackForce += pet.Force;
                            break;
                        }
                    }
                    foreach (Goddess goddess in character.Goddesses)
                    {
                        if (goddess.UID == id)
                        {
                            goResultAttackLists[round][attackCounter].SetActive(true);
                            GUIPortraitItem pi = goResultAttackLists[round][attackCounter].GetComponent<GUIPortraitItem>();
                            if (pi == null)
                            {
                                pi = goResultAttackLists[round][attackCounter].AddComponent<GUIPortraitItem>();
                            }
                            pi.RedrawGoddessPortraitItem(goddess.ID, false, true);
                            ++attackCounter;
                            attackForce += goddess.GoddessForce;
                            break;
                        }
                    }
                    if (character.UID == id)
                    {
                        goResultAttackLists[round][attackCounter].SetActive(true);
                        GUIPortraitItem pi = goResultAttackLists[round][attackCounter].GetComponent<GUIPortraitItem>();
                        if (pi == null)
                        {
                            pi = goResultAttackLists[round][attackCounter].AddComponent<GUIPortraitItem>();
                        }
                        pi.RedrawCharacterPortraitItem();
                        attackForce += character.Force;
                        ++attackCounter;
                    }
                }
                for (int i = attackCounter; i < goResultAttackLists[round].Count; ++i)
                {
                    goResultAttackLists[round][i].SetActive(false);
                }

                // round is raised before the force labels are set, which still belong to the
                // current row.
                ++round;
                labelAtkForce.text = attackForce.ToString();
                labelDefForce.text = defenceForce.ToString();
            }
        }

        private void redrawChallengeTimes()
        {
            Character c = GameWorld.Instance.CurrentCharacter;
            // This expects the player to already hold a sanctuary rank.
            OlympusDebug.Assert(c != null && c.SanctuaryRanking > 0);
            // Example: 3 attempts left with a configured maximum of 5 shows "3/5".
            labelTimes.text = string.Format("{0}/{1}", c.SanctuaryChallengeTimes.ToString(),
                                            SanctuaryCore.Instance.SanctuaryConfig.MaxChallengeTimes);
        }

        private void redrawTotalSanctuaryPoint()
        {
            Character c = GameWorld.Instance.CurrentCharacter;
            labelTotalSanctuaryPoint.text = c.TotalSanctuaryPoint.ToString();
        }

        private void redrawSanctuarayPointPerHour()
        {
            Character c = GameWorld.Instance.CurrentCharacter;
            // The hourly rate comes from Formulas.CalcAddSanctuaryPointByRank for the current rank
            // and is shown with a per-hour suffix.
            labelSanctuaryPointPerHour.text = string.Format("{0}/小时",
                                                            Formulas.CalcAddSanctuaryPointByRank(
                                                                c.SanctuaryRanking));
        }

        private void handleOnSanctuaryChallengeTimesChanged()
        {
            redrawChallengeTimes();
        }

        private void handleOnSanctuaryChallengeTimeBuyed()
        {
            // The buy operation is completed before the stored request runs, so that request
            // starts its own operation afresh.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.BuySanctuaryChallengeTime);
            // The stored challenge runs once and is then cleared, so a later purchase does not
            // start it again.
            if (startChallengeHander != null)
            {
                startChallengeHander();
            }
            startChallengeHander = null;
        }

        private void handleOnRankingChanged()
        {
            // Rank and hourly rate are redrawn from the new rank before new opponents are
            // requested.
            redrawCharacterRanking();
            redrawSanctuarayPointPerHour();
            // A rank change makes the opponent list out of date, so a new list is requested.
            NetworkCore.Instance.Send(RefreshSanctuaryOpponents.Build());
            OlympusDebug.Log("Sanctuary", "Refreshing sanctuary opponents msg sent.");
        }

        private void handleOnSanctuaryChallengeInvalid(ChallengeValidation invalidType)
        {
            // Completes the start operation and shows the notice for the rejection kind. Any other
            // kind shows no notice but still refreshes.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.SanctuaryChallengeStart);
            if (invalidType == ChallengeValidation.SelfRankingChanged)
            {
                NotifyCore.DisplayTextNotify("■ 自身排名已改变 ■");
            }
            else if (invalidType == ChallengeValidation.OpponentRankingChanged)
            {
                NotifyCore.DisplayTextNotify("■ 对手排名已改变，将刷新对手 ■");
            }
            else if (invalidType == ChallengeValidation.Invalid)
            {
                NotifyCore.DisplayTextNotify("■ 你要打的熊孩子斯巴达了（╯‵□′）╯︵┴─┴赶快换一个 ■");
            }
            else if (invalidType == ChallengeValidation.FormationInvalid)
            {
                NotifyCore.DisplayTextNotify("■ 冠军之战布阵有误 ■");
            }
            // Opponents are refreshed for every rejection except a bad formation. For a bad
            // formation the line-up panel stays open so it can be corrected.
            if (invalidType != ChallengeValidation.FormationInvalid)
            {
                goAttackSetTeam.SetActive(false);
                NetworkCore.Instance.Send(RefreshSanctuaryOpponents.Build());
                OlympusDebug.Log("Sanctuary", "Refreshing sanctuary opponents msg sent.");
            }
        }

        private void handleOnSanctuaryCoolingEliminated()
        {
            // Completes the elimination operation. redrawCoolingInfo then hides the banner when
            // the character reports no cooldown and no time left.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.EliminateSanctuaryCooling);
            redrawCoolingInfo();
        }

        private void handleOnSanctuaryCoolingDurationSet()
        {
            // Both cooldown events redraw the banner, so the minutes and seconds shown come from
            // each update. This class keeps no countdown of its own.
            redrawCoolingInfo();
        }

        private void handleOnIsInSanctuaryCoolingChanged()
        {
            redrawCoolingInfo();
        }

        private void handleOnReceivedReward()
        {
            // Completes the reward operation. The point label is updated separately by
            // handleOnTotalSanctuaryPointChanged.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RecieveSanctuaryRankReward);
            NotifyCore.DisplayTextNotify("■ 恭喜你成功领取奖励 ■");
        }

        private void handleOnPVPOppoentInfoEnd()
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestPVPOppoentInfo);
            // While combat is in progress the opponent info is refreshed silently. The flag is
            // consumed here so the reply after that opens the line-up panel again.
            if (isUpdateOpponent)
            {
                isUpdateOpponent = false;
                return;
            }
            // The attack line-up opens with all three rows redrawn against the opponent just
            // loaded.
            goAttackSetTeam.SetActive(true);
            redrawTeamInfos();
            if (hasPanelOpened != null)
            {
                hasPanelOpened(true);
            }
        }

        private void handleOnSanctuaryRankingForRewardChanged()
        {
            redrawReward();
        }

        private void handleOnSanctuaryChangeFormationSucceed()
        {
            // Success and failure both redraw, so the rows show whatever formation the character
            // holds after the reply.
            redrawTeamInfos();
        }

        private void handleOnSanctuaryChangeFormationFailed()
        {
            redrawTeamInfos();
        }

        private void handleOnSanctuaryRoundRefreshed()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            Int32 winCount = 0;
            for (int i = 0; i < character.SanctuaryRounds.Count; i++)
            {
                // Only rounds before SanctuaryCurrentRound count, so a stale 1 left in a later
                // slot is never counted as a win.
                if (character.SanctuaryRounds[i] == 1 && i < character.SanctuaryCurrentRound)
                {
                    winCount++;
                }
            }
            // A series is decided once two rounds are won, or after the third round if at most one
            // was won, or after two rounds with no win. Otherwise the next round title is shown.
            // Example: rounds [1,0,-1] with current round 2 gives winCount 1, so the series is not
            // over yet.
            if ((character.SanctuaryCurrentRound >= 2 && winCount >= 2) ||
                (character.SanctuaryCurrentRound >= 3 && winCount <= 1) ||
                (character.SanctuaryCurrentRound == 2 && winCount <= 0))
            {
                // Example: rounds [1,1,-1] at current round 2 give winCount 2, so the result
                // screen opens as a win. Rounds [0,0,-1] at round 2 give 0 and open it as a loss.
                goResultSetTeam.SetActive(true);
                goAttackSetTeam.SetActive(false);
                goBattle.SetActive(false);
                // The result screen shows a win only for two or more won rounds; any other
                // finished series is shown as a loss.
                redrawResultTeamInfos((winCount >= 2));
            }
            else
            {
                redrawCurrentRound();
            }
        }

        private void handleOnSanctuaryChangedGuardFormationClientSucceed()
        {
            // Redraws the guard rows from the client-side guard formation.
            redrawDefTeamInfos();
        }

        private void handleOnSanctuaryChangedGuardFormationSucceed()
        {
            // Completes the guard end operation, shows a notice and closes the guard line-up. The
            // failure handler leaves the line-up open for another try.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.ChangeSanctuaryGuardFormationEnd);
            NotifyCore.DisplayTextNotify("■ 布置守卫阵型成功 ■");
            goDefSetTeam.SetActive(false);
            if (hasPanelOpened != null)
            {
                hasPanelOpened(false);
            }
        }

        private void handleOnSanctuaryChangedGuardFormationFailed()
        {
            // The guard line-up stays open, so the formation can be changed and sent again.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.ChangeSanctuaryGuardFormationEnd);
            NotifyCore.DisplayTextNotify("■ 设置守卫阵型失败 ■");
        }

        private void handleOnTotalSanctuaryPointChanged()
        {
            // Called when the character's total points change, including after a reward is
            // collected.
            redrawTotalSanctuaryPoint();
        }

        private void handleOnCanSanctuaryCombatRequested()
        {
            // The server accepted the challenge. The operation started in StartChallenge is
            // completed, the line-up and cooldown banner give way to the battle root, and the
            // round title is set.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.SanctuaryChallengeStart);

            goCoolingRoot.SetActive(false);
            goAttackSetTeam.SetActive(false);
            goBattle.SetActive(true);

            redrawCurrentRound();

            // This flag makes the next PVPOppoentInfo reply only refresh data.
            // handleOnPVPOppoentInfoEnd clears it and returns before reopening the attack line-up
            // panel during combat.
            isUpdateOpponent = true;
            Character self = GameWorld.Instance.CurrentCharacter;
            if (self == null)
            {
                return;
            }

            // 冠军之战排名小于0
            if (self.SanctuaryRanking <= 0)
            {
                return;
            }

            // These checks repeat those of selectOpponent but return silently. A failure here
            // leaves isUpdateOpponent set for the next info reply.
            if (SelectedOpponentIndex < 0)
            {
                return;
            }

            ChallengeCharacter[] opponents = self.SanctuaryOpponents;
            if (opponents == null || SelectedOpponentIndex >= opponents.Length)
            {
                return;
            }

            ChallengeCharacter opponent = opponents[SelectedOpponentIndex];

            if (opponent == null)
            {
                return;
            }

            if (self.UID.Equals(opponent.UID))
            {
                return;
            }

            // The card's UID is sent again, so the opponent data is fetched once more before the
            // delayed combat request.
            SanctuaryOpponentInfo opponentInfo = opponentInfos[SelectedOpponentIndex];
            OperationCore.Instance.DoOnlineOperation(OperationType.RequestPVPOppoentInfo,
                                                      RequestPVPOppoentInfo.Build(opponentInfo.UID, CombatSource.Sanctuary));
            // The combat request is sent one second after the opponent info request, so that
            // request is already out when combat starts.
            RequestSanctuaryombat();

            if (hasPanelOpened != null)
            {
                hasPanelOpened(true);
            }
        }

        #endregion
    }
}
