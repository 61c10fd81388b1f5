// Stand-in for the Unity engine (plain replacement written from the callers' use): animation, audio,
// particles, cameras, renderers and colliders. They keep their state and draw or sound nothing; animations
// and particle systems run their time with the frame loop so that scripts waiting for them to end go on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Built-in components whose state moves on with each frame.</summary>
    internal interface ITicking
    {
        /// <summary>
        /// Keeps the state of built-in components and moves it on through Tick, which the engine
        /// calls once a frame: an Animation advances its enabled states, sends the clip events
        /// passed over and starts a queued clip once none plays, while a ParticleSystem counts its
        /// played time up to duration plus lifetime. Cameras map points between world and viewport
        /// from their transform, field of view and screen aspect, and colliders derive world boxes
        /// from transform, center and size.
        /// </summary>
        void Tick(float deltaTime);
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        ClampForever = 8,
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }

        /// <summary>The clip's animation events (time, function, string argument), as the clip asset holds them.</summary>
        internal readonly List<(float time, string function, string argument)> events = new List<(float, string, string)>();

        /// <summary>Sends the events whose time lies in (from, to], and at 0 when from is 0, to the animated object.</summary>
        internal void SendEvents(GameObject target, float from, float to)
        {
            foreach (var e in events)
            {
                if ((e.time > from || (from == 0f && e.time == 0f)) && e.time <= to)
                {
                    target.SendMessage(e.function, e.argument, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public class AnimationState
    {
        private float m_Time;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public bool enabled { get; set; }
        public int layer { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? m_Time / length : 0f; }
            set { m_Time = value * length; }
        }
    }

    /// <summary>Clips by name; a playing state's time runs with the frame, and a clip that does not loop stops at
    /// its end, after which a queued clip starts.</summary>
    public class Animation : Behaviour, IEnumerable, ITicking
    {
        private readonly List<AnimationState> states = new List<AnimationState>();
        private readonly Queue<string> queued = new Queue<string>();
        private WrapMode m_WrapMode;

        public AnimationClip clip { get; internal set; }
        public bool playAutomatically { get; set; } = true;

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set
            {
                m_WrapMode = value;
                foreach (AnimationState s in states)
                {
                    s.wrapMode = value;
                }
            }
        }

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public bool isPlaying { get { return states.Exists(s => s.enabled); } }

        public IEnumerator GetEnumerator()
        {
            return states.ToArray().GetEnumerator();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                return;
            }
            if (clip.name != newName)
            {
                // Added under another name, the state holds a copy of the clip bearing that name.
                AnimationClip copy = new AnimationClip { name = newName, length = clip.length };
                copy.events.AddRange(clip.events);
                clip = copy;
            }
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = clip, name = newName, wrapMode = m_WrapMode, weight = 1f });
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state == null ? null : state.clip;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            if (this[clip.name] == null)
            {
                AddClip(clip, clip.name);
            }
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in states)
            {
                if (other != state && other.layer == state.layer)
                {
                    other.enabled = false;
                    other.time = 0f;
                }
            }
            if (!state.enabled)
            {
                state.time = 0f;
            }
            state.enabled = true;
            return true;
        }

        /// <summary>
        /// Returns the clip's own state, where Unity returns a new duplicate state for the queued
        /// play.
        /// </summary>
        public AnimationState PlayQueued(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return null;
            }
            if (isPlaying)
            {
                queued.Enqueue(animation);
            }
            else
            {
                Play(animation);
            }
            return state;
        }

        public void Stop()
        {
            queued.Clear();
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        /// <summary>
        /// Does nothing here; Unity applies the states' current pose to the object.
        /// </summary>
        public void Sample()
        {
        }

        private void OnEnable()
        {
            if (playAutomatically && clip != null)
            {
                Play();
            }
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!m_Live)
            {
                return;
            }
            foreach (AnimationState s in states)
            {
                if (!s.enabled)
                {
                    continue;
                }
                float before = s.time;
                s.time += deltaTime * s.speed;
                WrapMode mode = s.wrapMode;
                bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
                if (s.speed > 0f && s.clip != null && s.length > 0f)
                {
                    float from = before % s.length, to = mode == WrapMode.Loop ? s.time % s.length : Math.Min(s.time, s.length);
                    s.clip.SendEvents(gameObject, from, to < from ? s.length : to);
                }
                if (ended && (mode == WrapMode.Default || mode == WrapMode.Once))
                {
                    s.enabled = false;
                    s.time = 0f;
                }
                else if (ended && mode == WrapMode.ClampForever)
                {
                    s.time = s.speed >= 0f ? s.length : 0f;
                }
            }
            if (!isPlaying && queued.Count > 0)
            {
                Play(queued.Dequeue());
            }
        }

        internal void CopyStates(Animation source)
        {
            foreach (AnimationState s in source.states)
            {
                AddClip(s.clip, s.name);
                AnimationState copy = this[s.name];
                copy.enabled = s.enabled;
                copy.layer = s.layer;
                copy.speed = s.speed;
                copy.weight = s.weight;
                copy.wrapMode = s.wrapMode;
                copy.time = s.time;
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    /// <summary>Plays for its duration plus the particles' lifetime, or until stopped when it loops; it starts
    /// each time its object becomes active when it plays on awake.</summary>
    public class ParticleSystem : Component, ITicking
    {
        private float played;
        private bool paused;
        private bool wasActive;

        internal bool playOnAwake { get; set; } = true;

        public float duration { get; internal set; }
        public float startLifetime { get; internal set; }
        internal bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            paused = false;
            played = 0f;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Resets only the played time, which restarts the countdown to the end; Unity's Clear
        /// removes the live particles instead.
        /// </summary>
        public void Clear()
        {
            played = 0f;
        }

        /// <summary>
        /// Gives isPlaying only, so it turns false as soon as Stop is called; Unity's stays true
        /// while emitted particles still live.
        /// </summary>
        public bool IsAlive()
        {
            return isPlaying;
        }

        internal void Activated(bool active)
        {
            if (active && !wasActive && playOnAwake)
            {
                Play();
            }
            wasActive = active;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!isPlaying || paused || !gameObject.activeInHierarchy)
            {
                return;
            }
            played += deltaTime;
            if (!loop && played >= duration + startLifetime)
            {
                isPlaying = false;
            }
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Depth = 3,
    }

    /// <summary>A perspective camera at its transform, looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Matrix4x4 projectionMatrix { get; set; }
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                {
                    if (c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> found = new List<Camera>();
                foreach (GameObject go in Engine.SceneObjects)
                {
                    foreach (Camera c in go.GetComponents<Camera>())
                    {
                        if (c.enabled && go.activeInHierarchy)
                        {
                            found.Add(c);
                        }
                    }
                }
                return found.ToArray();
            }
        }

        private float HalfHeightAt(float distance)
        {
            return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * distance;
        }

        private static float Aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.rotation.Inverse() * (position - transform.position);
            float h = HalfHeightAt(local.z);
            if (Math.Abs(h) < 1e-6f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * h * Aspect), 0.5f + local.y / (2f * h), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * Aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material((Shader)null) { name = name };
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        private Material[] m_Materials;

        /// <summary>The renderer's materials: the one material unless a view sets more (missing entries are blank).</summary>
        public Material[] materials
        {
            get
            {
                if (m_Materials == null)
                {
                    return new Material[] { material };
                }
                // Returns the stored array itself, so writes into it reach the renderer; Unity
                // returns a copy that must be assigned back.
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    m_Materials[i] = m_Materials[i] ?? new Material((Shader)null) { name = name };
                }
                return m_Materials;
            }
            set { m_Materials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The box the collider takes in the world.</summary>
        public virtual Bounds bounds
        {
            // A collider without its own override, MeshCollider included, gets a zero-size box at
            // its position; Unity's MeshCollider bounds enclose its mesh.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            // Scales size by lossyScale but ignores rotation; Unity's world box grows to enclose a
            // rotated collider.
            get { return new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale))); }
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>Axis of the height: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                float d = radius * 2f;
                float h = Math.Max(height, d);
                Vector3 size = direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
                return new Bounds(transform.TransformPoint(center), BoxCollider.Abs(Vector3.Scale(size, transform.lossyScale)));
            }
        }
    }

    public class MeshCollider : Collider
    {
    }
}
