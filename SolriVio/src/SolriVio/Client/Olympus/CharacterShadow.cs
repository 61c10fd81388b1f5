/*
 * Keeps a shadow object flat under a character. Each late update it casts a ray down onto the
 * Scene layer from the Bip01 bone, shifted by an offset along the bone parent's local z. It puts
 * the shadow just above the hit and scales it by the model radius times scaleRate. OnEnable reads
 * the offset, radius and bone from the parent.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class CharacterShadow : MonoBehaviour
	{

		private
			Transform bipBone;
		private
			float offset;
		public
			float scaleRate = 1f;

		private
			float modelRadius = 1f;

		void OnEnable()
		{
			refreshShadowInfo();
		}

		void LateUpdate()
		{
			if (bipBone == null)
				return;

			Vector3 localOffset = new Vector3(0, 0, offset);

			// Clears rotation so the shadow stays unrotated in world space whatever its parent
			// does.
			gameObject.transform.eulerAngles = Vector3.zero;
			Vector3 localPos = bipBone.transform.localPosition + localOffset;
			Vector3 worldPos = bipBone.parent.TransformPoint(localPos);

			RaycastHit hit;
			int mask = 1 << LayerMask.NameToLayer("Scene");
			if (Physics.Raycast(worldPos, Vector3.down, out hit, float.PositiveInfinity, mask))
			{
				// Lifted 0.03 units above the ground hit.
				gameObject.transform.position = hit.point + new Vector3(0, 0.03f, 0);
			}
			else
			{
				// With no ground hit, the shadow sits at height 0.03 directly below the cast
				// point.
				gameObject.transform.position = new Vector3(worldPos.x, 0.03f, worldPos.z);
			}
			
			float size = modelRadius * scaleRate;
			gameObject.transform.localScale = new Vector3(size,size,size);
		}

		private
			void refreshShadowInfo()
		{
			Transform trans = transform.parent;

			if (trans == null)
			{
				return;
			}

			ShadowInfo shadowInfo = trans.GetComponent<ShadowInfo>();

			if (shadowInfo != null)
			{
				offset = shadowInfo.Offset;
			}

			ModelInfo modelInfo = trans.GetComponent<ModelInfo>();
			if (modelInfo != null)
			{
				modelRadius = modelInfo.Radius;
			}

			bipBone = trans.Find("Bip01");
		}

	}

}
