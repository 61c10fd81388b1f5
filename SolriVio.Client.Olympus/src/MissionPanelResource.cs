/*
 * Loads a mission panel prefab named Name from the "GUIElements/MissionPanel" bundle as soon as it
 * is constructed. Through IGUIResource it exposes the loaded Resource.
 */
using System;

namespace SolriVio.Client.Olympus
{
    public class MissionPanelResource : GameObjectResource, IResourceObject, IGUIResource
    {
        public MissionPanelResource(string name)
            : base(name)
        {
            OlympusDebug.Log("Effect", "Load hallow power effect {0}", Name);
            loadResource();
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            ResourceLoader.Load("GUIElements/MissionPanel", Name, load);
        }


        /// <summary>
        /// This explicit interface member returns the same Resource the class already exposes.
        /// </summary>
        UnityEngine.GameObject IGUIResource.Resource
        {
            get { return Resource; }
        }
    }
}
