/*
 * Loads animation clips as resources: the constructor logs and starts loading at once, doLoad
 * picks the bundle from the clip name, and duplicateResource stores the loaded asset as the typed
 * Resource. A static helper turns a character's alias into a clip name through the
 * CharacterAnimations config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    #region AnimationClipResource
    public class AnimationClipResource : ResourceObject, IResourceObject, IAnimationClipResource
    {
        public AnimationClipResource(string name)
            : base(name)
        {
            OlympusDebug.Log("Animation", "Load animation clip {0}", Name);
            loadResource();
        }

        /// <summary>
        /// Returns null when the config has no entry for the character, or that character has no
        /// entry for the alias.
        /// </summary>
        public static string GetAnimationForCharacter(string character, string aliasName)
        {
            Dictionary<string, object> allAnimationDict =
                ConfigManager.Instance.GetConfig("CharacterAnimations") as Dictionary<string, object>;
            if (!allAnimationDict.ContainsKey(character))
            {
                return null;
            }

            Dictionary<string, object> animationDict = allAnimationDict[character] as Dictionary<string, object>;
            if (!animationDict.ContainsKey(aliasName))
            {
                return null;
            }

            return animationDict[aliasName] as string;
        }

        #region ResourceObject

        public new AnimationClip Resource
        {
            get { return (AnimationClip)base.Resource; }
            private set { base.Resource = value; }
        }

        protected override void destroyResource()
        {
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            Resource = (AnimationClip)asset;
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            // The bundle is the part of the name before its first underscore, so Name must contain
            // one: "Hero_Run" loads clip "Hero_Run" from "Animations/Hero".
            string bundle = Name.Substring(0, Name.IndexOf('_'));
            ResourceLoader.Load("Animations/"+bundle, Name, load);
        }
        #endregion
    }
    #endregion
}
