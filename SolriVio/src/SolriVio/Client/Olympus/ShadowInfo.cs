using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Sits on a model: how far its CharacterShadow is moved from the default place.
    /// </summary>
    public class ShadowInfo : MonoBehaviour
    {
        public float Offset;
    }
}
