/*
 * Sets the render queue of the particle and mesh materials under this object from the nearest
 * UIPanel above it. Awake locates the panel once. Update recomputes the queue each frame and
 * rewrites the materials only when the value changes.
 */
using UnityEngine;
using SolriVio.Client.Olympus;

public class AutoRenderQueue : MonoBehaviour 
{
    UIPanel ownPanel;
    int prevRenderQueue;

	// Use this for initialization
	void Awake () 
    {
        GameObject panelObject = CommonUtils.FindParentWithComponentRecursive<UIPanel>(this.gameObject);
        if (panelObject != null)
        {
            ownPanel = panelObject.GetComponent<UIPanel>();
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (ownPanel == null)
            return;

        // The value grows with the panel's draw call count: startingRenderQueue 3000 with 4 draw
        // calls gives 3005.
        int newRenderQueue = ownPanel.startingRenderQueue + ownPanel.drawCalls.Count + 1;
        if (newRenderQueue != prevRenderQueue)
        {
            prevRenderQueue = newRenderQueue;
            refreshRenderQueue(newRenderQueue);
        }
	}

    void refreshRenderQueue( int renderQueue )
    {
        // Includes inactive children; reading renderer.material gives each renderer its own
        // material instance, so the shared material is left unchanged.
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem p in particles)
        {
            if (p.renderer == null)
                continue;
            if (p.renderer.material == null)
                continue;

            p.renderer.material.renderQueue = renderQueue;
        }

        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer m in meshRenderers)
        {
            if (m.material == null)
                continue;

            m.material.renderQueue = renderQueue;
        }
    }
}
