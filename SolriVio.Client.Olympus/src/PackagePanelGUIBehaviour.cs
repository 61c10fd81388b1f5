/*
 * Modal inventory view with three tabs and paging at 20 items per page. Init takes a snapshot of
 * the character's item IDs into itemsAll, recomputes the page count for the current tab and goes
 * to page 1. Tab buttons, arrows and redraw then filter that snapshot, sort it, cut out the
 * current page and pass ID-to-count pairs to the item view. The current tab is set only in Awake,
 * so it carries over between openings while the page is reset.
 */
using System.Collections.Generic;

using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class PackagePanelGUIBehaviour : ModalGUIBehaviour
    {
        const PackagePanelTab defaultTab = PackagePanelTab.All;

        const int itemPerPage = 20;

        /// <summary>
        /// Snapshot of item IDs taken in Init. The All tab returns this same list, so sorting it
        /// for display reorders it in place.
        /// </summary>
        List<int> itemsAll;

        GameObject grid;

        GameObject goCommon;
        GameObject goAllButton;
        GameObject goOtherButton;
        GameObject goHallowPowerButton;
        GameObject goLeftArrowBtn;
        GameObject goRightArrowBtn;

        UILabel labelNoItem;
        UILabel pageText;

        UIItemView itemView;

        /// <summary>
        /// Pages are 1-based; 0 means the tab has no items and so no pages.
        /// </summary>
        PackagePanelTab currentTab;
        int currentTabPage;
        int currentTabMaxPage;

        /// <summary>
        /// Cached in Awake. showItems reads counts from this character, while ItemComparer reads
        /// them through GameWorld.Instance.CurrentCharacter.
        /// </summary>
        Character character;

        void Awake()
        {
            GameObjectRef goRef = GetComponent<GameObjectRef>();

            grid = goRef["Grid"];
            goCommon = goRef["Common"];

            pageText = goRef["Page"].GetComponent<UILabel>();
            goLeftArrowBtn = goRef["LeftArrow"];
            goRightArrowBtn = goRef["RightArrow"];

            labelNoItem = goRef["NoItemLabel"].GetComponent<UILabel>();

            itemView = grid.GetComponent<UIItemView>();
            if (itemView == null)
            {
                itemView = grid.AddComponent<UIItemView>();
            }

            itemView.initViewConfig("Item");

            currentTab = PackagePanelTab.All;

            character = GameWorld.Instance.CurrentCharacter;

            GameObjectRef goRefCommon = goCommon.GetComponent<GameObjectRef>();

            goAllButton = goRefCommon["All_Dynamic"];
            goOtherButton = goRefCommon["Other_Dynamic"];
            goHallowPowerButton = goRefCommon["HallowPower_Dynamic"];

            itemsAll = new List<int>();
        }

        /// <summary>
        /// Filters and sorts the tab's items, then keeps only the current page; the page fields are
        /// not recomputed here, so they must belong to the same tab. Example with 45 items: the max
        /// page is 3. Pages 1 and 2 take 20 items from index 0 and index 20; page 3 takes 45 - 2*20
        /// = 5 items from index 40. On page 0 the empty list is shown as is and the no-item label
        /// appears.
        /// </summary>
        public void ShowPackageByClass(PackagePanelTab tab)
        {
            List<int> items = filterItemByTab(tab);
            items.Sort(new ItemComparer());

            int itemCount = itemPerPage;
            if (currentTabPage > 0)
            {
                if (currentTabPage == currentTabMaxPage)
                {
                    itemCount = items.Count - (currentTabPage - 1) * itemPerPage;
                }
                //在此处缩小范围，避免创建时不必要的资源开销，暂时采用List的GetRange方法
                items = items.GetRange((currentTabPage - 1) * itemPerPage, itemCount);
            }

            if (items.Count > 0)
            {
                labelNoItem.gameObject.SetActive(false);
            }
            else
            {
                labelNoItem.gameObject.SetActive(true);
            }

            showItems(items);
        }

        public override void Init()
        {
            base.Init();

            itemsAll = getItemAll();
            List<int> items = filterItemByTab(currentTab);
            // Example: 41 items give ceil(41/20) = 3 pages. 0 items give 0 pages, and Min(1, 0)
            // leaves the page at 0, so ShowPackageByClass skips slicing.
            currentTabMaxPage = Mathf.CeilToInt(items.Count / (float)itemPerPage);
            currentTabPage = Mathf.Min(1, currentTabMaxPage);
            initTab();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        void redraw()
        {
            ShowPackageByClass(currentTab);
            redrawPageInfo();
        }

        void redrawPageInfo()
        {
            // With no pages, the page text and both arrows are hidden.
            bool noPages = currentTabMaxPage == 0;
            pageText.gameObject.SetActive(!noPages);

            //是否显示左箭头
            bool onFirstPage = currentTabPage <= 1;

            //是否显示右箭头
            bool onLastPage = currentTabPage >= currentTabMaxPage;

            // Example: page 1 of 3 hides the left arrow and shows the right one. Page 3 of 3 shows
            // only the left arrow, and page 1 of 1 hides both.
            goLeftArrowBtn.gameObject.SetActive(!noPages && !onFirstPage);
            goRightArrowBtn.gameObject.SetActive(!noPages && !onLastPage);

            pageText.text = string.Format("{0}/{1}", currentTabPage, currentTabMaxPage);
        }

        void initTab()
        {
            goAllButton.SetActive(currentTab == PackagePanelTab.All);
            goOtherButton.SetActive(currentTab == PackagePanelTab.Other);
            goHallowPowerButton.SetActive(currentTab == PackagePanelTab.HallowPower);
            redraw();
        }

        /// <summary>
        /// Button highlights are refreshed even when the tab is unchanged. Only a real change
        /// resets to page 1 and redraws.
        /// </summary>
        void switchTab(PackagePanelTab tab)
        {
            goAllButton.SetActive(tab == PackagePanelTab.All);
            goOtherButton.SetActive(tab == PackagePanelTab.Other);
            goHallowPowerButton.SetActive(tab == PackagePanelTab.HallowPower);
            if (currentTab == tab)
            {
                return;
            }
            currentTab = tab;

            currentTabMaxPage = Mathf.CeilToInt(filterItemByTab(tab).Count / (float)itemPerPage);
            currentTabPage = Mathf.Min(1, currentTabMaxPage);
            redraw();
        }

        /// <summary>
        /// The All tab returns itemsAll itself rather than a copy. The other tabs build a new list
        /// that keeps itemsAll's order.
        /// </summary>
        List<int> filterItemByTab(PackagePanelTab tab)
        {
            if (tab == PackagePanelTab.All)
            {
                return itemsAll;
            }

            List<int> typeItems = new List<int>();
            List<ItemType> needShowTypes = new List<ItemType>();
            switch (tab)
            {
                case PackagePanelTab.HallowPower:
                    needShowTypes.Add(ItemType.HallowPower);
                    break;
                case PackagePanelTab.Other:
                    needShowTypes.Add(ItemType.TearOfGoddess);
                    needShowTypes.Add(ItemType.SoulOfHero);
                    needShowTypes.Add(ItemType.SoulOfCharacter);
                    needShowTypes.Add(ItemType.ExchangeMoney);
                    needShowTypes.Add(ItemType.EquipMaterial);
                    break;

            }
            foreach (int id in itemsAll)
            {
                if (needShow(id, needShowTypes))
                {
                    typeItems.Add(id);
                }
            }
            needShowTypes.Clear();
            needShowTypes = null;
            return typeItems;
        }

        /// <summary>
        /// Linear scan of the wanted types for the item's type, as reported by ItemCore.
        /// </summary>
        bool needShow(int id, List<ItemType> needShowTypes)
        {
            ItemType type = ItemCore.Instance.GetItemType(id);
            bool needShow = false;
            for (int i = 0, length = needShowTypes.Count; i < length; ++i)
            {
                if (type == needShowTypes[i])
                {
                    needShow = true;
                    break;
                }
            }
            return needShow;
        }

        #region About Items

        /// <summary>
        /// IDs come from the snapshot of character.Items keys, so each appears once and Add meets
        /// no duplicate key.
        /// </summary>
        void showItems(List<int> itemIds)
        {
            Dictionary<int, int> itemPackage = new Dictionary<int, int>();
            foreach (int id in itemIds)
            {
                itemPackage.Add(id, character.Items[id]);
            }
            itemView.SetPackageInfo(itemPackage);
        }

        List<int> getItemAll()
        {
            List<int> sortList = new List<int>();
            foreach (int key in character.Items.Keys)
            {
                sortList.Add(key);
            }
            return sortList;
        }

        #endregion

        #region 自定义事件

        void onClickPackageAll()
        {
            switchTab(PackagePanelTab.All);
        }

        void onClickPackageHallowPower()
        {
            switchTab(PackagePanelTab.HallowPower);
        }

        void onClickPackageOther()
        {
            switchTab(PackagePanelTab.Other);
        }

        void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Package);
        }

        /// <summary>
        /// Stops at page 1; otherwise it steps back one page, redraws and replays the grid
        /// animation.
        /// </summary>
        public void OnClickLeft()
        {
            if (currentTabPage - 1 < 1)
                return;

            currentTabPage--;
            redraw();
            switchAnimation();
            pageText.text = string.Format("{0}/{1}", currentTabPage, currentTabMaxPage);
        }

        /// <summary>
        /// Stops at the last page. With 0 pages, 0 + 1 &gt; 0, so nothing happens.
        /// </summary>
        public void OnClickRight()
        {
            if (currentTabPage + 1 > currentTabMaxPage)
                return;

            currentTabPage++;
            redraw();
            switchAnimation();
            pageText.text = string.Format("{0}/{1}", currentTabPage, currentTabMaxPage);
        }

        /// <summary>
        /// Stop followed by Play restarts the grid's animation from the start on every page turn.
        /// </summary>
        void switchAnimation()
        {
            grid.GetComponent<Animation>().Stop();
            grid.GetComponent<Animation>().Play();
        }
        #endregion


        public enum PackagePanelTab
        {
            All,
            HallowPower,
            Other,
        }

        /// <summary>
        /// Orders items by type value descending, then quality descending, then owned count
        /// descending, and finally by ID ascending. Example: two items of the same type and quality
        /// with counts 3 and 7 put the 7 first; with equal counts, ID 12 comes before ID 15.
        /// </summary>
        public class ItemComparer : IComparer<int>
        {
            /// <summary>
            /// Working values are fields and are overwritten on each Compare call, so one instance
            /// carries state between calls.
            /// </summary>
            int lQuality;
            int rQuality;
            int lCount;
            int rCount;

            ItemType lType;
            ItemType rType;

            public int Compare(int lItemId, int rItemId)
            {
                int result = 0;

                // 同类型档按品质排序
                lType = ItemCore.Instance.GetItemType(lItemId);
                rType = ItemCore.Instance.GetItemType(rItemId);
                result = compareDescending((int)lType, (int)rType);
                if (result != 0)
                {
                    return result;
                }

                // 同品质档按数目排序
                lQuality = ItemCore.Instance.GetItemQuality(lItemId);
                rQuality = ItemCore.Instance.GetItemQuality(rItemId);
                result = compareDescending(lQuality, rQuality);
                if (result != 0)
                {
                    return result;
                }

                // 同类型、品质的都降序排序
                lCount = GameWorld.Instance.CurrentCharacter.Items[lItemId];
                rCount = GameWorld.Instance.CurrentCharacter.Items[rItemId];
                result = compareDescending(lCount, rCount);
                if (result != 0)
                {
                    return result;
                }

                // 同类型、品质、数量的都升序排序
                result = lItemId.CompareTo(rItemId);
                return result;
            }

            /// <summary>
            /// Reversed comparison: it returns -1 when left is larger, so larger values sort first.
            /// For example, (5, 3) gives -1 and (3, 5) gives 1.
            /// </summary>
            public int compareDescending(int left, int right)
            {
                int result = 0;
                if (left > right)
                {
                    result = -1;
                }
                else if (left < right)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
                return result;
            }
        }
    }
}
