/*
 * Runs the game's stage lifecycle. Each StageTag maps to a stage component type, and a stage is
 * built on a fresh GameObject named after that type, loaded over several frames, and then made
 * current. ChangeStage tears down every stage in the stack before loading a new one.
 * AddStageToOverlay pushes a stage over the current one, and RemoveOverlayStage pops it and
 * restores the covered stage's lightmaps. Both load paths meet in checkForSwitchStage, which polls
 * the loading stage on each main update and hands it to doStageSwitch when it is ready. Init must
 * run before any change, because every tag lookup asserts on the mapping it builds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class GameStageManager
	{
		/// <summary>
		/// Built eagerly by the static initializer, so Instance never returns null, but Init still
		/// has to be called before any stage change.
		/// </summary>
		private static GameStageManager _instance = new GameStageManager();
		
		/// <summary>
		/// Filled by Init. Both the GameObject name and the component name of a stage come from the
		/// mapped type's Name.
		/// </summary>
		private Dictionary<StageTag, Type> stageTagToType;
		/// <summary>
		/// The stage created by the latest request that is still loading, or null when nothing is
		/// loading. checkForSwitchStage polls it and clears it after the switch.
		/// </summary>
		private IGameStage loadingStage;
		/// <summary>
		/// Bumped each time a still-loading stage is cancelled. Pending poll and finish callbacks
		/// compare it with the value they captured and stop once it has changed.
		/// </summary>
		private int changeStageCount;
		/// <summary>
		/// Stack of live stages, where the last entry is the top one. ChangeStage empties it and
		/// doStageSwitch pushes onto it.
		/// </summary>
		private List<IGameStage> stages;
		/// <summary>
		/// Lightmaps of each stage covered by an overlay, keyed by that stage. The entry is
		/// restored and removed when the overlay is popped.
		/// </summary>
		private Dictionary<IGameStage, LightmapData[]> lmDataSetForStages;
		/// <summary>
		/// Per-tag display settings, read once from attributes on the stage types. A tag without
		/// the attribute has no entry and leaves the character display as it is.
		/// </summary>
		private Dictionary<StageTag, ShowCharacterNameAttribute> allShowCharacterNameAttributes;
		private Dictionary<StageTag, ShowCharacterAttribute> allShowCharacterAttributes;
		private Dictionary<StageTag, ShowOtherCharactersAttribute> allShowOtherCharactersAttributes;
		
		public event Action OnPreChangeStage;
		public event Action OnPreAddStageToOverlay;
		public event Action OnOverlayStageRemoved;
		
		public static GameStageManager Instance
		{
			get
			{
				return GameStageManager._instance;
			}
		}
		
		/// <summary>
		/// Set only when a load completes or an overlay is popped, so it lags behind CurrentTag
		/// while a stage is loading.
		/// </summary>
		public IGameStage CurrentStage
		{
			get;
			private set;
		}
		
		public StageTag LastTag
		{
			get;
			private set;
		}

        public StageTag CurrentTag
        {
            get;
            private set;
        }

		public GameStageManager()
		{
			this.stages = new List<IGameStage>();
			this.lmDataSetForStages = new Dictionary<IGameStage, LightmapData[]>();
			this.CurrentStage = null;
			this.stageTagToType = new Dictionary<StageTag, Type>();
			this.allShowCharacterNameAttributes = new Dictionary<StageTag, ShowCharacterNameAttribute>();
			this.allShowCharacterAttributes = new Dictionary<StageTag, ShowCharacterAttribute>();
			this.allShowOtherCharactersAttributes = new Dictionary<StageTag, ShowOtherCharactersAttribute>();
		}
		
		/// <summary>
		/// Order matters: generateStageAttribute walks the mapping that generateTagTypeMapping
		/// builds. A second call throws, because Dictionary.Add rejects keys already added.
		/// </summary>
		public void Init()
		{
			generateTagTypeMapping();
			generateStageAttribute();
			GameWorld.Instance.OnLoginCharacter += handleLoginCharacter;
		}
		
		public void Start()
		{
			GameStageManager.Instance.ChangeStage(StageTag.Login);
		}
		
		public bool IsAtStage(StageTag stageTag)
		{
			// Example: right after ChangeStage(Mission), CurrentTag is Mission but CurrentStage is
			// still the old stage, so this returns false until the switch finishes.
			return this.CurrentTag == stageTag && !this.IsSwitchingStage();
		}
		
		public bool IsAtGridStage()
		{
			return this.IsAtStage(StageTag.Mission) || this.IsAtStage(StageTag.Expedition);
		}
		
		/// <summary>
		/// CurrentTag changes when the request is made but CurrentStage only when loading
		/// completes, so a type mismatch means a load is in flight. It is also true while
		/// CurrentStage is null, before the first stage exists.
		/// </summary>
		public bool IsSwitchingStage()
		{
			return !this.match(this.CurrentTag, this.CurrentStage);
		}
		
		// Clear current stage and all in stage stack, then load new stage
		public void ChangeStage(StageTag stageTag)
		{
			if (this.OnPreChangeStage != null)
			{
				this.OnPreChangeStage();
			}

			this.changeTag(stageTag);
			string stageName = this.getStageName(stageTag);
			GameObject stageGameObject = new GameObject(stageName);
			// The component is added by type name, so the class name must equal the mapped type's
			// Name. The stage stays disabled until doStageSwitch enables it.
			IGameStage newStage = (IGameStage)stageGameObject.AddComponent(stageName);
			newStage.enabled = false;
			newStage.StartInit();
			
			GUIResource.ShowLoading(true);
			
			// Dispose the stage which has not been loaded and destory its game object
			if (this.loadingStage != null)
			{
				this.loadingStage.Dispose();
				UnityEngine.Object.Destroy(this.loadingStage.gameObject);
				this.loadingStage = null;
				// Invalidates the requestId captured by the cancelled load's pending callbacks, so
				// they return without switching.
				this.changeStageCount++;
			}
			
			// Dispose all stages and destory their game objects
			foreach (var stage in this.stages)
			{
				var stageGO = stage.gameObject;
				// Children are moved to the scene root before the stage object is destroyed, so
				// they are not destroyed along with it.
				while (stageGO.transform.childCount > 0)
				{
					stageGO.transform.GetChild(0).parent = null;
				}
				stageGO.SetActive(false);
				stage.Dispose();
				UnityEngine.Object.Destroy(stageGO);
			}
			this.stages.Clear();
			this.lmDataSetForStages.Clear();
			
			// loadingStage is null at this point, so the new stage becomes the loading stage and
			// polling starts.
			this.checkForSwitchStage(null, newStage);
		}
		
		public GameObject AddStageToOverlay(StageTag stageTag)
		{
			if (this.OnPreAddStageToOverlay != null)
			{
				this.OnPreAddStageToOverlay();
			}

			this.changeTag(stageTag);
			string stageName = this.getStageName(stageTag);
			GameObject stageGameObject = new GameObject(stageName);
			// Overlay stages must implement IInGameStage; the cast throws if the mapped type does
			// not.
			IInGameStage newStage = (IInGameStage)stageGameObject.AddComponent(stageName);
			newStage.enabled = false;
			OlympusDebug.Assert(this.CurrentStage != null);
			// The lightmaps of the stage being covered are saved so RemoveOverlayStage can restore
			// them; a repeated request for the same stage overwrites its entry.
			LightmapData[] lmData = LightmapSettings.lightmaps;
			this.lmDataSetForStages[this.CurrentStage] = lmData;
			newStage.StartInit();
			
			GUIResource.ShowLoading(true);

			// Runs just before doStageSwitch, while CurrentStage is still the covered stage. That
			// stage must be an IOverlayableStage to be told about the new overlay.
			Action afterLoadForAdd = delegate () {
				OlympusDebug.Assert(this.CurrentStage != null);
				OlympusDebug.Assert(this.CurrentStage is IOverlayableStage);
				(this.CurrentStage as IOverlayableStage).OnOverlayStageAdded(newStage);
			};
			this.checkForSwitchStage(afterLoadForAdd, newStage);
			
			// Returned right away, before the stage has finished loading.
			return stageGameObject;
		}
		
		public void RemoveOverlayStage(StageTag stageTag)
		{
			// The bottom stage can't be popped; with one or zero stages the call only logs an
			// error.
			if (this.stages.Count <= 1)
			{
				OlympusDebug.LogError("GameStage", "Can not remove the last stage");
				return;
			}

			string stageName = this.getStageName(stageTag);
			GameObject removedStageGameObj = null;
			IGameStage removeStage = null;
			// Stages are found by GameObject name, which equals the type name from the mapping,
			// and the first match wins. removeStage stays null when no name matches, and the check
			// below catches that.
			foreach (var stage in this.stages)
			{
				removedStageGameObj = stage.gameObject;
				if (removedStageGameObj.name != stageName)
				{
					continue;
				}
				else
				{
					removeStage = stage;
					break;
				}
			}
			if (removedStageGameObj == null || removeStage == null)
			{
				OlympusDebug.LogError("GameStage", "There is no stage named " + stageName + " in current stage list");
				return;
			}
			removeStage.Dispose();
			var stageGO = removeStage.gameObject;
			while (stageGO.transform.childCount > 0)
			{
				stageGO.transform.GetChild(0).parent = null;
			}
			stageGO.SetActive(false);
			UnityEngine.Object.Destroy(stageGO);
			
			this.stages.Remove(removeStage);
			// Returns the tag to the one of the stage now on top of the stack.
			this.changeTag(this.getStageTag(this.stages[this.stages.Count - 1]));

			// The new top must be an IOverlayableStage, since it is told that the overlay was
			// removed.
			this.CurrentStage = this.stages[this.stages.Count - 1];
			OlympusDebug.Assert(this.CurrentStage is IOverlayableStage);
			
			// Apply character attribute
			this.applyPanelCharacterAttribute(this.CurrentTag);
			(this.CurrentStage as IOverlayableStage).OnOverlayStageRemoved();
			if (this.OnOverlayStageRemoved != null)
			{
				this.OnOverlayStageRemoved();
			}
			
			// The covered stage must have an entry saved by AddStageToOverlay; otherwise the
			// indexer throws KeyNotFoundException.
			LightmapData[] lmData = this.lmDataSetForStages[this.CurrentStage];
			LightmapSettings.lightmaps = lmData;
			this.lmDataSetForStages.Remove(this.CurrentStage);
			this.ensureStageBGMusic(this.CurrentStage);
			
			// Destroy unused resources
			this.releaseMemory();
		}

		/// <summary>
		/// Returns a display name for five tags and an empty string for every other tag.
		/// </summary>
		public string getStageAliasName(StageTag stageTag)
		{
			string aliasName = string.Empty;
			switch (stageTag)
			{
			case StageTag.Arena:
				aliasName = "众神之战";
				break;
			case StageTag.TrialSite:
				aliasName = "圣域之战";
				break;
			case StageTag.Slave:
				aliasName = "奴隶";
				break;
			case StageTag.Expedition:
				aliasName = "燃烧远征";
				break;
			case StageTag.Sanctuary:
				aliasName = "冠军之战";
				break;
			default:
				break;
			}
			return aliasName;
		}
		
		/// <summary>
		/// LastTag keeps the tag that was current before this call, and getStageTag falls back to
		/// it.
		/// </summary>
		private void changeTag(StageTag stageTag)
		{
			this.LastTag = this.CurrentTag;
			this.CurrentTag = stageTag;
		}
		

		private void checkForSwitchStage(Action todo, IGameStage newStage = null)
		{							
			// Nothing is loading, so a poll with no stage in flight ends here.
			if (this.loadingStage == null && newStage == null)
			{
				return;
			}
			// A different stage arriving while one is loading replaces it. The old one is
			// disposed, and this call schedules no poll of its own.
			if (newStage != null && this.loadingStage != null && this.loadingStage != newStage)
			{
				this.loadingStage.Dispose();
				this.loadingStage = newStage;
				return;
			}
			if (this.loadingStage == null)
			{
				this.loadingStage = newStage;
			}
			
			// Update loading process
			float curProcess = this.loadingStage.GetInitProcess();
			GUIResource.UpdateLoadingProcess(curProcess);
			
			// Captured so a callback can tell whether its request was cancelled. Example: a load
			// captures 0, then ChangeStage cancels it and raises the count to 1, so its next poll
			// sees 0 != 1 and stops.
			int requestId = this.changeStageCount;
			if (this.loadingStage.InitOK == false)
			{
				Main.Instance.PerformOnMainUpdate(
					() =>
					{
						if (requestId == this.changeStageCount)
						{
							this.checkForSwitchStage(todo);
						}
					}
				);
				return;
			}
			GUIResource.UpdateLoadingProcess(1);
			GUIResource.PerformWhenFinishLoading (
				() => {
					if (requestId != this.changeStageCount) {
						return;
					}
					if (todo != null) {
						todo ();
					}
	
					this.doStageSwitch (this.loadingStage);
					this.loadingStage = null;
				}
			);
		}
		
		/// <summary>
		/// Pushes the loaded stage, finishes its init, and makes it current and enabled. It then
		/// hides the loading screen, starts the stage's music and frees unused assets.
		/// </summary>
		private void doStageSwitch(IGameStage newStage)
		{
			GameObject stageGameObject = newStage.gameObject;
			OlympusDebug.Log("GameStage", "Show new stage {0}", stageGameObject.name);
			this.stages.Add(newStage);
			// Finish init
			try
			{
				// An exception from FinishInit or from applying the attributes is logged, and the
				// switch still completes below.
				newStage.FinishInit();
				this.applyPanelCharacterAttribute(this.CurrentTag);
			}
			catch (Exception e)
			{
				OlympusDebug.LogError("GameStage", string.Format("{0}:{1}\n{2}", e.GetType().ToString(), e.Message, e.StackTrace));
			}
			
			// Set new stage as current stage
			this.CurrentStage = newStage;

			GUIResource.ShowLoading(false);
			
			this.CurrentStage.enabled = true;
			
			this.ensureStageBGMusic(this.CurrentStage);
			
			// Destroy unused resources
			this.releaseMemory();
			
		}
		
		
		/// <summary>
		/// Applies up to three character display settings for the tag, each only if the stage type
		/// carried that attribute.
		/// </summary>
		private void applyPanelCharacterAttribute(StageTag stageTag)
		{
			// Show my character by attribute
			if (this.allShowCharacterNameAttributes.ContainsKey(stageTag))
			{
				CharacterManager.Instance.ShowMyCharacterName(
					this.allShowCharacterNameAttributes[stageTag].ShowCharacterName);
			}
			if (this.allShowCharacterAttributes.ContainsKey(stageTag))
			{
				CharacterManager.Instance.ShowMyCharacter(
					this.allShowCharacterAttributes[stageTag].ShowCharacter);
			}
			// Show other characters by attribute
			if (this.allShowOtherCharactersAttributes.ContainsKey(stageTag))
			{
				CharacterManager.Instance.ShowOtherCharacters(
					this.allShowOtherCharactersAttributes[stageTag].ShowOtherCharacters);
			}
		}
		
		/// <summary>
		/// Forwards a character login to the current stage only when it is an IInGameStage; other
		/// stages ignore it.
		/// </summary>
		private void handleLoginCharacter()
		{
			OlympusDebug.Assert(CurrentStage != null);
			if (!(CurrentStage is IInGameStage))
			{
				return;
			}
			(CurrentStage as IInGameStage).HandleOnLoginCharacter();
		}
		
		// Get the stage name from its tag
		private string getStageName(StageTag stageTag)
		{
			Type stageType = this.getStageType(stageTag);
			// Uses the simple type name without namespace, which names both the GameObject and the
			// component added to it.
			return stageType.Name;
		}
		
		// Generate the map between stage tag and stage type(name)
		private void generateTagTypeMapping()
		{
			// Dictionary.Add throws on a repeated tag, so each tag can be mapped only once.
			this.stageTagToType.Add(StageTag.Login, typeof(LoginStage));
			this.stageTagToType.Add(StageTag.CreateCharacter, typeof(CreateCharacterStage));
			this.stageTagToType.Add(StageTag.CityTown, typeof(CityTownStage));
            this.stageTagToType.Add(StageTag.Mission, typeof(MissionStage));
            this.stageTagToType.Add(StageTag.Expedition, typeof(ExpeditionStage));
			this.stageTagToType.Add(StageTag.Battlefield, typeof(BattlefieldStage));
            this.stageTagToType.Add(StageTag.TrialSite, typeof(TrialSiteStage));
			this.stageTagToType.Add(StageTag.Arena, typeof(ArenaStage));
			this.stageTagToType.Add(StageTag.Galaxy, typeof(GalaxyStage));
			this.stageTagToType.Add(StageTag.Slave, typeof(SlaveStage));
			this.stageTagToType.Add(StageTag.Titan, typeof(TitanStage));
			this.stageTagToType.Add(StageTag.Sanctuary, typeof(SanctuaryStage));
			this.stageTagToType.Add(StageTag.Explore, typeof(ExploreStage));
		}
		
		// Init reflection for each stage
		private void generateStageAttribute()
		{
			foreach (var kv in stageTagToType)
			{
				// GetCustomAttribute returns null when the type lacks the attribute, so only tags
				// whose type has it get an entry.
				var showCharacterNameAttribute = Attribute.GetCustomAttribute(kv.Value, typeof(ShowCharacterNameAttribute)) 
					as ShowCharacterNameAttribute;
				var showCharacterAttribute = Attribute.GetCustomAttribute(kv.Value, typeof(ShowCharacterAttribute)) 
					as ShowCharacterAttribute;
				var showOtherCharactersAttribute = Attribute.GetCustomAttribute(kv.Value, typeof(ShowOtherCharactersAttribute)) 
					as ShowOtherCharactersAttribute;
				if (showCharacterNameAttribute != null)
				{
					this.allShowCharacterNameAttributes.Add(kv.Key, showCharacterNameAttribute);
				}
				if (showCharacterAttribute != null)
				{
					this.allShowCharacterAttributes.Add(kv.Key, showCharacterAttribute);
				}
				if (showOtherCharactersAttribute != null)
				{
					this.allShowOtherCharactersAttributes.Add(kv.Key, showOtherCharactersAttribute);
				}
			}
		}
		
		// Return the tag of the given stage
		private StageTag getStageTag(IGameStage stage)
		{
			// Linear search for the tag whose type matches the stage exactly, falling back to
			// LastTag when none does.
			foreach (var kv in this.stageTagToType)
			{
				if (this.match(kv.Key, stage))
				{
					return kv.Key;
				}
			}
			return this.LastTag;
		}
		
		// Return the stage type
		private Type getStageType(StageTag stageTag)
		{
			OlympusDebug.Assert(this.stageTagToType.ContainsKey(stageTag));
			// A tag missing from the mapping fails the assert, and the indexer then throws
			// KeyNotFoundException.
			return this.stageTagToType[stageTag];
		}
		
		private bool match(StageTag stageTag, IGameStage stage)
		{
			if (stage == null)
			{
				return false;
			}
			Type stageType = this.getStageType(stageTag);
			// Exact type comparison, so a stage of a subclass of the mapped type does not match.
			return (stage.GetType()).Equals(stageType);
		}
		
		// Release memory
		private void releaseMemory()
		{
			// Unloads assets that are no longer referenced, then forces a garbage collection.
			// Called after each switch and each overlay removal.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
		
		private void ensureStageBGMusic(IGameStage stage)
		{
			// Music changes only when the stage has a scene, that scene has a SceneBGMusic, and
			// the music name is non-empty; otherwise whatever is playing continues.
			GameObject stageScene = stage.Scene;
			if (stageScene == null)
			{
				return;
			}
			var sceneBGMusic = stageScene.GetComponent<SceneBGMusic>();
			if (sceneBGMusic == null)
			{
				return;
			}
			string BGM = sceneBGMusic.BGMusic;
			if (BGM == null || BGM.Length == 0)
			{
				return;
			}
			BGMusicPlayer.Instance.PlayBGMusic(BGM);
		}
	}
}
