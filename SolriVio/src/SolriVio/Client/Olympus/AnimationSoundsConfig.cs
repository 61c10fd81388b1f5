/*
 * Keeps a list of sound names for each animation alias, both in a serialized list and in a
 * dictionary that Awake builds from it. GetSounds reads the dictionary and returns null for an
 * unknown alias. UpdateAnimationSounds copies the given names into both stores, or drops the alias
 * from both when the list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace SolriVio.Client.Olympus
{
	[Serializable]
	public class AnimationSounds
	{
		public string aniAlias;
		public List<string> SoundNames;
	}

	public class AnimationSoundsConfig : MonoBehaviour {
		public List<AnimationSounds> soundsList;
		private Dictionary<string, List<string>> animationSoundsDic = new Dictionary<string, List<string>>();

		/// <summary>
		/// A repeated alias makes Dictionary.Add throw. Each dictionary entry shares its list
		/// instance with the serialized list.
		/// </summary>
		void Awake()
		{
			if (this.soundsList == null)
			{
				return;
			}
			if (this.soundsList.Count > 0)
			{
				this.animationSoundsDic = new Dictionary<string, List<string>>();
			}
			foreach (AnimationSounds info in this.soundsList)
			{
				this.animationSoundsDic.Add(info.aniAlias, info.SoundNames);
			}
		}

		public List<string> GetSounds(string aniAlias)
		{
			if (this.animationSoundsDic.ContainsKey(aniAlias))
			{
				return this.animationSoundsDic[aniAlias];
			}
			return null;
		}

		public void UpdateAnimationSounds(string aniAlias, List<string> soundNames)
		{
			if (soundNames.Count == 0) 
			{
				animationSoundsDic.Remove (aniAlias);
				if (this.soundsList != null) {
					this.soundsList.RemoveAll (x => x.aniAlias == aniAlias);
				}
				return;
			}
			// The copy is taken before the serialized entry is cleared, so passing in the list
			// that GetSounds returned still works.
			var sounds = new List<string> (soundNames);
			if (this.animationSoundsDic.ContainsKey (aniAlias)) {
				this.animationSoundsDic [aniAlias] = sounds;
			} else {
				this.animationSoundsDic.Add (aniAlias, sounds);
			}
			if (this.soundsList == null) {
				this.soundsList = new List<AnimationSounds> ();
			}
			var info = this.soundsList.Where (i => i.aniAlias == aniAlias).FirstOrDefault();
			if (info != null) {
				info.SoundNames.Clear ();
				info.SoundNames.AddRange (sounds);
			} else {
				info = new AnimationSounds ();
				info.aniAlias = aniAlias;
				info.SoundNames = new List<string> (sounds);
				this.soundsList.Add (info);
			}
		}
	}
}
