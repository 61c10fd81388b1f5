/*
 * Camera image effect that blits every frame through the base class material. It sets _AccumOrig
 * to _clickedTime clamped to [0, 1]. Start turns the component off when the device cannot use
 * render textures.
 */
using UnityEngine;
[RequireComponent(typeof(UnityEngine.Camera))]
[AddComponentMenu("Image Effects/Shake Motion Blur (Color Accumulation)")]
[ExecuteInEditMode]
public class ShakeMotionBlur : ImageEffectBase
{
    public float _clickedTime;
    private bool _justEnabled;

    protected override void Start()
    {
        if (!SystemInfo.supportsRenderTextures)
        {
            this.enabled = false;
            return;
        }

        base.Start();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (_justEnabled)
        {
            _justEnabled = false;
        }
        // _clickedTime 0.3 gives opacity 0.7, so _AccumOrig is 0.3; _clickedTime 1.5 clamps
        // opacity to 0, so _AccumOrig is 1.
        float opacity = Mathf.Clamp(1.0f - _clickedTime, 0.0f, 1.0f);

        material.SetFloat("_AccumOrig", 1.0f - opacity);
        Graphics.Blit(source, destination, material);
    }

    void OnEnable()
    {
        _justEnabled = true;
    }
}
