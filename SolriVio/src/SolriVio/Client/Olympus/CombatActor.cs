/*
 * Represents one combatant while a combat scenario plays. The constructor reads the actor's stats
 * and world position, and InstantiateModel must run next: it wraps the given model in a root node
 * and an offset node under the battlefield, and every method that touches Model, ModelRoot or
 * baseBone depends on that. The main clip plays on one animation layer, and an optional "_Base"
 * clip plays on a higher layer and drives a base bone. The offsets left by the base-bone and
 * back-bone clips are moved into the root's position so the model does not jump between clips. HP,
 * rage and status changes update local state and are reported to the player by UID.
 */
using System;
using System.Collections.Generic;
using SolriVio;
using SolriVio.Base;
using SolriVio.Client.Olympus;
using Debug=SolriVio.Client.Olympus.OlympusDebug;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace SolriVio.Client.Olympus {
    public class CombatActor
    {
        // 特殊节点名
        private const String offsetStr = "Offset";
        /// <summary>
        /// A direct child of the model whose local position ApplyBaseBoneOffset corrects; if the
        /// model has none, an empty one is created at the model's origin.
        /// </summary>
        private const String baseBoneName = "Bone_Base";
        private const String effectPointBoneName = "EffectPoint_01";

        // 内部常量
        private const int normalAniLayer = 0;
        /// <summary>
        /// The main clip uses layer 0 and the "_Base" clip layer 1, so in Unity's legacy Animation
        /// the base clip wins on any bones both of them animate.
        /// </summary>
        private const int baseAniLayer = 1;

        /// <summary>
        /// Set by each PlayAnimation call and replaced on the next one, possibly with null;
        /// AnimationTriggerCallback forwards animation events to it along with this actor's UID.
        /// </summary>
        private Action<String, AnimationEventBase> triggerDelegate;

        /// <summary>
        /// A world position computed in the constructor and applied to ModelRoot once
        /// InstantiateModel has built the hierarchy.
        /// </summary>
        private Vector3 initPos;

        public bool CriticalHitFlag { get; set; }
        public bool BlockFlag { get; set; }
        public bool DodgeFlag { get; set; }
        public bool MagicImmuneFlag { get; set; }
        public bool PhysicalImmuneFlag { get; set; }
        public bool AbsorbDamageFlag { get; set; }
        public int TotalComboDamage { get; set; }
        public int TotalComboExtraDamage { get; set; }

        // 战斗参数
        public CampType CampType { get; private set; }
        public CombatantType CombatantType { get; private set; }
        public int MaxHp { get; private set; }
        public int Hp { get; private set; }
        public int MaxRage { get; private set; }
        public int Rage { get; private set; }

        // 模型
        public GameObject Model { get; private set; }
        public GameObject ModelOffset { get; private set; }
        public GameObject ModelRoot { get; private set; }

        // 战斗属性
        public String UID { get; private set; }
        public String Name { get; private set;}
        public uint Surface { get; private set; }
        public Transform BipBone { get; private set; }
        public bool IsDodging { get; private set; }
        public int HallowPowerLv { get; private set; }
        public int StarLevel { get; private set; }
        public bool IsBoss { get; private set; }
        public int Formation { get; private set; }
        /// <summary>
        /// The current idle alias; PlayAnimation falls back to it when a requested clip is missing,
        /// and ResetAnimation returns to it.
        /// </summary>
        private String idleAniAlias = "Combat_Idle";

        // Shader
        private bool highlightFlag = false;

        // 模型缩放
        private float modelScale = 1f;
        /// <summary>
        /// Position and Rotation act on ModelRoot rather than the model, so the offsets that the
        /// base-bone and back-bone code writes into inner nodes stay separate from placement.
        /// </summary>
        public Vector3 Position
        {
            get { return ModelRoot.transform.position; }
            set { ModelRoot.transform.position = value; }
        }
        public Quaternion Rotation
        {
            get { return ModelRoot.transform.rotation; }
            private set { ModelRoot.transform.rotation = value; }
        }
        /// <summary>
        /// SubHp floors Hp at 0, so 0 means dead; UpdateHp sets Hp directly and can also land here.
        /// </summary>
        public bool IsDead { get { return Hp <= 0; } }

        // 基节点
        public Transform BaseBone { get { return baseBone; } }
        /// <summary>
        /// Valid only between StartDodge and FinishDodge; outside that window fakeModel is null.
        /// </summary>
        public Transform SrcDodgeTransform { get { return fakeModel.transform; } }
        // 动作
        public Vector3 DstDodgePos { get { return dstDodgePos; } private set { dstDodgePos = value; } }

        // 动作节点
        private Transform baseBone;
        /// <summary>
        /// The layer-0 state currently playing; the next PlayAnimation disables it before enabling
        /// a new one.
        /// </summary>
        private AnimationState normalAni;
        private AnimationState baseBoneAni;
        private String baseAnimationAlias;
        /// <summary>
        /// Name of the clip playing on ModelOffset; it is cleared when that clip's last frame
        /// fires, and ApplyBackBoneOffset does nothing while it is null.
        /// </summary>
        private String backBoneAniName;
        private Vector3 dstDodgePos;
        /// <summary>
        /// A hidden copy of the model, left where a dodge began, used as the mount point for
        /// effects during the dodge.
        /// </summary>
        private GameObject fakeModel;

        // Status
        public Dictionary<String, StatusInfo> StatusInfos { get; private set; }

        /// <summary>
        /// Because this is a value type, UpdateStatusInfo must copy an entry, change the copy and
        /// write it back for the change to stick.
        /// </summary>
        public struct StatusInfo
        {
            public String statusName;
            public int  duration;
        }

        // 资源
        private Dictionary<String, AnimationClip> aniClips;
        // 控制
        private CombatScenarioPlayer player;
        // 怒气特效
        public GameObject franticEffect = null;

        /// <summary>
        /// The int and bool reads are unboxing casts, so a key holding another boxed type throws
        /// InvalidCastException, and a missing key throws KeyNotFoundException. surface and
        /// modelScale go through Convert and accept any convertible number.
        /// </summary>
        public CombatActor(String actorUID, Dictionary<String, object> actorInfo, CombatScenarioPlayer player)
        {
            Surface = Convert.ToUInt32(actorInfo["surface"]);
            Name = (String)actorInfo["name"];
            CampType = (CampType)(int)actorInfo["camp"];
            CombatantType = (CombatantType)(int)actorInfo["combatant"];
            MaxHp = (int)actorInfo["maxHp"];
            Hp = (int)actorInfo["hp"];
            MaxRage = (int)actorInfo["maxRage"];
            Rage = (int)actorInfo["rage"];
            UID = actorUID;
                
            float[] pos = (float[])actorInfo["position"];;
            // The player turns the raw coordinates into a world position; the result is stored
            // until InstantiateModel.
            this.initPos = player.TranslateToWorldPosition(pos);
            HallowPowerLv = (int)actorInfo["hallowPowerLv"];
            StarLevel = (int)actorInfo["starLevel"];
            modelScale = Convert.ToSingle(actorInfo["modelScale"]);
            this.player = player;

            IsBoss = (bool)actorInfo["isBoss"];
            Formation = (int)actorInfo["formation"];

            aniClips = new Dictionary<String, AnimationClip>();
            StatusInfos = new Dictionary<String, StatusInfo>();
        }

        /// <summary>
        /// Order matters here: AddModelToBattlefield must assign Model and ModelRoot before the
        /// Position setter and the component lookups use them.
        /// </summary>
        public void InstantiateModel(Dictionary<String, object> actorInfo, GameObject actorModel)
        {
            AddModelToBattlefield(actorModel);

            // 查找骨骼节点
            BipBone = actorModel.transform.Find("Bip01");
      
            // 设置模型的初始位置和朝向
            Position = initPos;
            // PlayAnimation registers its trigger callback on this listener, so it has to exist
            // first.
            if (Model.GetComponent<AnimationListener>() == null)
            {
                Model.AddComponent<AnimationListener>();
            }
            Animation ani = Model.GetComponent<Animation>();
            if (ani == null)
            {
                ani = Model.AddComponent<Animation>();
            }
            // Stops the default clip from starting on its own before PlayAnimation chooses one.
            ani.playAutomatically = false;
            ResetRotation();

            // Passing forceUpdate fires the rage event even though Rage is unchanged, so the
            // display starts in sync.
            UpdateRage(Rage, true);

            // Multiplies the existing scale rather than setting it; for example, a model at scale
            // 2 with modelScale 1.5 ends at 3.
            actorModel.transform.localScale *= modelScale;
        }

        /// <summary>
        /// Shows the frantic effect and switches to the "Combat_Idle_1" idle; PlayCastSkill records
        /// "Combat_Idle" again.
        /// </summary>
        public void ReadyCastSkill()
        {
            // 显示狂暴特效
            AttachFranticEffect();
            // 换待机动画
            ChangeIdle("Combat_Idle_1");
        }

        public void PlayCastSkill()
        {
            // 换待机动画
            ChangeIdle("Combat_Idle");
        }

        /// <summary>
        /// Returns at once if the model's CharacterAnimations has no name for the alias. A clip
        /// plays immediately only when the actor is in its current idle and is switching to
        /// "Combat_Idle_1". In every other case the alias is just recorded for ResetAnimation and
        /// for fallbacks.
        /// </summary>
        public void ChangeIdle(string idleName)
        {
            if (GetAnimationNameByAlias(idleName) == null)
            {
                return;
            }
            // PlayAnimation creates states under their alias, so a state name equal to
            // idleAniAlias means the current idle is what is playing.
            if ((normalAni != null) && (normalAni.name == idleAniAlias) && idleName.Equals("Combat_Idle_1"))
            {
                if (GetAnimationNameByAlias("Combat_Idle_Transition") == null)
                {
                    PlayAnimation(idleName);
                    idleAniAlias = idleName;
                }
                else
                {
                    // The first event from the transition clip plays the new idle. That call
                    // replaces triggerDelegate with null, so later events from the transition do
                    // nothing.
                    PlayAnimation("Combat_Idle_Transition", (a, b) =>
                    {
                        PlayAnimation(idleName);
                    }, 1f);
                }
            }

            idleAniAlias = idleName;
        }

        /// <summary>
        /// Any earlier copy is destroyed first, so at most one exists. The new hidden copy keeps
        /// the model's position at the start of the dodge, while the real model is free to move
        /// toward dstDodgePos.
        /// </summary>
        public void StartDodge(Vector3 dstDodgePos)
        {
            DstDodgePos = dstDodgePos;

            if (fakeModel != null)
            {
                UnityEngine.Object.Destroy(fakeModel);
            }
            fakeModel = UnityEngine.Object.Instantiate(Model) as GameObject;
            fakeModel.name = Model.name;
            fakeModel.transform.position = Model.transform.position;
            fakeModel.SetActive(false);

            IsDodging = true;
        }

        public void FinishDodge()
        {
            IsDodging = false;

            if (fakeModel != null)
            {
                UnityEngine.Object.Destroy(fakeModel);
                fakeModel = null;
            }
        }

        /// <summary>
        /// Reads only the cache that DidAnimationClipLoaded fills; AddClip below writes straight to
        /// the model's Animation and bypasses that cache.
        /// </summary>
        public AnimationClip GetClip(String clipName)
        {
            if (aniClips.ContainsKey (clipName)) {
                return aniClips [clipName];
            }

            return null;
        }

        public void AddClip(AnimationClip clip, String clipName)
        {
            Model.animation.AddClip(clip, clipName);
        }

        /// <summary>
        /// Checks the cache, not the clips already registered on the model's Animation.
        /// </summary>
        public bool HasAnimation(String aniAlias)
        {
            return aniClips.ContainsKey(aniAlias);
        }

        /// <summary>
        /// Callers treat a null result as meaning the model has no such animation.
        /// </summary>
        public String GetAnimationNameByAlias(String aniAlias)
        {
            return Model.GetComponent<CharacterAnimations>()[aniAlias];
        }

        /// <summary>
        /// Repeating the current state does nothing. For the Attacker camp, highlightFlag stays
        /// false and the shader is never changed.
        /// </summary>
        public void SetHighlight(bool highlight)
        {
            if (highlightFlag == highlight)
            {
                return;
            }

            // 友方不做高亮处理
            if (CampType == CampType.Attacker)
            {
                return;
            }

            highlightFlag = highlight;

            if (highlightFlag)
            {
                changeShader("ToonOutline_Red");
            }
            else
            {
                changeShader("ToonOutline");
            }
        }


        // 播放动画
        public void PlayAnimation(string animationAlias)
        {
            // Passing null also clears any trigger delegate left over from the previous animation.
            PlayAnimation(animationAlias, null);
        }
        
        // 播放动画
        public void PlayAnimation(string animationAlias, Action<string, AnimationEventBase> triggerDelegate, float speed = 1f)
        {
            // 加载动画
            EnsureAnimationClip(animationAlias, Model);

            // 将上一个动作变成过渡状态
            if (normalAni != null)
            {
                normalAni.enabled = false;
            }

            // 播放当前动作
            var ani = Model.animation;
            // If the alias has no state, the current idle's state is used instead and an error is
            // logged.
            normalAni = ani[animationAlias];
            if (normalAni == null)
            {
                normalAni = ani[idleAniAlias];
                Debug.LogError("Scenario", String.Format("{0} miss animation {1}.", Model.name, animationAlias));
            }
            normalAni.speed = speed;
            normalAni.layer = normalAniLayer;
            normalAni.weight = 1f;
            // Restarts from the first frame at full weight, even when the same state was already
            // playing.
            normalAni.normalizedTime = 0f;
            normalAni.enabled = true;

            // 根骨骼动画
            if (baseBoneAni != null)
            {
                baseBoneAni.enabled = false;
            }
            // For example, "Attack" looks for "Attack_Base"; that clip is added from the cache if
            // present. If it is absent, the previous base state stays disabled.
            baseAnimationAlias = animationAlias + "_Base";
            EnsureAnimationClip(baseAnimationAlias, Model);

            if (ani[baseAnimationAlias] != null)
            {
                baseBoneAni = ani[baseAnimationAlias];
                baseBoneAni.speed = speed;
                baseBoneAni.layer = baseAniLayer;
                baseBoneAni.weight = 1f;
                baseBoneAni.normalizedTime = 0f;
                baseBoneAni.enabled = true;
            }

            AnimationListener listener = Model.GetComponent<AnimationListener>();
            listener.RegisterAnimationTriggerDelegate(AnimationTriggerCallback, true);

            this.triggerDelegate = triggerDelegate;

            // Must come after baseAnimationAlias is set, because the offset uses the first frame
            // of that clip.
            ApplyBaseBoneOffset();
            // 马上执行Animation里的一帧, 防止出现第一干
            ani.Sample();
        }

        // 播放背景Animation.
        public void PlayBackBoneAnimation(String animationName) 
        {
            // Plays the clip on ModelOffset, and returns quietly if there is no offset node, no
            // Animation or no such clip. If a different clip is still recorded, its last-frame
            // displacement is first moved into ModelRoot, so the new clip starts where the old one
            // ended.
            if (ModelOffset == null)
            {
                return;
            }
            Animation ani = ModelOffset.animation;
            if (ani == null)
            {
                return;
            }
            EnsureAnimationClip(animationName, ModelOffset);
            if (ani.GetClip(animationName) == null)
            {
                return;
            }
            if (backBoneAniName != null && animationName != backBoneAniName)
            {
                ApplyBackBoneOffset();
                ani.Stop();
            }
            ani.Play(animationName);
            backBoneAniName = animationName;

            AnimationListener listener = ModelOffset.GetComponent<AnimationListener>();
            if (listener == null)
            {
                listener = ModelOffset.AddComponent<AnimationListener>();
            }
            // The last-frame event of this clip moves the offset into the root and clears
            // backBoneAniName.
            listener.RegisterAnimationTriggerDelegate(BackBoneAnimationTriggerCallback, true);
        }

        public bool IsPlaying(String animationName)
        {
            return Model.animation.IsPlaying(animationName);
        }

        public void Stop()
        {
            Model.animation.Stop();
        }

        /// <summary>
        /// In the "Combat_Idle_1" idle, the transition clip plays first when the model has one, and
        /// its first event starts the idle.
        /// </summary>
        public void ResetAnimation() 
        {
            // 魔法战士，狂暴状态重置动作
            if (idleAniAlias.Equals("Combat_Idle_1"))
            {
                if (GetAnimationNameByAlias("Combat_Idle_Transition") == null)
                {
                    PlayAnimation(idleAniAlias);
                }
                else
                {
                    PlayAnimation("Combat_Idle_Transition", (a, b) =>
                    {
                        PlayAnimation(idleAniAlias);
                    }, 1f);
                }
            }
            else
            {
                PlayAnimation(idleAniAlias);
            }
        }

        // 隐藏模型
        public void HideModel()
        {
            // Deactivating the root hides the offset node, the model and anything mounted inside
            // it.
            ModelRoot.SetActive(false);
        }

        public void setHpBarDisplay(bool isVisible)
        {
            player.FireHpBarDisplay(UID, isVisible);
        }

        public void AddHp(int value)
        {
            AddHp(value, null);
        }

        // 恢复生命
        public void AddHp(int value, String sourceUID)
        {
            // Capped at MaxHp. For example, Hp 90, MaxHp 100 and value 30 give Hp 100, yet the
            // event still reports 30.
            Hp = Math.Min(MaxHp, Hp + value);
            player.FireActorHPChangedEvent(UID, sourceUID, value, true, null);
            Debug.Log("Scenario", String.Format("({0}/{1})恢复血量:{2}, 当前血量:{3}", Name, UID, value, Hp));
        }

        public void SubHp(int value, String sourceUID = null)
        {
            SubHp(value, sourceUID, null);
        }

        // 扣除生命
        public void SubHp(int value, String sourceUID, String damageReason)
        {
            // Floored at 0. For example, Hp 20 and value 50 give Hp 0, and the event reports -50.
            Hp = Math.Max(0, Hp - value);
            player.FireActorHPChangedEvent(UID, sourceUID, -value, false, damageReason);
            Debug.Log("Scenario", String.Format("({0}/{1})扣除血量:{2}, 当前血量:{3}", Name, UID, value, Hp));

            if (IsDead)
            {
                Debug.Log("Scenario", String.Format("({0}/{1})死亡", Name, UID));
            }
        }

        // 更新怒气，一次性加载完战报后调用，用于刷新面板
        public void UpdateRage(int rageValue, bool forceUpdate=false)
        {
            // The event fires only when the value changes, unless forceUpdate is set.
            if (forceUpdate || Rage != rageValue)
            {
                Rage = rageValue;
                player.FireActorUpdateRageEvent(UID);
            }
        }

        public void UpdateMaxHp(int hpValue)
        {
            MaxHp = hpValue;
            // An Hp of 0 is refilled to the new maximum; for example, Hp 0 with hpValue 500 gives
            // Hp 500.
            Hp = ((Hp == 0) ? MaxHp : Hp);
        }

        public void UpdateHp(int hpValue)
        {
            // Sets Hp without clamping and without firing an event.
            Hp = hpValue;
        }

        // 怒气变化，战报播放过程中调用，用于更新怒气动画
        public void RageChanged(int rageValue)
        {
            // Only notifies the player; Rage itself changes through UpdateRage.
            player.FireActorRageChangedEvent(UID, rageValue);
        }

        /// <summary>
        /// Faces away from dstPos on the horizontal plane. Equal positions return early because a
        /// zero vector has no direction to look along.
        /// </summary>
        public void BackTo(Vector3 dstPos)
        {
            Vector3 dir = Position - dstPos;
            if (dir == Vector3.zero)
            {
                return;
            }

            Vector3 flatDir = new Vector3(dir.x, 0, dir.z);
            Rotation = Quaternion.LookRotation(flatDir);
        }

        public void LookAt(Vector3 dstPos)
        {
            Vector3 dir = dstPos - Position;
            if (dir == Vector3.zero)
            {
                return;
            }

            Vector3 flatDir = new Vector3(dir.x, 0, dir.z);
            Rotation = Quaternion.LookRotation(flatDir);
        }

        // 挂载Effect
        public void AttachFranticEffect()
        {
            // If the effect is already visible, nothing happens. The first call loads the effect
            // through the provider and mounts it in the callback; later calls only reactivate it.
            if (franticEffect != null && franticEffect.activeSelf)
            {
                return;
            }

            if (franticEffect == null)
            {
                CombatResourceProvider.Instance.LoadEffect("Effect_Frantic", null, (effect) =>
                    {
                        franticEffect = effect;
                        AttachEffect(franticEffect);
                    }
                , false);
            }
            else
            {
                franticEffect.SetActive(true);
            }
        }

        // 更新BUFF状态
        public void UpdateStatusInfo(String statusName, int duration)
        {
            // Unknown names are ignored and fire no event.
            if (StatusInfos.ContainsKey(statusName))
            {
                StatusInfo statusInfo = StatusInfos[statusName];
                statusInfo.duration = duration;
                StatusInfos[statusName] = statusInfo;
                player.FireActorUpdateStatusInfoEvent(UID, statusName, duration);
            }
        }

        // BUFF状态
        public void ApplyStatus(String statusName, int duration)
        {
            StatusInfo statusInfo = new StatusInfo();
            statusInfo.statusName = statusName;
            statusInfo.duration = duration;
            // Dictionary.Add throws ArgumentException if the same status is applied twice without
            // a ClearStatus in between.
            StatusInfos.Add(statusName, statusInfo);
            player.FireActorApplyStatusEvent(UID, statusName);
        }

        public void ClearStatus(String statusName)
        {
            // Remove tolerates a missing name, and the clear event fires either way.
            StatusInfos.Remove(statusName);
            player.FireActorClearStatusEvent(UID, statusName);
        }

        // 隐藏狂暴特效
        public void HideFranticEffect()
        {
            // Requires that AttachFranticEffect has already delivered the effect.
            franticEffect.SetActive(false);
        }

        // 挂载Effect
        public void AttachEffect(GameObject effect, float speed = 1f)
        {
            // During a dodge, the effect mounts on the hidden copy, so it appears where the actor
            // stood when the dodge began.
            Transform transformOfSrc = IsDodging ? SrcDodgeTransform : Model.transform;

            RealMountInfo mountInfo = CommonUtils.GetEffectMountInfo(effect, transformOfSrc);

            effect.transform.parent = mountInfo.parent;
            effect.transform.localPosition = mountInfo.localPosition;
            effect.transform.localScale = mountInfo.localScale;
            effect.transform.localEulerAngles = mountInfo.localEulerAngles;

            // 无论Effect\Battlefield存储在哪里，Awake前SetActive(true)
            effect.SetActive(true);
            
            // 如果成功挂点, 将特效挂到对象树中Model的相同级别
            if (IsDodging || mountInfo.attachToScene)
            {
                // Unity keeps world position when the parent is set, so the effect stays where it
                // was mounted but stops following the actor.
                effect.transform.parent = ModelRoot.transform.parent;
            }

            // 注意: 有的特效是没有Aniamtion, GameObject上也没有Animation组件
            Animation ani = effect.GetComponent<Animation>();
            if (ani == null)
            {
                return;
            }
            ani.Play();
            // 马上执行Animation里的一帧, 防止出现第一干
            ani.Sample();

            // Speed is applied to every state after Play.
            foreach(AnimationState aniState in ani)
            {
                aniState.speed = speed;
            }
        }

        // 缓存AnimationClip
        public void DidAnimationClipLoaded(AnimationClip clip)
        {
            // Clips are keyed by the alias derived from their name. Back-bone clips keep their
            // full name, which is what PlayBackBoneAnimation passes to EnsureAnimationClip. If a
            // key is already present, the first clip loaded for it is kept.
            String clipName = clip.name;
            String key = CommonUtils.GetAnimationAlias(clipName);
            if (CommonUtils.IsBackBoneAnimation(clipName))
            {
                key = clipName;
            }
            if (aniClips.ContainsKey(key))
            {
                return;
            }
            aniClips.Add(key, clip);
        }

		public void ResetRotation()
		{
            // Attackers face +x and everyone else faces -x, so the two sides face each other.
            if (CampType == CampType.Attacker)
            {
                LookAt(Position + new Vector3(1f, 0f, 0f));
            }
            else
            {
                LookAt(Position + new Vector3(-1f, 0f, 0f));
            }
		}

        // Animation的动画回调
        private void AnimationTriggerCallback(AnimationEventBase e)
        {
            if (triggerDelegate != null)
            {
                triggerDelegate(UID, e);
            }
        }

        private void BackBoneAnimationTriggerCallback(AnimationEventBase e)
        {
            // Clearing the name after the offset is moved stops a later PlayBackBoneAnimation from
            // applying the same displacement again.
            if (AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                ApplyBackBoneOffset();
                backBoneAniName = null;
            }
        }

        // 挂载模型
        private void AddModelToBattlefield(GameObject actorModel)
        {
            // 创建Offset节点
            GameObject ModelRoot = new GameObject(actorModel.name);
            // Builds the chain root -> "Offset" -> model, with the root under the battlefield. The
            // model's former local position moves to the root and the model is zeroed, so the
            // back-bone clip and placement each write to their own node.
            GameObject ModelOffset = new GameObject(offsetStr);
            ModelOffset.transform.parent = ModelRoot.transform;
            ModelOffset.tag = "ModelOffset";
            ModelRoot.transform.parent = player.Battlefield.transform;

            // 将模型挂载在Offset节点上
            Vector3 pos = actorModel.transform.localPosition;
            actorModel.transform.parent = ModelOffset.transform;
            ModelRoot.transform.localPosition = pos;
            actorModel.transform.localPosition = Vector3.zero;
            actorModel.transform.localEulerAngles = Vector3.zero;
            actorModel.name = actorModel.name;

            // 获取特殊节点
            baseBone = actorModel.transform.Find(baseBoneName);
            if (baseBone == null)
            {
                GameObject baseBoneObject = new GameObject(baseBoneName);
                baseBoneObject.transform.parent = actorModel.transform;
                baseBoneObject.transform.localPosition = Vector3.zero;
                baseBoneObject.transform.localEulerAngles = Vector3.zero;
                baseBone = baseBoneObject.transform;
            }

            this.ModelRoot = ModelRoot;
            this.ModelOffset = ModelOffset;
            this.Model = actorModel;
        }

        // 载入动画
        private void EnsureAnimationClip(String aniAlias, GameObject owner)
        {
            // Adds an Animation if the owner has none. It then registers the cached clip under
            // aniAlias unless that alias is already registered. An uncached alias is left missing,
            // so the caller finds no state for it.
            if (owner.animation == null)
            {
                owner.AddComponent<Animation>();
            }

            var clip = owner.animation.GetClip(aniAlias);
            if (clip != null)
            {
                return;
            }

            if (!aniClips.ContainsKey(aniAlias))
            {
                return;
            }

            owner.animation.AddClip(aniClips[aniAlias], aniAlias);
        }

        private void ApplyBaseBoneOffset()
        {
            // Moves the gap between the base bone's current position and its position in the
            // clip's first frame into ModelRoot, then snaps the bone to that first frame. The
            // model therefore stays in place while the new clip starts clean. Gaps under 1e-6 are
            // skipped.
            String aniName = GetAnimationNameByAlias(baseAnimationAlias);
            Vector3 pos;
            if (aniName != null)
            {
                pos = CombatUtility.Instance.GetBaseBonePosInFirstFrame(Model, aniName);
            }
            else
            {
                pos = Vector3.zero;
            }

            Vector3 localPos = baseBone.localPosition;
            Vector3 offsetPosInLocal = localPos - pos;
            if (offsetPosInLocal.magnitude < 10e-7)
            {
                return;
            }

            // The local offset is scaled by the model's scale and rotated by the root's rotation.
            // For example, bone (0,0,2), first frame at zero, scale 1 and no rotation move the
            // root +2 on z.
            Vector3 offsetPosInWorld = ModelRoot.transform.rotation * Vector3.Scale(Model.transform.localScale, offsetPosInLocal);
            ModelRoot.transform.localPosition += offsetPosInWorld;
            baseBone.localPosition = pos;
        }

        private void ApplyBackBoneOffset()
        {
            if (backBoneAniName == null)
            {
                return;
            }

            // The clip's final position, rotated into the root's frame, is added to ModelRoot. The
            // offset node is then zeroed so the displacement is not counted twice.
            Vector3 pos = CombatUtility.Instance.GetBackBonePosInLastFrame(ModelOffset, backBoneAniName);
            ModelRoot.transform.localPosition += ModelRoot.transform.rotation * pos;
            ModelOffset.transform.localPosition = Vector3.zero;
        }

        private void changeShader(String shaderName)
        {
            Shader shader = CombatResourceProvider.Instance.GetShader(shaderName);

            // An unknown shader name leaves the materials unchanged.
            if (shader == null)
            {
                return;
            }

            SkinnedMeshRenderer[] smrs = Model.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer smr in smrs)
            {
                // Renderer.material gives each renderer its own material instance, so only this
                // actor's materials change.
                smr.material.shader = shader;
            }
        }
    }
}
