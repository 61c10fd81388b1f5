/*
 * Places one mission element under this object and poses its arrow sprite and anchor offset from
 * four values. The element is either an existing child named "MissionElement" or a fresh clone of
 * the MissionElement prefab, which is parented here and given that name. Init applies the
 * inspector fields and then ignores later calls. SetMissionElementInfo applies the same four
 * values from a MissionElementInfo on every call. GetMissionElementInfo packs the current fields
 * into a new MissionElementInfo.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class MissionElementDisplayer : MonoBehaviour
    {
        public GameObject MissionElement;
        public Vector3 ArrowRotate;
        public Vector3 ArrowScale;
        public Vector2 RelativeOffest;

        private GameObject goClonedMissionElement;
        /// <summary>
        /// Set at the end of init, so later Init calls leave the placed element and its pose alone.
        /// </summary>
        private bool inited = false;

        public MissionElementDisplayer()
        {
        }

        private void Awake()
        {
        }

        public void Init()
        {
            if (!inited)
                init();
        }


        /// <summary>
        /// Returns null until Init or SetMissionElementInfo has run.
        /// </summary>
        public GameObject GetGoMissionElement()
        {
            return goClonedMissionElement;
        }

        public MissionElementInfo GetMissionElementInfo()
        {
            // Reports the component's field values, not the current pose of the placed element.
            return new MissionElementInfo()
                       {
                           MissionElement = MissionElement,
                           ArrowRotate = ArrowRotate,
                           ArrowScale = ArrowScale,
                           RelativeOffest = RelativeOffest
                       };
        }

        /// <summary>
        /// Leaves the component's fields and inited unchanged, so a later Init still reapplies the
        /// inspector fields over these values.
        /// </summary>
        public void SetMissionElementInfo(MissionElementInfo info)
        {
            GameObject element = info.MissionElement;
            Vector3 arrawRotate = info.ArrowRotate;
            Vector3 arrawScale = info.ArrowScale;
            Vector3 relativeOffset = info.RelativeOffest;

            // 文档配置时可能已有的element
            Transform existElement = transform.Find("MissionElement");
            if (existElement != null)
            {
                goClonedMissionElement = existElement.gameObject;
            }
            else
            {
                goClonedMissionElement = Instantiate(element) as GameObject;
                // Naming the clone "MissionElement" lets the Find above reuse it on the next call
                // instead of cloning again.
                goClonedMissionElement.name = "MissionElement";
                goClonedMissionElement.SetActive(true);
                CommonUtils.SetParent(goClonedMissionElement, transform);
            }


            // The element must carry a GameObjectRef with "Sprite_Arrow" and "Pos1" entries, and
            // Pos1 needs a UIAnchor.
            GameObjectRef ref_ = goClonedMissionElement.GetComponent<GameObjectRef>();
            GameObject spriteArrawRotate = ref_["Sprite_Arrow"];
            UIAnchor uiAnchor = ref_["Pos1"].GetComponent<UIAnchor>();

            // The angles are Euler degrees, e.g. (0, 0, 90) turns the arrow a quarter turn about
            // its z axis.
            spriteArrawRotate.transform.localRotation = Quaternion.Euler(arrawRotate);
            spriteArrawRotate.transform.localScale = arrawScale;
            uiAnchor.relativeOffset = relativeOffset;
        }

        private void init()
        {
            // 文档配置时可能已有的element
            Transform existElement = transform.Find("MissionElement");
            if (existElement != null)
            {
                goClonedMissionElement = existElement.gameObject;
            }
            else
            {
                goClonedMissionElement = Instantiate(MissionElement) as GameObject;
                goClonedMissionElement.name = "MissionElement";
                goClonedMissionElement.SetActive(true);
                CommonUtils.SetParent(goClonedMissionElement, transform);
            }


            GameObjectRef ref_ = goClonedMissionElement.GetComponent<GameObjectRef>();
            GameObject spriteArrawRotate = ref_["Sprite_Arrow"];
            UIAnchor uiAnchor = ref_["Pos1"].GetComponent<UIAnchor>();

            spriteArrawRotate.transform.localRotation = Quaternion.Euler(ArrowRotate);
            spriteArrawRotate.transform.localScale = ArrowScale;
            uiAnchor.relativeOffset = RelativeOffest;

            inited = true;
        }

    }
}
