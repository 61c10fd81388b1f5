/*
 * Loads camera animation clips, all from the one Animations/Camera bundle and keyed by the
 * resource name. The constructor logs and starts loading, initialResource stamps the resource's
 * Name onto the loaded asset before the base step runs, and duplicateResource keeps that asset as
 * the typed Resource.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class CameraAnimationResource : ResourceObject, IResourceObject, IAnimationClipResource
    {
        public CameraAnimationResource(string name)
            : base(name)
        {
            OlympusDebug.Log("CameraAnimation", "Load camera animation clip {0}", Name);
            loadResource();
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

        protected override UnityEngine.Object initialResource(UnityEngine.Object asset)
        {
            asset.name = Name;
            return base.initialResource(asset);
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            Resource = (AnimationClip)asset;
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            // Unlike character clips, the bundle here does not depend on the clip name.
            string resName = "Camera";
            ResourceLoader.Load("Animations/"+resName, Name, load);
        }
        #endregion
    }
}
