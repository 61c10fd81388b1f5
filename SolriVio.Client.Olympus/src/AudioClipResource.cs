/*
 * Loads a sound clip through the shared resource pipeline. The constructor logs the name and calls
 * loadResource, doLoad takes the bundle from the part of the name before the first underscore, and
 * the asset handed back is stored through the typed Resource property.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Loads an audio clip; bundle naming follows the animation clips.
    /// </summary>
    public class AudioClipResource : ResourceObject, IResourceObject, IAudioClipResource
    {
        public AudioClipResource(string name)
            : base(name)
        {
            OlympusDebug.Log("Audio", "Load audio clip {0}", Name);
            loadResource();
        }

        #region ResourceObject

        /// <summary>
        /// Hides the base property with a typed view; the getter casts the base value, so a stored
        /// asset that is not an AudioClip throws InvalidCastException.
        /// </summary>
        public new AudioClip Resource
        {
            get { return (AudioClip)base.Resource; }
            private set { base.Resource = value; }
        }

        protected override void destroyResource()
        {
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            Resource = (AudioClip)asset;
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            // "Ui_Click" loads from "Audios/Ui"; a name without '_' makes Substring throw.
            string bundle = Name.Substring(0, Name.IndexOf('_'));
            ResourceLoader.Load("Audios/" + bundle, Name, load);
        }
        #endregion
    }
}
