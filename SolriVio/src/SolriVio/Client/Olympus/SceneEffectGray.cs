/*
 * Full-screen effect that sends GrayScale to the material built by SceneEffectShader and blits the
 * camera image through it each frame.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class SceneEffectGray : SceneEffectShader
	{
		public SceneEffectGray():base()
		{

		}
		public float GrayScale = 1.0f; 
		public void OnRenderImage(RenderTexture source,RenderTexture destination)
		{
			material.SetFloat("_GrayScale", GrayScale);
			Graphics.Blit(source, destination, material);
		}
	}
}
