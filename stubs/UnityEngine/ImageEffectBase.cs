// Stand-in for the image effect base class of Unity's standard assets (plain replacement written from the
// callers' use): it holds the effect's shader and makes its material; nothing is drawn.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;
    private Material m_Material;

    protected virtual void Start()
    {
        if (!SystemInfo.supportsRenderTextures)
        {
            enabled = false;
        }
    }

    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(shader);
            }
            return m_Material;
        }
    }

    protected virtual void OnDisable()
    {
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
    }
}
