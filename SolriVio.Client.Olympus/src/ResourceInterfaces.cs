using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// A loaded asset as ResourcePool holds it: it tells when it is ready, gives the loaded
    /// object and frees it again.
    /// </summary>
    public interface IResourceObject
    {
        event ResourceEvent OnComplete;
        UnityEngine.Object Resource { get; }
        void Release();
    }

    public interface IEffectResource
    {
        GameObject Resource { get; }
    }

    public interface IGUIResource
    {
        GameObject Resource { get; }
    }

    public interface IWeaponResource
    {
        GameObject Resource { get; }
    }

    /// <summary>
    /// Marks the resources that load animation clips; nothing is called through it.
    /// </summary>
    public interface IAnimationClipResource
    {
    }

    /// <summary>
    /// Marks the resources that load audio clips; nothing is called through it.
    /// </summary>
    public interface IAudioClipResource
    {
    }

    /// <summary>
    /// Marks the resources that assemble character models; nothing is called through it.
    /// </summary>
    public interface ICharacterResource
    {
    }
}
