/*
 * Drives a modal panel with two tabs, normal missions and elite missions, each backed by its own
 * root panel component that draws sections and stages. Awake wires the scene objects and clones
 * the normal root panel into the elite window; Init subscribes to panel, mission-start and combat
 * events, and Dispose releases loaded effects and unsubscribes. Switching tabs or sections works
 * out a section and stage for the shown tab, then redraws the mission window, the background
 * effect for that section and the sky colour tween. Default section and stage are computed once
 * per tab after each Init or Refresh, guarded by a per-tab flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Base;
using Utils = SolriVio.Client.Utils;

namespace SolriVio.Client.Olympus
{
    [ShowCharacterNameAttribute]
    [ShowOtherCharactersAttribute]
    [ShowCharacterAttribute]
    public class MissionPanelGUIBehaviour : ModalGUIBehaviour
    {
        /// <summary>
        /// A value of -1 means no jump target. Any other value overrides the default stage and is
        /// passed on to the root panel when it opens a section. Dispose resets it to -1.
        /// </summary>
        public int JumpSelectedMissionStage = -1;

        public int JumpSelectedEliteMissionStage = -1;

        /// <summary>
        /// When set, the default normal section comes from the current mainline task's mission,
        /// clamped to the highest challengeable mission. Dispose clears it.
        /// </summary>
        public bool SelectTaskMissionFlag
        {
            get;
            set;
        }

        private GameObject goTabMission;

        private GameObject goTabEliteMission;

        private GameObject goWindowMission;

        private GameObject goWindowEliteMission;

        private GameObject goEffectGoddess;

        private TweenColor tcEffectSky;

        private UITexture textureEffectSky;

        private MissionRootPanel missionRootPanel;

        private EliteMissionRootPanel eliteMissionRootPanel;

        private Tab currentTab;

        /// <summary>
        /// Per tab, true means the default section and stage must be recomputed the next time that
        /// tab is shown. Init and Refresh set both to true.
        /// </summary>
        private Dictionary<Tab, bool> firstlyEnableWindow;

        /// <summary>
        /// Loaded background effects keyed by background name. An entry is added only after its
        /// load completes, and Dispose releases every entry.
        /// </summary>
        private Dictionary<string, MissionPanelResource> backgroundName2EffectGoddessResource;

        private int currentMissionSection = -1;

        private int currentEliteMissionSection = -1;

        private int selectedMissionStage = -1;

        private int selectedEliteMissionStage = -1;

        public MissionPanelGUIBehaviour()
            : base()
        {
        }

        public void Awake()
        {
            // Each of these keys must exist in the GameObjectRef, or the lookup fails before any
            // panel is set up.
            GameObjectRef goRef = GetComponent<GameObjectRef>();
            goTabMission = goRef["Tab_Mission"];
            goTabEliteMission = goRef["Tab_EliteMission"];
            goWindowMission = goRef["Window_Mission"];
            goWindowEliteMission = goRef["Window_EliteMission"];
            goEffectGoddess = goRef["Effect_Goddess"];
            tcEffectSky = goRef["Effect_Sky"].GetComponent<TweenColor>();
            textureEffectSky = goRef["Effect_Sky"].GetComponent<UITexture>();

            firstlyEnableWindow = new Dictionary<Tab, bool>();
            backgroundName2EffectGoddessResource = new Dictionary<string, MissionPanelResource>();

            GameObjectRef refMission = goWindowMission.GetComponent<GameObjectRef>();
            GameObject baseMissionRootPanel = refMission["BaseMissionRootPanel"];
            // The elite window gets its own copy of the normal root panel. The name is reset
            // because Unity's Instantiate appends "(Clone)", and initEliteMissionWindow finds the
            // copy by the original name. This must run before initEliteMissionWindow.
            GameObject copyRootPanel = Instantiate(baseMissionRootPanel) as GameObject;
            copyRootPanel.name = baseMissionRootPanel.name;
            CommonUtils.SetParent(copyRootPanel , goWindowEliteMission.transform);

            initMissionWindow();
            initEliteMissionWindow();
        }

        private void initMissionWindow()
        {
            // Reuses a MissionRootPanel already on the object and adds one only when it is
            // missing, so repeated setup does not stack components.
            GameObject uiBaseMissionRootPanel = goWindowMission.transform.FindChild("BaseMissionRootPanel").gameObject;
            missionRootPanel = uiBaseMissionRootPanel.GetComponent<MissionRootPanel>();
            if (missionRootPanel == null)
            {
                missionRootPanel = uiBaseMissionRootPanel.AddComponent<MissionRootPanel>();
            }
        }

        private void initEliteMissionWindow()
        {
            // Finds the clone made in Awake under the elite window and attaches an
            // EliteMissionRootPanel to it.
            GameObject uiBaseMissionRootPanel = goWindowEliteMission.transform.FindChild("BaseMissionRootPanel").gameObject;
            eliteMissionRootPanel = uiBaseMissionRootPanel.GetComponent<EliteMissionRootPanel>();
            if (eliteMissionRootPanel == null)
            {
                eliteMissionRootPanel = uiBaseMissionRootPanel.AddComponent<EliteMissionRootPanel>();
            }
        }

        public override void Init()
        {
            // Both windows are turned on so each root panel can initialise. redraw then hides the
            // window of the inactive tab.
            goWindowMission.SetActive(true);
            goWindowEliteMission.SetActive(true);

            missionRootPanel.Init();
            eliteMissionRootPanel.Init();

            // Handlers are added on every Init and removed in Dispose.
            missionRootPanel.OnCurrentMissionSectionChanged += handleOnMissionSectionChanged;
            eliteMissionRootPanel.OnCurrentMissionSectionChanged += handleOnEliteMissionSectionChanged;

            // Sets the starting sky colour to match the tab chosen before opening: colour index 1
            // for Mission, 7 for EliteMission.
            if (currentTab == Tab.Mission)
            {
                textureEffectSky.color = GlobalColorInfo.Instance.GetColorByIndex(1);
            }
            else
            {
                textureEffectSky.color = GlobalColorInfo.Instance.GetColorByIndex(7);
            }

            firstlyEnableWindow[Tab.Mission] = true;
            firstlyEnableWindow[Tab.EliteMission] = true;

            // Only the shown tab's defaults are computed here. The other tab keeps its flag at
            // true, so its defaults are computed the first time the player switches to it.
            firstEnableWindow(currentTab);

            redraw();

            MissionStart.OnExecute += handleMissionStart;
            CombatMonitor.Instance.OnCombatEnded += handleCombatEnded;
        }

        /// <summary>
        /// Recomputes the shown tab's defaults from current player progress and redraws, without
        /// subscribing to events again.
        /// </summary>
        public override void Refresh()
        {
            firstlyEnableWindow[Tab.Mission] = true;
            firstlyEnableWindow[Tab.EliteMission] = true;

            firstEnableWindow(currentTab);
            redraw();
        }

        public override void Dispose()
        {
            base.Dispose();

            // Releases every cached effect before clearing the map. A load still in progress is
            // not in the map yet, so it is not released here.
            foreach (var pair in backgroundName2EffectGoddessResource)
            {
                pair.Value.Release();
            }
            backgroundName2EffectGoddessResource.Clear();

            missionRootPanel.Close();
            eliteMissionRootPanel.Close();

            missionRootPanel.OnCurrentMissionSectionChanged -= handleOnMissionSectionChanged;
            eliteMissionRootPanel.OnCurrentMissionSectionChanged -= handleOnEliteMissionSectionChanged;

            SelectTaskMissionFlag = false;

            MissionStart.OnExecute -= handleMissionStart;
            CombatMonitor.Instance.OnCombatEnded -= handleCombatEnded;

            JumpSelectedMissionStage = -1;
            JumpSelectedEliteMissionStage = -1;
        }

        /// <summary>
        /// Negative values are ignored, and any index other than 0 or 1 leaves the tab unchanged.
        /// Nothing is redrawn here, so the change only shows on the next Init or Refresh.
        /// </summary>
        public override void SetGUITab(int guiTabIndex)
        {
            if (guiTabIndex < 0)
            {
                return;
            }

            if (guiTabIndex == 0)
            {
                currentTab = Tab.Mission;
            }
            else if (guiTabIndex == 1)
            {
                currentTab = Tab.EliteMission;
            }
        }

        public bool CanShowStartMissionGuide()
        {
            // When the normal window is inactive, the elite tab is shown and the normal panel's
            // answer is not consulted.
            if (!goWindowMission.activeSelf)
            {
                return false ;
            }

            return missionRootPanel.CanShowStartMissionGuide();
        }

        public GameObject GetSecondMissionCell()
        {
            return missionRootPanel.GetSecondMissionCell();
        }

        public GameObject GetButtonStartMission()
        {
            return missionRootPanel.GetButtonStartMission();
        }

        public bool CanGuideClickEliteMission()
        {
            if (!goWindowMission.activeSelf)
            {
                return false;
            }

            return missionRootPanel.CanGuideClickEliteMission();
        }

        private void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Mission , true , false);
        }

        private void onClickTabMission()
        {
            // Clicking the tab that is already shown only resets the sky tween's start colour,
            // leaving the section and stage as they are.
            if (currentTab == Tab.Mission)
            {
                tcEffectSky.from = GlobalColorInfo.Instance.GetColorByIndex(1);
                return;
            }
            currentTab = Tab.Mission;

            // Defaults are computed only on the first switch to this tab after Init or Refresh.
            // Later switches keep the section and stage the player last had.
            if (firstlyEnableWindow[currentTab])
            {
                firstEnableWindow(currentTab);
            }

            redraw();
        }

        private void onClickTabEliteMission()
        {
            if (currentTab == Tab.EliteMission)
            {
                tcEffectSky.from = GlobalColorInfo.Instance.GetColorByIndex(7);
                return;
            }

            string eliteMissionFeatureName = "EliteMission";
            // When the elite module is locked, the tab stays on Mission, the sky tween's start
            // colour is set to the Mission colour, and a locked-module notice is shown.
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked(eliteMissionFeatureName))
            {
                tcEffectSky.from = GlobalColorInfo.Instance.GetColorByIndex(1);
                NotifyCore.DisplayTextNotify(Utils.GetModuleLockedTips(eliteMissionFeatureName));
                return;
            }
            currentTab = Tab.EliteMission;

            if (firstlyEnableWindow[currentTab])
            {
                firstEnableWindow(currentTab);
            }

            redraw(); 
        }

        /// <summary>
        /// Fills in the section and stage fields of one tab only, then clears that tab's flag so
        /// later tab switches keep the player's choices.
        /// </summary>
        private void firstEnableWindow(Tab tab)
        {
            if (tab == Tab.Mission)
            {
                currentMissionSection = getDefaultMissionSection();
                selectedMissionStage = getDefaultMissionStage();
            }
            else
            {
                currentEliteMissionSection = getDefaultEliteMissionSection();
                selectedEliteMissionStage = getDefaultEliteMissionStage();
            }
            firstlyEnableWindow[tab] = false;
        }

        private int getDefaultMissionSection()
        {
            // Priority is the task flag, then the jump stage, then the player's current mission,
            // and MaxChallengeMission when the current mission is -1. For example, with
            // CurrentMission -1 and MaxChallengeMission 12, the stage is 12, so the result is the
            // section that holds stage 12.
            Character player = GameWorld.Instance.CurrentCharacter;
            int actualMissionStage;

            if (SelectTaskMissionFlag)
            {
                actualMissionStage = TaskCore.Instance.GetTaskMissionID(player.CurrentMainlineTask);
            }
            else if (JumpSelectedMissionStage != -1)
            {
                actualMissionStage = JumpSelectedMissionStage;
            }
            else
            {
                actualMissionStage = player.CurrentMission == -1 ? player.MaxChallengeMission : player.CurrentMission;
            }

            // Every source is clamped here, including a jump stage. A task mission of 20 with
            // MaxChallengeMission 12 picks the section of stage 12.
            actualMissionStage = Math.Min(actualMissionStage, player.MaxChallengeMission);

            int section = MissionCore.Instance.GetMissionSection(actualMissionStage);

            return section;
        }

        private int getDefaultMissionStage()
        {
            Character player = GameWorld.Instance.CurrentCharacter;

            // Unlike getDefaultMissionSection, a jump stage takes priority over the task flag, and
            // it is returned without clamping.
            if (JumpSelectedMissionStage != -1)
            {
                return JumpSelectedMissionStage;
            }

            int stage = -1;
            if (SelectTaskMissionFlag)
            {
                int currentMainlineTask = player.CurrentMainlineTask;
                int taskMissionStage = TaskCore.Instance.GetTaskMissionID(currentMainlineTask);
                stage = Math.Min(taskMissionStage, player.MaxChallengeMission);

                // Shows an unlock hint when the task's mission was clamped away.
                tryNotifyMissionUnlockCondition();
            }
            else if (player.CurrentMission >= 0)
            {
                stage = player.CurrentMission;
            }
            else if (player.MaxChallengeMission >= 0)
            {
                stage = player.MaxChallengeMission;
            }

            // Falls back to stage 0. For example, with CurrentMission -1 and MaxChallengeMission
            // -1, stage stays -1 and 0 is returned.
            return stage >= 0 ? stage : 0;
        }

        private int getDefaultEliteMissionSection()
        {
            Character player = GameWorld.Instance.CurrentCharacter;

            int section = 0;
            // The jump stage or the unlocked elite mission is used as the stage input. It is
            // clamped by the normal MaxChallengeMission and then mapped to its elite section.
            if (JumpSelectedEliteMissionStage != -1)
            {
                section = JumpSelectedEliteMissionStage;
            }
            else
            {
                int unlockedEliteMission = EliteMissionCore.Instance.GetUnlockedEliteMission(player.MaxMission, player.MaxEliteMission);
                section = unlockedEliteMission;
            }
            section = Math.Min(section, player.MaxChallengeMission);

            return EliteMissionCore.Instance.GetEliteMissionSection(section);
        }

        private int getDefaultEliteMissionStage()
        {
            int stage = -1;

            if (JumpSelectedEliteMissionStage != -1)
            {
                return JumpSelectedEliteMissionStage;
            }

            Character player = GameWorld.Instance.CurrentCharacter;
            // Without a jump target, the stage is the elite mission that GetUnlockedEliteMission
            // derives from the player's normal and elite progress, raised to 0 if negative.
            int unlockedEliteMission = EliteMissionCore.Instance.GetUnlockedEliteMission(player.MaxMission, player.MaxEliteMission);
            stage = unlockedEliteMission;
            
            if (stage < 0)
            {
                stage = 0;
            }

            return stage;
        }

        /// <summary>
        /// The mission window must be redrawn first, because the effect step reads background names
        /// from the root panel for the section just opened.
        /// </summary>
        private void redraw()
        {
            redrawMissionInfo();
            redrawEffectGoddess();
            redrawEffectSky();
        }

        private void redrawMissionInfo()
        {
            if (currentTab == Tab.Mission)
            {
                redrawMission();
            }
            else
            {
                redrawEliteMission();
            }
        }

        private void redrawMission()
        {
            // Exactly one tab object and one window are active at a time, matching currentTab.
            goTabMission.SetActive(true);
            goTabEliteMission.SetActive(false);
            goWindowMission.SetActive(true);
            goWindowEliteMission.SetActive(false);

            missionRootPanel.OpenMissionSectionPanel(currentMissionSection, selectedMissionStage, JumpSelectedMissionStage);
        }

        private void redrawEliteMission()
        {
            goTabMission.SetActive(false);
            goTabEliteMission.SetActive(true);
            goWindowMission.SetActive(false);
            goWindowEliteMission.SetActive(true);

            eliteMissionRootPanel.OpenMissionSectionPanel(currentEliteMissionSection, selectedEliteMissionStage, JumpSelectedEliteMissionStage);
        }

        /// <summary>
        /// Picks the background name for the shown tab's current section and shows only the effect
        /// loaded for that name.
        /// </summary>
        private void redrawEffectGoddess()
        {
            string backgroundName = string.Empty;
            if (currentTab == Tab.Mission)
            {
                backgroundName = missionRootPanel.GetMissionSectionBackgroundName(currentMissionSection);
            }
            else
            {
                backgroundName = eliteMissionRootPanel.GetMissionSectionBackgroundName(currentEliteMissionSection);
            }
            showEffectGoddess(backgroundName);
        }

        /// <summary>
        /// The tween runs from the other tab's colour to the shown tab's colour: 7 to 1 for
        /// Mission, 1 to 7 for EliteMission.
        /// </summary>
        private void redrawEffectSky()
        {
            if (currentTab == Tab.Mission)
            {
                tcEffectSky.from = GlobalColorInfo.Instance.GetColorByIndex(7);
                tcEffectSky.to = GlobalColorInfo.Instance.GetColorByIndex(1);
            }
            else
            {
                tcEffectSky.from = GlobalColorInfo.Instance.GetColorByIndex(1);
                tcEffectSky.to = GlobalColorInfo.Instance.GetColorByIndex(7);
            }
        }

        private void tryNotifyMissionUnlockCondition()
        {
            Character player = GameWorld.Instance.CurrentCharacter;
            int currentMainlineTask = player.CurrentMainlineTask;
            int taskMissionStage = TaskCore.Instance.GetTaskMissionID(currentMainlineTask);
            // No hint when the task's mission is already challengeable. There is also none when
            // MaxChallengeMission equals MaxMission.
            if (taskMissionStage <= player.MaxChallengeMission)
            {
                return;
            }

            if (player.MaxChallengeMission == player.MaxMission)
            {
                return;
            }

            int level = MissionCore.Instance.GetMissionUnlockLevel(taskMissionStage);
            string missionName = MissionCore.Instance.GetMissionNameByStage(taskMissionStage);
            // The notice combines the unlock level and the mission name of the task's stage.
            string tip = string.Format("■ 等级达到{0}开启副本{1} ■" , level , missionName);
            NotifyCore.DisplayTextNotify(tip);
        }

        private void showEffectGoddess(string backgroundName)
        {
            // A name that is not cached yet starts a new load. A call made before an earlier load
            // for the same name completes starts another, and the completion handler resolves the
            // duplicate.
            if (!backgroundName2EffectGoddessResource.ContainsKey(backgroundName))
            {
                MissionPanelResource effectGoddessResource = new MissionPanelResource(backgroundName);
                effectGoddessResource.OnComplete += () =>
                {
                    GameObject effectGoddess = effectGoddessResource.Resource;
                    CommonUtils.SetParent(effectGoddess , goEffectGoddess.transform);

                    // Visibility is decided when the load completes, against the root panel's
                    // current background, because the tab or section may have changed while
                    // loading.
                    bool show = (currentTab == Tab.Mission && backgroundName.Equals(missionRootPanel.GetCurrentMissionSectionBackgroundName())) ||
                                (currentTab == Tab.EliteMission && backgroundName.Equals(eliteMissionRootPanel.GetCurrentMissionSectionBackgroundName()));

                    effectGoddess.SetActive(show);

                    // The first load to finish is cached. Any later duplicate for the same name is
                    // released instead of replacing it.
                    if (!backgroundName2EffectGoddessResource.ContainsKey(backgroundName))
                    {
                        backgroundName2EffectGoddessResource.Add(backgroundName, effectGoddessResource);
                    }
                    else
                    {
                        effectGoddessResource.Release();
                    }
                };
            }

            // Shows the cached effect whose key matches and hides all the others. If the requested
            // one is still loading, every cached effect is hidden.
            foreach (var pair in backgroundName2EffectGoddessResource)
            {
                pair.Value.Resource.SetActive(backgroundName == pair.Key);
            }
        }

        private void handleMissionStart()
        {
            // Marks the online mission-start operation complete and closes the info panel before
            // the game stage changes to the mission stage.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.MissionStart);
            missionRootPanel.CloseMissionInfoPanel();

            GameStageManager.Instance.ChangeStage(StageTag.Mission);
        }

        private void handleCombatEnded(CombatSource source , CombatResult result)
        {
            // Only elite-mission combats affect this panel. After a win, the elite info panel is
            // opened, and after any other result it is closed.
            if (source != CombatSource.EliteMission)
            {
                return;
            }

            if (result == CombatResult.AttackerWin)
            {
                eliteMissionRootPanel.OpenMissionInfoPanel();
            }
            else
            {
                eliteMissionRootPanel.CloseMissionInfoPanel();
            }
        }

        /// <summary>
        /// Raised by the root panel when the player changes section. Only the section is updated,
        /// and the selected stage stays as it was before the full redraw.
        /// </summary>
        private void handleOnMissionSectionChanged(int section)
        {
            currentMissionSection = section;
            redraw();
        }

        private void handleOnEliteMissionSectionChanged(int section)
        {
            currentEliteMissionSection = section;
            redraw();
        }
    }
}
