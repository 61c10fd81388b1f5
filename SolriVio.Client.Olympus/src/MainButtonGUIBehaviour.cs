/*
 * Drives the main-screen HUD. It caches widgets through a GameObjectRef and shows the character's
 * level, money, gem, vitality, experience, VIP level and clock. It also runs a foldable grid of
 * function buttons with upgrade badges. Awake builds lookups between buttons and module names;
 * OnEnable redraws everything and subscribes the redraw handlers to character and manager events,
 * and OnDisable removes them. Module unlocks enter through PlayUnlockModuleEffect, which either
 * unfolds the grid and plays an effect at the module's button or, in the city town, may hide the
 * HUD and focus on an NPC first. The fold flag, unlockingModuleNames and moduleUnlocks are shared
 * by these paths and decide when the grid may fold again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using System.Timers;
using Timer = SolriVio.Base.Timer;

namespace SolriVio.Client.Olympus
{
    public class MainButtonGUIBehaviour : GUIBehaviour
    {
        /// <summary>
        /// Set in Awake, so Instance stays null until the first Awake runs; a second instance trips
        /// the assertion there.
        /// </summary>
        static private MainButtonGUIBehaviour instance = null;
        public static MainButtonGUIBehaviour Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Becomes false as soon as a fold starts, and true only one full clip length after an
        /// unfold starts, at the moment OnEntirelyUnfold fires.
        /// </summary>
        public bool IsEntirelyUnfold { get; private set; }
        public event Action OnEntirelyUnfold;
        /// <summary>
        /// The one city-town module whose unlock is pending or playing. While it is non-null,
        /// PlayUnlockModuleEffect starts no other city-town unlock, and handleModuleUnlockCompleted
        /// clears it.
        /// </summary>
        public string NewCityTownModuleName { get; private set; }

        /// <summary>
        /// Highest grid item index. Awake looks up Item10 down to Item0 and maps Item10 to Fold,
        /// and renameFunctionButtons numbers active items down from it. Update also compares the
        /// character level against it.
        /// </summary>
        private const int lastButtonIndex = 10;
        private float elapseTime;
        private Animation foldAnim;
        private string foldClipName;
        /// <summary>
        /// True while the grid is folded or folding. It flips when a fold or unfold animation
        /// starts, not when it ends.
        /// </summary>
        private bool fold;
        private UISlider sliderExp;
        private UILabel labelLv;
        private UILabel labelVitality;
        private UILabel labelMoney;
        private UILabel labelGem;
        private UILabel labelMissionName;
        private UILabel labelClock;
        private UILabel labelVitalityClock;
        private UILabel labelVipLevel;
        private GameObject moduleTemplate;
        private GameObject background;
        private GameObject word;
        private GameObject depthBackground;
        private GameObject bottomLeft;
        private GameObject bottomRight;
        private GameObject topLeft;
        private GameObject topRight;
        private GameObject buttonTask;
        private GameObject buttonReward;
        private GameObject buttonMail;
        private GameObject gridBackground;
        private GameObject guide;
        private GameObject buttonAutoTask;
        private GameObject goGrid;
        private GameObject goGoddessUpgradeTips;
        private GameObject goPetUpgradeTips;
        private GameObject goEquipmentUpgradeTips;
        private GameObject goDivinityUpgradeTips;
        private GameObject goRewardUpgradeTips;
        private GameObject goAchievementUpgradeTips;
        private GameObject goMailTips;
        private GameObject goChatUnfold;
        /// <summary>
        /// Each button to its module names: the task button plus every grid item except the Fold
        /// item.
        /// </summary>
        private Dictionary<GameObject, List<string>> button2Modules;
        /// <summary>
        /// Grid-only lookup from each module name, and from Fold, to its grid item. The task button
        /// is absent, which is how redrawModuleButton and refreshFunctionButton tell grid items
        /// from other buttons.
        /// </summary>
        private Dictionary<string, GameObject> function2Buttons;
        /// <summary>
        /// Inverse of button2Modules: each module name to its button, the task button included and
        /// Fold excluded.
        /// </summary>
        private Dictionary<string, GameObject> module2Buttons;
        /// <summary>
        /// Live unlock effects keyed by module name, from creation until their completed callback.
        /// A non-empty map blocks folding and new city-town unlocks.
        /// </summary>
        private Dictionary<string, ModuleUnlock> moduleUnlocks;
        /// <summary>
        /// Modules queued for an unlock effect that has not started yet. playMainButtonModuleUnlock
        /// removes the button modules, and playCityTownModuleUnlockEffect clears the rest.
        /// </summary>
        private List<string> unlockingModuleNames;

        /// <summary>
        /// Runs before the first OnEnable, so the grid is read under its original Item names before
        /// renameFunctionButtons renames them.
        /// </summary>
        private void Awake()
        {
            OlympusDebug.Assert(instance == null);
            instance = this;

            GameObjectRef goRef = GetComponent<GameObjectRef>();

            GameObject goMainButtonBottomRight = goRef["MainButton_BottomRight"];
            foldAnim = goMainButtonBottomRight.animation;
            foldClipName = goMainButtonBottomRight.animation.clip.name;
            // The grid starts folded; refreshFunctionButtons snaps the animation to this state on
            // enable.
            fold = true;
            sliderExp = goRef["Slider_Exp"].GetComponent<UISlider>();
            labelLv = goRef["Label_Lv"].GetComponent<UILabel>();
            labelVitality = goRef["Label_Vitality"].GetComponent<UILabel>();
            labelMoney = goRef["Label_Money"].GetComponent<UILabel>();
            labelGem = goRef["Label_Gem"].GetComponent<UILabel>();
            labelMissionName = goRef["Label_MissionTask"].GetComponent<UILabel>();
            labelClock = goRef["Label_Clock"].GetComponent<UILabel>();
            labelVitalityClock = goRef["Label_Vitality_Clock"].GetComponent<UILabel>();
            labelVipLevel = goRef["Label_VIP"].GetComponent<UILabel>();
            buttonReward = goRef["Button_Reward"];
            buttonMail = goRef["Button_Mail"];
            moduleTemplate = goRef["ModuleTemplate"];
            background = goRef["Background"];
            word = goRef["Word"];
            depthBackground = goRef["DepthBackground"];
            bottomRight = goRef["MainButton_BottomRight"];
            topLeft = goRef["MainButton_TopLeft"];
            topRight = goRef["MainButton_TopRight"];
            buttonTask = goRef["Button_Task"];
            gridBackground = goRef["GridBackground"];
            buttonAutoTask = goRef["Button_AutoTask"];
            goGrid = goRef["Grid"];
            goChatUnfold = goRef["Chat_Unfold"];
            goChatUnfold.SetActive(false);

            moduleTemplate.SetActive(false);

            // The auto-task guide is a clone of the shared left-pointing guide object. It is
            // parented under the auto-task button and toggled from Update.
            GameObject go = NewbieGuideDisplayer.Instance.GetGuideGameObject(GuideDirection.Left);
            OlympusDebug.Assert(go != null);
            guide = Instantiate(go) as GameObject;
            CommonUtils.SetParent(guide, buttonAutoTask.transform);
            UILabel label = guide.GetComponentsInChildren<UILabel>(true)[0];
            label.text = "戳这里自动任务";

            button2Modules = new Dictionary<GameObject, List<string>>();
            button2Modules.Add(buttonTask, new List<string>() { "Task" });
            function2Buttons = new Dictionary<string, GameObject>();
            // Walks from Item10 downward and stops at the first missing index, so a gap leaves
            // every lower item out of the lookups. Dictionary.Add throws if two grid items claim
            // the same module name.
            for (int i = lastButtonIndex; i >= 0; i--)
            {
                Transform tf = goGrid.transform.Find(string.Format("Item{0}", i));
                if (tf == null)
                    break;

                // Item10 is the fold toggle. It gets no modules, so it never enters
                // button2Modules, and refreshFunctionButton never hides it.
                if (i == lastButtonIndex)
                {
                    function2Buttons.Add("Fold", tf.gameObject);
                    continue;
                }

                List<string> modules = GetButtonItemModules(tf.gameObject);
                foreach (string module in modules)
                {
                    function2Buttons.Add(module, tf.gameObject);
                }
                button2Modules.Add(tf.gameObject, modules);
            }

            // Add throws if the task button and a grid item share a module name.
            module2Buttons = new Dictionary<string, GameObject>();
            foreach (KeyValuePair<GameObject, List<string>> pair in button2Modules)
            {
                foreach (string module in pair.Value)
                {
                    module2Buttons.Add(module, pair.Key);
                }
            }

            // These indexers throw KeyNotFoundException if the grid defines no button for Goddess,
            // Pet, StrengthenEquipment or Divinity. Task is always there, from the task button.
            goGoddessUpgradeTips = addUpgradeTips(module2Buttons["Goddess"]);
            goPetUpgradeTips = addUpgradeTips(module2Buttons["Pet"]);
            goEquipmentUpgradeTips = addUpgradeTips(module2Buttons["StrengthenEquipment"]);
            goDivinityUpgradeTips = addUpgradeTips(module2Buttons["Divinity"]);
            // The reward and mail badges hang on buttons that are outside all three lookups.
            goRewardUpgradeTips = addUpgradeTips(buttonReward);
            goAchievementUpgradeTips = addUpgradeTips(module2Buttons["Task"]);
            goMailTips = addUpgradeTips(buttonMail);

            // Both collections must exist before OnEnable, because refreshFunctionButtons reads
            // them.
            unlockingModuleNames = new List<string>();
            moduleUnlocks = new Dictionary<string, ModuleUnlock>();

            // Any stage change folds an unfolded grid unless an unlock is queued or playing.
            GameStageManager.Instance.OnPreChangeStage += delegate
            {
                foldFunctionButtons();
            };
        }

        /// <summary>
        /// Derives a module name from the item's Background sprite by dropping the 11-character
        /// prefix: MainButton_Pet gives Pet. A sprite name shorter than the prefix makes Substring
        /// throw.
        /// </summary>
        private string GetButtonItemName(GameObject buttonItem)
        {
            string prefix = "MainButton_";
            int prefixLength = prefix.Length;
            GameObjectRef goRef = buttonItem.GetComponent<GameObjectRef>();
            UISprite background = goRef["Background"].GetComponent<UISprite>();
            return background.spriteName.Substring(prefixLength);
        }

        /// <summary>
        /// Uses the item's Modules component when its list has entries. Otherwise it falls back to
        /// a single name read from the sprite.
        /// </summary>
        private List<string> GetButtonItemModules(GameObject buttonItem)
        {
            Modules modules = buttonItem.GetComponent<Modules>();
            if (modules == null || modules.moduleList.Count == 0)
            {
                List<string> moduleList2 = new List<string>();
                moduleList2.Add(GetButtonItemName(buttonItem));
                return moduleList2;
            }
            return modules.moduleList;
        }

        /// <summary>
        /// Does nothing unless both the character data and its scene object exist. OnDisable makes
        /// the same two checks before unsubscribing.
        /// </summary>
        void OnEnable()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;
            GameObject goMainCharacter = CharacterManager.Instance.MyCharacter;
            if (goMainCharacter == null)
                return;
            CharacterBehaviour charBehaviour = goMainCharacter.GetComponent<CharacterBehaviour>();

            // Restarts idle time, re-derives button visibility and the fold pose, and redraws
            // every label before any handler is attached.
            elapseTime = 0f;
            refreshFunctionButtons();
            redraw();
            MessageMonitor.Instance.OnLevelChanged += handleOnLevelChanged;
            character.OnMoneyChanged += handleOnMoneyChanged;
            character.OnVitalityChanged += handleOnVitalityChanged;
            character.OnVitalityRecoveringDurationSet += handleOnVitalityRecoveringDurationSet;
            character.OnGemChanged += handleOnGemChanged;
            GUIManager.Instance.OnPreGUIPanelAppear += handleOnPreGUIPanelAppear;
            charBehaviour.OnTargetReached += handleOnTargetReached;
            character.OnVipDataRefreshed += handleOnVipLevelChanged;
            character.OnVipLevelChanged += handleOnVipLevelChanged;
            character.OnExpChanged += handleOnExpChanged;
            character.OnMaxExpChanged += handleOnMaxExpChanged;
            character.OnBuyVitalitySuccessful += handleOnBuyVitalitySuccessful;

            GameObject player = CharacterManager.Instance.MyCharacter;
            if (player != null)
            {
                // Giving the player a movement target folds the grid.
                player.GetComponent<CharacterBehaviour>().OnTargetSet += foldFunctionButtons;
            }

            TimerCore.Instance.OnElapsed += handleOnTimeElapsed;
        }

        /// <summary>
        /// Removes exactly the handlers OnEnable added, under the same early-return conditions.
        /// </summary>
        void OnDisable()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            GameObject goMainCharacter = CharacterManager.Instance.MyCharacter;
            if (goMainCharacter == null)
                return;
            CharacterBehaviour charBehaviour = goMainCharacter.GetComponent<CharacterBehaviour>();

            MessageMonitor.Instance.OnLevelChanged -= handleOnLevelChanged;
            character.OnMoneyChanged -= handleOnMoneyChanged;
            character.OnVitalityChanged -= handleOnVitalityChanged;
            character.OnVitalityRecoveringDurationSet -= handleOnVitalityRecoveringDurationSet;
            character.OnGemChanged -= handleOnGemChanged;
            GUIManager.Instance.OnPreGUIPanelAppear -= handleOnPreGUIPanelAppear;
            charBehaviour.OnTargetReached -= handleOnTargetReached;
            character.OnVipDataRefreshed -= handleOnVipLevelChanged;
            character.OnVipLevelChanged -= handleOnVipLevelChanged;
            character.OnExpChanged -= handleOnExpChanged;
            character.OnMaxExpChanged -= handleOnMaxExpChanged;
            character.OnBuyVitalitySuccessful -= handleOnBuyVitalitySuccessful;

            GameObject player = CharacterManager.Instance.MyCharacter;
            if (player != null)
            {
                player.GetComponent<CharacterBehaviour>().OnTargetSet -= foldFunctionButtons;
            }

            TimerCore.Instance.OnElapsed -= handleOnTimeElapsed;
        }

        /// <summary>
        /// Recomputes every badge each frame from character flags, whatever the stage.
        /// </summary>
        private void Update()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            goGoddessUpgradeTips.SetActive(character.CanUpgradedOrRecruited || character.CanUpgradedGoddessQualityLv);
            goPetUpgradeTips.SetActive(character.CanUpgradedOrConjured || character.CanInstallItemForSelfOrPet || character.CanUpgradeHallowPower);
            goEquipmentUpgradeTips.SetActive(character.EquipmentUpgradeType != EquipmentUpgradeType.None);
            goDivinityUpgradeTips.SetActive(character.CanUpgradeDivinity);
            // Lit when any reward source is claimable. This includes an active VIP card whose
            // reward is not taken yet and a sign-in reward not yet received today.
            goRewardUpgradeTips.SetActive(character.CanTakeDailyReward || character.CanTakeHonorReward || (character.VipCardDuration > 0 && !character.IsVipCardRewardGot) || character.CanRecieveVitality || !character.HasRecieveTodaySignInReward || character.CanTakeDailyTasks);
            goAchievementUpgradeTips.SetActive(character.CanRecieveAchievement);
            goMailTips.SetActive(character.HasUnfinishedMails);

            // Above level 10, the auto-quest guide is hidden and idle time stops counting.
            // The upgrade badges above are still updated every frame.
            if (character.Level > lastButtonIndex)
            {
                if (guide.activeSelf) 
                    guide.SetActive(false);
                return;
            }

            // Outside the city town, idle time neither grows nor resets, and the guide keeps its
            // last state.
            StageTag tag = GameStageManager.Instance.CurrentTag;
            if (tag != StageTag.CityTown) 
                return;

            elapseTime += Time.deltaTime;
            guide.SetActive(canDisplayGuide());
        }

        /// <summary>
        /// Mission mode hides both top corner groups; every other mode shows them.
        /// </summary>
        public void ChangeMode(MainButtonMode mode)
        {
            if (mode == MainButtonMode.Mission)
            {
                topLeft.SetActive(false);
                topRight.SetActive(false);
            }
            else
            {
                topLeft.SetActive(true);
                topRight.SetActive(true);
            }
        }

        /// <summary>
        /// Returns null when no grid item serves the name. Fold is also a valid key here.
        /// </summary>
        public GameObject GetFunctionButton(string moduleName)
        {
            if (!function2Buttons.ContainsKey(moduleName))
                return null;
            return function2Buttons[moduleName];
        }

        /// <summary>
        /// Returns null when no button serves the name. The task button's modules are found here,
        /// and Fold is not.
        /// </summary>
        public GameObject GetModuleButton(string moduleName)
        {
            if (!module2Buttons.ContainsKey(moduleName))
                return null;
            return module2Buttons[moduleName];
        }

        /// <summary>
        /// Routes an unlock either to its button or to a city-town NPC. Outside the city town, a
        /// module without a button is ignored. In the city town it is also ignored if its NPC is
        /// absent, any unlock effect is still registered, or another city-town module is pending.
        /// </summary>
        public void PlayUnlockModuleEffect(string moduleName)
        {
            if (!ModuleUnlockCore.Instance.IsModuleExist(moduleName))
                return;

            // The same module must not be queued twice.
            OlympusDebug.Assert(!unlockingModuleNames.Contains(moduleName));
            if (module2Buttons.ContainsKey(moduleName))
            {
                unlockingModuleNames.Add(moduleName);
                playMainButtonModuleUnlock();
            }
            else if (GameStageManager.Instance.CurrentTag == StageTag.CityTown)
            {
                // A CityTown tag is taken to mean the current stage is a CityTownStage.
                GameObject scene = (GameStageManager.Instance.CurrentStage as CityTownStage).Scene;
                CityTownSceneBehaviour cityTownBehaviour = scene.GetComponent<CityTownSceneBehaviour>();
                if (cityTownBehaviour.GetNPCByModuleName(moduleName) != null 
                    && moduleUnlocks.Count == 0
                    && NewCityTownModuleName == null)
                {
                    unlockingModuleNames.Add(moduleName);
                    NewCityTownModuleName = moduleName;
                    playCityTownModuleUnlock();
                }
            }
        }

        /// <summary>
        /// Ground clicks are ignored while the unlock backdrop is visible. Otherwise they clear the
        /// mission panel's selection flag that GotoMission sets.
        /// </summary>
        public void HandleClickGround()
        {
            if(background.activeSelf)
            {
                return;
            }
            MissionPanelGUIBehaviour missionPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
            missionPanelGUIBehaviour.SelectTaskMissionFlag = false;
        }

        public void EnableDepthBackground(Color color, Action todo)
        {
            if (depthBackground.activeSelf)
                return;

            depthBackground.SetActive(true);
            depthBackground.GetComponent<UISprite>().color = color;
            TweenAlpha tweenAlpha = depthBackground.GetComponent<TweenAlpha>();
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();

            Timer.SetTimer(tweenAlpha.duration * 1000, delegate(object sender, ElapsedEventArgs e) 
            {
                if (todo != null)
                    todo();
            }, false);
        }

        public void DisableDepthBackground(Action todo)
        {
            if (!depthBackground.activeSelf)
                return;

            TweenAlpha tweenAlpha = depthBackground.GetComponent<TweenAlpha>();
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayReverse();

            Timer.SetTimer(tweenAlpha.duration * 1000, delegate(object sender, ElapsedEventArgs e) 
            {
                depthBackground.SetActive(false);
                if (todo != null)
                    todo();
            }, false);
        }

        /// <summary>
        /// True from playModuleUnlockAnimation until the completed callback removes the entry. For
        /// a city-town module it is also true while NewCityTownModuleName holds it.
        /// </summary>
        public bool IsPlayingModuleUnlock(string moduleName)
        {
            return moduleUnlocks.ContainsKey(moduleName) || NewCityTownModuleName == moduleName;
        }

        /// <summary>
        /// Requires the city-town stage. Marks the mission panel as selected, walks the player
        /// character to the scene's teleporter and fires the auto-mission guide event. Without a
        /// character object the flag is still set, but nothing moves and no event fires.
        /// </summary>
        public void GotoMission()
        {
            OlympusDebug.Assert(GameStageManager.Instance.CurrentStage is CityTownStage);
            CityTownStage curStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            GameObject goCityTown = curStage.Scene;
            CityTownSceneBehaviour cityTownBehaviour = goCityTown.GetComponent<CityTownSceneBehaviour>();
            MissionPanelGUIBehaviour missionPanelGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
            missionPanelGUIBehaviour.SelectTaskMissionFlag = true;

            Vector3 targetPosition = cityTownBehaviour.GetTeleporterPosition();

            GameObject goMainChar = CharacterManager.Instance.MyCharacter;
            if (goMainChar == null)
                return;
            CharacterBehaviour charBehaviour = goMainChar.GetComponent<CharacterBehaviour>();
            charBehaviour.MoveTarget = targetPosition;

            NewbieGuideMonitor.Instance.FireAutoMissionEvent();
        }

        /// <summary>
        /// Unfolds only when folded, so repeated calls do not restart the clip.
        /// </summary>
        public void PlayUnfoldAnim()
        {
            if (fold == false)
            {
                return;
            }
            playUnfoldAnim();
        }

        /// <summary>
        /// Uses a strict comparison: with ShowAutoTaskTime 10 and elapseTime exactly 10, the guide
        /// stays hidden, and it shows on the next frame that adds time.
        /// </summary>
        private bool canDisplayGuide()
        {
            if (elapseTime <= ConfigCore.Instance.CommonConfig.ShowAutoTaskTime)
                return false;
            return true;
        }

        private void resetElapseTime()
        {
            elapseTime = 0f;
        }

        /// <summary>
        /// Opening any panel counts as activity and restarts the guide countdown.
        /// </summary>
        private void handleOnPreGUIPanelAppear(GUIPanel guiPanel)
        {
            resetElapseTime();
        }

        /// <summary>
        /// Arriving at a movement target also restarts the guide countdown.
        /// </summary>
        private void handleOnTargetReached()
        {
            resetElapseTime();
        }

        /// <summary>
        /// Unfolds the grid only if at least one pending module sits on a grid button. Then, after
        /// one length of the fold clip, it plays each module's unlock effect at that button's final
        /// position. The button names are copied first because they are removed from
        /// unlockingModuleNames right away, before the timer fires.
        /// </summary>
        private void playMainButtonModuleUnlock()
        {
            enableBackground();
            foreach (string moduleName in unlockingModuleNames)
            {
                if (function2Buttons.ContainsKey(moduleName))
                {
                    playUnfoldAnim();
                    break;
                }
            }

            List<string> names = unlockingModuleNames.FindAll(module2Buttons.ContainsKey);
            // The delay is one fold clip length in milliseconds, e.g. a 0.5 s clip gives 500 ms,
            // so each effect starts where its button rests once unfolded.
            Timer.SetTimer(foldAnim[foldClipName].length * 1000, delegate(object sender, ElapsedEventArgs e) 
            {
                foreach (string moduleName in names)
                {
                    Vector3 position = module2Buttons[moduleName].transform.position;
                    playModuleUnlockAnimation(moduleName, position);
                }
            }, false);

            unlockingModuleNames.RemoveAll(module2Buttons.ContainsKey);
        }

        /// <summary>
        /// Exchange and Shop skip the NPC focus, hide the HUD and play the effect at once. For
        /// other modules, a locked NPC first hides the HUD, fades to black and focuses the camera
        /// on it, continuing in onFocusOnNPC. An already unlocked NPC goes straight to the effect
        /// with the HUD still shown.
        /// </summary>
        private void playCityTownModuleUnlock()
        {
            CityTownStage curStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            GameObject goCityTown = curStage.Scene;
            CityTownSceneBehaviour cityTownBehaviour = goCityTown.GetComponent<CityTownSceneBehaviour>();

            if (NewCityTownModuleName == "Exchange" || NewCityTownModuleName == "Shop")
            {
                fadeOutMainButton();
                playCityTownModuleUnlockEffect();
            }
            else
            {
                if (!cityTownBehaviour.isNPCUnlock(NewCityTownModuleName))
                {
                    fadeOutMainButton();
                    EnableDepthBackground(Color.black, delegate()
                    {
                        cityTownBehaviour.FocusOnNPC(NewCityTownModuleName, onFocusOnNPC);
                    });
                }
                else
                {
                    playCityTownModuleUnlockEffect();
                }
            }
        }

        /// <summary>
        /// Second step of the NPC sequence. It fades the black backdrop out, then plays the NPC
        /// camera animation, which hands over to playCityTownModuleUnlockEffect.
        /// </summary>
        private void onFocusOnNPC()
        {
            CityTownStage curStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            GameObject goCityTown = curStage.Scene;
            CityTownSceneBehaviour cityTownBehaviour = goCityTown.GetComponent<CityTownSceneBehaviour>();
            DisableDepthBackground(delegate() 
            {
                cityTownBehaviour.PlayNPCCameraAnimation(playCityTownModuleUnlockEffect);
            });
        }

        /// <summary>
        /// Moves the module's prompt point from the main camera into the GUI camera: world point to
        /// viewport, then viewport to GUI world point. A prompt at the centre of the main view,
        /// viewport (0.5, 0.5), lands at the centre of the GUI camera.
        /// </summary>
        private void playCityTownModuleUnlockEffect()
        {
            enableBackground();

            CityTownStage curStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            GameObject goCityTown = curStage.Scene;
            CityTownSceneBehaviour cityTownBehaviour = goCityTown.GetComponent<CityTownSceneBehaviour>();
            Vector3 oldPosition = cityTownBehaviour.GetModulePromptPosition(NewCityTownModuleName);
            Vector3 screenPos = Camera.main.WorldToViewportPoint(oldPosition);
            GameObject guiRoot = CommonUtils.FindParentWithComponentRecursive<UICamera>(this.gameObject);
            Vector3 newPosition = guiRoot.camera.ViewportToWorldPoint(screenPos);

            playModuleUnlockAnimation(NewCityTownModuleName, newPosition);

            // Clears the whole queue, because playMainButtonModuleUnlock has already taken the
            // button modules out.
            unlockingModuleNames.Clear();
        }

        /// <summary>
        /// Clones the hidden template beside itself, names it after the module and labels it with
        /// the module's alias. The clone is registered in moduleUnlocks before starting; Add throws
        /// if that module already has a live effect.
        /// </summary>
        private void playModuleUnlockAnimation(string moduleName, Vector3 position)
        {
            GameObject go = Instantiate(moduleTemplate) as GameObject;
            go.transform.parent = moduleTemplate.transform.parent;
            go.name = string.Format("Module{0}", moduleName);
            GameObjectRef goRef = go.GetComponent<GameObjectRef>();
            UILabel label = goRef["Label_ModuleName"].GetComponent<UILabel>();
            label.text = ModuleUnlockCore.Instance.GetModuleAlias(moduleName);
            ModuleUnlock moduleUnlock = go.GetComponent<ModuleUnlock>();
            if (moduleUnlock == null)
            {
                moduleUnlock = go.AddComponent<ModuleUnlock>();
            }
            moduleUnlocks.Add(moduleName, moduleUnlock);

            // The target is converted into the parent's local space. Its z comes from the clone's
            // position.z, not from the target.
            Vector3 localPosition = moduleUnlock.transform.parent.InverseTransformPoint(position);
            localPosition.z = go.transform.position.z;
            moduleUnlock.StartPlay(moduleName, localPosition, handleModuleUnlockCompleted);
        }

        /// <summary>
        /// When isCompleted is false, a button module gets its button restored, and a city-town
        /// module clears NewCityTownModuleName. When it is true, the effect object is destroyed,
        /// the backdrop fades once no effects remain, and the HUD groups are shown again for
        /// modules without a button.
        /// </summary>
        private void handleModuleUnlockCompleted(string moduleName, bool isCompleted)
        {
            if (!isCompleted && module2Buttons.ContainsKey(moduleName))
            {
                redrawModuleButton(moduleName);
            }
            else if (!isCompleted && !module2Buttons.ContainsKey(moduleName))
            {
                NewCityTownModuleName = null;
            }
            else if (isCompleted == true)
            {
                Destroy(moduleUnlocks[moduleName].gameObject);
                moduleUnlocks.Remove(moduleName);

                if (moduleUnlocks.Count == 0)
                {
                    disableBackground();
                }

                if (!module2Buttons.ContainsKey(moduleName))
                {
                    fadeInMainButton();
                }
            }
        }

        /// <summary>
        /// Only the first call fades in the backdrop and the word. Later calls while the backdrop
        /// is active do nothing.
        /// </summary>
        private void enableBackground()
        {
            if (background.activeSelf)
                return;

            background.SetActive(true);
            TweenAlpha tweenAlpha = background.GetComponent<TweenAlpha>();
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
            TweenAlpha tweenWordAlpha = word.GetComponent<TweenAlpha>();
            tweenWordAlpha.ResetToBeginning();
            tweenWordAlpha.PlayForward();
        }

        /// <summary>
        /// Fades the backdrop out and deactivates it after the tween duration. It does nothing if
        /// the backdrop is already hidden.
        /// </summary>
        private void disableBackground()
        {
            if (!background.activeSelf)
                return;

            TweenAlpha tweenAlpha = background.GetComponent<TweenAlpha>();
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayReverse();
            Timer.SetTimer(tweenAlpha.duration * 1000, delegate(object sender, ElapsedEventArgs e)
            {
                background.SetActive(false);
            }, false);
        }

        /// <summary>
        /// Shows the three corner groups at once, with no tween.
        /// </summary>
        private void fadeInMainButton()
        {
            bottomRight.SetActive(true);
            topLeft.SetActive(true);
            topRight.SetActive(true);
        }

        /// <summary>
        /// Hides the three corner groups at once. handleModuleUnlockCompleted brings them back for
        /// modules without a button.
        /// </summary>
        private void fadeOutMainButton()
        {
            bottomRight.SetActive(false);
            topLeft.SetActive(false);
            topRight.SetActive(false);
        }

        /// <summary>
        /// For a grid item, this puts back the sprite blanked by refreshFunctionButton, named after
        /// the item's first module. Any name containing Equipment maps to one shared sprite, so
        /// StrengthenEquipment gives MainButton_Equipment. A button outside the grid, such as the
        /// task button, is simply activated.
        /// </summary>
        private void redrawModuleButton(string moduleName)
        {
            if (function2Buttons.ContainsKey(moduleName))
            {
                UISprite sprite = module2Buttons[moduleName].GetComponentInChildren<UISprite>();
                GameObject module2Button = module2Buttons[moduleName];
                string moduleName2 = button2Modules[module2Button][0];
                if (moduleName2.Contains("Equipment"))
                {
                    moduleName2 = "Equipment";
                }
                sprite.spriteName = string.Format("MainButton_{0}", moduleName2);
            }
            else
            {
                module2Buttons[moduleName].SetActive(true);
            }
        }

        /// <summary>
        /// At or above the level's maximum vitality, only a notice appears. Otherwise a
        /// confirmation box shows the gem cost, which depends on the VIP vitality purchase count,
        /// and the vitality to be gained.
        /// </summary>
        private void onBuyVitality()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.Vitality >= Formulas.CalcMaxVitality(character.Level))
            {
                NotifyCore.DisplayTextNotify("体力已满，无法购买体力！");
                return;
            }
            else
            {
                string msg = string.Format(
                    "确定消耗{0}钻石购买{1}点体力吗？",
                    Formulas.CalcBuyVitalityCostGem(character.VipVitalityBuyTimes),
                    VitalityCore.Instance.BuyRewardVitality);
                GUIHelper.ShowBuyVitalityMessageBox(msg);
            }
        }

        private void onClickPackageButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Package, true);
        }

        private void onClickEquipmentButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.StrengthenEquipment, true);
        }

        private void onClickDivinityButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Divinity, true);
        }

        /// <summary>
        /// Shows a notice and opens nothing.
        /// </summary>
        private void onClickPayButton()
        {
            NotifyCore.DisplayTextNotify("功能尚未开启，敬请期待");
        }

        /// <summary>
        /// Counts as activity, then starts the same walk to the teleporter as GotoMission.
        /// </summary>
        private void onClickMissionButton()
        {
            resetElapseTime();
            GotoMission();
        }

        private void onClickRewardButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Reward, true);
        }

        private void onClickMailButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Mail, true);
        }

        private void onClickSettingButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Setting, true);
        }

        private void onClickNoticeButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Notice, true);
        }

        /// <summary>
        /// Does nothing until the Slave module is unlocked.
        /// </summary>
        private void onClickSlaveButton()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Slave"))
                return;
            GameStageManager.Instance.ChangeStage(StageTag.Slave);
        }

        private void onClickTaskButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Task, CharacterManager.Instance.MyCharacter.transform.position, CharacterManager.Instance.MyCharacter);
        }

        /// <summary>
        /// Chooses the direction from the fold flag, which flips at the start of each animation, so
        /// a second click mid-animation reverses it.
        /// </summary>
        private void onClickFoldButton()
        {
            resetElapseTime();
            if (fold == true)
            {
                playUnfoldAnim();
            }
            else
            {
                playFoldAnim();
            }
        }

        private void onClickGalaxyButton()
        {
            GameStageManager.Instance.ChangeStage(StageTag.Galaxy);
        }

        private void onClickGoddessButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.Goddess, true);
        }

        /// <summary>
        /// Opens the character panel only if the character has at least one pet, conjured or not.
        /// </summary>
        private void onClickPetButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.Pets.Length <= 0 && character.GetUnconjuredPets().Length <= 0)
                return;
            GUIManager.Instance.OpenGUI(GUITab.Character, CharacterManager.Instance.MyCharacter.transform.position, CharacterManager.Instance.MyCharacter);
        }

        private void onClickChatButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.WorldChat, true);
        }

        /// <summary>
        /// The level label is skipped while MessageMonitor holds a pending level-up event.
        /// handleOnLevelChanged draws it when the change is announced.
        /// </summary>
        private void redraw()
        {
            if (!MessageMonitor.Instance.HasLevelUpEvent)
            {
                redrawLevel();
            }
            redrawMoney();
            redrawVitality();
            redrawExp();
            redrawGem();
            redrawMissionButton();
            redrawClock();
            redrawVitalityClock();
            redrawVipLevel();
            redrawChatUnfold();
        }

        /// <summary>
        /// Resolves the mission name in three steps: current mainline task ID, its mission ID, then
        /// that mission's name. The lookups run even when the label is missing.
        /// </summary>
        private void redrawMissionButton()
        {
            int currMainlineTaskID = GameWorld.Instance.CurrentCharacter.CurrentMainlineTask;
            int missionID = TaskCore.Instance.GetTaskMissionID(currMainlineTaskID);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionID);
            if(labelMissionName != null)
            {
                labelMissionName.text = missionName;
            }
        }

        private void redrawLevel()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            labelLv.text = character.Level.ToString();
        }

        private void redrawMoney()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            labelMoney.text = Utils.FormatMoneyStr(character.Money);
        }

        private void redrawVitality()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Shown as current over maximum, e.g. 45/120, with the maximum computed from the
            // level.
            labelVitality.text = character.Vitality.ToString() + "/" + Formulas.CalcMaxVitality(character.Level);
        }
        
        private void redrawExp()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Float division: Exp 250 with MaxExp 1000 gives 0.25. A MaxExp of 0 yields infinity
            // or NaN instead of throwing.
            sliderExp.value = ((float)character.Exp) / character.MaxExp;
        }

        private void redrawVipLevel()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            labelVipLevel.text = character.VipLevel.ToString();
        }

        private void redrawVitalityClock()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Hidden when vitality is full, because nothing is recovering.
            if (character.Vitality >= Formulas.CalcMaxVitality(character.Level))
            {
                labelVitalityClock.gameObject.SetActive(false);
            }
            else
            {
                labelVitalityClock.gameObject.SetActive(true);
                redrawVitalityRecoveringDuration();
            }
        }

        private void redrawVitalityRecoveringDuration()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            TimeSpan duration = character.VitalityRecoveringDuration;
            // Shows only the Minutes and Seconds components, so a duration of 1:05:03 renders as
            // 05:03 inside the brackets.
            labelVitalityClock.text = string.Format("【{0:00}:{1:00}】", duration.Minutes, duration.Seconds);
        }

        private void redrawGem()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            labelGem.text = character.Gem.ToString();
        }

        private void redrawClock()
        {
            DateTime time = DateTime.Now;
            // 24-hour local time, refreshed by the TimerCore elapsed event rather than every
            // frame.
            labelClock.text = string.Format("{0}", time.ToString("HH:mm"));
        }

        private void redrawChatUnfold()
        {
            // The chat toggle is visible only in the city town.
            goChatUnfold.SetActive(GameStageManager.Instance.CurrentTag == StageTag.CityTown);
        }

        /// <summary>
        /// Plays the shared clip backwards at speed -1, from its end (normalizedTime 1) to its
        /// start. With jumpToLastFrame it starts at 0, already in the folded pose, so it snaps. The
        /// fold flag and IsEntirelyUnfold change immediately.
        /// </summary>
        private void playFoldAnim(bool jumpToLastFrame = false)
        {
            float speed = -1.0f;
            float normalizedTime = jumpToLastFrame ? 0.0f : 1.0f;
            foldAnim[foldClipName].speed = speed;
            foldAnim[foldClipName].normalizedTime = normalizedTime;
            foldAnim.Play();
            IsEntirelyUnfold = false;
            fold = true;
            gridBackground.GetComponent<TweenAlpha>().PlayReverse();
        }

        /// <summary>
        /// Plays the clip forwards from 0, or from 1 to snap to the unfolded pose. IsEntirelyUnfold
        /// becomes true and OnEntirelyUnfold fires one clip length later, even after a snap.
        /// </summary>
        private void playUnfoldAnim(bool jumpToLastFrame = false)
        {
            float speed = 1.0f;
            float normalizedTime = jumpToLastFrame ? 1.0f : 0.0f;
            foldAnim[foldClipName].speed = speed;
            foldAnim[foldClipName].normalizedTime = normalizedTime;
            foldAnim.Play();
            Timer.SetTimer(foldAnim[foldClipName].length * 1000, delegate(object s, ElapsedEventArgs e)
            {
                IsEntirelyUnfold = true;
                if (OnEntirelyUnfold != null)
                    OnEntirelyUnfold();
            }, false);
            fold = false;
            gridBackground.GetComponent<TweenAlpha>().PlayForward();
        }

        /// <summary>
        /// Folds only an unfolded grid with no queued or playing unlock, so running effects keep
        /// their buttons in view.
        /// </summary>
        private void foldFunctionButtons()
        {
            if (fold == true)
                return;
            if (unlockingModuleNames.Count > 0)
                return;
            if (moduleUnlocks.Count > 0)
                return;
            playFoldAnim();
        }

        private void handleOnLevelChanged()
        {
            redrawLevel();
        }

        private void handleOnMoneyChanged()
        {
            redrawMoney();
        }

        private void handleOnVitalityChanged()
        {
            redrawVitality();
        }

        private void handleOnVitalityRecoveringDurationSet()
        {
            redrawVitalityClock();
        }

        private void handleOnGemChanged()
        {
            redrawGem();
        }

        private void handleOnVipLevelChanged()
        {
            redrawVipLevel();
        }

        /// <summary>
        /// Only the clock depends on elapsed time; the span itself is not used.
        /// </summary>
        private void handleOnTimeElapsed(TimeSpan timeSpan)
        {
            redrawClock();
        }

        private void handleOnExpChanged()
        {
            redrawExp();
        }

        /// <summary>
        /// A change to either Exp or MaxExp redraws the same ratio.
        /// </summary>
        private void handleOnMaxExpChanged()
        {
            redrawExp();
        }

        /// <summary>
        /// The amount in this notice comes from the common config.
        /// </summary>
        private void handleOnBuyVitalitySuccessful()
        {
            NotifyCore.DisplayTextNotify(string.Format("成功购买{0}点体力", ConfigCore.Instance.CommonConfig.BuyRewardVitality));
        }

        /// <summary>
        /// Runs on enable. It updates each button's visibility, renumbers the grid, then re-applies
        /// the stored fold state at its end pose without animating. The fold-clip object is
        /// deactivated and reactivated before the pose is applied.
        /// </summary>
        private void refreshFunctionButtons()
        {
            foreach (GameObject button in button2Modules.Keys)
            {
                refreshFunctionButton(button);
            }
            renameFunctionButtons();
            foldAnim.gameObject.SetActive(false);
            foldAnim.gameObject.SetActive(true);
            if (!fold)
            {
                playUnfoldAnim(true);
            }
            else
            {
                playFoldAnim(true);
            }
        }

        /// <summary>
        /// Classifies the button from its module list. For example, with ["A", "B"], where A is
        /// unlocked but still queued and B is locked, the result is Unlocking.
        /// </summary>
        private void refreshFunctionButton(GameObject button)
        {
            List<string> moduleList = button2Modules[button];
            FunctionButtonState state = FunctionButtonState.Locked;
            foreach (string moduleName in moduleList)
            {
                // Pet counts as unlocked whatever ModuleUnlockCore reports.
                if (moduleName == "Pet")
                {
                    state = FunctionButtonState.Unlocked;
                    break;
                }
                else if (ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName))
                {
                    // An unlocked module that is about to be announced, still queued, or still
                    // animating counts as Unlocking. The loop then goes on, so a later fully
                    // unlocked module on the same button wins.
                    if (!MessageMonitor.Instance.IsModuleAboutToUnlocked(moduleName) 
                        && !unlockingModuleNames.Contains(moduleName) 
                        && !moduleUnlocks.ContainsKey(moduleName))
                    {
                        state = FunctionButtonState.Unlocked;
                        break;
                    }
                    else
                    {
                        state = FunctionButtonState.Unlocking;
                    }
                }
            }

            // Locked hides the button. Unlocking keeps a grid item visible with a blank sprite,
            // holding its grid slot, while a button outside the grid stays hidden until
            // redrawModuleButton.
            if(state == FunctionButtonState.Locked)
            {
                button.SetActive(false);
            }
            else if (state == FunctionButtonState.Unlocking)
            {
                if (function2Buttons.ContainsValue(button))
                {
                    button.SetActive(true);
                    button.GetComponentInChildren<UISprite>().spriteName = null;
                }
                else
                {
                    button.SetActive(false);
                }
            }
            else
            {
                button.SetActive(true);
            }
        }

        /// <summary>
        /// Collects each distinct grid item once, Fold included, because several modules can share
        /// one item. Active items get consecutive names Item10, Item9 and so on, in the order the
        /// dictionary yields them. Inactive items get one _Disable suffix, so active, inactive,
        /// active gives Item10, then the old name plus _Disable, then Item9.
        /// </summary>
        private void renameFunctionButtons()
        {
            List<GameObject> buttons = new List<GameObject>();
            foreach (GameObject go in function2Buttons.Values)
            {
                if (buttons.Contains(go))
                    continue;
                buttons.Add(go);
            }

            int lastIndex = lastButtonIndex;
            foreach (GameObject go in buttons)
            {
                // Stops after eleven active items, the count from Item10 down to Item0.
                if (lastIndex < 0)
                    break;

                if (go.activeSelf)
                {
                    go.name = string.Format("Item{0}", lastIndex--);
                }
                else
                {
                    if (!go.name.EndsWith("Disable"))
                    {
                        go.name = string.Format("{0}_Disable", go.name);
                    }
                }
            }
        }

        /// <summary>
        /// Clones the shared UpgradeTips prefab under the button and copies local position, scale
        /// and rotation from the button's Upgrade_Tips placeholder, which stays as it is. The
        /// button must carry a GameObjectRef with that entry.
        /// </summary>
        private GameObject addUpgradeTips(GameObject go)
        {
            GameObjectRef goRef = go.GetComponent<GameObjectRef>();
            GameObject goUpgradeTips = goRef["Upgrade_Tips"];

            GameObject upgradeTips = Instantiate(MainGameGUIBehaviour.Instance.UpgradeTips) as GameObject;
            upgradeTips.transform.parent = go.transform;
            upgradeTips.transform.localPosition = goUpgradeTips.transform.localPosition;
            upgradeTips.transform.localScale = goUpgradeTips.transform.localScale;
            upgradeTips.transform.localRotation = goUpgradeTips.transform.localRotation;
            upgradeTips.name = "UpgradeTips";

            return upgradeTips;
        }

        /// <summary>
        /// The first fully unlocked module decides Unlocked. Otherwise any module still unlocking
        /// gives Unlocking, and a button with neither stays Locked.
        /// </summary>
        private enum FunctionButtonState
        {
            Locked,
            Unlocking,
            Unlocked,
        }
    }
}
