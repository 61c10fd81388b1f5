/*
 * Controls the town scene: it indexes the scene's named references into NPC models and prompt
 * markers, maps each NPC to the modules it fronts, and loads the teleporter configuration. On
 * enable it places the player's character, either in front of an NPC whose module is about to
 * unlock, at a random spawn point, or at a recorded transform, and it refreshes each NPC's
 * animation and material state. Every frame, holding the left button over ground sets the
 * character's move target. Every 0.3 s it refreshes prompt markers, sends the character's
 * transform over the network when it changed, and opens the mission panel when the character
 * enters the teleporter radius. FocusOnNPC, PlayNPCCameraAnimation and UpdateMaterialsCompleted
 * run an unlock presentation, and camera control returns to the character only after both the
 * camera timer and the material swap have finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.RoundCombat;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Scene behaviour for the town root; Awake reads GameObjectRef and TeleportersConfig from this
    /// same object and asserts they are present.
    /// </summary>
    public class CityTownSceneBehaviour : SceneBehaviour
    {
        /// <summary>
        /// Seconds between updatePerInterval runs. Update subtracts this rather than resetting to
        /// zero, so leftover time carries over, e.g. 0.35 accumulated leaves 0.05.
        /// </summary>
        private const float UPDATE_INTERVAL = 0.3f;
        /// <summary>
        /// Transform last sent by broadcastCharacterTransform. OnEnable seeds the position one unit
        /// off on every axis so the next interval sees a change and sends.
        /// </summary>
        private Vector3 lastPosition;
        private Quaternion lastRotation;
        /// <summary>
        /// Seconds accumulated since the last interval update; ForceUpdate sets it to
        /// UPDATE_INTERVAL so the interval work runs at once.
        /// </summary>
        private float elapseTime;

        public delegate void ClickGroundHander();
        /// <summary>
        /// Raised from updatePerFrame on each frame the left button is held over a ground object,
        /// before the move target is updated.
        /// </summary>
        public event ClickGroundHander OnClickGround;

        /// <summary>
        /// Builds all lookup tables once, so every other method assumes these dictionaries and
        /// references are filled.
        /// </summary>
        private void Awake()
        {
            addUICamera();

            this.npcModels = new Dictionary<string, GameObject>();
            this.npcPrompts = new Dictionary<string, GameObject>();

            this.refs = GetComponent<GameObjectRef>();
            OlympusDebug.Assert(this.refs != null);

            // Names starting with "NPC" are stored unchanged. "Prompt" names are stored with the
            // prefix removed, so "PromptPVP" becomes key "PVP", which GetModulePromptPosition and
            // updateNPCPrompts look up. Other names are ignored, and a duplicate key makes
            // Dictionary.Add throw.
            foreach(string name in this.refs.Names)
            {
                if(name.StartsWith("NPC"))
                {
                    this.npcModels.Add(name, this.refs[name]);
                }
                else if(name.StartsWith("Prompt"))
                {
                    this.npcPrompts.Add(name.Substring("Prompt".Length), this.refs[name]);
                }
            }

            this.grounds = this.refs["Grounds"];
            this.plants = this.refs["Plants"];
            this.buildings = this.refs["Buildings"];
            this.articles = this.refs["Articles"];

            this.npcAudiosRoot = this.refs["NPCAudiosRoot"];

            // The spawn plane's collider bounds define the rectangle used by
            // getRandomBornLocation. They are read before the plane is deactivated, and its
            // transform is still used later by TryToStandInFrontOfNpc.
            this.meshColliderPlaneBorn = this.refs["Plane_Born"].GetComponent<MeshCollider>();
            this.maxLocation = meshColliderPlaneBorn.bounds.max;
            this.minLocation = meshColliderPlaneBorn.bounds.min;
            this.meshColliderPlaneBorn.gameObject.SetActive(false);

            this.camera1 = base.gameObject.transform.Find("1Camera").gameObject;
            OlympusDebug.Assert(this.camera1 != null);

            // Maps each NPC reference name to the module names it fronts. Every key must also
            // exist in refs, because updateNPC and the focus methods index refs by these keys.
            // Each module appears in one list only, so getNPCNameByModuleName finds at most one
            // NPC for it.
            npcInfos = new Dictionary<string, List<string>>();
            npcInfos.Add("NPC_Slave", new List<string>{ "Slave" });
            npcInfos.Add("NPC_DemonSoul", new List<string> { "DemonSoul" });
            npcInfos.Add("NPC_Conjure", new List<string> { "Conjure" });
            npcInfos.Add("NPC_Adventure", new List<string> { "Expedition", "Dragon", "GodTrial", "Titan", "Explore" });
            npcInfos.Add("NPC_PVP", new List<string> { "TrialSite", "Arena" });
            npcInfos.Add("NPC_Exchange", new List<string> { "Exchange", "Shop" });

            // Teleporters are keyed by Tag, and a duplicate tag makes Add throw. Afterwards only
            // the "MissionPanel" entry is used.
            teleporters = new Dictionary<string, TeleporterInfo>();
            TeleportersConfig config = GetComponent<TeleportersConfig>();
            OlympusDebug.Assert(config != null && config.Teleporters != null && config.Teleporters.Length > 0);
            foreach(var teleporter in config.Teleporters)
            {
                teleporters.Add(teleporter.Tag, teleporter);
            }
            OlympusDebug.Assert(teleporters.ContainsKey("MissionPanel"));
            teleporterMissionPanel = teleporters["MissionPanel"];

            // Removed again in OnDestroy rather than OnDisable, so the handler stays registered
            // while the scene object is disabled.
            CharacterManager.Instance.OnMyCharacterChanged += this.handleOnMyCharacterChanged;
        }

        /// <summary>
        /// Runs each time the scene is enabled. It skips placement when a GUI is showing or no
        /// character exists; otherwise it refreshes NPC state, positions the character and camera,
        /// then forces one interval update.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (GUIManager.Instance.HasGUI)
            {
                // Make Win animation not be covered by the CityTown scene.
                return;
            }

            // GetComponentsInChildren will invoke OnEnable, this will lead to NullReferenceException
            GameObject character = CharacterManager.Instance.MyCharacter;
            if(character == null)
            {
                return;
            }

            // NPC visibility and animation state are refreshed before positioning so
            // TryToStandInFrontOfNpc sees the current exchange animation setup.
            this.redrawBussinessMan();
            this.updateNPC();

            // Searches the module lists for a module flagged as about to unlock. The inner break
            // leaves one list and the length check leaves the outer loop. If several are pending,
            // dictionary enumeration order decides which wins.
            string moduleName = string.Empty;
            foreach(List<string> moduleList in npcInfos.Values)
            {
                foreach(string name in moduleList)
                {
                    if(MessageMonitor.Instance.IsModuleAboutToUnlocked(name))
                    {
                        moduleName = name;
                        break;
                    }
                }

                if(moduleName.Length > 0)
                {
                    break;
                }
            }

            // Placement priority: in front of the NPC of a pending unlock; else a random spawn
            // when returning from the Mission stage with CurrentMission below zero; else the
            // transform recorded in OnDisable; else a random spawn.
            if(moduleName.Length > 0)
            {
                this.TryToStandInFrontOfNpc(moduleName);
            }
            else if((GameStageManager.Instance.LastTag == StageTag.Mission)
                    && (SolriVio.Client.GameWorld.Instance.CurrentCharacter.CurrentMission < 0))
            {
                character.transform.localPosition = this.getRandomBornLocation();
                // Copies the rotation of the camera follow component's target onto the character.
                character.transform.rotation = smoothFollow.target.rotation;
            }
            else if(CharacterManager.Instance.MyCharacterTransformRecorded)
            {
                CharacterManager.Instance.RecoverMyCharacterTransform();
            }
            else
            {
                character.transform.localPosition = this.getRandomBornLocation();
                character.transform.rotation = smoothFollow.target.rotation;
            }

            // Horizontal distance to the mission teleporter, with height ignored. Seeding the flag
            // here means spawning inside the radius does not reopen the mission panel;
            // checkMissionTeleporter opens it only when the flag is false or the panel's
            // SelectTaskMissionFlag is set.
            Vector3 shift = (character.transform.position - teleporterMissionPanel.Teleporter.position);
            shift.y = 0f;
            // Squared lengths avoid a square root. With radius 3 and shift (2, 0, 2), 8 <= 9, so
            // the character counts as inside.
            this.isInMissionTeleporter = (Vector3.SqrMagnitude(shift) <= (Mathf.Pow(teleporterMissionPanel.Radius, 2)));

            OlympusDebug.Assert(this.smoothFollow != null);
            // Snaps the camera to the new character position instead of easing toward it.
            this.smoothFollow.AdjustImmediately();

            Transform t = CharacterManager.Instance.MyCharacter.transform;
            // Offsetting by Vector3.one guarantees the stored position differs from the current
            // one, so the forced update below broadcasts.
            this.lastPosition = t.position - Vector3.one;
            this.lastRotation = t.rotation;

            // Runs the interval work this frame for prompts, broadcast and the teleporter check.
            this.ForceUpdate();
        }

        /// <summary>
        /// Moves the character to the spawn plane's y and z at the NPC's x, shifted 2 units along x
        /// for the exchange NPC. It then turns the character toward the NPC. It returns without
        /// change when there is no character or the module maps to no NPC.
        /// </summary>
        public void TryToStandInFrontOfNpc(String moduleName)
        {
            GameObject character = CharacterManager.Instance.MyCharacter;
            if (character == null)
            {
                return;
            }

            string npcName = this.getNPCNameByModuleName(moduleName);
            if(npcName == null || npcName.Length == 0)
            {
                return;
            }

            // For the exchange NPC it enables the Animation component without auto-play before the
            // character is moved in front of it.
            if(npcName.Equals("NPC_Exchange"))
            {
                GameObject go_exchange = refs[npcName];
                Animation anim_exchange = go_exchange.GetComponent<Animation>();
                anim_exchange.playAutomatically = false;
                anim_exchange.enabled = true;
            }

            Vector3 planeBornPosition = this.meshColliderPlaneBorn.transform.position;
            Vector3 npcPosition = this.npcModels[npcName].transform.position;
            Vector3 pos;
            if (npcName.Equals("NPC_Exchange"))
            {
                // Example: with the NPC at x = 5 and the plane at (0, 0.5, -3), the character goes
                // to (7, 0.5, -3).
                pos = new Vector3(npcPosition.x + 2, planeBornPosition.y, planeBornPosition.z);
            }
            else
            {
                pos = new Vector3(npcPosition.x, planeBornPosition.y, planeBornPosition.z);
            }
            
            character.transform.position = pos;

            // The look target uses the character's own height, so LookAt only turns the character
            // about the vertical axis.
            Vector3 newDir = new Vector3(npcPosition.x, character.transform.position.y, npcPosition.z);
            character.transform.LookAt(newDir);
        }

        /// <summary>
        /// Returns null when the module has no NPC in npcInfos or that NPC has no model in
        /// npcModels; it never throws for an unknown module.
        /// </summary>
        public GameObject GetNPCByModuleName(string moduleName)
        {
            string npcName = this.getNPCNameByModuleName(moduleName);
            if (npcName == null || npcName.Length == 0)
            {
                return null;
            }

            if(!this.npcModels.ContainsKey(npcName))
            {
                return null;
            }
        
            return this.npcModels[npcName];
        }
 
        /// <summary>
        /// Saves the character's transform so the next OnEnable can restore it through
        /// RecoverMyCharacterTransform when no higher-priority placement applies.
        /// </summary>
        private void OnDisable()
        {
            CharacterManager.Instance.RecordMyCharacterTransform();
        }

        private void OnDestroy()
        {
            CharacterManager.Instance.OnMyCharacterChanged -= this.handleOnMyCharacterChanged;
        }

        /// <summary>
        /// The per-frame work always runs, but the interval work runs at most once per frame. After
        /// a 0.5 s frame starting from 0, it runs once and 0.2 s carries into the next frame.
        /// </summary>
        private void Update()
        {
            this.updatePerFrame();

            this.elapseTime += Time.deltaTime;
            if (this.elapseTime < UPDATE_INTERVAL)
            {
                return;
            }

            this.elapseTime -= UPDATE_INTERVAL;
            this.updatePerInterval();
        }

        /// <summary>
        /// Toggles the BoxCollider on the exchange NPC's parent, the same parent that
        /// showExchangeNpc activates. Nothing happens when the NPC or collider is absent.
        /// </summary>
        public void EnableExchangeNpcCollider(bool enableCollider)
        {
            GameObject exchangeNpc = this.getExchangeNpc();
            if(exchangeNpc == null)
            {
                return;
            }
            BoxCollider bc = exchangeNpc.transform.parent.GetComponent<BoxCollider>();           
            if(bc != null)
            {
                bc.enabled = enableCollider;
            }
        }

        /// <summary>
        /// Goes through Update, so one frame's worth of click handling also runs alongside the
        /// interval work.
        /// </summary>
        public void ForceUpdate()
        {
            this.elapseTime = UPDATE_INTERVAL;
            this.Update();
        }

        /// <summary>
        /// Position of the mission teleporter's transform, the centre used by
        /// checkMissionTeleporter.
        /// </summary>
        public Vector3 GetTeleporterPosition()
        {
            return teleporterMissionPanel.Teleporter.position;
        }

        public override void HandleOnPreGUIPanelAppear()
        {
            // The broadcast still sends only if the transform changed since the last send.
            base.HandleOnPreGUIPanelAppear();

            //When any UI-Panel is opened on CityTown, immediately broadcasts player's position, for UI panel occlusion.
            this.broadcastCharacterTransform();
        }

        /// <summary>
        /// Every click handler shares this gate: clicks are ignored outside the CityTown stage or
        /// while the main button panel is presenting a new module. A locked module opens the lock
        /// panel with its unlock task goal; otherwise the module's panel opens at the NPC's
        /// position.
        /// </summary>
        public void OnClickNPCSlave(GameObject go)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }
            MainButtonGUIBehaviour mb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mb.NewCityTownModuleName != null)
            {
                return;
            }
            
            if (!SolriVio.Client.ModuleUnlockCore.Instance.IsModuleUnlocked("Slave"))
            {
                GUIManager.Instance.OpenGUI(GUITab.NPCLock, go.transform.position, null);
                NPCLockPanelGUIBehaviour npcLockPanel = GUIResource.GetGUIBehaviour(GUIPanel.NPCLock) as NPCLockPanelGUIBehaviour;
                int taskID = getNPCUnlockTaskID("Slave");
                npcLockPanel.SetNPCUnlockTaskGoal(taskID);
                return;
            }

            GUIManager.Instance.OpenGUI(GUITab.SlaveFunction, go.transform.position);
        }

        /// <summary>
        /// The exchange NPC counts as unlocked when either Exchange or Shop is unlocked. Its lock
        /// panel gets no task goal, and the shop panel receives the NPC object as an extra
        /// argument.
        /// </summary>
        public void OnClickNPCExchange(GameObject go)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }
            MainButtonGUIBehaviour mb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mb.NewCityTownModuleName != null)
            {
                return;
            }

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Exchange") && !ModuleUnlockCore.Instance.IsModuleUnlocked("Shop"))
            {
                GUIManager.Instance.OpenGUI(GUITab.NPCLock, go.transform.position, null);
                return;
            }

            GUIManager.Instance.OpenGUI(GUITab.Shop, go.transform.position, go);
        }

        /// <summary>
        /// Same gate and lock handling as the other NPC handlers, for the single Conjure module.
        /// </summary>
        public void OnClickNPCConjure(GameObject go)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }
            MainButtonGUIBehaviour mb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mb.NewCityTownModuleName != null)
            {
                return;
            }

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Conjure"))
            {
                GUIManager.Instance.OpenGUI(GUITab.NPCLock, go.transform.position, null);
                NPCLockPanelGUIBehaviour npcLockPanel = GUIResource.GetGUIBehaviour(GUIPanel.NPCLock) as NPCLockPanelGUIBehaviour;
                int taskID = getNPCUnlockTaskID("Conjure");
                npcLockPanel.SetNPCUnlockTaskGoal(taskID);
                return;
            }            

            GUIManager.Instance.OpenGUI(GUITab.Conjure, go.transform.position);
        }

        /// <summary>
        /// Unlocked when any of the five adventure modules is unlocked. The task goal uses
        /// Expedition, and getNPCUnlockTaskID lowers it to the smallest task id among the NPC's
        /// other existing modules.
        /// </summary>
        public void OnClickNPCAdventure(GameObject go)
        {
            // Do nothing for battle is running.
            if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }
            MainButtonGUIBehaviour mb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mb.NewCityTownModuleName != null)
            {
                return;
            }

            SolriVio.Client.Character ch = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(ch != null);

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Expedition")
                && !ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon")
                && !ModuleUnlockCore.Instance.IsModuleUnlocked("GodTrial")
                && !ModuleUnlockCore.Instance.IsModuleUnlocked("Titan")
                && !ModuleUnlockCore.Instance.IsModuleUnlocked("Explore")
                )
            {
                GUIManager.Instance.OpenGUI(GUITab.NPCLock, go.transform.position, null);
                NPCLockPanelGUIBehaviour npcLockPanel = GUIResource.GetGUIBehaviour(GUIPanel.NPCLock) as NPCLockPanelGUIBehaviour;
                int taskID = getNPCUnlockTaskID("Expedition");
                npcLockPanel.SetNPCUnlockTaskGoal(taskID);
                return;
            }

            GUIManager.Instance.OpenGUI(GUITab.Adventure, go.transform.position);
        }

        /// <summary>
        /// Unlocked when either TrialSite or Arena is unlocked; the task goal is resolved from
        /// TrialSite the same way as for adventure.
        /// </summary>
        public void OnClickNPCPVP(GameObject go)
        {
            // Do nothing for battle is running.
            if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }
            MainButtonGUIBehaviour mb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mb.NewCityTownModuleName != null)
            {
                return;
            }

            SolriVio.Client.Character ch = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(ch != null);

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("TrialSite")
                && !ModuleUnlockCore.Instance.IsModuleUnlocked("Arena")
                )
            {
                GUIManager.Instance.OpenGUI(GUITab.NPCLock, go.transform.position, null);
                NPCLockPanelGUIBehaviour npcLockPanel = GUIResource.GetGUIBehaviour(GUIPanel.NPCLock) as NPCLockPanelGUIBehaviour;
                int taskID = getNPCUnlockTaskID("TrialSite");
                npcLockPanel.SetNPCUnlockTaskGoal(taskID);

                return;
            }

            GUIManager.Instance.OpenGUI(GUITab.PVP, go.transform.position);
        }

        /// <summary>
        /// Unlike the other handlers, the panel opens at the follow camera's constrained target
        /// position rather than at the clicked NPC.
        /// </summary>
        public void OnClickNPCDemonSoul(GameObject go)
        {
            // Do nothing for battle is running.
            if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }
            MainButtonGUIBehaviour mb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mb.NewCityTownModuleName != null)
            {
                return;
            }

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("DemonSoul"))
            {
                GUIManager.Instance.OpenGUI(GUITab.NPCLock, go.transform.position, null);
                NPCLockPanelGUIBehaviour npcLockPanel = GUIResource.GetGUIBehaviour(GUIPanel.NPCLock) as NPCLockPanelGUIBehaviour;
                int taskID = getNPCUnlockTaskID("DemonSoul");
                npcLockPanel.SetNPCUnlockTaskGoal(taskID);
                return;
            }
            
            Vector3 demonsoulPos = smoothFollow.ConstrainedTargetPos;
            GUIManager.Instance.OpenGUI(GUITab.DemonSoul, demonsoulPos);
        }
        
        /// <summary>
        /// Shows or hides the four scenery roots together; NPCs and prompts are not affected.
        /// </summary>
        public void ShowSceneElements(bool show)
        {
            this.grounds.SetActive(show);
            this.plants.SetActive(show);
            this.buildings.SetActive(show);
            this.articles.SetActive(show);
        }

        /// <summary>
        /// Returns true when another existing module of the same NPC, with a different unlock task,
        /// is already unlocked, meaning the NPC was already unlocked through a sibling.
        /// Single-module NPCs and unknown modules give false. Example: for Arena, with TrialSite
        /// unlocked and task ids 10 and 20, the result is true; if both ids were equal, TrialSite
        /// would be skipped.
        /// </summary>
        public bool isNPCUnlock(string moduleName)
        {
            foreach(KeyValuePair<string, List<string>> npcInfo in npcInfos)
            {
                if(!npcInfo.Value.Contains(moduleName))
                {
                    continue;
                }
                
                // Current moduleName is the only module of this NPC.
                if(npcInfo.Value.Count <= 1)
                {
                    return false;
                }

                foreach(string neighborModuleName in npcInfo.Value)
                {
                    if(!ModuleUnlockCore.Instance.IsModuleExist(neighborModuleName))
                    {
                        continue;
                    }

                    if(moduleName.Equals(neighborModuleName))
                    {
                        continue;
                    }

                    // Some neighbor modules are unlocked with the current module.
                    int currID = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName(moduleName);
                    int neighborID = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName(neighborModuleName);
                    if(currID == neighborID)
                    {
                        continue;
                    }

                    if (ModuleUnlockCore.Instance.IsModuleUnlocked(neighborModuleName) == true)
                    {
                        return true;
                    }
                }
                
                // We have not found any neighbor module unlocked with current module.
                return false;
            }

            // Can't find this module in NPC Info.
            return false;
        }

        /// <summary>
        /// Modules that share an NPC share one prompt marker: PVP modules use "PVP", adventure
        /// modules use "Expedition", Shop and Exchange use "Exchange", and Slave uses "Capture".
        /// Any other module uses its own name as the key, and an unknown key throws
        /// KeyNotFoundException.
        /// </summary>
        public Vector3 GetModulePromptPosition(string moduleName)
        {
            if(moduleName.Equals("TrialSite") || moduleName.Equals("Arena"))
            {
                return npcPrompts["PVP"].transform.position;
            }
            else if(moduleName.Equals("Dragon")
                    || moduleName.Equals("Expedition")
                    || moduleName.Equals("GodTrial")
                    || moduleName.Equals("Titan")
                    || moduleName.Equals("Explore"))
            {
                return npcPrompts["Expedition"].transform.position;
            }
            else if(moduleName.Equals("Shop") || moduleName.Equals("Exchange"))
            {
                return npcPrompts["Exchange"].transform.position;
            }
            else if(moduleName.Equals("Slave"))
            {
                return npcPrompts["Capture"].transform.position;
            }
            return npcPrompts[moduleName].transform.position;
        }

        /// <summary>
        /// Starts the unlock presentation. It records the module for the later handlers and hands
        /// the camera from follow mode to GUIAnimationCamera aimed at the NPC. It stores the action
        /// for the black-background event and applies a copy of the Skin renderer's first material
        /// to NPCSkin. Then it hooks animation events and restarts the camera clip.
        /// </summary>
        public void FocusOnNPC(string moduleName, Action todo)
        {
            newModuleName = moduleName;

            SmoothFollow follow = this.camera1.GetComponent<SmoothFollow>();
            follow.enabled = false;

            GUIAnimationCamera gac = this.camera1.GetComponent<GUIAnimationCamera>();

            // The components are added on first use, so later calls reuse the same instances.
            if (gac == null)
            {
                gac = this.camera1.AddComponent<GUIAnimationCamera>();
            }

			string npcName = getNPCNameByModuleName(newModuleName);
			
			gac.enabled = true;
			gac.target = refs[npcName].transform;
			
			focusOnNPCAction = todo;

            GameObject go_npc = refs[npcName];
            GameObjectRef goRef = go_npc.GetComponent<GameObjectRef>();
            MeshRenderer mr = goRef["Skin"].GetComponent<MeshRenderer>();
            // The first material slot is used here; updateMaterials later applies the second slot
            // when the presentation event arrives.
            updateNPCMaterial(goRef["NPCSkin"], new Material(mr.materials[0]));

            AnimationListener listener = this.camera1.GetComponent<AnimationListener>();

            if (listener == null)
            {
                listener = this.camera1.AddComponent<AnimationListener>();
            }

            listener.RegisterAnimationTriggerDelegate(this.handleAnimationEvent, false);

            Animation a = this.camera1.animation;
            OlympusDebug.Assert(a != null);
            a.playAutomatically = false;
            a.enabled = true;

            // Stop before Play restarts the clip from its beginning even if a previous
            // presentation is still running.
            a.Stop();
            a.Play();
        }

        public void PlayNPCCameraAnimation(Action todo)
        {
            Animation a = this.camera1.animation;
            OlympusDebug.Assert(a != null);

			focusOnCharacterAction = todo;

			string npcName = getNPCNameByModuleName(newModuleName);
			GameObject go_npc = refs[npcName];
			
			Animation anim = go_npc.GetComponent<Animation>();
			anim.playAutomatically = false;
            anim.enabled = true;
			
			string animName = "NPC_Evolve";
			go_npc.animation.Play(animName);

            // 解锁镜头动画
            Timer.SetTimer((double)(a.clip.length * 1000),
                            (object sender, System.Timers.ElapsedEventArgs e) => {
                                this.cameraAnimationCompleted = true;
								this.focusOnCharacter();
                            },
                            false);
        }

		/// <summary>
		/// Callback passed to DisableDepthBackground at the end of the material chain; it sets the
		/// second of the two completion flags.
		/// </summary>
		public void UpdateMaterialsCompleted()
		{
            this.updateMaterialsCompleted = true;
            this.focusOnCharacter();
		}

        #region Private Methods
        /// <summary>
        /// Whichever of the timer and the material chain finishes last passes this check. Both
        /// flags are cleared before the follow camera is restored, so the next presentation starts
        /// from a clean state. The stored action then runs.
        /// </summary>
        private void focusOnCharacter()
        {
            // 如果镜头动画完成还有皮肤变化也完成，聚焦人物
            if(!this.updateMaterialsCompleted || !this.cameraAnimationCompleted)
            {
                return;
            }
			
            this.updateMaterialsCompleted = false;
            this.cameraAnimationCompleted = false;

            GUIAnimationCamera gac = this.camera1.GetComponent<GUIAnimationCamera>();
            gac.enabled = false;

            SmoothFollow follow = this.camera1.GetComponent<SmoothFollow>();
            follow.enabled = true;
			follow.AdjustImmediately();
            this.focusOnCharacterAction();
        }

        private Vector3 getRandomBornLocation()
        {
            // Rand.Next excludes its upper bound and the casts truncate toward zero. For x from
            // -4.37 to 5.21 this gives -43..51 tenths, so x lies in -4.3..5.1. The result is
            // assigned as a local position with y = 0.
            System.Random rand = SolriVio.Base.Utils.GetRandom();
            // 先放大10倍，再乘回去，保证不出现1.9999999999999等精度误差
            int planeMinX = (int)(this.minLocation.x*10);
            int planeMinZ = (int)(this.minLocation.z*10);
            int planeMaxX = (int)(this.maxLocation.x*10);
            int planeMaxZ = (int)(this.maxLocation.z*10);

            float x = (float) rand.Next(planeMinX, planeMaxX) / 10;
            float z = (float) rand.Next(planeMinZ, planeMaxZ) / 10;

            return new Vector3(x, 0, z);
        }

        /// <summary>
        /// Dispatches camera animation events; the first matching category wins, so one event
        /// triggers at most one handler.
        /// </summary>
        private void handleAnimationEvent(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerUpdateMaterials(e))
            {
                handleUpdateMaterials(e);
            }
            else if (AnimationEventHelper.TriggerDisableBlackBackground(e))
            {
                handleDisableBlackBackground(e);
            }
            else if (AnimationEventHelper.TriggerNPCUnlockEffect(e))
            {
                handlePlayNPCEffect(e);
            }
            else if (AnimationEventHelper.TriggerSoundEvent(e))
            {
                handlePlayNPCAudio(e);
            }
            else if (AnimationEventHelper.TriggerCameraAnimationEvent(e))
            {
                handlePlayCameraAnimation(e);
            }
        }

        /// <summary>
        /// Plays the clip named by the event on the "RawCamera" descendant of the camera, which is
        /// separate from the clip FocusOnNPC plays on the camera itself.
        /// </summary>
        private void handlePlayCameraAnimation(AnimationEventBase e)
        {
            AnimationEventCamera cae = e as AnimationEventCamera;
            string animationName = cae.animation;

            // 获取目标镜头动画节点
            Transform t = CommonUtils.FindTransform(this.camera1.transform, "RawCamera");
            Animation anim = t.gameObject.GetComponent<Animation>();
            anim.enabled = true;
            anim.Play(animationName);
        }

        /// <summary>
        /// Plays every AudioSource clip under npcAudiosRoot whose name equals the event's sound, so
        /// several matches all play. The clip goes through AudioPlayer at full volume, not through
        /// the source itself.
        /// </summary>
        private void handlePlayNPCAudio(AnimationEventBase e)
        {
            AnimationEventSound soundEvent = e as AnimationEventSound;
            string sound = soundEvent.sound;

            AudioSource[] audios = npcAudiosRoot.GetComponents<AudioSource>();
            if(audios.Length == 0)
            {
                return;
            }

            foreach(AudioSource source in audios)
            {
                if (source.clip.name.Equals(sound))
                {
                    AudioPlayer.PlaySound(source.clip, 1.0f);
                }
            }
        }


		/// <summary>
		/// Activates the named effect under the presented NPC's parent and schedules its
		/// deactivation; nothing happens when no effect has that name.
		/// </summary>
		private void handlePlayNPCEffect(AnimationEventBase e)
		{
            AnimationEventEffect effectEvent = e as AnimationEventEffect;
            string effectName = effectEvent.effect;

            // 获取粒子节点
            GameObject npc = this.npcModels[this.getNPCNameByModuleName(this.newModuleName)];
            Transform effectTransform = CommonUtils.FindTransform(npc.transform.parent, effectName);
            if(effectTransform == null)
            {
                return;
            }
            (effectTransform).gameObject.SetActive(true);

            if ((effectTransform).gameObject.GetComponent<AnimationListener>() == null)
            {
                (effectTransform).gameObject.AddComponent<AnimationListener>();
            }

            if ((effectTransform).gameObject.GetComponent<Animation>() == null)
            {
                ParticleSystem[] parts = (effectTransform).gameObject.GetComponentsInChildren<ParticleSystem>(true);

                // Without an Animation, the lifetime is the largest duration plus startLifetime
                // over all child particle systems. Systems of (1.0 + 2.0) and (2.5 + 0.3) give 3.0
                // s, so the timer is 3000 ms.
                float maxLength = 0;
                foreach (ParticleSystem part in parts)
                {
                    float ll = part.duration + part.startLifetime;
                    if (ll > maxLength)
                    {
                        maxLength = ll;
                    }
                }

                Timer.SetTimer((double)(maxLength * 1000),
                                (object sender, System.Timers.ElapsedEventArgs eventArg) =>
                                {
                                    (effectTransform).gameObject.SetActive(false);
                                },
                                false);
            }
            else
            {
                Timer.SetTimer((double)((effectTransform).animation.clip.length * 1000),
                                (object sender, System.Timers.ElapsedEventArgs eventArg) =>
                                {
                                    (effectTransform).gameObject.SetActive(false);
                                },
                                false);
            }
		}

        /// <summary>
        /// Plays "&lt;NPC name&gt;_Action", e.g. "NPC_Conjure_Action". It then starts the material
        /// chain: the white depth background fades in, updateMaterials swaps materials, the
        /// background fades out, and UpdateMaterialsCompleted sets its flag.
        /// </summary>
        private void handleUpdateMaterials(AnimationEventBase e)
        {
            string sn = getNPCNameByModuleName(newModuleName);
            GameObject npc = refs[sn];

            string animName = String.Format("{0}_Action", getNPCNameByModuleName(newModuleName));
            npc.animation.Play(animName);

            MainButtonGUIBehaviour mbgb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            mbgb.EnableDepthBackground(Color.white, this.updateMaterials);
        }

        /// <summary>
        /// Runs the action stored by FocusOnNPC; the field is not cleared here.
        /// </summary>
        private void handleDisableBlackBackground(AnimationEventBase e)
        {
            if(focusOnNPCAction != null)
            {
                focusOnNPCAction();
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Acts while the left button is held, not only on the press, so dragging over ground keeps
        /// updating the target. Clicks are ignored when nothing is hovered, on the CustomUI layer,
        /// on an NPC model, or on any object outside the grounds hierarchy.
        /// </summary>
        private void updatePerFrame()
        {
            GameObject go = CharacterManager.Instance.MyCharacter;
            if (go == null)
            {
                return;
            }
            CharacterBehaviour character = go.GetComponent<CharacterBehaviour>();

            if (Input.GetMouseButton(0))
            {
                GameObject hitObject = UICamera.hoveredObject;

                if (hitObject == null)
                {
                    return;
                }

                if (hitObject.layer == LayerMask.NameToLayer("CustomUI"))
                {
                    return;
                }

                if (this.npcModels.ContainsValue(hitObject))
                {
                    return;
                }

                if(!hitObject.transform.IsChildOf(this.grounds.transform))
                {
                    return;
                }

                if(OnClickGround != null)
                {
                    OnClickGround();
                }

                Vector3 pos = UICamera.lastHit.point;
                // Here, moveTarget must has been updated, or there will be jittering.
                if ((pos - character.transform.position).sqrMagnitude > 0.16f) // 0.4 * 0.4
                {
                    character.MoveTarget = pos;
                }
            }
            else
            {
                // Don't update MoveTarg cause the mouse is static on one object.
            }
        }

        /// <summary>
        /// Runs the three periodic tasks in this order every interval.
        /// </summary>
        private void updatePerInterval()
        {
            this.updateNPCPrompts();

            this.broadcastCharacterTransform();
            this.checkMissionTeleporter();
        }

        /// <summary>
        /// Opens the mission panel when the character enters the radius, which is edge-triggered by
        /// isInMissionTeleporter. While inside, it reopens the panel each interval only if the
        /// panel's SelectTaskMissionFlag is set. Leaving the radius re-arms the trigger.
        /// </summary>
        private void checkMissionTeleporter()
        {
            GameObject go = CharacterManager.Instance.MyCharacter;
            if (go == null)
            {
                return;
            }

            Vector3 shift = go.transform.position - teleporterMissionPanel.Teleporter.position;
            shift.y = 0f;
            if (Vector3.SqrMagnitude(shift) <= (teleporterMissionPanel.Radius * teleporterMissionPanel.Radius))
            {
                MissionPanelGUIBehaviour mpgb = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
                if (!this.isInMissionTeleporter || mpgb.SelectTaskMissionFlag)
                {
                    this.isInMissionTeleporter = true;
                    GUIManager.Instance.OpenGUI(GUITab.Mission, true);
                }
            }
            else
            {
                this.isInMissionTeleporter = false;
            }
        }

        #region Update NPC
        /// <summary>
        /// An NPC counts as unlocked when any of its modules passes moduleUnlocked. Modules that
        /// are pending or being presented are excluded, so an NPC mid-presentation keeps its locked
        /// state until the presentation updates it. Locked NPCs only get their Animation disabled.
        /// </summary>
        private void updateNPC()
        {
            GameObject go_npc;
            MeshRenderer mr;
            Animation anim;
            bool unlocked;
            GameObjectRef goRef;
            foreach(KeyValuePair<string,List<string>> pair in npcInfos)
            {
                go_npc = refs[pair.Key];
                goRef = go_npc.GetComponent<GameObjectRef>();
                anim = go_npc.GetComponent<Animation>();
                anim.playAutomatically = false;

                unlocked = false;
                foreach(string s in pair.Value)
                {
                    // NPC should be unlocked when one neighbor module unlocked.
                    if(moduleUnlocked(s))
                    {
                        unlocked = true;
                        break;
                    }
                }
                
                if(unlocked)
                {
                    anim.enabled = true;
                    // The exchange NPC keeps its idle clip with auto-play and no material swap;
                    // other NPCs get a copy of the Skin renderer's second material and their
                    // "<key>_Action" clip.
                    if(pair.Key == "NPC_Exchange")
                    {
                        anim.playAutomatically = true;
                        go_npc.animation.Play("NPC100_Combat_Idle");
                    }
                    else
                    {
                        mr = goRef["Skin"].GetComponent<MeshRenderer>();
                        updateNPCMaterial(goRef["NPCSkin"], new Material(mr.materials[1]));
                        go_npc.animation.Play(String.Format("{0}_Action", pair.Key));
                    }
                }
                else
                {
                    anim.enabled = false;
                }
                
            }
        }
        #endregion

        #region Update exchange trader

        /// <summary>
        /// Unlike moduleUnlocked, this ignores pending unlocks, so the exchange NPC appears as soon
        /// as Exchange or Shop is unlocked.
        /// </summary>
        private void redrawBussinessMan()
        {
            bool unlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("Exchange") || ModuleUnlockCore.Instance.IsModuleUnlocked("Shop");
            showExchangeNpc(unlocked);
        }

        /// <summary>
        /// Toggles the NPC's parent object. The default clip starts only when it is not already
        /// playing, so re-showing does not restart it.
        /// </summary>
        private void showExchangeNpc(bool show)
        {
            GameObject exchangeNpc = this.getExchangeNpc();
            if(exchangeNpc == null)
            {
                return;
            }
            if(show)
            {
                exchangeNpc.transform.parent.gameObject.SetActive(true);
                if((exchangeNpc.animation != null) 
                    && (exchangeNpc.animation.clip!=null)
                    &&(!exchangeNpc.animation.isPlaying))
                {
                    CommonUtils.PlayAnim(exchangeNpc, exchangeNpc.animation.clip.name);
                }
            }
            else
            {
                exchangeNpc.transform.parent.gameObject.SetActive(false);
            }
        }
        #endregion

        /// <summary>
        /// True only if the module is unlocked, not flagged as about to unlock, and not the module
        /// the main button panel is presenting. For example, Conjure gives false while
        /// NewCityTownModuleName is "Conjure".
        /// </summary>
        private bool moduleUnlocked(string moduleName)
        {
            MainButtonGUIBehaviour mainButton = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;

            if(ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName) && (!MessageMonitor.Instance.IsModuleAboutToUnlocked(moduleName)))
            {
                if(mainButton.NewCityTownModuleName == null
                    || !mainButton.NewCityTownModuleName.Equals(moduleName))
                {
                    return true; 
                }
            }

            return false;
        }
        
        /// <summary>
        /// Applies the second material slot, the same slot updateNPC uses for unlocked NPCs. It
        /// then fades out the depth background, which finishes by calling UpdateMaterialsCompleted.
        /// </summary>
        private void updateMaterials()
        {
            string sn = getNPCNameByModuleName(newModuleName);
            GameObject npc = refs[sn];
            GameObjectRef goRef = npc.GetComponent<GameObjectRef>();
            MeshRenderer mr = goRef["Skin"].GetComponent<MeshRenderer>();
            updateNPCMaterial(goRef["NPCSkin"], new Material(mr.materials[1]));

            MainButtonGUIBehaviour mbgb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            mbgb.DisableDepthBackground(this.UpdateMaterialsCompleted);
        }
        
        /// <summary>
        /// Each prompt shows when the character has that action available and its module is not
        /// mid-unlock; "HarvestSlave" is kept hidden. From "HarvestExpedition" down to "Titan",
        /// each prompt requires all earlier flags in the chain to be false, so at most one shows
        /// and none does while CanExplore holds. With CanStartExpedition and CanChallengeDragon
        /// both true, only "Expedition" shows. A missing prompt key throws.
        /// </summary>
        private void updateNPCPrompts()
        {
            SolriVio.Client.Character character = SolriVio.Client.GameWorld.Instance.CurrentCharacter;
            if(character == null)
            {
                return;
            }

            npcPrompts["HarvestSlave"].SetActive(false);
            npcPrompts["Capture"].SetActive(character.CanCaptureSlaves && !isPlayingNpcUnlockEffect("Slave"));
            npcPrompts["DemonSoul"].SetActive(character.CanSelectDemonSoulFreely && !isPlayingNpcUnlockEffect("DemonSoul"));
            npcPrompts["Conjure"].SetActive(character.CanConjureFreely && !isPlayingNpcUnlockEffect("Conjure"));
            npcPrompts["PVP"].SetActive(character.CanChallenge && !isPlayingNpcUnlockEffect("Sanctuary") && !isPlayingNpcUnlockEffect("Arena"));
            npcPrompts["Explore"].SetActive(character.CanExplore && !isPlayingNpcUnlockEffect("Explore"));

            npcPrompts["HarvestExpedition"].SetActive(!character.CanExplore && character.CanHarvestExpeditionReward);
            npcPrompts["Expedition"].SetActive(!character.CanExplore && !character.CanHarvestExpeditionReward && character.CanStartExpedition && !isPlayingNpcUnlockEffect("Expedition"));
            npcPrompts["Dragon"].SetActive(!character.CanExplore && !character.CanHarvestExpeditionReward && !character.CanStartExpedition && character.CanChallengeDragon && !isPlayingNpcUnlockEffect("Dragon"));
            npcPrompts["GodTrial"].SetActive(!character.CanExplore && !character.CanHarvestExpeditionReward && !character.CanStartExpedition && !character.CanChallengeDragon && character.CanChallengeGodTrial && !isPlayingNpcUnlockEffect("GodTrial"));
            npcPrompts["TitanReset"].SetActive(!character.CanExplore && !character.CanHarvestExpeditionReward && !character.CanStartExpedition && !character.CanChallengeDragon && !character.CanChallengeGodTrial && character.CanResetTitan && !isPlayingNpcUnlockEffect("Titan"));
            npcPrompts["Titan"].SetActive(!character.CanExplore && !character.CanHarvestExpeditionReward && !character.CanStartExpedition && !character.CanChallengeDragon && !character.CanChallengeGodTrial && !character.CanResetTitan && character.CanCombatTitan && !isPlayingNpcUnlockEffect("Titan"));

            // The shop prompts form a similar chain: "Shop" before the shop is opened, then
            // "Exchange" if an exchange is possible, else "Deal" for a free money exchange.
            npcPrompts["Shop"].SetActive(!character.HasShopOpened && !isPlayingNpcUnlockEffect("Exchange"));
            npcPrompts["Exchange"].SetActive(character.HasShopOpened && character.CanExchange && !isPlayingNpcUnlockEffect("Exchange"));
            npcPrompts["Deal"].SetActive(character.HasShopOpened && !character.CanExchange && character.CanExchangeMoneyFree && !isPlayingNpcUnlockEffect("Exchange"));
        }

        /// <summary>
        /// Sends only on the CityTown stage and only when position or rotation changed since the
        /// last send. The message carries the move target rather than the current position, plus
        /// the four rotation components. Unity's == on vectors and quaternions is approximate, so
        /// tiny drifts do not trigger a send.
        /// </summary>
        private void broadcastCharacterTransform()
        {
            if(!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }

            Transform t = CharacterManager.Instance.MyCharacter.transform;

            OlympusDebug.Assert(t != null);

            if (t.position != lastPosition || t.rotation != lastRotation)
            {
                CharacterBehaviour cb = t.GetComponent<CharacterBehaviour>();
                NetworkCore.Instance.Send(BroadcastTransform.Build(cb.MoveTarget.x, cb.MoveTarget.y, cb.MoveTarget.z,
                                                                   t.rotation.x, t.rotation.y, t.rotation.z, t.rotation.w), null);
                lastPosition = t.position;
                lastRotation = t.rotation;
            }
        }
        #endregion

        /// <summary>
        /// Returns the NPC key whose list contains the module, or null for a null or unmapped
        /// module; callers must handle null.
        /// </summary>
        private string getNPCNameByModuleName(string moduleName)
        {
            if(moduleName == null)
            {
                return null;
            }
            foreach (KeyValuePair<string, List<string>> npcInfo in npcInfos)
            {
                if (npcInfo.Value.Contains(moduleName))
                {
                    return npcInfo.Key;
                }    
            }
            return null;
        }

        /// <summary>
        /// Starts from the module's own unlock task id and lowers it to the smallest id among the
        /// NPC's other existing modules, ignoring -1. For Expedition at 30 with Dragon at 12,
        /// GodTrial at 20 and Titan at -1, the result is 12. An own id of -1 is replaced by the
        /// first valid sibling id. Single-module NPCs return their own id, and a null module
        /// returns -1.
        /// </summary>
        private int getNPCUnlockTaskID(string moduleName)
        {
            if (moduleName == null)
            {
                return -1;
            }

            int minUnlockID = SolriVio.Client.ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName(moduleName);
            foreach (KeyValuePair<string, List<string>> npcInfo in npcInfos)
            {
                if (!npcInfo.Value.Contains(moduleName))
                {
                    continue;
                }

                // NPC only has one module unlock task.
                if(npcInfo.Value.Count <= 1)
                {
                    break;
                }

                // Find the miminum ID of the neighbor modules.
                foreach (string neighborName in npcInfo.Value)
                {
                    if(!SolriVio.Client.ModuleUnlockCore.Instance.IsModuleExist(neighborName))
                    {
                        continue;
                    }
                    if(neighborName.Equals(moduleName))
                    {
                        continue;
                    }
                    int neighborID = SolriVio.Client.ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName(neighborName);
                    if(neighborID == -1)
                    {
                        continue;
                    }

                    if(minUnlockID == -1)
                    {
                        minUnlockID = neighborID;
                    }
                    else if (neighborID < minUnlockID)
                    {
                        minUnlockID = neighborID;
                    }
                }
            }

            return minUnlockID;
        }

        private GameObject getExchangeNpc()
        {
            return this.npcModels.ContainsKey("NPC_Exchange") ? this.npcModels["NPC_Exchange"] : null;
        }

        /// <summary>
        /// The counterpart of moduleUnlocked's exclusion: true while the module is pending or being
        /// presented, which hides its prompt during the presentation.
        /// </summary>
        private bool isPlayingNpcUnlockEffect(string moduleName)
        {
            MainButtonGUIBehaviour mainButton = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            return (MessageMonitor.Instance.IsModuleAboutToUnlocked(moduleName) 
                    || (mainButton.NewCityTownModuleName != null && mainButton.NewCityTownModuleName.Equals(moduleName)));
        }

        /// <summary>
        /// Prefers a SkinnedMeshRenderer and falls back to a MeshRenderer; with neither, nothing
        /// changes. Callers pass a fresh Material copy, so the source renderer's material is not
        /// modified.
        /// </summary>
        private void updateNPCMaterial(GameObject goRender, Material mat)
        {
            Renderer r = null;
            r = goRender.GetComponent<SkinnedMeshRenderer>();
            if(r==null)
            {
                r = goRender.GetComponent<MeshRenderer>();
            }
            if(r==null)
            {
                return;
            }
            r.material = mat;
        }
        
        /// <summary>
        /// World-space corners of the spawn plane's collider, captured in Awake and consumed by
        /// getRandomBornLocation.
        /// </summary>
        private Vector3 maxLocation;
        private Vector3 minLocation;

        /// <summary>
        /// Models are keyed by full reference name such as "NPC_Conjure"; prompts are keyed by name
        /// with "Prompt" removed.
        /// </summary>
        private Dictionary<string, GameObject> npcModels;
        private Dictionary<string, GameObject> npcPrompts;
        private Dictionary<string, List<string>> npcInfos;

        private Dictionary<string, TeleporterInfo> teleporters;
        private TeleporterInfo teleporterMissionPanel;
        /// <summary>
        /// Edge-trigger flag for checkMissionTeleporter, seeded in OnEnable from the spawn
        /// position.
        /// </summary>
        private bool isInMissionTeleporter;

        /// <summary>
        /// The first action runs on the black-background event during FocusOnNPC's animation; the
        /// second runs when focusOnCharacter completes the presentation.
        /// </summary>
        private System.Action focusOnNPCAction;
        private System.Action focusOnCharacterAction;

        private GameObjectRef refs;

        private GameObject grounds;
        private GameObject plants;
        private GameObject buildings;
        private GameObject articles;
        MeshCollider meshColliderPlaneBorn;

        GameObject camera1;

		/// <summary>
		/// Module being presented. It is set by FocusOnNPC and read by PlayNPCCameraAnimation,
		/// handlePlayNPCEffect, handleUpdateMaterials and updateMaterials, so FocusOnNPC must run
		/// before them.
		/// </summary>
		private string newModuleName;

        private GameObject npcAudiosRoot;

		/// <summary>
		/// Both flags must be true before focusOnCharacter proceeds, and it clears them; the timer
		/// sets the first and UpdateMaterialsCompleted the second.
		/// </summary>
		private bool cameraAnimationCompleted = false;
		private bool updateMaterialsCompleted = false;
    }    
}
