/*
 * Shows reward items from an item-id-to-amount dictionary. The dictionary is turned into a list,
 * and each entry goes into a child slot named by the configured prefix plus its 1-based, two-digit
 * index. A drop-item copy of a hidden template is created in a slot when none is there yet. The
 * copy is then switched on and given its id and amount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    // 展示 ItemID， Amount

    /// <summary>
    /// 战利品界面
    /// </summary>
    public class UIItemView : MonoBehaviour
    {
        private GameObject dropItemTemplate;                //战利品UI面板

        // data
        private List<ItemRewardInfo> itemRewardList;                //获得的战利品列表

        // controls
        private List<GameObject> itemRewardItems;

        private bool isInited = false;
        private string childItemName = null;

        void Awake()
        {
            if (!isInited)
            {
                // Also called from SetPackageInfo, which can run before Awake; the flag keeps the
                // template from being created twice.
                init();
            }
        }
        //初始化
        void init()
        {

            dropItemTemplate = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            // Inactive so the template never shows; its clones copy that state and are switched on
            // in redraw.
            dropItemTemplate.SetActive(false);
            CommonUtils.SetParent(dropItemTemplate, this.transform);

            itemRewardItems = new List<GameObject>();   //获取战利品列表

            isInited = true;
        }

        /// <summary>
        /// Must be called before SetPackageInfo, since redraw builds slot names from this prefix.
        /// </summary>
        public void initViewConfig(string childName)
        {
            childItemName = childName;
        }

        public void SetPackageInfo(Dictionary<int, int> itemIds)
        {
            // object wrap
            this.itemRewardList = wrapPackageItemList(itemIds);

            if (!isInited)
            {
                init();
            }

            redraw();
        }

        //获取子条目
        private string getChildItemName(int index)
        {
            // Pads to two digits: with prefix "Slot", index 3 gives "Slot03" and index 12 gives
            // "Slot12".
            string result = childItemName;

            if(index < 10)
            {
                result += "0" + index;
            }
            else
            {
                result += index;
            }

            return result;
        }

        //重绘战利品
        private void redraw()
        {
            // Loops over whichever is longer, the created items or the new list, so items left
            // from an earlier, longer list get hidden.
            int endIndex = Math.Max((itemRewardItems != null) ? itemRewardItems.Count : 0, 
                (itemRewardList != null) ? itemRewardList.Count : 0);

            for (int i = 0; i < endIndex; i++)
            {
                if (i >= itemRewardList.Count)
                {
                    itemRewardItems[i].SetActive(false);
                    continue;
                }

                string childPath = string.Format("2ItemReward{0}", i); ;

                // Slots are numbered from 1 while i starts at 0.
                string childItemIndex = getChildItemName(i + 1);

                Transform childItem = transform.Find(childItemIndex);

                // Each reward needs an existing slot child under this view.
                OlympusDebug.Assert(childItem != null);

                Transform childTransform = childItem.Find(childPath);

                //创建战利品展示面板
                if (childTransform == null)
                {
                    GameObject dropItemInstance = Instantiate(dropItemTemplate) as GameObject;
                    dropItemInstance.name = childPath;
                    CommonUtils.SetParent(dropItemInstance, childItem);

                    childTransform = dropItemInstance.transform;
                    itemRewardItems.Add(dropItemInstance);
                }

                childTransform.gameObject.SetActive(true);

                UIDropItem dropItem = childTransform.gameObject.GetComponent<UIDropItem>();
                // Adds the component when the template lacks it.
                if (dropItem == null)
                {
                    dropItem = childTransform.gameObject.AddComponent<UIDropItem>();
                }

                // set item info
                dropItem.SetItemInfo(itemRewardList[i].ItemID, itemRewardList[i].Amount);
            }
        }

        #region obj wrapper
        private List<ItemRewardInfo> wrapPackageItemList(Dictionary<int,int> packageItems)
        {
            List<ItemRewardInfo> rewardItems = new List<ItemRewardInfo>(packageItems.Count);
            // List order, and so slot order, follows the dictionary's enumeration order.
            foreach (int id in packageItems.Keys)
            {
                rewardItems.Add(new ItemRewardInfo()
                {
                    ItemID = id,
                    Amount = packageItems[id],
                });
            }

            return rewardItems;
        }

        #endregion
    }
}
