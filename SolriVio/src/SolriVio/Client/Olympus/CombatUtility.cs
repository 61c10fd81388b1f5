/*
 * Declares an abstract helper for bone positions in animation frames, reached through a static
 * Instance that stays null until a subclass assigns the protected field.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public abstract class CombatUtility {
		abstract public Vector3 GetBaseBonePosInFirstFrame(GameObject model, string animationName);
		abstract public Vector3 GetBackBonePosInLastFrame(GameObject model, string animatinoName);

		protected static CombatUtility instance = null;
		public static CombatUtility Instance
		{
			get
			{
				return instance;
			}
		}

		public virtual void Init(){
		}
	}
}
