/*
 * Displays a grid of reward entries, one group for reward-type amounts and one for item IDs with
 * amounts. Callers pass dictionaries to SetRewardInfo, which turns each into a list sorted by key
 * and then calls redraw. redraw reuses, creates or hides child objects cloned from two hidden
 * templates that init makes once. The pool lists and the templates must exist before redraw runs,
 * so both Awake and SetRewardInfo call init when the isInited flag is still false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
    public class UICommonReward : MonoBehaviour
    {
        /// <summary>
        /// Hidden prototypes that are cloned for each entry; they stay inactive under the grid.
        /// </summary>
        private GameObject dropItemTemplate;
        private GameObject rewardItemTemplate;
        private UIGrid gridRewardItems;
        private List<PropRewardInfo> propRewardList;
        private List<ItemRewardInfo> itemRewardList;
        /// <summary>
        /// Clones created so far, indexed by display slot; entries are only ever added, never
        /// removed, so they act as a pool across calls.
        /// </summary>
        private List<GameObject> propRewardItems;
        private List<GameObject> itemRewardItems;
        private bool isInited;

        private void Awake()
        {
            if (!isInited) { init(); }
        }

        /// <summary>
        /// Fetches the UIGrid on this object and instantiates both templates as inactive children
        /// of it.
        /// </summary>
        private void init() 
        {
            gridRewardItems = GetComponent<UIGrid>();
            dropItemTemplate = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            dropItemTemplate.SetActive(false);
            dropItemTemplate.SetParent(gridRewardItems.transform);
            rewardItemTemplate = MainGameGUIBehaviour.Instance.InstantiateGUIElement("RewardItem");
            rewardItemTemplate.SetActive(false);
            rewardItemTemplate.SetParent(gridRewardItems.transform);

            propRewardItems = new List<GameObject>();
            itemRewardItems = new List<GameObject>();
            isInited = true;
        }

        /// <summary>
        /// Shows only type-based rewards; the item section then hides any previously shown item
        /// entries.
        /// </summary>
        public void SetRewardInfo(Dictionary<RewardType, int> propRewards)
        {
            SetRewardInfo(propRewards, null);
        }

        public void SetRewardInfo(Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // A null dictionary becomes an empty one, which hides every pooled entry of that
            // group.
            if(propRewards == null)  { propRewards = new Dictionary<RewardType, int>(); }
            if(itemRewards == null) { itemRewards = new Dictionary<int, int>(); }
            propRewardList = wrapPropRewardList(propRewards);
            itemRewardList = wrapItemRewardList(itemRewards);
            // Runs init here too, because this may be called before Awake has run on this object.
            if (!isInited) { init(); }
            redraw();
        }

        /// <summary>
        /// Each group loops to the larger of pooled count and wanted count: slots past the wanted
        /// count are hidden, the rest are shown and filled. Example: 3 pooled entries and 1 reward
        /// gives 3 passes, where slot 0 is filled and slots 1 and 2 are hidden.
        /// </summary>
        private void redraw()
        {
            //道具奖励
            int itemCount = Math.Max(propRewardItems.Count, propRewardList.Count);
            for (int i = 0 ; i < itemCount ; i++)
            {
                if (i >= propRewardList.Count)
                {
                    if (i < propRewardItems.Count)
                    {
                        propRewardItems[i].SetActive(false);
                    }
                }
                else
                {
					string itemName = string.Format("1PropReward{0}", i);
                    // Looks the slot up by its child name, so an existing clone is reused and a
                    // new one is created only when the name is absent.
                    Transform item = gridRewardItems.transform.Find(itemName);
		            if( item == null){
		                GameObject item01 = UnityEngine.Object.Instantiate(rewardItemTemplate) as GameObject;
		                item01.name = itemName;
			            item01.SetParent(gridRewardItems.transform);
		                item = item01.transform;
		                propRewardItems.Add(item01);
		            }
                    item.gameObject.SetActive(true);
                    UIRewardItem rewardItem = item.gameObject.GetComponent<UIRewardItem>();
                    // Adds the display component at runtime if the template did not carry one.
                    if(rewardItem == null)
                    {
                        rewardItem = item.gameObject.AddComponent<UIRewardItem>();
                    }
                    rewardItem.SetRewardInfo(propRewardList[i].Type, propRewardList[i].Amount);
                }
            }

            //物品奖励
			int count = Math.Max( ((itemRewardItems!=null)?itemRewardItems.Count:0),((itemRewardList!=null)?itemRewardList.Count:0));
			for(int i = 0; i < count; i++)
			{
                if (i >= itemRewardList.Count)
                {
                    itemRewardItems[i].SetActive(false);
                }
                else{
		            string itemName = string.Format("2ItemReward{0}", i);
                    Transform item = gridRewardItems.transform.Find(itemName);
		            if( item == null){
		                GameObject item01 = UnityEngine.Object.Instantiate(dropItemTemplate) as GameObject;
		                item01.name = itemName;
			            item01.SetParent(gridRewardItems.transform);
		                item = item01.transform;
		                itemRewardItems.Add(item01);
		            }
                    item.gameObject.SetActive(true);
		            UIDropItem drop = item.gameObject.GetComponent<UIDropItem>();
                    if (drop == null)
                    {
                        drop = item.gameObject.AddComponent<UIDropItem>();
                    }
                    drop.SetItemInfo(itemRewardList[i].ItemID, itemRewardList[i].Amount);
            	}
            }
            // Lays out the grid again only after every entry's active state is final.
            gridRewardItems.Reposition();
        }

        /// <summary>
        /// Sorts the keys ascending (enum underlying values) so slot order does not depend on
        /// dictionary enumeration order; each amount is looked up by its key.
        /// </summary>
        private List<PropRewardInfo> wrapPropRewardList(Dictionary<RewardType, int> propRewardDic) 
        {
            List<PropRewardInfo> vRet = new List<PropRewardInfo>(propRewardDic.Count);
            List<RewardType> rewardTypes = new List<RewardType>(propRewardDic.Keys);
            rewardTypes.Sort();
            foreach (RewardType rewardType in rewardTypes)
            {
                PropRewardInfo info = new PropRewardInfo() { Type = rewardType, Amount = propRewardDic[rewardType] };
                vRet.Add(info);
            }
            return vRet;
        }

        /// <summary>
        /// Same as wrapPropRewardList, but item IDs are sorted numerically.
        /// </summary>
        private List<ItemRewardInfo> wrapItemRewardList(Dictionary<int, int> itemRewardDic)
        {
            List<ItemRewardInfo> vRet = new List<ItemRewardInfo>(itemRewardDic.Count);
            List<int> itemIDs = new List<int>(itemRewardDic.Keys);
            itemIDs.Sort();
            foreach (int itemID in itemIDs)
            {
                ItemRewardInfo info = new ItemRewardInfo() { ItemID = itemID, Amount = itemRewardDic[itemID] };
                vRet.Add(info);
            }
            return vRet;
        }
    }
}
