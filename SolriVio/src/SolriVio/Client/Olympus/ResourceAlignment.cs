/*
 * Lays out four widgets in a row that runs leftward from the remaining-resource label. The
 * resource label, the cost sprite and then the cost label each sit to the left of the previous
 * widget, offset by that widget's width. References come from a GameObjectRef in Awake. The row is
 * rebuilt on enable and whenever the texts or the sprite change. Reposition also works before
 * Awake has run, because it fetches the references first.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ResourceAlignment : MonoBehaviour
    {
        private UILabel labelCost;
        private UILabel labelResource;
        private UILabel labelResourceRemain;
        private UISprite resCost;
        /// <summary>
        /// Only Awake sets this; InitRefs reached through Reposition leaves it false, so each such
        /// call fetches the references again.
        /// </summary>
        private bool isInited;


        public void Awake()
        {
            InitRefs();
            isInited = true;
        }

        public void InitRefs()
        {
            GameObjectRef refMine = GetComponent<GameObjectRef>();
            labelCost = refMine["Label_Cost"].GetComponent<UILabel>();
            labelResource = refMine["Label_Resource"].GetComponent<UILabel>();
            labelResourceRemain = refMine["Label_Resource_Remain"].GetComponent<UILabel>();
            resCost = refMine["Res_Cost"].GetComponent<UISprite>();
        }

        public void OnEnable()
        {
            reposition();
        }

        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }


        public void UpdateResource(string resourceText, string resourceRemainText)
        {
            labelResource.text = resourceText;
            labelResourceRemain.text = resourceRemainText;

            // The layout depends on label sizes, so it is redone after every text change.
            reposition();
        }

        public void UpdateResource(string resourceText, string resourceRemainText, string resourceSprite)
        {
            // The sprite is set before the texts so the single reposition inside UpdateResource
            // also covers the new sprite size.
            resCost.spriteName = resourceSprite;
            UpdateResource(resourceText, resourceRemainText);
        }

        public void Reposition()
        {
            if (!isInited) InitRefs();
            reposition();
        }

        /// <summary>
        /// Example: a remaining label at x 200 and 50 wide puts the resource label at 200 - 50 - 6
        /// = 144; if that label is 40 wide, the sprite goes to x 104, raised 4 units.
        /// </summary>
        private void reposition()
        {
            //init
            Vector3 posLabelResourceRemain = labelResourceRemain.transform.localPosition;

            //LabelResource
            labelResource.transform.localPosition = new Vector3(
                posLabelResourceRemain.x - labelResourceRemain.localSize.x - 6,
                posLabelResourceRemain.y,
                posLabelResourceRemain.z
                );

            //ResCost
            resCost.transform.localPosition = new Vector3(
                labelResource.transform.localPosition.x - labelResource.localSize.x,
                posLabelResourceRemain.y + 4,
                posLabelResourceRemain.z
                );

            //LabelCost
            labelCost.transform.localPosition = new Vector3(
                resCost.transform.localPosition.x - resCost.localSize.x,
                posLabelResourceRemain.y,
                posLabelResourceRemain.z
                );
        }
    }
}
