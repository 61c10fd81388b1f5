using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Base of the full-screen effects on a battlefield camera (SceneEffectShader and its
    /// subclasses, which render in OnRenderImage while enabled). The base holds no state of its
    /// own; subclasses call base.Awake() before building their material.
    /// </summary>
    public class SceneEffect : MonoBehaviour
    {
        protected void Awake()
        {
        }
    }
}
