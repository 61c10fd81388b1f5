/*
 * Narrows ResourceObject's stored resource to a GameObject and deactivates each duplicated
 * instance after the base duplication runs. The loaders in this namespace derive from it.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public abstract class GameObjectResource : ResourceObject
    {
        public GameObjectResource(string name)
            : base(name)
        {
        }

        public new GameObject Resource
        {
            get { return (GameObject)base.Resource; }
            protected set { base.Resource = value; }
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            base.duplicateResource(asset);
            Resource.SetActive(false);
        }
    }
}
