/*
 * Shows a character's name above it, optionally with a second name line and, for bosses, an icon.
 * The label starts hidden. Update waits until the object sits under a UIPanel, then enables the
 * label and fixes its offset and scale. After that it refreshes the label depth from the parent's
 * z about once a second. LateUpdate turns the name to match the main camera's rotation, and
 * SetDisplayName fills in the text, colors and horizontal layout.
 */
using UnityEngine;
using System;
using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
    public class CharacterName : MonoBehaviour 
    {
        public Color selfColor = new Color(1.0f, 0.835f, 1.0f);                                                         // 自己的头像
        public Color otherPlayerColor = Color.green;                                                                    // 其他人的头像
        public Color enemyColor = Color.red;                                                                            // 敌人的头像

        public Color playerOutlineColor = new Color(0.0f, 0.19f, 0.0f);                                                 // 玩家（自己＋其他人）的描边颜色
        public Color enemyOutlineColor = new Color(0.235f, 0.0f, 0.0f);                                                 // 敌人的描边颜色
        public Color selfOutlineColor = new Color( 0.263f, 0.3f, 0.0f );                                                // 自己头像的描边颜色

        public int interval = 0;                                                                                        // 角色名称和图标之间的间距

        /// <summary>
        /// 名称文字
        /// </summary>
        private UILabel labelName;
        /// <summary>
        /// Second name line; only SetDisplayName turns it on, and only for players.
        /// </summary>
        private UILabel labelMotifyName;
        private UITexture texIcon;
        /// <summary>
        /// Seconds accumulated toward the next depth refresh.
        /// </summary>
        private float totalTime = 0;

        void Awake()
        {
            GameObjectRef r = this.GetComponent<GameObjectRef>();
            labelName = r["Label"].GetComponent<UILabel>();
            texIcon = r["Icon"].GetComponent<UITexture>();
            labelMotifyName = r["Label_Motify"].GetComponent<UILabel>();
        }

    	// Use this for initialization
    	void Start () {
    	
    	}
    	
    	// Update is called once per frame
    	void Update () 
        {
            if (labelName.enabled)
            {
                totalTime += Time.deltaTime;
                // Depth is refreshed only after a full second has built up; the counter then
                // restarts at 0, dropping any excess.
                if( totalTime < 1 )
                    return;
                totalTime = 0;

                float z = gameObject.transform.parent.position.z;
                // Lower z gets a higher depth: z=1.234 gives ceil(-123.4) = -123, and z=-0.5 gives
                // 50.
                int depth = (int)Math.Ceiling(z * -100);
                labelName.depth = depth;

                // The second line shares the name's depth, but only while its label component is
                // enabled.
                if( labelMotifyName.enabled )
                    labelMotifyName.depth = depth;
            }
            else
            {
                // 要延迟设置，否则角色名字会在初始化资源的时候一下冒出来
                GameObject panelObject = CommonUtils.FindParentWithComponentRecursive<UIPanel>(this.gameObject);
                if (panelObject != null)
                {
                    labelName.enabled = true;
                    // Set once, when the label is first enabled; later Updates leave position and
                    // scale alone.
                    this.gameObject.transform.localPosition = new Vector3(0f, 1.25f, 0f);
                    this.gameObject.transform.localScale = new Vector3(0.005f, 0.005f, 1);
                }
                else
                    return;
            }
    	}

        void LateUpdate()
        {
            if (Camera.main == null)
                return;

            // Copying the camera's rotation keeps the name facing the view every frame.
            this.transform.rotation = Camera.main.transform.rotation;
        }

        /// <summary>
        /// 设置名称
        /// </summary>
        /// <param name="displayName">名称</param>
        /// <param name="type">名称类型</param>
        /// <param name="displayMotifyName">魔改名称</param>
        /// <param name="motifyColorIndex">魔改名称颜色序号</param>
        /// <param name="needShowMotifyName">是否显示魔改名称</param>
        public void SetDisplayName(string displayName, CharacterNameType type, string displayMotifyName, int motifyColorIndex, bool needShowMotifyName)
        {
            // 人物名称
            this.labelName.text = displayName;
            this.labelName.effectStyle = UILabel.Effect.Outline;

            // Only Self and OtherPlayer with needShowMotifyName set turn the second line on; the
            // color index picks both its text and outline colors from GlobalColorInfo.
            if (type == CharacterNameType.Self || type == CharacterNameType.OtherPlayer)
            {
                if (needShowMotifyName)
                {
                    // 魔改名称
                    this.labelMotifyName.gameObject.SetActive(true);
                    this.labelMotifyName.text = displayMotifyName;
                    this.labelMotifyName.color = GlobalColorInfo.Instance.GetColorByIndex(motifyColorIndex);
                    this.labelMotifyName.effectColor = GlobalColorInfo.Instance.GetOutLineColorByIndex(motifyColorIndex);
                }
            }

            switch (type)
            {
                case CharacterNameType.Self:
                // default shares the Self branch, so any unlisted type gets the self colors.
                default:
                    labelName.color = selfColor;
                    labelName.effectColor = selfOutlineColor;
                    break;
                    
                case CharacterNameType.OtherPlayer:
                    labelName.color = otherPlayerColor;
                    labelName.effectColor = playerOutlineColor;
                    break;
                case CharacterNameType.Enemy:
                case CharacterNameType.Boss:
                    labelName.color = enemyColor;
                    labelName.effectColor = enemyOutlineColor;
                    break;
            }

            if (type != CharacterNameType.Boss)
            {
                texIcon.gameObject.SetActive(false);

                Vector3 pos0 = this.labelName.gameObject.transform.localPosition;
                // Shifts the label left by half its printed width; a name 120 wide starts at
                // x=-60.
                this.labelName.gameObject.transform.localPosition = new Vector3(-this.labelName.printedSize.x / 2, pos0.y, pos0.z);
            }
            else
            {

                texIcon.gameObject.SetActive(true);

                float width0 = texIcon.width;
                float width1 = labelName.printedSize.x;

                Vector3 pos0 = this.texIcon.gameObject.transform.localPosition;
                Vector3 pos1 = this.labelName.gameObject.transform.localPosition;

                // Lays out icon, gap and label as one row centered on 0, with both x values as
                // left edges. Example: icon 32, interval 4 and name 100 give a row 136 wide, with
                // the icon at -68 and the name at -32, right after the icon and gap.
                float newPos0 = -(width0 + interval + width1) / 2;
                float newPos1 = (width0 + interval - width1) / 2;

                this.texIcon.gameObject.transform.localPosition = new Vector3(newPos0, pos0.y, pos0.z);
                this.labelName.gameObject.transform.localPosition = new Vector3(newPos1, pos1.y, pos1.z);
            }

        }
    }
}
