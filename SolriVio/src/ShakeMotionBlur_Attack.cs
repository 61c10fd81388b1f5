/*
 * Same accumulation blit as the plain shake blur, with a second shader input driven by
 * _SceneWhite. Both values are clamped and inverted before they reach the material. Start turns
 * the component off when render textures are unsupported.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.Camera))]
[AddComponentMenu("Image Effects/Shake Motion Blur Attack (Color Accumulation)")]
[ExecuteInEditMode]
public class ShakeMotionBlur_Attack : ImageEffectBase
{
    public float _clickedTime;
    public float _SceneWhite;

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
        float opacity = Mathf.Clamp(1.0f - _clickedTime, 0.0f, 1.0f);
        // _SceneWhite is kept within [0, 5] and then inverted for the shader. 2 gives _SceneNum 3;
        // 7 gives 0; -1 gives 5.
        float scenenum = Mathf.Clamp(_SceneWhite, 0.0f, 5.0f);

        material.SetFloat("_AccumOrig", 1.0f - opacity);
        material.SetFloat("_SceneNum", 5.0f - scenenum);

        Graphics.Blit(source, destination, material);
    }

    void OnEnable()
    {
        _justEnabled = true;
    }
}
