/*
 * Maps an animation alias to two lists of effect names, a normal list and a scene list. The lists
 * are kept in a serialized list that can be edited in the Unity inspector, and in two dictionaries
 * used for lookup. Awake builds the dictionaries from the serialized list, and the two getters
 * read only the dictionaries. UpdateAnimationEffects writes to both stores so that they stay in
 * step.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AnimationEffectsConfig : MonoBehaviour
{
    private Dictionary<string, List<string>> normalEffectsDic = new Dictionary<string, List<string>>();
    private Dictionary<string, List<string>> sceneEffectsDic = new Dictionary<string, List<string>>();
	public List<AnimationEffects> animationEffectsList;

	/// <summary>
	/// Aliases must be unique, because Dictionary.Add throws on a repeated alias. The dictionaries
	/// hold the serialized lists themselves, not copies.
	/// </summary>
	void Awake()
	{
		if (animationEffectsList == null)
		{
			return;
		}
		if (animationEffectsList.Count > 0)
		{
			this.normalEffectsDic = new Dictionary<string, List<string>>();
			this.sceneEffectsDic = new Dictionary<string, List<string>>();
		}
		foreach (AnimationEffects effect in animationEffectsList)
		{
			this.normalEffectsDic.Add(effect.aniAlias, effect.normalEffectNames);
			this.sceneEffectsDic.Add(effect.aniAlias, effect.sceneEffectNames);
		}
	}

	/// <summary>
	/// Returns null for an unknown alias, so callers must check the result before iterating it.
	/// </summary>
	public List<string> GetNormalEffects(string aniAlias)
	{
		if (this.normalEffectsDic.ContainsKey(aniAlias))
		{
			return this.normalEffectsDic[aniAlias];
		}
		return null;
	}

	public List<string> GetSceneEffects(string aniAlias)
	{
		if (this.sceneEffectsDic.ContainsKey(aniAlias))
		{
			return this.sceneEffectsDic[aniAlias];
		}
		return null;
	}

	/// <summary>
	/// When both lists are empty, the alias is removed from every store instead of being saved with
	/// empty lists. Both arguments must be non-null, since Count is read on each of them first.
	/// </summary>
	public void UpdateAnimationEffects(string aniAlias, List<string> normalEffectNames, List<string> sceneEffectNames)
	{
		if (normalEffectNames.Count == 0 && sceneEffectNames.Count == 0) 
		{
			normalEffectsDic.Remove (aniAlias);
			sceneEffectsDic.Remove (aniAlias);
			if (this.animationEffectsList != null) {
				this.animationEffectsList.RemoveAll (x => x.aniAlias == aniAlias);
			}
			return;
		}
		// The copies matter when a caller passes the very list stored in a serialized entry, such
		// as one returned by GetNormalEffects after Awake: the Clear below would otherwise empty
		// that list before AddRange reads it.
		var normalEffects = new List<string> (normalEffectNames);
		var sceneEffects = new List<string> (sceneEffectNames);
		if (this.normalEffectsDic.ContainsKey (aniAlias)) {
			this.normalEffectsDic [aniAlias] = normalEffects;
		} else {
			this.normalEffectsDic.Add (aniAlias, normalEffects);
		}
		if (this.sceneEffectsDic.ContainsKey (aniAlias)) {
			this.sceneEffectsDic [aniAlias] = sceneEffects;
		} else {
			this.sceneEffectsDic.Add (aniAlias, sceneEffects);
		}
		if (this.animationEffectsList == null) {
			this.animationEffectsList = new List<AnimationEffects> ();
		}
		var info = this.animationEffectsList.Where (i => i.aniAlias == aniAlias).FirstOrDefault();
		// An existing entry keeps its own list instances, which are cleared and refilled. A new
		// entry shares the copied lists with the dictionaries.
		if (info != null) {
			info.normalEffectNames.Clear ();
			info.normalEffectNames.AddRange (normalEffects);
			info.sceneEffectNames.Clear ();
			info.sceneEffectNames.AddRange (sceneEffects);
		} else {
			info = new AnimationEffects ();
			info.aniAlias = aniAlias;
			info.normalEffectNames = normalEffects;
			info.sceneEffectNames = sceneEffects;
			this.animationEffectsList.Add (info);
		}
	}

    [Serializable]
    public class AnimationEffects
    {
        public string aniAlias;
        public List<string> normalEffectNames;
        public List<string> sceneEffectNames;
    }
}
