/*
 * Loads a character prefab and its optional weapon, shadow effect, name label and animation clips
 * as separate resources, then assembles them onto one instantiated character once every requested
 * part has loaded. Each part's completion handler attaches that part directly if the character is
 * already assembled, and otherwise re-runs checkForComplete. That check returns early until the
 * character instance and every requested part are present. When it passes, it adds the clips,
 * hangs the weapon, parents the shadow and name, assigns Resource and only then runs the base
 * completion. A weapon swap loads the new weapon beside the current one and keeps only the most
 * recently requested weapon.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Collections.Generic;
using SolriVio.Message;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    /**
     * Character Resource is responsible for load the character's component independently
     * and assemble the character when the components have loaded
     * To use CharacterResource, add the animations needed after creation
     * The Resource will load and assemble the character asynchronously
     * When the character GameObject is created, call the register callback
    */
    public class CharacterResource : GameObjectResource, ICharacterResource
    {
        /// <summary>
        /// Parts requested here are already known to checkForComplete when the prefab finishes. A
        /// null weaponName leaves weaponResource null, so assembly never waits for a weapon.
        /// </summary>
        public CharacterResource(string modelName, string weaponName = null, bool hangWeaponToBody = false)
            : base(modelName)
        {
            OlympusDebug.Log("Character", "Load character {0}", Name);

            // The dictionary is keyed by the resolved animation name, which lets AddAnimationClip
            // skip a clip that was already requested.
            animationResources = new Dictionary<string, AnimationClipResource>();

            if (weaponName != null)
            {
                SetWeapon(weaponName, hangWeaponToBody);
            }

            loadResource();
        }

        /// <summary>
        /// Both names are derived from the surface value. For a monster surface GetWeaponName
        /// returns null, so the chained constructor requests no weapon.
        /// </summary>
        public CharacterResource(uint surface, bool hangWeaponToBody = false)
            : this(GetCharacterModelName(surface), GetWeaponName(surface), hangWeaponToBody)
        {
        }

        /// <summary>
        /// Uses model index 0 of the armour equipment for the role.
        /// </summary>
        public static string GetDefaultCharacterModelName(RoleType role)
        {
            return EquipmentCore.Instance.GetEquipmentModelByModelIndex(role, EquipmentType.Armour, 0);
        }

        /// <summary>
        /// Uses model index 0 of the weapon equipment for the role.
        /// </summary>
        public static string GetDefaultWeaponName(RoleType role)
        {
            return EquipmentCore.Instance.GetEquipmentModelByModelIndex(role, EquipmentType.Weapon, 0);
        }

        /// <summary>
        /// There are three sources for the name: goddesses by goddess ID from GoddessCore, monsters
        /// by model index from MonsterCore, and every other role by armour model index from
        /// EquipmentCore.
        /// </summary>
        public static string GetCharacterModelName(uint surface)
        {
            string characterModelName;
            RoleType role = Character.GetRoleBySurface(surface);
            if (role == RoleType.Goddess)
            {
                int goddessID = Character.GetGoddessIDBySurface(surface);
                characterModelName = GoddessCore.Instance.GetGoddessModelName(goddessID);
            }
            else
            {
                int modelIndex = Character.GetModelIndexBySurface(surface);
                if (role == RoleType.Monster)
                {
                    characterModelName = MonsterCore.Instance.GetMonsterModelByIndex(modelIndex);
                }
                else
                {
                    characterModelName = EquipmentCore.Instance.GetEquipmentModelByModelIndex(role, EquipmentType.Armour, modelIndex);
                }
            }

            return characterModelName;
        }

        /// <summary>
        /// Monsters get null, meaning no weapon; every other role, goddesses included, looks up a
        /// weapon model by the surface's weapon index.
        /// </summary>
        public static string GetWeaponName(uint surface)
        {
            RoleType role = Character.GetRoleBySurface(surface);
            if (role == RoleType.Monster)
            {
                return null;
            }

            int weaponIndex = Character.GetWeaponIndexBySurface(surface);
            return EquipmentCore.Instance.GetEquipmentModelByModelIndex(role, EquipmentType.Weapon, weaponIndex);
        }

        private GameObject character;
        private WeaponResource weaponResource;
        /// <summary>
        /// This tracks the last weapon passed to SetWeapon. A slower earlier load that completes
        /// later compares itself to this field and releases itself instead of replacing the weapon.
        /// </summary>
        private WeaponResource newestWeaponResource; //we need newest weapon
        private EffectResource shadowResource;
        private MiscResource nameResource;
        /// <summary>
        /// This is a second instance made only for BothHand weapons. The original goes to the hang
        /// point and this copy goes to the hold point.
        /// </summary>
        private GameObject duplicateWeapon;
        private Dictionary<string, AnimationClipResource> animationResources;
        private CharacterNameType nameType = CharacterNameType.Self;

        /// <summary>
        /// This selects the body hang points (true) or the hand hold points (false) in hangWeapon.
        /// It is stored so that a weapon which loads later still uses the latest choice.
        /// </summary>
        private bool isWeaponHangToBody;

        /// <summary>
        /// This is kept so that a shadow which finishes loading after ShowShadow was called gets
        /// the requested visibility in hangShadow.
        /// </summary>
        private bool needShowShadow;

        /// <summary>
        /// This and the two properties below are passed unchanged to CharacterName.SetDisplayName
        /// by RefreshDisplayName.
        /// </summary>
        public bool needShowMotifyName = false;
        private string motifyName { get; set; }
        private int motifyNameColorIndex { get; set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Reports the weapon currently attached, not a newer one that SetWeapon is still loading.
        /// </summary>
        public string WeaponName
        {
            get
            {
                if (weaponResource != null)
                {
                    return weaponResource.Name;
                }

                return null;
            }
        }

        public GameObject NameObject
        {
            get
            {
                if (nameResource != null)
                {
                    return nameResource.Resource;
                }

                return null;
            }
        }

        /// <summary>
        /// Within this class only checkForComplete sets this. The completion handlers treat a
        /// non-null Resource as meaning the character is fully assembled.
        /// </summary>
        public new GameObject Resource
        {
            get { return base.Resource; }
            private set { base.Resource = value; }
        }

        /// <summary>
        /// Attached parts are released first. The character instance is destroyed here only if it
        /// was never assembled; once assembled it is Resource and is not destroyed by this method.
        /// </summary>
        public override void Release()
        {
            releaseAttachedResources();

            if (Resource == null && character != null)
            {
                GameObject.Destroy(character);
            }

            base.Release();
        }

        /// <summary>
        /// Replaces the base duplication: it makes this class's own instance, adds an Animation
        /// component so that clips can be added, and keeps the instance inactive. The instance is
        /// not exposed as Resource until assembly. Copying the prefab name drops the "(Clone)"
        /// suffix that Instantiate appends.
        /// </summary>
        protected override void duplicateResource(Object asset)
        {
            GameObject prefab = asset as GameObject;
            character = GameObject.Instantiate(prefab) as GameObject;
            character.AddComponent<Animation>();
            character.name = prefab.name;
            character.SetActive(false);
        }

        /// <summary>
        /// Base completion is withheld here; checkForComplete calls base.doOnComplete only after
        /// every part is present.
        /// </summary>
        protected override void doOnComplete()
        {
            checkForComplete();
        }

        protected override void doLoad(System.Action<Object> load)
        {
            // For a Name of X this loads X.prefab from the path Characters/X.
            ResourceLoader.Load("Characters/" + Name, Name + ".prefab", load);
        }

        /// <summary>
        /// Unless isAssetName is set, the short name is mapped to this character's clip name. A
        /// name that is already requested is ignored, so calling this twice loads the clip once.
        /// </summary>
        public void AddAnimationClip(string name, bool isAssetName = false)
        {
            string animationName;
            if (isAssetName)
            {
                animationName = name;
            }
            else
            {
                animationName = AnimationClipResource.GetAnimationForCharacter(Name, name);
            }

            if (animationResources.ContainsKey(animationName))
            {
                return;
            }

            OlympusDebug.Log("Character", "Load Animation {0} for character {1}", animationName, Name);

            AnimationClipResource acr = new AnimationClipResource(animationName);
            animationResources.Add(animationName, acr);
            // The closure captures acr, so the shared handler knows which clip finished.
            acr.OnComplete += delegate
            {
                handleOnAnimationComplete(acr);
            };
        }

        /// <summary>
        /// Show the display name for character
        /// </summary>
        /// <param name="displayName">Display name.</param>
        public void ShowDisplayName(string displayName, CharacterNameType type, string modifyName = "", int motifyNameColorIndex = 1, bool needShowMotify = false)
        {
            OlympusDebug.Log("Character", "Load display name {0} for character {1}", displayName, Name);

            DisplayName = displayName;
            nameType = type;
            motifyName = modifyName;
            this.motifyNameColorIndex = motifyNameColorIndex;
            needShowMotifyName = needShowMotify;

            // The first call creates the label and waits for it to load. Later calls refresh at
            // once only if both the label and the character are ready; otherwise the stored values
            // are applied when assembly calls RefreshDisplayName. Omitted optional arguments reset
            // the motify values to their defaults.
            if (nameResource == null)
            {
                nameResource = new MiscResource("CharacterName");
                nameResource.OnComplete += handleOnDisplayNameComplete;
            }
            else if (nameResource.Resource != null && Resource != null)
            {
                RefreshDisplayName();
            }
        }

        public void ShowShadow(bool show)
        {
            // The handler is added once; later calls reapply visibility to an attached shadow.
            needShowShadow = show;

            // The handler is added once; later calls reapply visibility to an attached shadow.
            if (shadowResource == null)
            {
                shadowResource = new EffectResource("Effect_Character_Shadow");
                shadowResource.OnComplete += handleOnShadowComplete;
            }
            else if (shadowResource.Resource != null && Resource != null)
            {
                shadowResource.Resource.SetActive(show);
            }
        }

        /// <summary>
        /// The hang choice is stored; it is applied now once assembled, otherwise when
        /// assembly finishes.
        /// </summary>
        public void RehangWeapon(bool hangToBody = false)
        {
            isWeaponHangToBody = hangToBody;

            // hangWeapon needs both the assembled character and a loaded weapon. Without them only
            // the stored choice changes, and assembly or the weapon's completion applies it later.
            if (Resource == null || weaponResource == null || weaponResource.Resource == null)
            {
                return;
            }

            hangWeapon();
        }

        public void SetWeapon(string weaponName, bool hangToBody = false)
        {
            // The hang choice is stored before any branch, so it also applies when the weapon name
            // is unchanged or a swap is still pending.
            OlympusDebug.Assert(weaponName != null);

            isWeaponHangToBody = hangToBody;

            // For the first weapon it becomes weaponResource immediately, so assembly waits for
            // it.
            if (weaponResource == null)
            {
                OlympusDebug.Log("Character", "Load weapon {0} for character {1}", weaponName, Name);

                weaponResource = new WeaponResource(weaponName);
                newestWeaponResource = weaponResource;
                weaponResource.OnComplete += handleOnWeaponComplete;
                
                return;
            }
            // Requesting the current weapon again makes it the newest. A swap still loading will
            // then see that it is no longer newest and release itself.
            if (weaponResource != null && weaponResource.Name == weaponName)
            {
                newestWeaponResource = weaponResource;
                return;
            }
            OlympusDebug.Log("Character", "Update weapon {0} for character {1}", weaponName, Name);

            // Requesting a different weapon loads it alongside the current one. For example,
            // SetWeapon("A"), then "B", then "C" before B loads: B releases itself on completion,
            // and C replaces A.
            WeaponResource newWR = new WeaponResource(weaponName);
            newestWeaponResource = newWR;
            newWR.OnComplete += delegate
            {
                // If the character was released while this weapon was loading, the weapon is
                // discarded.
                if (released)
                {
                    newWR.Release();
                    return;
                }

                if (newWR != newestWeaponResource)
                {
                    newWR.Release();
                    return;
                }

                // The old weapon and its duplicate are dropped before the switch.
                // handleOnWeaponComplete then makes a new duplicate if needed and either hangs the
                // weapon or continues assembly.
                if (weaponResource != null)
                {
                    weaponResource.Release();
                    if (duplicateWeapon != null)
                    {
                        GameObject.Destroy(duplicateWeapon);
                    }

                    weaponResource = newWR;
                    handleOnWeaponComplete();
                }
            };
        }

        /// <summary>
        /// This can be reached from doOnComplete and from any part's handler, so whichever arrives
        /// last performs the assembly.
        /// </summary>
        private void checkForComplete()
        {
            // A completion that arrives after Release frees the parts instead of assembling them.
            if (released)
            {
                releaseAttachedResources();
                return;
            }

            // Each requested part that has not finished stops the check; parts never requested are
            // skipped.
            if (weaponResource != null && weaponResource.Resource == null)
            {
                return;
            }

            if (shadowResource != null && shadowResource.Resource == null)
            {
                return;
            }

            if (nameResource != null && nameResource.Resource == null)
            {
                return;
            }

            foreach (AnimationClipResource acr in animationResources.Values)
            {
                if (acr.Resource == null)
                {
                    return;
                }
            }

            // The prefab instance may still be missing even when every part has loaded.
            if (character == null)
            {
                return;
            }

            foreach (AnimationClipResource acr in animationResources.Values)
            {
                addClipToCharacter(acr);
            }

            if (weaponResource != null)
            {
                hangWeapon();
            }

            if (shadowResource != null)
            {
                hangShadow();
            }

            if (nameResource != null)
            {
                RefreshDisplayName();
            }

            // Resource is set before base completion, so listeners and later handlers see a fully
            // assembled character.
            this.Resource = character;
            base.doOnComplete();
        }

        /// <summary>
        /// Fields are nulled and the clip table is cleared, so later handlers and checkForComplete
        /// find no parts to attach.
        /// </summary>
        private void releaseAttachedResources()
        {
            if (weaponResource != null)
            {
                weaponResource.Release();
                weaponResource = null;
            }

            if (shadowResource != null)
            {
                shadowResource.Release();
                shadowResource = null;
            }

            if (nameResource != null)
            {
                nameResource.Release();
                nameResource = null;
            }

            foreach (AnimationClipResource acr in animationResources.Values)
            {
                acr.Release();
            }
            animationResources.Clear();
        }

        private void addClipToCharacter(AnimationClipResource ar)
        {
            OlympusDebug.Assert(character != null);

            // The clip is registered under the alias derived from its asset name, and playback
            // must use that alias.
            string clipName = ar.Resource.name;
            string clipAlias = CommonUtils.GetAnimationAlias(clipName);
            character.animation.AddClip(ar.Resource, clipAlias);
        }

        private void hangShadow()
        {
            GameObject shadow = shadowResource.Resource;
            // The shadow is parented to the character root, and its visibility comes from the last
            // ShowShadow call.
            shadow.transform.parent = character.transform;
            shadow.SetActive(needShowShadow);
        }

        /// <summary>
        /// This requires both the loaded label and the character instance. Setting parent keeps the
        /// world pose, so the local position, rotation and scale are saved and restored to keep the
        /// prefab's offset relative to the character.
        /// </summary>
        public void RefreshDisplayName()
        {
            GameObject displayName = nameResource.Resource;
            displayName.SetActive(true);
            Vector3 pos = displayName.transform.localPosition;
            Quaternion qua = displayName.transform.localRotation;
            Vector3 scale = displayName.transform.localScale;

            displayName.transform.parent = character.transform;
            displayName.transform.localPosition = pos;
            displayName.transform.localRotation = qua;
            displayName.transform.localScale = scale;

            CharacterName cn = nameResource.Resource.GetComponent<CharacterName>();
            cn.SetDisplayName(DisplayName, nameType, motifyName, motifyNameColorIndex,needShowMotifyName);
        }

        /// <summary>
        /// This can be called repeatedly, each time reparenting the weapon for the current
        /// isWeaponHangToBody value. Left points receive the weapon for LeftHand, Right points for
        /// RightHand, and BothHand uses both, with the original on the left and the duplicate on
        /// the right.
        /// </summary>
        private void hangWeapon()
        {
            Transform weaponHangPoint = null;
            Transform weaponHoldPoint = null;

            OlympusDebug.Assert(weaponResource != null && weaponResource.Resource != null);

            weaponResource.Resource.SetActive(true);

            WeaponHangInfo hangInfo = character.GetComponent<WeaponHangInfo>();

            // Example: with hang-to-body set, a BothHand weapon goes to LeftHangPoint and its
            // duplicate to RightHangPoint.
            if (isWeaponHangToBody)
            {
                weaponHangPoint = hangInfo.LeftHangPoint;
                weaponHoldPoint = hangInfo.RightHangPoint;
            }
            else
            {
                weaponHangPoint = hangInfo.LeftHoldPoint;
                weaponHoldPoint = hangInfo.RightHoldPoint;
            }

            WeaponInfo weaponInfo = weaponResource.Resource.GetComponent<WeaponInfo>();
            // A hold type other than these three leaves the weapon active but not reparented.
            if (weaponInfo.WeaponHoldType == WeaponHoldType.LeftHand)
            {
                hangWeaponToParent(weaponResource.Resource, weaponHangPoint);
            }
            else if (weaponInfo.WeaponHoldType == WeaponHoldType.RightHand)
            {
                hangWeaponToParent(weaponResource.Resource, weaponHoldPoint);
            }
            else if (weaponInfo.WeaponHoldType == WeaponHoldType.BothHand)
            {
                hangWeaponToParent(weaponResource.Resource, weaponHangPoint);

                OlympusDebug.Assert(duplicateWeapon != null);
                duplicateWeapon.SetActive(true);
                hangWeaponToParent(duplicateWeapon, weaponHoldPoint);
            }
        }

        private void hangWeaponToParent(GameObject weapon, Transform parent)
        {
            weapon.transform.parent = parent;
            CommonUtils.SetTransformToIdentity(weapon.transform);
        }

        /// <summary>
        /// This handler and the three below follow the same pattern: if assembled, attach only this
        /// part; if the instance exists, try full assembly; otherwise the prefab's own completion
        /// will run the check.
        /// </summary>
        private void handleOnAnimationComplete(AnimationClipResource ar)
        {
            if (Resource != null)
            {
                addClipToCharacter(ar);
                return;
            }

            if (character != null)
            {
                checkForComplete();
            }
        }

        private void handleOnWeaponComplete()
        {
            // The duplicate is made here, before any hanging, because hangWeapon asserts that it
            // exists for BothHand weapons. This runs for the first weapon and, after
            // weaponResource is swapped, for a replacement.
            WeaponInfo info = weaponResource.Resource.GetComponent<WeaponInfo>();
            if (info.WeaponHoldType == WeaponHoldType.BothHand)
            {
                duplicateWeapon = GameObject.Instantiate(weaponResource.Resource) as GameObject;
            }

            if (Resource != null)
            {
                hangWeapon();
                return;
            }

            if (character != null)
            {
                checkForComplete();
            }
        }

        private void handleOnDisplayNameComplete()
        {
            if (Resource != null)
            {
                RefreshDisplayName();
                return;
            }

            if (character != null)
            {
                checkForComplete();
            }
        }

        private void handleOnShadowComplete()
        {
            if (Resource != null)
            {
                hangShadow();
                return;
            }

            if (character != null)
            {
                checkForComplete();
            }
        }
    }
}
