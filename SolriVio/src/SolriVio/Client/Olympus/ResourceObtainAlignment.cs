/*
 * Keeps a resource sprite to the left of its label, rebuilding its position on enable and after
 * each text update.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ResourceObtainAlignment : MonoBehaviour
    {
        private UILabel labelResource;
        private UISprite spriteResource;

        // Use this for initialization
        public void Awake()
        {
            GameObjectRef refMine = GetComponent<GameObjectRef>();
            labelResource = refMine["Label_Resource"].GetComponent<UILabel>();
            spriteResource = refMine["Sprite_Resource"].GetComponent<UISprite>();
        }

        public void OnEnable()
        {
            reposition();
        }

        private void reposition()
        {
            // E.g. a label at x 100 and 60 wide puts the sprite at 100 - 60 - 18 = 22, raised 2
            // units.
            Vector3 pos = labelResource.transform.localPosition;
            spriteResource.transform.localPosition = new Vector3(
                pos.x - labelResource.width - 18,
                pos.y + 2,
                pos.z
                );
        }

        public void UpdateResource(string resourceText)
        {
            labelResource.text = resourceText;
            reposition();
        }
    }
}
