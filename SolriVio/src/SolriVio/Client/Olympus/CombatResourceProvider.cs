/*
 * Defines the callback-based loading interface used during combat playback for models, effects,
 * scenes, animation clips, audio and shaders. A subclass must assign the static instance.
 * ResourceLoadProcess tracks how many expected items have arrived.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class ResourceLoadProcess
	{
		public int NumTobeLoad;
		public int NumLoaded;

        /// <summary>
        /// Finished once the loaded count reaches the expected count; with both at zero it counts
        /// as finished immediately.
        /// </summary>
        public bool IsFinished { get { return NumLoaded >= NumTobeLoad; } }
	}

    public abstract class CombatResourceProvider
    {
        protected static CombatResourceProvider instance = null;
        /// <summary>
        /// Null until a subclass assigns the protected field; CombatActor calls through it
        /// directly.
        /// </summary>
        public static CombatResourceProvider Instance { get { return instance; } }
        public virtual void Init() { }

        //--------------------------------------
        // 以下资源必需缓存
        //--------------------------------------
        // 3D角色模型
        // 缓存: 全部
        public abstract void LoadCharacterBySurface(uint surface, Action<GameObject> todo, bool cacheOnly = false);

        // 武器特效, 战场特效, Effect是没有动画
        // 缓存: Effect对应的Resource在战场时
        public abstract void LoadEffect(string effectName, GameObject owner, Action<GameObject> todo, bool cacheOnly = false);

        // 战场地面及长城地面
        // 缓存: 全部
        public abstract void LoadBattlefieldScene(string mapType, Action<GameObject> todo, bool cacheOnly = false);

        // 动画
        // 缓存: Animation当前战力里会播放的动作AnimationClip
        public abstract void LoadAnimation(string aniName, GameObject owner, Action<AnimationClip> todo);

        // 音频
        // MP3
        public abstract void LoadAudioClip(string audioName, Action<AudioClip> todo);

        //--------------------------------------
        // 以下资源可以缓存, 也可以叠加
        //--------------------------------------
        // 摄像机动画
        public abstract void LoadCameraAnimation(string aniName, GameObject owner, Action<AnimationClip> todo);

        // Shader
        public abstract Shader GetShader(string shaderName);
    }
}
