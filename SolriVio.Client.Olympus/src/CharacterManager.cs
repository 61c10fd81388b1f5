/*
 * Keeps the Unity objects for the local player's character and for other players, loading each
 * model through CharacterResource and replacing it when the character's surface changes. Init must
 * run once before use: it creates the shared root object and subscribes to GameWorld, login and
 * module-unlock events. CustomUpdate must then be called repeatedly, because appearing players are
 * only queued and the head of the queue is loaded one at a time. When a model finishes loading, it
 * is placed under the root or in its predecessor's spot, and the stored visibility flags are
 * applied to it. Own-name and honor-title display follow the current character's events and
 * whether the "Honor" module is unlocked.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class CharacterManager
    {
        #region 字段属性
        /// <summary>
        /// Clip aliases added to every model loaded here; refreshCharacterModel skips these names
        /// when copying clips from the old local model, so they are not added twice.
        /// </summary>
        private const string idleAniAlias 		 = "Idle";
		private const string runAniAlias 		 = "Run";
        private const string combatIdleAniAlias  = "Combat_Idle";    
        
        /// <summary>
        /// Created once when the type is first used; Init must still be called before any event can
        /// reach it.
        /// </summary>
        private static CharacterManager instance = new CharacterManager();
        public static CharacterManager Instance
        {
            get { return instance; }
        }

		/// <summary>
		/// Raised with the new GameObject only after a new local model has finished loading and
		/// replaced the old one.
		/// </summary>
		public event Action<GameObject> OnMyCharacterChanged;
		
        /// <summary>
        /// The most recently requested local model, which may still be loading; MyCharacterResource
        /// is the one on screen, and comparing against this field lets a superseded load discard
        /// itself.
        /// </summary>
        private CharacterResource newestCharacterResource;
        public CharacterResource MyCharacterResource { get; private set;}
        public GameObject MyCharacter { get; private set;}
        public GameObject CharactersRoot { get; private set; }
		
		/// <summary>
		/// World-space pose saved by RecordMyCharacterTransform and applied again by
		/// RecoverMyCharacterTransform.
		/// </summary>
		private Vector3 myCharacterPositionInCityTown;
		private Quaternion myCharacterRotationInCityTown;
        public bool MyCharacterTransformRecorded { get; private set;}
        /// <summary>
        /// The visibility flags are kept even while no model exists, so a model that finishes
        /// loading later starts with the current setting.
        /// </summary>
        public bool NeedShowMyCharacter { get; private set; }       
        public bool NeedShowMyCharacterName { get; private set; }
        public bool NeedShowOtherCharacters { get; private set; }
        
		/// <summary>
		/// Keyed by player uid; an entry is added when loading starts, so its Resource can still be
		/// null.
		/// </summary>
		private Dictionary<string, CharacterResource> otherCharacterResources;
        public int OtherCharactersCount { get { return otherCharacterResources.Count; } }
		/// <summary>
		/// Queue of uids waiting for a model, handled from the front by
		/// processLoadOtherCharacterResource.
		/// </summary>
		private List<string> loadingCharacters = new List<string>();
		/// <summary>
		/// Uid whose load is in progress; while it equals the queue head, no new load starts.
		/// </summary>
		private string currentLoadingCharacter;
		/// <summary>
		/// The model a surface change replaces, keyed by its replacement while that still loads;
		/// released with the replacement if the player goes first.
		/// </summary>
		private Dictionary<CharacterResource, CharacterResource> replacedCharacterResources = new Dictionary<CharacterResource, CharacterResource>();
		
        /// <summary>
        /// True when the "Honor" module is unlocked; decides whether the honor title is shown with
        /// the player's own name.
        /// </summary>
        private bool needShowSelfMotifyName = false;
        #endregion


		public CharacterManager()
		{
			otherCharacterResources = new Dictionary<string, CharacterResource>();
            MyCharacterResource = null;
            MyCharacter = null;
            MyCharacterTransformRecorded = false;
		}

		public void Init()
		{
			EnsureCharactersRoot();
			
            NeedShowMyCharacter = true;
            NeedShowOtherCharacters = true;
            NeedShowMyCharacterName = true;

			GameWorld.Instance.OnCurrentCharacterSet += new Action(handleCurrentCharacterSet);
			GameWorld.Instance.OnOtherCharacterAppear += new Action<string>(handleOtherCharacterAppear);
			GameWorld.Instance.OnOtherCharacterDisappear += new Action<string>(handleOtherCharacterDisappear);
            SolriVio.Client.Command.LoginCharacterResult.OnExecute += new Action<LoginErrorCode>(handleOnLoginCharacterResult);
            MessageMonitor.Instance.OnModuleUnlock += new Action<string>(HandleOnModuleUnlock);
		}
		
		/// <summary>
		/// Calls Release on both local resources without null checks, so a local model must have
		/// been requested first.
		/// </summary>
		public void ClearAllCharacters()
		{
			MyCharacterResource.Release();
			MyCharacterResource = null;
			newestCharacterResource.Release();
			newestCharacterResource = null;
			MyCharacter = null;
			// Iterates over a copy of the keys because releaseOtherCharacterResource removes
			// entries, and changing a dictionary while enumerating it throws.
			foreach (var uid in new List<string>(otherCharacterResources.Keys))
				releaseOtherCharacterResource(uid);
            otherCharacterResources.Clear();
            loadingCharacters.Clear();
		}
		
		/// <summary>
		/// The flag is stored even when no model exists yet; the load completion in
		/// refreshCharacterModel applies it.
		/// </summary>
		public void ShowMyCharacter(bool show)
		{
			NeedShowMyCharacter = show;
			if (MyCharacter == null)
				return;
			MyCharacter.SetActive(show);
		}
        
        public void ShowMyCharacterName(bool show)
        {
            NeedShowMyCharacterName = show;
            if (MyCharacterResource == null)
                    return;
            
            GameObject nameGo = MyCharacterResource.NameObject;
            if(nameGo != null)
                nameGo.SetActive(show);
        }
		
		/// <summary>
		/// Entries still loading have no Resource and are skipped; their completion handler applies
		/// NeedShowOtherCharacters.
		/// </summary>
		public void ShowOtherCharacters(bool visible)
		{
			NeedShowOtherCharacters = visible;
			foreach (var cr in otherCharacterResources.Values)
			{
				if (cr.Resource == null)
					continue;
				cr.Resource.SetActive(NeedShowOtherCharacters);
			}
		}
		
		/// <summary>
		/// Uids are collected first and released afterwards, because releasing removes them from
		/// the dictionary being enumerated.
		/// </summary>
		public void ClearNonexistentOtherCharacters()
		{
			var uidsToBeCleard = new List<string>();
			foreach (var uid in otherCharacterResources.Keys)
			{
				if (GameWorld.Instance.GetOtherCharacter(uid) != null)
					continue;
				uidsToBeCleard.Add(uid);
			}
			
			foreach (var uid in uidsToBeCleard)
			{
				releaseOtherCharacterResource(uid);
			}
		}

		/// <summary>
		/// Releases and forgets every other player's model; the loading queue is left as it is.
		/// </summary>
		public void ClearOtherCharacterResources()
		{
			foreach (CharacterResource cr in otherCharacterResources.Values)
			{
				cr.Release();
			}
			otherCharacterResources.Clear();
		}
		
		public void RecordMyCharacterTransform()
		{
			if (MyCharacter == null)
				return;
			myCharacterPositionInCityTown = MyCharacter.transform.position;
			myCharacterRotationInCityTown = MyCharacter.transform.rotation;
			MyCharacterTransformRecorded = true;
		}
		
		/// <summary>
		/// Applies whatever pose was last recorded; before any recording, the fields still hold
		/// their default values.
		/// </summary>
		public void RecoverMyCharacterTransform()
		{
			if (MyCharacter == null)
				return;
			MyCharacter.transform.position = myCharacterPositionInCityTown;
			MyCharacter.transform.rotation = myCharacterRotationInCityTown;
		}

		/// <summary>
		/// Each call starts at most one other-player load.
		/// </summary>
		public void CustomUpdate()
		{
			processLoadOtherCharacterResource();
		}

        #region 内部接口
		private void EnsureCharactersRoot()
		{
			if (CharactersRoot != null)
				return;
			CharactersRoot = new GameObject("CharactersRoot");
			CharactersRoot.AddComponent<UIPanel>();
		}
        
        private void setCharacterShowConfig()
        {
			needShowSelfMotifyName = ModuleUnlockCore.Instance.IsModuleUnlocked("Honor");
        }

        /// <summary>
        /// Derives the model and weapon names from the current surface. If the newest request
        /// already uses that model, only the weapon is swapped, so a weapon-only change causes no
        /// reload.
        /// </summary>
        private void refreshCharacterModel()
        {
            Character cc = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(cc != null);
            uint surface = cc.Surface;
            string modelName = CharacterResource.GetCharacterModelName(surface);
            string weaponName = CharacterResource.GetWeaponName(surface);
            if (newestCharacterResource != null && newestCharacterResource.Name == modelName)
            {
                if (newestCharacterResource.WeaponName != weaponName)
                {
                    newestCharacterResource.SetWeapon(weaponName, true);
                }
                return;
            }

            // With either name empty, nothing is loaded and the current model stays.
            if (string.IsNullOrEmpty(modelName) || string.IsNullOrEmpty(weaponName))
            {
                return;
            }

            CharacterResource newCharacterResource = new CharacterResource(modelName, weaponName, true);
            newCharacterResource.AddAnimationClip(idleAniAlias, false);
            newCharacterResource.AddAnimationClip(runAniAlias, false);
            newCharacterResource.AddAnimationClip(combatIdleAniAlias, false);
            // Carries over every extra clip on the current model, so animations added elsewhere
            // remain playable on the replacement.
            if (MyCharacter != null && MyCharacter.animation != null)
            {
                foreach (AnimationState animationState in MyCharacter.animation)
                {
                    string name = animationState.clip.name;
                    if (name.Equals(idleAniAlias) || name.Equals(runAniAlias) || name.Equals(combatIdleAniAlias))
                    {
                        continue;
                    }
                    newCharacterResource.AddAnimationClip(name, false);
                }
            }
            
            newCharacterResource.ShowShadow(true);
            // Set before subscribing, so the completion check can tell whether a later refresh has
            // superseded this request.
            newestCharacterResource = newCharacterResource;
            newCharacterResource.OnComplete += () =>
            {
                // If surface A and then surface B are requested before A loads, A finishes while B
                // is newest and is released; only the latest request is shown.
                if (newCharacterResource != newestCharacterResource)
                {
                    newCharacterResource.Release();
                    return;
                }
 
                // The new model takes over the old one's parent and local pose; the first local
                // model goes under CharactersRoot.
                GameObject oldMyCharacter = MyCharacter;
                MyCharacter = newCharacterResource.Resource;
                MyCharacter.SetActive(NeedShowMyCharacter);
                MyCharacter.AddComponent<CharacterBehaviour>();
                if (oldMyCharacter != null)
                {                   
                    MyCharacter.transform.parent = oldMyCharacter.transform.parent;
                    MyCharacter.transform.localPosition = oldMyCharacter.transform.localPosition;
                    MyCharacter.transform.localRotation = oldMyCharacter.transform.localRotation;
                    MyCharacter.transform.localScale = oldMyCharacter.transform.localScale;
                }
                else
                {
                    MyCharacter.transform.parent = CharactersRoot.transform;
                }

                // The previous resource is released only after the new model has taken its place.
                if (MyCharacterResource != null)
                {
                    MyCharacterResource.Release();
                }
                MyCharacterResource = newCharacterResource;
                
                displaySelfCharacterName();
                if (OnMyCharacterChanged != null)
                    OnMyCharacterChanged(MyCharacter);
            };
        }
        
        private void onSurfaceChanged()
        {
            OlympusDebug.Log("Character", "Surface changed, update current character model.");
            refreshCharacterModel();
        }
        
        private void onNameChanged()
        {
            displaySelfCharacterName();
        }
        
        /// <summary>
        /// Compares the honor rank at HonorLv and HonorLv - 1, so the name is redrawn only when the
        /// latest level step crosses a rank boundary.
        /// </summary>
        private void onHonorLvChanged()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int curHonorRank = Formulas.CalcHonorRankLevel(character.HonorLv);
            int oldHonorRank = Formulas.CalcHonorRankLevel(character.HonorLv - 1);
            bool needChangeMotifyName = curHonorRank != oldHonorRank ;
            if (needChangeMotifyName)
            {
                displaySelfCharacterName();
            }
        }
        
        /// <summary>
        /// Redraws when no name is shown yet, the shown name differs, or the current honor level
        /// has an honor name; otherwise the display is left alone.
        /// </summary>
        private void displaySelfCharacterName()
        {
            if (MyCharacterResource == null)
                return;

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null || character.Name == null)
                return;
           
            string curName = MyCharacterResource.DisplayName; 
            int honorLevel = character.HonorLv;
            string honorName = HonorCore.Instance.GetHonorNameByHonorLv(honorLevel);
           
            if (string.IsNullOrEmpty(curName) ||
                !character.Name.Equals(curName) ||
                !(string.IsNullOrEmpty(honorName)))
            {
                displayCharacterName(MyCharacterResource, character.Name, CharacterNameType.Self, honorLevel);
            }
        }
        
        /// <summary>
        /// The title is the honor name wrapped in "■" marks, or empty if the level has none. The
        /// player's own title shows only once Honor is unlocked, other players' titles only above
        /// honor level 1, and the colour comes from the honor level.
        /// </summary>
        private void displayCharacterName(CharacterResource characterRes , string name ,CharacterNameType type , int honorLevel)
        {
            string curHonorName = HonorCore.Instance.GetHonorNameByHonorLv(honorLevel);

            string displayName = string.Empty;
            if(!string.IsNullOrEmpty(curHonorName))
            {
                 displayName = string.Format("■ {0} ■", curHonorName);
            }
            
            bool needShowHonor = needShowSelfMotifyName;
            if(type == CharacterNameType.OtherPlayer)
            {
                needShowHonor = honorLevel > 1;
            }
            characterRes.ShowDisplayName(name ,type, displayName, Utils.GetColorIndexByHonorLv(honorLevel),needShowHonor);
        }
        #endregion
        
		#region 事件处理
		/// <summary>
		/// Subscribes to the newly set current character's events; nothing here unsubscribes from a
		/// previous character.
		/// </summary>
		void handleCurrentCharacterSet()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			character.OnSurfaceChanged += onSurfaceChanged;
            character.OnNameChanged += onNameChanged;
            character.OnHonorLevelChanged += onHonorLvChanged;
            character.OnForceChanged += (force) =>
            {
                NotifyCore.DisplayForceChanged(force);
                return;
            };
		}

		/// <summary>
		/// Position is handed to CharacterBehaviour as a move target rather than set directly,
		/// while rotation is applied at once. This handler is subscribed only after a load
		/// completes, so the entry has a Resource.
		/// </summary>
		void handleOtherCharacterTransformChanged(SimpleCharacter other)
		{
			OlympusDebug.Assert(otherCharacterResources.ContainsKey(other.UID));
			GameObject go = otherCharacterResources[other.UID].Resource;
			OlympusDebug.Assert(go != null);
			if (go == null)
				return;
			CharacterBehaviour runningState = go.GetComponent<CharacterBehaviour>();
			SolriVio.Base.Vector3 pos = other.Position;
			SolriVio.Base.Vector4 rot = other.Direction;
            runningState.MoveTarget = new UnityEngine.Vector3(pos.X, pos.Y, pos.Z);

			go.transform.rotation = new Quaternion(rot.X, rot.Y, rot.Z, rot.W);
		}

		/// <summary>
		/// A new model name starts a new load, while the old model stays visible until the new one
		/// completes, then is released and unlinked. Repeated changes before completion build a
		/// chain (C to B to A) that releaseOtherCharacterResource walks.
		/// </summary>
		void handleOtherCharacterSurfaceChanged(SimpleCharacter other)
		{
			OlympusDebug.Assert(otherCharacterResources.ContainsKey(other.UID));
			CharacterResource resource = otherCharacterResources[other.UID];
			OlympusDebug.Assert(resource != null);
			string modelName = CharacterResource.GetCharacterModelName(other.Surface);
			string weaponName = CharacterResource.GetWeaponName(other.Surface);
			if (resource.Name == modelName)
			{
				if (resource.WeaponName != weaponName)
				{
					resource.SetWeapon(weaponName, true);	
				}
				return;
			}

			CharacterResource cr = new CharacterResource(modelName, weaponName, true);
            displayCharacterName(cr, other.Name, CharacterNameType.OtherPlayer, (int)other.HonorLv);
			cr.AddAnimationClip(idleAniAlias, false);
			cr.AddAnimationClip(runAniAlias, false);
            cr.ShowShadow(true);

			cr.OnComplete += () =>
			{
				GameObject oldGO = resource.Resource;
				GameObject go =  cr.Resource;
				go.SetActive(NeedShowOtherCharacters);

				go.transform.parent = oldGO.transform.parent;
				go.transform.localPosition = oldGO.transform.localPosition;
				go.transform.localRotation = oldGO.transform.localRotation;
				go.transform.localScale = oldGO.transform.localScale;

				go.AddComponent<CharacterBehaviour>();

				resource.Release();
				replacedCharacterResources.Remove(cr);
			};
			// The map points to the new resource at once, so later events and releases target it.
			otherCharacterResources[other.UID] = cr;
			replacedCharacterResources[cr] = resource;
		}

		/// <summary>
		/// A uid is queued at most once.
		/// </summary>
		void handleOtherCharacterAppear(string uid)
		{
			OlympusDebug.Assert(GameStageManager.Instance.CurrentTag == StageTag.CityTown);
			if (!loadingCharacters.Contains(uid))
				loadingCharacters.Add(uid);
		}

		/// <summary>
		/// Clearing currentLoadingCharacter lets the next queued uid start loading on the next
		/// CustomUpdate; the handlers are detached only if GameWorld still returns the character.
		/// </summary>
		void handleOtherCharacterDisappear(string uid)
		{
			releaseOtherCharacterResource(uid);
			if (loadingCharacters.Contains(uid))
				loadingCharacters.Remove(uid);
			if (currentLoadingCharacter == uid)
				currentLoadingCharacter = string.Empty;

			SimpleCharacter other = GameWorld.Instance.GetOtherCharacter(uid);
			if (other != null)
			{
				other.OnTransformChanged -= handleOtherCharacterTransformChanged;
				other.OnSurfaceChanged -= handleOtherCharacterSurfaceChanged;
			}
		}

		/// <summary>
		/// Processes the queue head: it waits while that load is in progress, drops uids GameWorld
		/// no longer knows, and for uids that already have a model only subscribes and drops them.
		/// </summary>
		void processLoadOtherCharacterResource()
		{
			if (loadingCharacters.Count == 0)
				return;

			string newLoadingCharacter = loadingCharacters[0];
			if (currentLoadingCharacter == newLoadingCharacter)
				return;
			currentLoadingCharacter = newLoadingCharacter;

			SimpleCharacter other = GameWorld.Instance.GetOtherCharacter(newLoadingCharacter);
			if (other == null)
			{
				loadingCharacters.Remove(currentLoadingCharacter);
				return;
			}
			if (otherCharacterResources.ContainsKey(other.UID))
			{
				other.OnTransformChanged += handleOtherCharacterTransformChanged;
				other.OnSurfaceChanged += handleOtherCharacterSurfaceChanged;
				loadingCharacters.Remove(currentLoadingCharacter);
				return;
			}

			CharacterResource cr = new CharacterResource(other.Surface, true);
            displayCharacterName(cr, other.Name, CharacterNameType.OtherPlayer, (int)other.HonorLv);
			cr.ShowShadow(true);
			cr.AddAnimationClip(idleAniAlias, false);
			cr.AddAnimationClip(runAniAlias, false);
			// Registered before loading finishes, so a disappear during loading can still release
			// it.
			otherCharacterResources.Add(other.UID, cr);
			cr.OnComplete += () =>
			{
				other.OnTransformChanged += handleOtherCharacterTransformChanged;
				other.OnSurfaceChanged += handleOtherCharacterSurfaceChanged;
				GameObject resource = cr.Resource;
                resource.AddComponent<CharacterBehaviour>();
                
				// The new model starts at the server-given position and rotation.
				SolriVio.Base.Vector3 pos = other.Position;
				SolriVio.Base.Vector4 rot = other.Direction;
				resource.transform.position = new UnityEngine.Vector3(pos.X, pos.Y, pos.Z);
				resource.transform.rotation = new Quaternion(rot.X, rot.Y, rot.Z, rot.W);
				resource.SetActive(NeedShowOtherCharacters);
				// Parents the top of the model's hierarchy, not the model object itself, under
				// CharactersRoot.
				resource.transform.root.parent = CharactersRoot.transform;

				// Removes whatever uid currentLoadingCharacter holds at completion time, which
				// lets the next queued uid start.
				loadingCharacters.Remove(currentLoadingCharacter);
			};
		}
        
        private void handleOnLoginCharacterResult(SolriVio.Base.LoginErrorCode result)
        {
            if (result == LoginErrorCode.Success)
            {
                setCharacterShowConfig();
            }
        }

        /// <summary>
        /// The honor setting is re-read on every unlock; when "Honor" unlocks, the player's own
        /// name is redrawn, which needs MyCharacterResource to be set.
        /// </summary>
        private void HandleOnModuleUnlock(string moduleName)
        {
            setCharacterShowConfig();

            switch (moduleName)
            {
                case "Honor":
                    refreshPlayerName();
                    break;
            }
        }

        private void refreshPlayerName()
        {
            MyCharacterResource.needShowMotifyName = true;
            MyCharacterResource.RefreshDisplayName();
        }
        #endregion

        /// <summary>
        /// Releases the current model and then every older model still waiting to be replaced.
        /// Example: with A replaced by B and B by C, the map holds C and the links are C to B and B
        /// to A, so the loop releases B, then A, and removes both links.
        /// </summary>
        private void releaseOtherCharacterResource(string uid)
        {
            if(!otherCharacterResources.ContainsKey(uid))
                return;

            otherCharacterResources[uid].Release();
            for (CharacterResource cr = otherCharacterResources[uid], old; replacedCharacterResources.TryGetValue(cr, out old); cr = old)
            {
                replacedCharacterResources.Remove(cr);
                old.Release();
            }
            otherCharacterResources.Remove(uid);
        }
    }
}
