using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class SceneEffectShader : SceneEffect
	{
		public SceneEffectShader():base()
		{

		}
		public Shader EffectShader;

		protected Material material;
		// Use this for initialization
		void Awake()
		{
			base.Awake();
			// Awake gives each component its own Material instance, so effect parameters set on
			// one camera do not leak into another.
			material = new Material(EffectShader);
		}

		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}
