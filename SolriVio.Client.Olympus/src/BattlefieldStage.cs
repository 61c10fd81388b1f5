/*
 * Runs one battle screen from loading to result. The constructor picks a map from the current
 * combat source. StartInit starts up to four asynchronous loads: common resources, the battlefield
 * scene with its CombatScenarioPlayer, the MainGame GUI, and manual-combat resources. InitOK and
 * GetInitProcess poll those loads. FinishInit shows the scene and subscribes to
 * server-verification callbacks, and playback starts once the panel's begin tween finishes. Player
 * events then drive HUD widgets kept per actor UID. HandleCombatEnded destroys them and routes the
 * result by combat source. Dispose removes the subscriptions and destroys the scene.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Collections.Generic;
using SolriVio;
using SolriVio.Base;
using SolriVio.Client; 
using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus {
   [ShowOtherCharacters]
   [ShowCharacterName]
   [ShowCharacter]
   /// <summary>
   /// 表示一个战斗场景。
   /// </summary>
   public class BattlefieldStage : MonoBehaviour, System.IDisposable, IGameStage, IInGameStage {
      public event System.Action OnLoginCharacter;

      public event System.Action<CombatSource, CombatResult> PlayerCombatEnded;

      #region private fields
      /// <summary>
      /// Read once in the constructor from CombatMonitor. It selects both the map in
      /// getCombatMapName and the end-of-combat branch in HandleCombatEnded.
      /// </summary>
      private CombatSource combatSource;

      /// <summary>
      /// Written by HandleCombatEnded. The reward-confirm and verification handlers run later and
      /// pass this stored value to PlayerCombatEnded.
      /// </summary>
      private CombatResult combatResult;

      /// <summary>
      /// Map type that Utils.GetMapType derives from the map name. It is handed to
      /// LoadBattlefieldScene in StartInit.
      /// </summary>
      private string sceneName;

      /// <summary>
      /// Stays null until the scene-load callback in StartInit runs. InitOK and GetInitProcess both
      /// test it for null.
      /// </summary>
      private GameObject battlefieldScene;

      /// <summary>
      /// Battlefield panel object, assigned in the GUI resource's OnComplete handler. Every handler
      /// that looks up templates through its GameObjectRef needs it to be set.
      /// </summary>
      private GameObject gui;

      private SceneResource sceneResource;

      private GUIResource guiResource;

      /// <summary>
      /// Added as a component in the scene-load callback and null before that. Update checks for
      /// null for this reason.
      /// </summary>
      private CombatScenarioPlayer player;

      /// <summary>
      /// Hidden template for floating damage numbers. It is passed to floatHpNumbers for every HP
      /// change.
      /// </summary>
      private GameObject goDamageNum;

      private FloatHpNumbers floatHpNumbers;

      /// <summary>
      /// Parent whose children are named "Aura_" plus an aura name. handleActorAppliedAura looks
      /// children up by that name.
      /// </summary>
      private GameObject auraSpriteRoot;

      /// <summary>
      /// HUD entry per actor UID. An entry exists only for non-building actors that entered the
      /// field, and every handler returns early when the UID is missing. It is emptied when combat
      /// ends, so later events for any actor are ignored.
      /// </summary>
      private Dictionary<string, SolriVio.Client.Olympus.ActorInfo> actorInfos;

      /// <summary>
      /// Holds only UIDs that are also keys in actorInfos, one for each boss actor.
      /// </summary>
      private Dictionary<string, SolriVio.Client.Olympus.BossInfo> bossInfos;

      private GameObject goNormalLabel;

      private GameObject goStatusLabel;

      private GameObject goRageLabel;

      private GameObject goSkillName;

      /// <summary>
      /// Maps a damage reason string from an HP event to its effect root. initBattlefieldPanel
      /// fills it with exactly "Curse", "Fire" and "Poison".
      /// </summary>
      private Dictionary<string, GameObject> damageReason2GoDamgeReason;

      /// <summary>
      /// Set by the common-resource preload callback. It is one of the five conditions of InitOK.
      /// </summary>
      private bool allCommonResourcePreloaded;

      /// <summary>
      /// Set immediately for auto combat, or by the manual-combat preload callback otherwise.
      /// </summary>
      private bool allCombatSourcePreloaded;

      /// <summary>
      /// Assigned in HandleCombatEnded for the sources that use the reward panel. The confirm
      /// handlers need the same instance to unsubscribe themselves.
      /// </summary>
      private SolriVio.Client.Olympus.CombatRewardPanelGUIBehaviour combatRewardPanelGUIBehaviour;

      #endregion

      #region public properties

      /// <summary>
      /// 初始化成功与否。发送完成战斗场景初始化请求后的状态。
      /// </summary>
      public bool InitOK {
         get {
            // The scene is tested first, so player.ReadyToPlay is reached only after the scene
            // callback has run, and that callback assigns both fields. Completion of the GUI and
            // of both preload flags is also required.
            return ( battlefieldScene != null )
                && player.ReadyToPlay
                && ( gui != null )
                && allCommonResourcePreloaded
                && allCombatSourcePreloaded;
         }
      }

      /// <summary>
      /// 获取战场场景。
      /// </summary>
      public GameObject Scene {
         get {
            return battlefieldScene;
         }
      }

      /// <summary>
      /// Holds the default enum value until HandleCombatEnded stores the real result.
      /// </summary>
      public CombatResult CombatResult {
         get {
            return combatResult;
         }
      }

      #endregion

      #region public functions

      /// <summary>
      /// combatSource must be assigned before getCombatMapName runs, because that method switches
      /// on it. An unlisted source yields an empty map name, which the assert rejects.
      /// </summary>
      public BattlefieldStage() {
         this.actorInfos = new Dictionary<string, SolriVio.Client.Olympus.ActorInfo>();
         this.bossInfos = new Dictionary<string, BossInfo>();
         combatSource = CombatMonitor.Instance.CombatSource;

         string mapName = this.getCombatMapName();
         OlympusDebug.Assert( mapName != null && mapName.Length > 0 );
         this.sceneName = Utils.GetMapType( mapName );
      }

      /// <summary>
      /// Forwards the frame tick to the player. Nothing happens before the scene callback has
      /// created it.
      /// </summary>
      public void Update() {
         if( player != null ) {
            player.CustomUpdate();
         }
      }

      /// <summary>
      /// Dereferences player, gui and battlefieldScene, so it is meant to run only after
      /// StartInit's callbacks and FinishInit have all completed. It removes the same set of
      /// handlers those methods attached.
      /// </summary>
      public void Dispose() {
         OnLoginCharacter = null;
         player.CombatEnded -= HandleCombatEnded;
         player.ActorEntered -= this.handleActorEnterBattlefield;
         player.ActorHPChanged -= this.handleActorHPChanged;
         player.ActorUpdateRage -= this.handleActorUpdateRage;
         player.ActorRageChanged -= this.handleActorRageChanged;
         player.ActorDied -= this.handleActorDied;
         player.ActorHitBack -= this.handleActorHitBack;
         player.ActorBlock -= this.handleActorBlock;
         player.ActorDodge -= this.handleActorDodge;
         player.ActorMagicImmune -= this.handleActorMagicImmune;
         player.ActorPhysicalImmune -= this.handleActorPhysicalImmune;
         player.ActorAbsorbDamage -= this.handleActorAbsorbDamage;
         player.ComboStart -= this.handleComboStart;
         player.ActorApplyStatus -= this.handleActorApplyStatus;
         player.ActorClearStatus -= this.handleActorClearStatus;
         player.ActorAppliedAura -= this.handleActorAppliedAura;
         player.CombatTip -= this.handleCombatTip;
         player.HpbarDisplay -= this.handleOnSetHpBarDisplay;

         // These unsubscriptions mirror the character and verification subscriptions made in
         // FinishInit.
         SolriVio.Client.Character character = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
         character.OnEliteMissionBonus -= this.handleOnEliteMissionBonus;

         SolriVio.Client.MissionCore.Instance.OnMissionCombatVerified -= this.handleOnMissionCombatVerified;
         SolriVio.Client.EliteMissionCore.Instance.OnEliteMissionCombatVerified -= this.handleOnEliteMissionCombatVerified;
         SolriVio.Client.ExpeditionCore.Instance.OnExpeditionCombatVerified -= this.handleOnExpeditionCombatVerified;
         SolriVio.Client.DragonCore.Instance.OnDragonCombatVerified -= this.handleOnDragonCombatVerified;
         SolriVio.Client.GodTrialCore.Instance.OnGodTrialCombatVerified -= this.handleOnGodTrialCombatVerified;
         SolriVio.Client.TitanCore.Instance.OnTitanCombatVerified -= this.handleOnTitanCombatVerified;

         // The scene is deactivated before Object.Destroy, which removes it only at the end of the
         // frame.
         battlefieldScene.SetActive( false );
         Object.Destroy( battlefieldScene );
         // The GUI is only hidden, not destroyed, after its tween handler is detached.
         gui.GetComponent<BattlefieldPanelGUIBehaviour>().CombatBeginTweenFinished -= this.onBattleBeginTweenFinished;
         gui.SetActive( false );
      }

      /// <summary>
      /// 开始初始化。发送请求后的状态。
      /// </summary>
      public void StartInit() {
         // The delegate only raises a flag. InitOK reads the flag, and GetInitProcess reads the
         // provider's own progress.
         CommonResourceProvider.Instance.PreloadCommonResources( delegate() {
            allCommonResourcePreloaded = true;
         } );

         // battlefield scene
         CombatResourceProviderClient.Instance.LoadBattlefieldScene( this.sceneName, delegate( GameObject scene ) {
            battlefieldScene = scene;
            // Takes the first CombatCameraLookat found under the scene, including inactive
            // children, and disables it.
            CombatCameraLookat lookat = battlefieldScene.GetComponentsInChildren<CombatCameraLookat>(true)[0];
            lookat.enabled = false;
            // The player is attached to this stage's own object, so the stage's Update can drive
            // its CustomUpdate.
            player = gameObject.AddComponent<CombatScenarioPlayer>();

            BattlefieldInfo batInfo = battlefieldScene.GetComponent<BattlefieldInfo>();
            // The battlefield center is flattened onto the ground plane, so a center of (10, 3,
            // -4) becomes (10, 0, -4). If the scene lacks BattlefieldInfo, the player keeps its
            // own default center.
            if (batInfo != null) {
               player.BattlefieldCenter = new Vector3(batInfo.Center.x, 0, batInfo.Center.z);
            }

            player.Battlefield = battlefieldScene;
            // Every player handler is attached here, before player.StartInit is called. Dispose
            // removes the same list.
            player.CombatEnded += HandleCombatEnded;
            player.ActorEntered += this.handleActorEnterBattlefield;
            player.ActorHPChanged += this.handleActorHPChanged;
            player.ActorUpdateRage += this.handleActorUpdateRage;
            player.ActorRageChanged += this.handleActorRageChanged;
            player.ActorDied += this.handleActorDied;
            player.ActorHitBack += this.handleActorHitBack;
            player.ActorBlock += this.handleActorBlock;
            player.ActorDodge += this.handleActorDodge;
            player.ActorMagicImmune += this.handleActorMagicImmune;
            player.ActorPhysicalImmune += this.handleActorPhysicalImmune;
            player.ActorAbsorbDamage += this.handleActorAbsorbDamage;
            player.ComboStart += this.handleComboStart;
            player.ActorApplyStatus += this.handleActorApplyStatus;
            player.ActorClearStatus += this.handleActorClearStatus;
            player.ActorAppliedAura += this.handleActorAppliedAura;
            player.CombatTip += this.handleCombatTip;
            player.HpbarDisplay += this.handleOnSetHpBarDisplay;

            player.StartInit();
         }, false );

         // gui
         guiResource = new GUIResource( "MainGame" );
         // When the GUI finishes loading, it caches the Battlefield panel and activates the
         // resource root. It then reparents the root's grandparent transform under this stage and
         // caches the HUD templates through initBattlefieldPanel.
         guiResource.OnComplete += delegate() {
            gui = ( GUIResource.GetGUIBehaviour( GUIPanel.Battlefield ) ).gameObject;
            guiResource.Resource.SetActive( true );
            guiResource.Resource.transform.parent.parent = this.gameObject.transform;
            initBattlefieldPanel();
         };

         // Auto combat sets its flag at once. Any other combat type waits for
         // PreloadResourceForManualCombat to call back.
         if (CombatMonitor.Instance.CombatType == RoundCombatType.Auto) {
            // NOTE need not preload checkpoint, because it has been preloaded in 
            // Login state
            this.allCombatSourcePreloaded = true;
         } else {
            CombatResourceProviderClient.Instance.PreloadResourceForManualCombat(
               CombatMonitor.Instance.CombatSource,
               delegate() {
                  this.allCombatSourcePreloaded = true;
            } );
         }
      }

      /// <summary>
      /// 获取初始化进度。仅在当前状态为发送请求后的状态下调用有效。
      /// </summary>
      /// <returns>
      /// A <see cref="System.Single"/>
      /// </returns>
      public float GetInitProcess() {
         // The weights sum to 1.0: common 0.3, scene 0.2, GUI 0.1, player 0.1 and combat resources
         // 0.3. For example, with common resources done, the scene loaded, no GUI yet, the player
         // at 0.5 and combat resources at 0.2, the result is 0.3 + 0.2 + 0 + 0.05 + 0.06 = 0.61.
         float process = 0.0f;
         process += 0.3f * CommonResourceProvider.Instance.GetCommonResourceLoadProcess();

         if( battlefieldScene != null ) {
            process += 0.2f;
         }

         if( gui != null ) {
            process += 0.1f;
         }

         if( player != null ) {
            process += 0.1f * player.GetInitProcess();
         }
         // Progress is read from the provider even in auto combat, where no manual preload was
         // started.
         process += 0.3f * CombatResourceProviderClient.Instance.GetCombatResourceLoadProcess();
         return process;
      } 

      /// <summary>
      /// 完成初始化，即收到服务器响应并成功解析后的状态调用。
      /// </summary>
      public void FinishInit() {
         // The scene is moved under this stage's object before it is shown. As a result it follows
         // the stage's own activation and transform.
         battlefieldScene.transform.parent = this.gameObject.transform;
         battlefieldScene.SetActive( true );
         gui.SetActive( true );

         // Paired with EnableBackground(false) in the elite-mission verification handler.
         MainGameGUIBehaviour.Instance.DisableBackground(false);

         SolriVio.Client.Character character = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
         // The reward and verification callbacks are subscribed only here. A combat that ends
         // before FinishInit would therefore miss its verification.
         character.OnEliteMissionBonus += this.handleOnEliteMissionBonus;

         SolriVio.Client.MissionCore.Instance.OnMissionCombatVerified += this.handleOnMissionCombatVerified;
         SolriVio.Client.EliteMissionCore.Instance.OnEliteMissionCombatVerified += this.handleOnEliteMissionCombatVerified;
         SolriVio.Client.ExpeditionCore.Instance.OnExpeditionCombatVerified += this.handleOnExpeditionCombatVerified;
         SolriVio.Client.DragonCore.Instance.OnDragonCombatVerified += this.handleOnDragonCombatVerified;
         SolriVio.Client.GodTrialCore.Instance.OnGodTrialCombatVerified += this.handleOnGodTrialCombatVerified;
         SolriVio.Client.TitanCore.Instance.OnTitanCombatVerified += this.handleOnTitanCombatVerified;


         var battlefieldPanelBehaviour = gui.GetComponent<SolriVio.Client.Olympus.BattlefieldPanelGUIBehaviour>();
         // Playback does not start in FinishInit. It waits for the panel's begin tween, which
         // calls onBattleBeginTweenFinished.
         battlefieldPanelBehaviour.CombatBeginTweenFinished += this.onBattleBeginTweenFinished;
      }

      void onBattleBeginTweenFinished() {
         player.StartPlay();
      }

      /// <summary>
      /// Raises OnLoginCharacter only when at least one handler is attached.
      /// </summary>
      public void HandleOnLoginCharacter() {
         if( OnLoginCharacter != null ) {
            OnLoginCharacter();
         }
      }
      #endregion

      #region private functions

      /// <summary>
      /// Builds the HUD for an actor entering the field. Buildings return before any entry is
      /// created, so later handlers skip them through the actorInfos key check. The attacker or
      /// defender template is cloned under its own parent and set to follow the actor.
      /// </summary>
      private void handleActorEnterBattlefield( string actorUID ) {
         var actor = player.GetCombatActorByActorUID( actorUID );

         if (actor.CombatantType == SolriVio.Base.CombatantType.Building) {
            return;
         }

         var gameObjectRef = gui.GetComponent<GameObjectRef>();
         GameObject actorInfoTemplate = null;
         if( actor.CampType == CampType.Attacker ) {
            actorInfoTemplate = gameObjectRef[ "AttackerInfoTemplate" ];
         } else {
            actorInfoTemplate = gameObjectRef[ "DefenderInfoTemplate" ];
         }
         var go = Instantiate( actorInfoTemplate ) as GameObject;
         go.transform.parent = actorInfoTemplate.transform.parent;

         var actorInfo = go.GetComponent<SolriVio.Client.Olympus.ActorInfo>();
         var commonConfig = SolriVio.Client.ConfigCore.Instance.CommonConfig;

         actorInfo.Init();
         // The rage shown per cell comes from the common config's rage gained per attack.
         actorInfo.ragePerCell = commonConfig.RageIncreasedByAttack;

         actorInfo.FollowTarget( actor );
         // Dictionary.Add throws if the same UID enters twice.
         actorInfos.Add( actor.UID, actorInfo );

         // A boss also gets a boss panel cloned at the template's local position. Its regular
         // actor info is hidden, so its state appears only on the boss panel.
         if (actor.IsBoss) {
            var bossInfoTemplate = gameObjectRef[ "BossInfoTemplate" ];
            var goBossInfo = Instantiate( bossInfoTemplate ) as GameObject;
            goBossInfo.transform.parent = bossInfoTemplate.transform.parent;
            goBossInfo.transform.localPosition = bossInfoTemplate.transform.localPosition;

            var bossInfo = goBossInfo.GetComponent<SolriVio.Client.Olympus.BossInfo>();
            bossInfo.Init();
            bossInfo.ragePerCell = commonConfig.RageIncreasedByAttack;

            string portraitName = Utils.GetCombatActorPortraitName( actor );
            bossInfo.SetBossInfo( actor, portraitName );
            bossInfos.Add( actor.UID, bossInfo );

            actorInfo.HideActorInfo();
         }

         // These three calls set the initial fighting-mode sprite, HP display and rage display for
         // the new entry.
         updateSpriteFightingMode(actorUID);
         updateHpSliderForActor(actorUID);
         updateRageSliderForActor(actorUID);
      }

      /// <summary>
      /// Updates sliders and shows a floating number for each HP change of a tracked actor.
      /// </summary>
      private void handleActorHPChanged( string actorUID, string sourceUID, int changeValue, bool isAddHp, string damageReason ) {
         if( !actorInfos.ContainsKey( actorUID ) ) {
            return;
         }

         var actor = player.GetCombatActorByActorUID( actorUID );

         // NOTE在受到伤害为0时，进行免疫、伤害吸收流程和流程内效果处理。
         if( changeValue == 0 
            && (actor.MagicImmuneFlag || actor.PhysicalImmuneFlag || actor.AbsorbDamageFlag) ) {
            return;
         }

         var actorInfo = actorInfos[ actor.UID ];
         // For example, 300 HP of 1200 gives 0.25. This animated update also reaches a boss's
         // hidden actor info.
         float sliderValue = ( float )actor.Hp / ( float )actor.MaxHp;
         actorInfo.UpdateHpSlider( sliderValue, true );

         if( bossInfos.ContainsKey( actorUID ) ) {
            var bossInfo = bossInfos[ actor.UID ];
            // The boss slider takes the fraction multiplied by the block count from
            // CalcHpCompoundNum. With 4 blocks, 0.25 becomes 1.0.
            int blockNum = SolriVio.Base.Formulas.CalcHpCompoundNum( actor.StarLevel, actor.MaxHp );
            bossInfo.UpdateHpSlider( sliderValue * blockNum, true );
         } 

         // A damage reason listed in damageReason2GoDamgeReason adds its effect with the number. A
         // null or unknown reason falls back to a plain number that carries the critical flag and
         // the heal flag.
         if (damageReason != null && damageReason2GoDamgeReason.ContainsKey(damageReason)) {
            Transform goBipBone = actor.BipBone;
            floatHpNumbers.AddEffectAndNumSprite( changeValue, this.goDamageNum, damageReason2GoDamgeReason[damageReason], 0.0f, goBipBone );
         } else {
            bool isSmash = actor.CriticalHitFlag;
            floatHpNumbers.Add( changeValue, this.goDamageNum, isSmash, 0.0f, actor.BipBone, isAddHp );
         }
      }

      /// <summary>
      /// Applies the status to the actor's widgets, including the boss panel if there is one. It
      /// then floats the status alias in that status's color index from StatusCore.
      /// </summary>
      private void handleActorApplyStatus( string actorUID, string statusName ) {
         if( !actorInfos.ContainsKey( actorUID ) ) {
            return;
         }

         var actor = player.GetCombatActorByActorUID( actorUID );
         var actorInfo = actorInfos[ actor.UID ];
         actorInfo.ApplyStatus( statusName );
         if( bossInfos.ContainsKey( actorUID ) ) {
            var bossInfo = bossInfos[ actor.UID ];
            bossInfo.ApplyStatus( statusName );
         }

         string statusAlias = SolriVio.Client.StatusCore.Instance.GetStatusAlias( statusName );
         int colorIndex = SolriVio.Client.StatusCore.Instance.GetColorIndex( statusName );
         showFloatLabel( this.goStatusLabel, statusAlias, actorUID, colorIndex );
      }

      /// <summary>
      /// Clearing a status updates the widgets but shows no floating label.
      /// </summary>
      private void handleActorClearStatus( string actorUID, string statusName ) {
         if( !actorInfos.ContainsKey( actorUID ) ) {
            return;
         }

         var actor = player.GetCombatActorByActorUID( actorUID );
         var actorInfo = actorInfos[ actor.UID ];
         actorInfo.ClearStatus( statusName );
         if( bossInfos.ContainsKey( actorUID ) ) {
            var bossInfo = bossInfos[ actor.UID ];
            bossInfo.ClearStatus( statusName );
         }
      } 

      /// <summary>
      /// Shows a floating aura sprite at the actor's bone. This handler does not check actorInfos.
      /// The aura name comes from the actor's formation and aura type, and the child "Aura_" plus
      /// that name is looked up. If no such child exists, nothing is shown.
      /// </summary>
      private void handleActorAppliedAura( string actorUID, int auraType ) {
         var actor = player.GetCombatActorByActorUID( actorUID );

         string auraName = SolriVio.Client.SkillCore.Instance.GetAuraName( actor.Formation, auraType );
         Transform tf = this.auraSpriteRoot.transform.Find( string.Format( "Aura_{0}", auraName ) );
         if( tf == null ) {
            return;
         }

         this.floatHpNumbers.AddFloatInfo( tf.gameObject, actor.BipBone.transform.position, FloatEffectType.Aura );
      }

      /// <summary>
      /// Floats the tip in the normal label color for tracked actors only.
      /// </summary>
      private void handleCombatTip( string actorUID, string tip ) {
         if( !actorInfos.ContainsKey( actorUID ) ) {
            return;
         }
         showFloatLabel( this.goNormalLabel, tip, actorUID, Utils.GetNormalLabelColorIndex() );
      } 

      /// <summary>
      /// Rereads the actor's current rage into its sliders, with no floating label.
      /// </summary>
      private void handleActorUpdateRage( string actorUID ) {
         updateRageSliderForActor(actorUID);
      }

      /// <summary>
      /// A change of zero shows nothing. A positive value gets an explicit plus sign, while a
      /// negative value already carries its minus, so 20 appends "+20" and -15 appends "-15". Each
      /// sign uses its own color index.
      /// </summary>
      private void handleActorRageChanged( string actorUID, int rageValue ) {
         if( rageValue == 0 ) {
            return;
         }

         if( rageValue > 0 ) {
            showFloatLabel( this.goRageLabel, "怒气+" + rageValue, actorUID, 6 );
         } else {
            showFloatLabel( this.goRageLabel, "怒气" + rageValue, actorUID, 7 );
         }
      }

      /// <summary>
      /// The widgets are hidden but stay in the dictionaries until combat ends. Later events for
      /// this UID still pass the key check.
      /// </summary>
      private void handleActorDied( string actorUID ) {
         if( !actorInfos.ContainsKey( actorUID ) ) {
            return;
         }

         var actor = player.GetCombatActorByActorUID( actorUID );
         var actorInfo = actorInfos[ actor.UID ];
         actorInfo.HideActorInfo();
         if( bossInfos.ContainsKey( actorUID ) ) {
            var bossInfo = bossInfos[ actor.UID ];
            bossInfo.gameObject.SetActive( false );
         }
      }

      /// <summary>
      /// The result is stored first, because every later confirm or verification handler reports
      /// combatResult rather than a parameter. All HUD entries are destroyed and the dictionaries
      /// emptied, so actor events after this point are ignored.
      /// </summary>
      void HandleCombatEnded( CombatResult result ) {
         this.combatResult = result;

         foreach( var actorInfo in actorInfos.Values ) {
            Object.Destroy( actorInfo.gameObject );
         }
         actorInfos.Clear();

         foreach( var bossInfo in bossInfos.Values ) {
            Object.Destroy( bossInfo.gameObject );
         }
         bossInfos.Clear();

         // Each game mode finishes differently. TrialSite, Arena and Sanctuary show the reward
         // panel here. Mission, Expedition, EliteMission, Dragon, GodTrial and Titan wait for a
         // server verification callback registered in FinishInit. Every other source reports the
         // result at once.
         switch (this.combatSource) {
            // The reward panel opens at once and its confirm reports the result.
            case CombatSource.TrialSite:
               gui.SetActive(false);

               GUIManager.Instance.OpenGUI(SolriVio.Client.Olympus.GUITab.CombatReward, true);
               this.combatRewardPanelGUIBehaviour = GUIResource.GetGUIBehaviour(SolriVio.Client.Olympus.GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
               this.combatRewardPanelGUIBehaviour.OnConfirm += onConfirmCombatReward;

               // When the defender wins, the seconds since the cooling start time are sent to the
               // server, truncated by the int cast: 90.7 s sends 90.
               if (result == CombatResult.DefenserWin) {
                  System.TimeSpan cd = System.DateTime.Now - SolriVio.Client.GameWorld.Instance.CurrentCharacter.ChallengeCoolingStartTime;
                  int time = (int)cd.TotalSeconds;
                  var msg = SolriVio.Message.ChallengeCoolingDelay.Build(time);
                  SolriVio.Client.NetworkCore.Instance.Send(msg);
               }
               break;
            
            case CombatSource.Arena:
               gui.SetActive(false);

               // The cooling delay is sent only if the defender won while arena cooling is active.
               // The result is then reported through the panel's confirm if CanShowCombatReward
               // allows it, or at once otherwise.
               if (result == CombatResult.DefenserWin && SolriVio.Client.GameWorld.Instance.CurrentCharacter.IsInArenaCooling) {
                  System.TimeSpan cd = System.DateTime.Now - SolriVio.Client.GameWorld.Instance.CurrentCharacter.ArenaCoolingStartTime;
                  int time = (int)cd.TotalSeconds;
                  var msg = SolriVio.Message.ArenaCoolingDelay.Build(time);
                  SolriVio.Client.NetworkCore.Instance.Send(msg);
               }

               this.combatRewardPanelGUIBehaviour = GUIResource.GetGUIBehaviour(SolriVio.Client.Olympus.GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
               if (this.combatRewardPanelGUIBehaviour.CanShowCombatReward()) {
                  GUIManager.Instance.OpenGUI(SolriVio.Client.Olympus.GUITab.CombatReward, true);
                  this.combatRewardPanelGUIBehaviour.OnConfirm += onConfirmCombatReward;
               } else if (PlayerCombatEnded != null) {
                  PlayerCombatEnded(combatSource, result);
               }
               break;
            case CombatSource.Sanctuary:
               gui.SetActive(false);
               combatRewardPanelGUIBehaviour = GUIResource.GetGUIBehaviour(SolriVio.Client.Olympus.GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
               GUIManager.Instance.OpenGUI(SolriVio.Client.Olympus.GUITab.CombatReward, true);
               // The panel is told whether the attacker won. Confirming goes to the sanctuary
               // handler, which may start another round instead of ending the battle.
               this.combatRewardPanelGUIBehaviour.SetResult(result == CombatResult.AttackerWin);
               this.combatRewardPanelGUIBehaviour.OnConfirm += onConfirmSanctuaryCombatReward;
               break;
            case CombatSource.Mission:
               SolriVio.Client.MissionCore.Instance.VerifyCombatResult();
               break;
            case CombatSource.Expedition:
               SolriVio.Client.ExpeditionCore.Instance.VerifyCombatResult();
               break;
            case CombatSource.EliteMission:
               // The panel is cached now because handleOnEliteMissionCombatVerified subscribes to
               // it later and asserts it is not null.
               this.combatRewardPanelGUIBehaviour = GUIResource.GetGUIBehaviour(SolriVio.Client.Olympus.GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
               SolriVio.Client.EliteMissionCore.Instance.VerifyCombatResult();
               break;
            case CombatSource.Dragon:
               SolriVio.Client.DragonCore.Instance.VerifyCombatResult();
               break;
            case CombatSource.GodTrial:
               SolriVio.Client.GodTrialCore.Instance.VerifyCombatResult();
               break;
            case CombatSource.Titan:
               SolriVio.Client.TitanCore.Instance.VerifyCombatResult();
               break;
            default:
               if (PlayerCombatEnded != null) {
                  PlayerCombatEnded(combatSource, result);
               }
               break;
         }
      }

      /// <summary>
      /// Removes itself first, so a later opening of the panel does not fire it again. It then
      /// closes the panel and reports the stored result.
      /// </summary>
      private void onConfirmCombatReward() {
         this.combatRewardPanelGUIBehaviour.OnConfirm -= onConfirmCombatReward;

         GUIManager.Instance.CloseGUI(SolriVio.Client.Olympus.GUIPanel.CombatReward, false, false);

         if (PlayerCombatEnded != null) {
            PlayerCombatEnded(combatSource, combatResult);
         }
      }

      private void onConfirmSanctuaryCombatReward() {
         this.combatRewardPanelGUIBehaviour.OnConfirm -= onConfirmSanctuaryCombatReward;

         GUIManager.Instance.CloseGUI(SolriVio.Client.Olympus.GUIPanel.CombatReward, false, false);

         // After the round is added, only entries equal to 1 at indices below
         // SanctuaryCurrentRound are counted as wins.
         var currentCharacter = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
         currentCharacter.AddSanctuaryRound();

         int winCount = 0;
         for (int i = 0; i < currentCharacter.SanctuaryRounds.Count; ++i) {
            if (currentCharacter.SanctuaryRounds[i] == 1 
            && i < currentCharacter.SanctuaryCurrentRound) {
               winCount++;
            }
         }

         // 如果本局已胜利了，或者已经失败了2局
         bool isAllRoundsCompleted = 
            (currentCharacter.SanctuaryCurrentRound >= 2 && winCount >= 2) 
         || (currentCharacter.SanctuaryCurrentRound >= 3 && winCount <= 1) 
         || (currentCharacter.SanctuaryCurrentRound == 2 && winCount <= 0);

         if (isAllRoundsCompleted) {
            if (this.PlayerCombatEnded != null) {
               this.PlayerCombatEnded(combatSource, combatResult);
            }
         } else {
            SanctuaryPanelGUIBehaviour behaviour = 
               GUIResource.GetGUIBehaviour(SolriVio.Client.Olympus.GUIPanel.Sanctuary)
                  as SanctuaryPanelGUIBehaviour;
            // The next combat is requested through the sanctuary panel, and the battlefield
            // overlay stage is removed without raising PlayerCombatEnded.
            behaviour.RequestSanctuaryombat();

            GameStageManager.Instance.RemoveOverlayStage( StageTag.Battlefield );
         }
      }

      /// <summary>
      /// Only unique and rush skills show their name. This handler never hides the skill name
      /// object again.
      /// </summary>
      private void handleComboStart( string actorUID, string skillName, SkillType skillType ) {
         if( skillType == SkillType.Unique || skillType == SkillType.Rush ) {
            goSkillName.SetActive( true );
            var lbSkillName = goSkillName.GetComponentInChildren<UILabel>();
            lbSkillName.text = skillName;
         }
      }   

      void handleActorHitBack( string actorUID ) {
         this.showFloatSprite( actorUID, "HitBack" );
      }

      void handleActorDodge( string actorUID ) {
         this.showFloatSprite( actorUID, "Dodge" );
      }

      void handleActorBlock( string actorUID ) {
         this.showFloatSprite( actorUID, "Block" );
      }

      void handleActorMagicImmune( string actorUID ) {
         this.showFloatLabel( this.goNormalLabel, "魔攻免疫", actorUID, 6 );
      }

      void handleActorPhysicalImmune( string actorUID ) {
         this.showFloatLabel( this.goNormalLabel, "物攻免疫", actorUID, 6 );
      }

      void handleActorAbsorbDamage( string actorUID ) {
         this.showFloatLabel( this.goNormalLabel, "伤害吸收", actorUID, 6 );
      }

      /// <summary>
      /// Pools floating sprites among the children of the template's parent, including inactive
      /// ones. The first one without a target is reused, and a clone keeps the template's scale
      /// only when none is free. The sprite then follows the actor's bone.
      /// </summary>
      void showFloatSprite( string actorUID, string keyword ) {
         var actor = player.GetCombatActorByActorUID( actorUID );
         var gameObjectRef = gui.GetComponent<GameObjectRef>();
         GameObject goTemplate = gameObjectRef[ keyword ];
         GameObject go = null;
         foreach( var floatSprite in goTemplate.transform.parent.GetComponentsInChildren<FloatSprite>( true ) ) {
            if( floatSprite.Target == null  ) {
               go = floatSprite.gameObject;
               break;
            }
         }
         if( go == null ) {
            go = Instantiate( goTemplate ) as GameObject;
            go.transform.parent = goTemplate.transform.parent;

            go.transform.localScale = goTemplate.transform.localScale;
         }
         go.SetActive( true );

         var target = go.GetComponent<FloatSprite>();
         target.Target = actor.BipBone.gameObject;
      }

      /// <summary>
      /// GameObjectRef.Init runs before any lookup by key. The number, skill name and damage-effect
      /// templates are hidden, so only clones or reused copies appear.
      /// </summary>
      void initBattlefieldPanel() {
         var gameObjectRef = gui.GetComponent<GameObjectRef>();
         gameObjectRef.Init();

         this.goSkillName = gameObjectRef[ "SkillName" ];
         goSkillName.SetActive( false );

         var hudRoot = gameObjectRef[ "HUDRoot" ];
         floatHpNumbers = hudRoot.GetComponent<FloatHpNumbers>();

         this.auraSpriteRoot = gameObjectRef[ "AuraSpriteRoot" ];

         goDamageNum = gameObjectRef[ "Label_DamageNum" ];
         goDamageNum.SetActive( false );

         goNormalLabel = gameObjectRef[ "NormalLabel" ];
         goStatusLabel = gameObjectRef[ "StatusLabel" ];
         goRageLabel = gameObjectRef[ "RageLabel" ];

         damageReason2GoDamgeReason = new Dictionary<string, GameObject>();
         var goCurseRoot = gameObjectRef[ "CurseRoot" ];
         var goFireRoot  = gameObjectRef[ "FireRoot" ];
         var goPoisonRoot= gameObjectRef[ "PoisonRoot" ];

         goCurseRoot.SetActive( false );
         goFireRoot.SetActive( false );
         goPoisonRoot.SetActive( false );

         // These keys must match the damage reason strings the player sends with HP changes, or
         // those changes fall back to plain numbers.
         damageReason2GoDamgeReason.Add( "Curse", goCurseRoot );
         damageReason2GoDamgeReason.Add( "Fire", goFireRoot );
         damageReason2GoDamgeReason.Add( "Poison", goPoisonRoot );
      }

      /// <summary>
      /// The sprite name comes from the actor's fighting mode. Its color comes from the color index
      /// for the actor's hallow power level, and both the actor info and any boss panel are
      /// updated.
      /// </summary>
      void updateSpriteFightingMode(string actorUID) {
         if (!this.actorInfos.ContainsKey(actorUID)) {
            return;
         }

         var actor = player.GetCombatActorByActorUID(actorUID);
         var actorInfo = actorInfos[actor.UID];
         var mode = Utils.GetCombatActorFightingMode(actor);
         var color = GlobalColorInfo.Instance.GetColorByIndex(Utils.GetColorIndexByHallowPower(actor.HallowPowerLv));
         string spriteName = Utils.GetFightingModeSpriteName(mode);
         actorInfo.UpdateSpriteFightingMode(spriteName, color);
         if (this.bossInfos.ContainsKey(actorUID)) {
            var bossinfo = this.bossInfos[actor.UID];
            bossinfo.UpdateSpriteFightingMode(spriteName, color);
         }
      }

      /// <summary>
      /// Sets sliders without animation, unlike the HP-change handler. A boss updates only its
      /// panel, with the block-scaled value. Other actors also update their HP bar display from the
      /// fraction.
      /// </summary>
      void updateHpSliderForActor(string actorUID) {
         if (!this.actorInfos.ContainsKey(actorUID)) {
            return;
         }

         var actor = this.player.GetCombatActorByActorUID(actorUID);
         var actorInfo = this.actorInfos[actor.UID];
         float sliderValue = (float)actor.Hp / (float)actor.MaxHp;

         if (this.bossInfos.ContainsKey(actorUID)) {
            var bossInfo = bossInfos[actor.UID];
            int blockNum = SolriVio.Base.Formulas.CalcHpCompoundNum(actor.StarLevel, actor.MaxHp);
            bossInfo.UpdateHpSlider(sliderValue * blockNum, false);
         } else {
            actorInfo.SetGoHpBarDisplay(sliderValue);
            actorInfo.UpdateHpSlider(sliderValue, false);
         }
      }
      
      /// <summary>
      /// For example, 50 rage of 100 gives 0.5, applied animated to the actor info and to any boss
      /// panel.
      /// </summary>
      void updateRageSliderForActor(string actorUID) {
         if (!actorInfos.ContainsKey(actorUID)) {
            return;
         }

         var actor = player.GetCombatActorByActorUID(actorUID);
         var actorInfo = actorInfos[actor.UID];

         float sliderValue = (float)actor.Rage / (float)actor.MaxRage;
         actorInfo.UpdateRageSlider(sliderValue, true);
         if (this.bossInfos.ContainsKey(actorUID)) {
            var bossInfo = bossInfos[actor.UID];
            bossInfo.UpdateRageSlider(sliderValue, true);
         }
      }

      /// <summary>
      /// This handler and the expedition, dragon, god trial and titan ones all report the stored
      /// source and result once the server has verified.
      /// </summary>
      private void handleOnMissionCombatVerified(bool verifyResult) {
         if (this.PlayerCombatEnded != null) {
            this.PlayerCombatEnded(combatSource, combatResult);
         }
      }

      /// <summary>
      /// Hides the battle GUI and restores the main background. A defender win or a draw reports at
      /// once. An attacker win opens the reward panel cached in HandleCombatEnded, and its confirm
      /// reports the result.
      /// </summary>
      private void handleOnEliteMissionCombatVerified(bool verifyResult) {
         gui.SetActive(false);
         MainGameGUIBehaviour.Instance.EnableBackground(false);

         OlympusDebug.Assert(GameStageManager.Instance.CurrentStage is BattlefieldStage);
         if (this.combatResult == CombatResult.DefenserWin || this.combatResult == CombatResult.DrawGame) {
            if (this.PlayerCombatEnded != null) {
               this.PlayerCombatEnded(combatSource, combatResult);
            }
            return;
         }

         GUIManager.Instance.OpenGUI(SolriVio.Client.Olympus.GUITab.CombatReward, true);
         OlympusDebug.Assert(this.combatRewardPanelGUIBehaviour != null);
         this.combatRewardPanelGUIBehaviour.OnConfirm += onConfirmCombatReward;
      }  

      private void handleOnExpeditionCombatVerified(bool verifyResult) {
         if (this.PlayerCombatEnded != null) {
            this.PlayerCombatEnded(combatSource, combatResult);
         }
      }

      private void handleOnDragonCombatVerified(bool verifyResult) {
         if (this.PlayerCombatEnded != null) {
            this.PlayerCombatEnded(combatSource, combatResult);
         }
      }

      private void handleOnGodTrialCombatVerified(bool verifyResult) {
         if (this.PlayerCombatEnded != null) {
            this.PlayerCombatEnded(combatSource, combatResult);
         }
      }

      private void handleOnTitanCombatVerified(bool verifyResult) {
         if (this.PlayerCombatEnded != null) {
            this.PlayerCombatEnded(combatSource, combatResult);
         }
      }

      /// <summary>
      /// Fills the reward panel with the elite-mission prop and item rewards. This is subscribed in
      /// FinishInit and removed in Dispose.
      /// </summary>
      private void handleOnEliteMissionBonus(Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards) {
         var combatRewardPanelGUIBehaviour = GUIResource.GetGUIBehaviour(SolriVio.Client.Olympus.GUIPanel.CombatReward) as CombatRewardPanelGUIBehaviour;
         combatRewardPanelGUIBehaviour.SetRewardInfo(propRewards, itemRewards);
      }

      #region HpBarDisplay
      /// <summary>
      /// Bosses are skipped because their regular actor info is hidden and their state shows on the
      /// boss panel.
      /// </summary>
      public void handleOnSetHpBarDisplay(string actorId, bool isVisible) {
         if (!this.actorInfos.ContainsKey(actorId)) {
            return;
         }

         if (bossInfos.ContainsKey(actorId)) {
            return;
         }
         var actorInfo = this.actorInfos[actorId];
         if (actorInfo != null) {
            actorInfo.SetGoHpBarDisplay(isVisible);
         }
      }
      #endregion
      /// <summary>
      /// If a label already follows this actor's info, the tip is appended on a new line, so "A"
      /// followed by "B" shows "A\nB". Otherwise the first free label is reused or the template is
      /// cloned, and it is given the tip and colors. Labels target the actor info object, not the
      /// bone.
      /// </summary>
      private void showFloatLabel( GameObject goTemplate, string tip, string actorUID, int colorIndex ) {
         if( !this.actorInfos.ContainsKey( actorUID ) ) {
            return;
         }
         GameObject go = null;
         foreach( var floatLabel in goTemplate.transform.parent.GetComponentsInChildren<FloatLabel>(true) ) {
            if( floatLabel.Target == this.actorInfos[ actorUID ].gameObject ) {
               var uiLabels = floatLabel.gameObject.GetComponentsInChildren<UILabel>( true );
               foreach( var label in uiLabels ) {
                  label.text = label.text + "\n" + tip;
               }
               return;
            }

            if( floatLabel.Target == null ) {
               go = floatLabel.gameObject;
               break;
            }
         }

         if( go == null ) {
            go = Instantiate( goTemplate ) as GameObject;
            go.transform.parent = goTemplate.transform.parent;

            go.transform.localScale = goTemplate.transform.localScale;
         }

         var uiChildLabels = go.GetComponentsInChildren<UILabel>( true );
         foreach( var label in uiChildLabels ) {
            label.text = tip;
            label.color = GlobalColorInfo.Instance.GetColorByIndex( colorIndex );
            label.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex( colorIndex );
         }
         go.SetActive( true );

         var target = go.GetComponent<FloatLabel>();
         target.Target = this.actorInfos[ actorUID ].gameObject;
      }

      /// <summary>
      /// TrialSite, Arena, Slave and Sanctuary use fixed names, and Sanctuary shares the arena map.
      /// The other sources ask their core for the map, and any unlisted source returns an empty
      /// string.
      /// </summary>
      private string getCombatMapName() {
         string mapName = null;
         switch (this.combatSource) {
            case CombatSource.TrialSite:
               mapName = "TrialSite01";
               break;
            case CombatSource.Arena:
               mapName = "Arena01";
               break;
            case CombatSource.Slave:
               mapName = "Slave01";
               break;
            case CombatSource.Mission:
               int missionID = SolriVio.Client.GameWorld.Instance.CurrentCharacter.CurrentMission;
               mapName = SolriVio.Client.MissionCore.Instance.GetMissionMapName(missionID);
               break;
            case CombatSource.Expedition:
               mapName = SolriVio.Client.GameWorld.Instance.CurrentCharacter.CurrentExpeditionMap;
               break;
            case CombatSource.EliteMission:
               int stage = SolriVio.Client.EliteMissionCore.Instance.CombatStage;
               mapName = SolriVio.Client.EliteMissionCore.Instance.GetEliteMissionMapName(stage);
               break;
            case CombatSource.Dragon:
               var character = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
               mapName = SolriVio.Client.DragonCore.Instance.GetDragonMapName(character.DragonType);
               break;
            case CombatSource.GodTrial:
               mapName = SolriVio.Client.GodTrialCore.Instance.MapName;
               break;
            case CombatSource.Titan:
               mapName = SolriVio.Client.TitanCore.Instance.BattlefieldName;
               break;
            case CombatSource.Sanctuary:
               mapName = "Arena01";
               break;
            default:
               mapName = string.Empty;
               break;
         }
            
         return mapName;
      }
      #endregion
   }
}
