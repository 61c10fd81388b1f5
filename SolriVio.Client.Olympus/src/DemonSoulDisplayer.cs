/*
 * Displays the current character's demon soul nodes as animated effects around a plane. Init
 * subscribes to the character's node, overflow and harvest events and fills the effect name table,
 * so it must run before PrepareForDisplay, which starts loading node, grow and overflow effects
 * for Blue and Purple plus one shared plane. Each finished load retries the display, which
 * instantiates a plane, one node per configured slot, and hidden grow and overflow effects at the
 * same slots. Character events then replay grow or overflow effects and rescale nodes. A harvest
 * destroys the instances, Dispose unsubscribes and destroys them, and OnDestroy releases the
 * loaded resources.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Vector3 = UnityEngine.Vector3;

using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class DemonSoulDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Loaded effects keyed by soul type, then effect type. A type's inner map is added before
        /// its loads finish, which is what makes loadDemonSoulEffects skip a type it has already
        /// started.
        /// </summary>
        private Dictionary<DemonSoulType, Dictionary<DemonSoulEffectType, EffectResource>> effectResources;
        /// <summary>
        /// Plane effect shared by both soul types; only the first loadDemonSoulEffects call loads
        /// it.
        /// </summary>
        private EffectResource planeResource;

        private GameObject demonSoulRoot;
        private GameObject planeRoot;
        /// <summary>
        /// Node instances in slot order: element i shows character node i and sits under position i
        /// + 1; the grow and overflow lists below follow the same indexing.
        /// </summary>
        private List<GameObject> demonSoulNodes;
        private GameObject demonSoulPlane;
        private GameObject goEffectUI;

        private List<GameObject> demonSoulGrows;

        private List<GameObject> demonSoulOverflows;

        /// <summary>
        /// Particle systems of each grow instance, parallel to demonSoulGrows, restarted when that
        /// node changes.
        /// </summary>
        private List<ParticleSystem[]> demonSoulGrowParticleSystems;

        private List<ParticleSystem[]> demonSoulOverflowParticleSystems;

        /// <summary>
        /// Effect resource names per soul type and effect type, filled by
        /// readAllDemonSoulResourceName during Init.
        /// </summary>
        private Dictionary<DemonSoulType, Dictionary<DemonSoulEffectType, string>> demonSoulResourceName;

        /// <summary>
        /// Harvest animation object created once by displayDemonSoulEffects and kept across
        /// rebuilds; DemonSoulHarvested uses it and needs that display to have run first.
        /// </summary>
        private GameObject goUpground;

        // UI 高亮用
        private List<GameObject> highlightedObjects;

        /// <summary>
        /// Reads the PlaneRoot and EffectUI children through GameObjectRef; this object itself is
        /// the root for all instances.
        /// </summary>
        private void Awake()
        {
            var goRef   = this.GetComponent<GameObjectRef>();

            this.demonSoulRoot  = this.gameObject;
            this.planeRoot      = goRef["PlaneRoot"];
            this.goEffectUI     = goRef["EffectUI"];

            this.demonSoulNodes                 = new List<GameObject>();
            this.demonSoulGrows                 = new List<GameObject>();
            this.demonSoulOverflows             = new List<GameObject>();
            this.demonSoulGrowParticleSystems   = new List<ParticleSystem[]>();
            this.demonSoulOverflowParticleSystems = new List<ParticleSystem[]>();
            this.demonSoulResourceName          = new Dictionary<DemonSoulType,Dictionary<DemonSoulEffectType,string>>();
            this.effectResources                = new Dictionary<DemonSoulType,Dictionary<DemonSoulEffectType,EffectResource>>();
            this.highlightedObjects             = new List<GameObject>();
        }

        /// <summary>
        /// Only here are loaded resources released and highlights cancelled; Dispose leaves them
        /// loaded.
        /// </summary>
        private void OnDestroy()
        {
            this.releaseDemonSoulEffects();
        }

        /// <summary>
        /// Subscribes on the character current at this call, so Dispose must run while the same
        /// character is current to remove these handlers.
        /// </summary>
        public void Init()
        {
            var cc = GameWorld.Instance.CurrentCharacter;
            cc.OnDemonSoulNodeChanged += this.handleOnDemonSoulNodeChanged;
            cc.OnDemonSoulHarvested += this.handleOnDemonSoulHarvested;
            cc.OnDemonSoulNodeOverflowed += this.handleOnDemonSoulNodeOverflowed;

            this.readAllDemonSoulResourceName();
        }

        /// <summary>
        /// Instances are destroyed but loaded resources stay, so a later PrepareForDisplay can
        /// rebuild without loading again.
        /// </summary>
        public void Dispose()
        {
            var cc = GameWorld.Instance.CurrentCharacter;
            cc.OnDemonSoulNodeChanged -= this.handleOnDemonSoulNodeChanged;
            cc.OnDemonSoulHarvested -= this.handleOnDemonSoulHarvested;
            cc.OnDemonSoulNodeOverflowed -= this.handleOnDemonSoulNodeOverflowed;

            this.destroyDemonSoulEffects();
        }

        public void Refresh()
        {
            if (this.demonSoulRoot != null)
            {
                this.demonSoulRoot.SetActive(true);
            }
        }


        public void Hide()
        {
            if (this.demonSoulRoot != null)
            {
                this.demonSoulRoot.SetActive(false);
            }
        }

        /// <summary>
        /// If node resources look missing, loads start and each completion later retries the
        /// display; otherwise the display is tried right away. A soul type that already has an
        /// entry is not loaded again.
        /// </summary>
        public void PrepareForDisplay()
        {
            if (!this.effectResources.ContainsKey(DemonSoulType.Blue) ||
                !this.effectResources[DemonSoulType.Blue].ContainsKey(DemonSoulEffectType.Node) ||
                this.effectResources[DemonSoulType.Blue][DemonSoulEffectType.Node] == null ||

                !this.effectResources.ContainsKey(DemonSoulType.Blue) ||
                !this.effectResources[DemonSoulType.Purple].ContainsKey(DemonSoulEffectType.Node) ||
                this.effectResources[DemonSoulType.Purple][DemonSoulEffectType.Node] == null)
            {
                this.loadDemonSoulEffects(DemonSoulType.Blue);
                this.loadDemonSoulEffects(DemonSoulType.Purple);
            }
            else
            {
                this.tryDisplayDemonSoulEffects();
            }
        }

        /// <summary>
        /// Raised by updateDemonSoulNode with the node instance, its slot index and the node data.
        /// </summary>
        public event Action<GameObject, int, DemonSoulNode> OnDemonSoulNodeChanged;

        /// <summary>
        /// Raised when the harvest animation started by DemonSoulHarvested reaches its trigger.
        /// </summary>
        public event Action OnHarvestAnimEnd;

        /// <summary>
        /// Raised after a last-frame animation event on any effect instance registered with
        /// handleEffectAnimEnded.
        /// </summary>
        public event Action OnDemonSoulEffectEnd;

        /// <summary>
        /// Needs both soul types already added by loadDemonSoulEffects, because a missing key makes
        /// these lookups throw KeyNotFoundException. Returns true only when all six effects and the
        /// plane have their Resource.
        /// </summary>
        public bool IsDemonSoulResourceLoaded()
        {
            return this.effectResources[DemonSoulType.Blue][DemonSoulEffectType.Node].Resource != null &&
                   this.effectResources[DemonSoulType.Blue][DemonSoulEffectType.Grow].Resource != null &&
                   this.effectResources[DemonSoulType.Blue][DemonSoulEffectType.Overflow].Resource != null &&

                   this.effectResources[DemonSoulType.Purple][DemonSoulEffectType.Node].Resource != null &&
                   this.effectResources[DemonSoulType.Purple][DemonSoulEffectType.Grow].Resource != null &&
                   this.effectResources[DemonSoulType.Purple][DemonSoulEffectType.Overflow].Resource != null &&
                   this.planeResource.Resource != null;
        }

        // ! event callback for animation
        public void DemonSoulHarvested()
        {
            // Shows the harvest object, attaches one AnimationListener if it has none, and
            // registers handleOnHarvestAniEnd before playing, so the end callback is wired before
            // the animation can fire it.
            this.goUpground.SetActive(true);

            var aniListener = this.goUpground.GetComponent<AnimationListener>();
            if (aniListener == null)
            {
                aniListener = this.goUpground.AddComponent<AnimationListener>();
            }
            aniListener.RegisterAnimationTriggerDelegate(this.handleOnHarvestAniEnd, false);

            this.goUpground.GetComponent<Animation>().Play();
        }

        /// <summary>
        /// Hides the harvest object again before telling listeners the animation ended.
        /// </summary>
        private void handleOnHarvestAniEnd(AnimationEventBase e)
        {
            goUpground.SetActive(false);

            if (this.OnHarvestAnimEnd != null)
            {
                this.OnHarvestAnimEnd();
            }
        }

        /// <summary>
        /// Reads names from demonSoulResourceName, so Init must have run first or the lookups
        /// throw.
        /// </summary>
        private void loadDemonSoulEffects(DemonSoulType demonSoulType)
        {
            if (this.effectResources.ContainsKey(demonSoulType))
            {
                return;
            }

            // Added before the loads so that a second call for this type returns at the guard
            // above.
            this.effectResources.Add(demonSoulType, new Dictionary<DemonSoulEffectType, EffectResource>());

            // ! 加载平面资源
            if (this.planeResource == null)
            {
                this.planeResource = this.loadDemonSoulEffect("Effect_UI_008_01");
            }


            // Loads the node, grow and overflow effects for this type; each one retries the
            // display when it completes.
            string name = this.demonSoulResourceName[demonSoulType][DemonSoulEffectType.Node];
            EffectResource node = this.loadDemonSoulEffect(name);
            this.effectResources[demonSoulType].Add(DemonSoulEffectType.Node, node);

            name = this.demonSoulResourceName[demonSoulType][DemonSoulEffectType.Grow];
            EffectResource grow = this.loadDemonSoulEffect(name);
            this.effectResources[demonSoulType].Add(DemonSoulEffectType.Grow, grow);

            name = this.demonSoulResourceName[demonSoulType][DemonSoulEffectType.Overflow];
            EffectResource overflow = this.loadDemonSoulEffect(name);
            this.effectResources[demonSoulType].Add(DemonSoulEffectType.Overflow, overflow);


        }

        /// <summary>
        /// Returns the resource at once; the loaded object only exists after OnComplete fires.
        /// </summary>
        private EffectResource loadDemonSoulEffect(string effectName)
        {
            var er = new EffectResource(effectName);
            er.OnComplete += () =>
            {
                var e = er.Resource;
                // The loaded object is parented under EffectUI with an identity transform and kept
                // as the template that displayDemonSoulEffects copies.
                e.transform.parent = this.goEffectUI.transform;
                CommonUtils.SetTransformToIdentity(e.transform);

                // UI高亮
                Utils.HighlightWithAdditionalCamera(e);
                this.highlightedObjects.Add(e);

                // Every completed load retries the display, and only the one that finds all seven
                // resources present gets past the check.
                this.tryDisplayDemonSoulEffects();
            };

            return er;
        }

        /// <summary>
        /// Bails out while the component is disabled, while the character has no node data, or
        /// while any resource is still loading.
        /// </summary>
        private void tryDisplayDemonSoulEffects()
        {
            var character = GameWorld.Instance.CurrentCharacter;

            if (!this.enabled)
            {
                return;
            }

            if (character.DemonSoulNodes == null ||
                character.DemonSoulNodes.Length == 0)
            {
                return;
            }

            // PlaneRoot, Node
            if (!this.IsDemonSoulResourceLoaded())
            {
                return;
            }

            this.displayDemonSoulEffects();
        }

        private void displayDemonSoulEffects()
        {
            // Root position: with a SmoothFollow among the parent's children, town stages use its
            // constrained target position and other stages use the player's character position;
            // without one the root goes to the world origin.
            var smooth = this.transform.parent.GetComponentInChildren<SmoothFollow>();
            if (smooth != null)
            {
                if (GameStageManager.Instance.CurrentTag == StageTag.CityTown)
                {
                    var charConstrainedPos = smooth.ConstrainedTargetPos;
                    this.demonSoulRoot.transform.position = charConstrainedPos;
                }
                else
                {
                    this.demonSoulRoot.transform.position =
                        CharacterManager.Instance.MyCharacter.transform.position;
                }
            }
            else
            {
                this.demonSoulRoot.transform.position = new Vector3(0, 0, 0);
            }
            this.demonSoulRoot.SetActive(true);


            // Maps each slot number to the Pos object of the root's child whose name ends in that
            // number; for example, a child named with suffix 3 supplies key 3.
            var posDict = new Dictionary<int, GameObject>();
            foreach (Transform t in this.demonSoulRoot.transform)
            {
                // Children whose names carry no number (a negative result) or a number above
                // NodeNum are not slots.
                var suffixNumbers = SolriVio.Base.Utils.GetSuffixNumbers(t.gameObject.name);
                if (suffixNumbers < 0)
                {
                    continue;
                }

                if (suffixNumbers > DemonSoulCore.Instance.SynthesizeConfig.NodeNum)
                {
                    continue;
                }

                var posRef = t.GetComponent<GameObjectRef>();
                var go = posRef["Pos"];
                // A repeated suffix makes Dictionary.Add throw.
                posDict.Add(suffixNumbers, go);
            }
            OlympusDebug.Assert(posDict.Count == DemonSoulCore.Instance.SynthesizeConfig.NodeNum);

            var character = GameWorld.Instance.CurrentCharacter;

            // ! display plane
            var planes = this.planeResource.Resource;
            // Copies the loaded plane; the copy needs the template's local transform set again
            // because it is placed under a different parent.
            var plane = UnityEngine.Object.Instantiate(planes) as GameObject;
            plane.name = planes.name;
            plane.transform.parent = this.planeRoot.transform;
            plane.transform.localPosition = planes.transform.localPosition;
            plane.transform.localRotation = planes.transform.localRotation;
            plane.transform.localScale = planes.transform.localScale;
            // 播放下动画
            OlympusDebug.Assert(plane.animation != null);
            // playAutomatically is set before activation so the animation starts when the object
            // becomes active.
            plane.animation.playAutomatically = true;
            plane.SetActive(true);

            this.demonSoulPlane = plane;

            var config = DemonSoulCore.Instance.SynthesizeConfig;

            // One node per configured slot, using the effect set of character node i's soul type,
            // so Blue and Purple nodes can mix in one display.
            for (int i = 0; i < config.NodeNum; ++i)
            {
                var nodes = this.effectResources[character.DemonSoulNodes[i].Type][DemonSoulEffectType.Node].Resource;
                var node = UnityEngine.Object.Instantiate(nodes) as GameObject;
                node.name = nodes.name;

                OlympusDebug.Assert(posDict.ContainsKey(i + 1));
                // display node
                node.transform.parent = posDict[i+1].transform;
                node.transform.localPosition = nodes.transform.localPosition;
                node.transform.localRotation = nodes.transform.localRotation;
                node.transform.localScale = nodes.transform.localScale;
                // 播放下动画
                OlympusDebug.Assert(node.animation != null);
                node.animation.playAutomatically = true;
                node.SetActive(true);

                this.demonSoulNodes.Add(node);
            }


            OlympusDebug.Assert(character.DemonSoulNodes != null &&
                                character.DemonSoulNodes.Length >= config.NodeNum);
            // Applies the current level and scale to every node just built.
            for (int i = 0; i < this.demonSoulNodes.Count; ++i)
            {
                this.updateDemonSoulNode(character.DemonSoulNodes[i], i);
            }


            // Grow effects share slots and soul types with the nodes but start hidden until a node
            // change plays them.
            for (int i = 0; i < config.NodeNum; ++i)
            {
                var growes = this.effectResources[character.DemonSoulNodes[i].Type][DemonSoulEffectType.Grow].Resource;

                var grow = UnityEngine.Object.Instantiate(growes) as GameObject;
                grow.name = growes.name;

                OlympusDebug.Assert(posDict.ContainsKey(i + 1));

                // display grow
                grow.transform.parent = posDict[i + 1].transform;
                grow.transform.localPosition = growes.transform.localPosition;
                grow.transform.localRotation = growes.transform.localRotation;
                grow.transform.localScale = growes.transform.localScale;

                var aniListener = grow.GetComponent<AnimationListener>();
                if (aniListener == null)
                {
                    aniListener = grow.AddComponent<AnimationListener>();
                }
                // The end-of-animation handler hides this instance again once its last frame
                // fires.
                aniListener.RegisterAnimationTriggerDelegate(this.handleEffectAnimEnded, false);

                this.demonSoulGrowParticleSystems.Add(grow.GetComponentsInChildren<ParticleSystem>());

                // 默认不播放动画
                OlympusDebug.Assert(grow.animation != null);
                // With playAutomatically off and WrapMode.Once, a grow plays only when a node
                // change starts it, and then only once.
                grow.animation.playAutomatically = false;
                grow.animation.wrapMode = WrapMode.Once;
                grow.SetActive(false);

                this.demonSoulGrows.Add(grow);
            }

            // ! display overflows
            for (int i = 0; i < config.NodeNum; ++i)
            {
                // Overflow effects are built like the grows and stay hidden until a node
                // overflows.
                var overfloweres = this.effectResources[character.DemonSoulNodes[i].Type][DemonSoulEffectType.Overflow].Resource;
                var overflow = UnityEngine.Object.Instantiate(overfloweres) as GameObject;
                overflow.name = overfloweres.name;

                OlympusDebug.Assert(posDict.ContainsKey(i + 1));
                overflow.transform.parent = posDict[i + 1].transform;
                overflow.transform.localPosition = overfloweres.transform.localPosition;
                overflow.transform.localRotation = overfloweres.transform.localRotation;
                overflow.transform.localScale = overfloweres.transform.localScale;

                var aniListener = overflow.GetComponent<AnimationListener>();
                if (aniListener == null)
                {
                    aniListener = overflow.AddComponent<AnimationListener>();
                }
                aniListener.RegisterAnimationTriggerDelegate(this.handleEffectAnimEnded, false);

                this.demonSoulOverflowParticleSystems.Add(overflow.GetComponentsInChildren<ParticleSystem>());

                // 默认不播放动画
                OlympusDebug.Assert(overflow.animation!= null);
                overflow.animation.playAutomatically = false;
                overflow.animation.wrapMode = WrapMode.Once;
                overflow.SetActive(false);

                this.demonSoulOverflows.Add(overflow);
            }

            // ! display harvest
            var panelGUI = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as
                SynthesizeDemonSoulPanelGUIBehaviour;

            // The harvest template comes from the SynthesizeDemonSoul panel's Upground reference.
            var goRef    = panelGUI.gameObject.GetComponent<GameObjectRef>();

            // Created only on the first display; later displays reuse it.
            if (this.goUpground == null)
            {
                this.goUpground = UnityEngine.Object.Instantiate(goRef["Upground"]) as GameObject;
                this.goUpground.transform.parent = this.demonSoulRoot.transform;

                Utils.HighlightWithAdditionalCamera(this.goUpground);
            }
            // Reset to the root's origin and hidden on every display; DemonSoulHarvested shows it.
            this.goUpground.transform.localPosition = Vector3.zero;
            this.goUpground.SetActive(false);
        }

        /// <summary>
        /// Returns early if the nodes have not been built yet, for example when a character event
        /// arrives before display.
        /// </summary>
        private void updateDemonSoulNode(DemonSoulNode node, int nodeIndex)
        {
            if (this.demonSoulNodes.Count <= 0)
            {
                return;
            }
            OlympusDebug.Assert(node != null &&
                                nodeIndex < this.demonSoulNodes.Count && this.demonSoulNodes[nodeIndex] != null);
            // Children holding a DemonSoulNodeEffect receive the node level; all other children
            // are switched on.
            foreach (Transform t in this.demonSoulNodes[nodeIndex].transform)
            {
                var nodeEffect = t.GetComponent<DemonSoulNodeEffect>();
                if (nodeEffect != null)
                {
                    nodeEffect.CurrentValue = node.Lv;
                }
                else
                {
                    t.gameObject.SetActive(true);
                }
            }

            var synthesizeConfig = DemonSoulCore.Instance.SynthesizeConfig;
            // Scale grows linearly from MinNodeScale at MinDemonSoul to 1 at MaxDemonSoul, with no
            // clamping: MinNodeScale 0.5, MinDemonSoul 0, MaxDemonSoul 100 and Lv 50 give 0.5 +
            // 0.5 * 0.5 = 0.75.
            var scale = synthesizeConfig.MinNodeScale +
                        ((float)(node.Lv - synthesizeConfig.MinDemonSoul) /
                        (synthesizeConfig.MaxDemonSoul - synthesizeConfig.MinDemonSoul)) *
                        (1 - synthesizeConfig.MinNodeScale);

            // Scaling the parent slot object also scales the grow and overflow effects placed
            // under the same slot.
            this.demonSoulNodes[nodeIndex].transform.parent.localScale = new Vector3(scale, scale, scale);

            if (this.OnDemonSoulNodeChanged != null)
            {
                this.OnDemonSoulNodeChanged(this.demonSoulNodes[nodeIndex], nodeIndex, node);
            }
        }

        /// <summary>
        /// Highlights are cancelled before the resources that own those objects are released.
        /// </summary>
        private void releaseDemonSoulEffects()
        {
            foreach (var o in this.highlightedObjects)
            {
                Utils.CancelHighlight(o);
            }
            this.highlightedObjects.Clear();

            // Releases every loaded effect of every soul type.
            foreach (var kv in this.effectResources)
            {
                foreach (var ev in kv.Value)
                {
                    this.releaseDemonSoulEffect(ev.Value);
                }
            }

            this.releaseDemonSoulEffect(this.planeResource);
        }

        /// <summary>
        /// Skips null entries, so slots that never loaded are ignored.
        /// </summary>
        private void releaseDemonSoulEffect(EffectResource effectResource)
        {
            if (effectResource == null)
            {
                return;
            }

            effectResource.Release();
            effectResource = null;
        }

        /// <summary>
        /// Destroys displayed instances and clears their lists, including the parallel particle
        /// lists; loaded templates and the harvest object stay.
        /// </summary>
        private void destroyDemonSoulEffects()
        {
            foreach (var go in this.demonSoulNodes)
            {
                UnityEngine.Object.Destroy(go);
            }
            this.demonSoulNodes.Clear();

            foreach (var go in this.demonSoulGrows)
            {
                UnityEngine.Object.Destroy(go);
            }
            this.demonSoulGrows.Clear();
            this.demonSoulGrowParticleSystems.Clear();

            foreach (var go in this.demonSoulOverflows)
            {
                UnityEngine.Object.Destroy(go);
            }
            this.demonSoulOverflows.Clear();
            this.demonSoulOverflowParticleSystems.Clear();

            if (this.demonSoulPlane != null)
            {
                UnityEngine.Object.Destroy(this.demonSoulPlane);
            }
        }

        /// <summary>
        /// Replays the grow effect for the changed node when instances exist, then updates the node
        /// whether or not they do.
        /// </summary>
        private void handleOnDemonSoulNodeChanged(DemonSoulNode node, int nodeIndex)
        {
            if (this.demonSoulGrows.Count > 0)
            {
                OlympusDebug.Assert(nodeIndex < this.demonSoulGrows.Count);
                var go = this.demonSoulGrows[nodeIndex];
                go.SetActive(true);
                // Stopping before Play restarts the animation from its start when the previous
                // playback has not finished.
                go.animation.Stop();
                go.animation.Play();
            
                if (this.demonSoulGrowParticleSystems[nodeIndex] != null)
                {
                    // Stop, Clear and Play restart each particle system from empty, so leftover
                    // particles are not reused.
                    foreach (var ps in this.demonSoulGrowParticleSystems[nodeIndex])
                    {
                        ps.Stop();
                        ps.Clear();
                        ps.Play();
                    }
                }
            }

            this.updateDemonSoulNode(node, nodeIndex);
        }

        /// <summary>
        /// Same restart as a node change, but for the overflow effect, and the node itself is not
        /// updated.
        /// </summary>
        private void handleOnDemonSoulNodeOverflowed(DemonSoulNode node, int nodeIndex)
        {
            if (this.demonSoulOverflows.Count > 0)
            {
                OlympusDebug.Assert(nodeIndex < this.demonSoulOverflows.Count);
                var go = this.demonSoulOverflows[nodeIndex];
                go.SetActive(true);
                go.animation.Stop();
                go.animation.Play();

                if (this.demonSoulOverflowParticleSystems[nodeIndex] != null)
                {
                    foreach (var ps in this.demonSoulOverflowParticleSystems[nodeIndex])
                    {
                        ps.Stop();
                        ps.Clear();
                        ps.Play();
                    }
                }
            }
        }

        /// <summary>
        /// A harvest tears down all displayed instances; the loaded resources remain for the next
        /// display.
        /// </summary>
        private void handleOnDemonSoulHarvested(int total, int itemId)
        {
            this.destroyDemonSoulEffects();
        }

        // ! event callback for animation
        private void handleEffectAnimEnded(AnimationEventBase e)
        {
            // Only last-frame events get through; any other trigger returns here.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }

            // Hides the grow or overflow instance that finished, returning it to its default
            // hidden state.
            if (this.demonSoulGrows.Contains(e.gameObject))
            {
                e.gameObject.SetActive(false);
            }
            else if (this.demonSoulOverflows.Contains(e.gameObject))
            {
                e.gameObject.SetActive(false);
            }
            
            // Raised for every last-frame event that reaches this handler.
            if (this.OnDemonSoulEffectEnd != null)
            {
                this.OnDemonSoulEffectEnd();
            }
        }

        /// <summary>
        /// Fills the name table once per soul type; the ContainsKey checks make repeated Init calls
        /// skip types already filled.
        /// </summary>
        private void readAllDemonSoulResourceName()
        {
            // Gray
            if (!this.demonSoulResourceName.ContainsKey(DemonSoulType.Blue))
            {
                this.demonSoulResourceName.Add(DemonSoulType.Blue, new Dictionary<DemonSoulEffectType, string>());
                this.demonSoulResourceName[DemonSoulType.Blue].Add(DemonSoulEffectType.Node, "Effect_UI_007_01");
                this.demonSoulResourceName[DemonSoulType.Blue].Add(DemonSoulEffectType.Grow, "Effect_UI_007_04");
                this.demonSoulResourceName[DemonSoulType.Blue].Add(DemonSoulEffectType.Overflow, "Effect_UI_007_05");
            }

            // Purple uses its own set of node, grow and overflow resource names.
            if (!this.demonSoulResourceName.ContainsKey(DemonSoulType.Purple))
            {
                this.demonSoulResourceName.Add(DemonSoulType.Purple, new Dictionary<DemonSoulEffectType, string>());
                this.demonSoulResourceName[DemonSoulType.Purple].Add(DemonSoulEffectType.Node, "Effect_UI_007_01_01");
                this.demonSoulResourceName[DemonSoulType.Purple].Add(DemonSoulEffectType.Grow, "Effect_UI_007_04_01");
                this.demonSoulResourceName[DemonSoulType.Purple].Add(DemonSoulEffectType.Overflow, "Effect_UI_007_05_01");
            }
        }
    }
}
