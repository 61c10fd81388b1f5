/*
 * At start, sets the given render queue on the material of every particle system and mesh renderer
 * beneath this object, including inactive ones.
 */
using UnityEngine;


public class ExplicitRenderQueue : MonoBehaviour 
{
	public
		int renderQueue = 3000;

	void Start()
	{
		// 描边特效队列插值
		foreach (var particle in GetComponentsInChildren<ParticleSystem>(true)) 
		{
			if(particle.renderer == null) continue;
			if(particle.renderer.material == null) continue;

			Material newMat =  new Material(particle.renderer.material);
			newMat.renderQueue = renderQueue;

			// Reading material gives the renderer its own material instance, so the shared asset
			// keeps its queue; the mesh loop below works the same way.
			particle.renderer.material.renderQueue = renderQueue;
		}

		// 层叠特效队列差值
		foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>(true)) 
		{
			if(renderer.material == null) continue;
			renderer.material.renderQueue = renderQueue;
		}
	}
}
