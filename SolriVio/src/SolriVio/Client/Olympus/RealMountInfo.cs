using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Resolved placement of an effect on a model (CommonUtils.GetEffectMountInfo); attachToScene
    /// moves the effect out of the model afterwards so it stays where it started.
    /// </summary>
    public class RealMountInfo
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale;
        public Vector3 localEulerAngles;
        public bool attachToScene;
    }
}
