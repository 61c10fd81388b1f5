/*
 * Lays list items out along an arc by scrubbing each item's animation clip to a time taken from
 * the vertical offset of the drag panel, with NGUI providing the scrolling, grid and tweens. The
 * items live in two child sets kept at matching indices: grid holds the visible animated items and
 * gridDrag holds their drag counterparts. Redraw brings both sets in line with ItemsCount, and
 * RemoveItem reuses the delegate last given to Redraw. LateUpdate calls updateArc only when the
 * panel has moved or dirty is set. RemoveItem runs a timer chain that keeps Locked true until it
 * ends.
 */
using System;
using System.Timers;

using UnityEngine;

using Timer = SolriVio.Base.Timer;

namespace SolriVio.Client.Olympus
{
    public class ScrollableArcList : MonoBehaviour
    {
        [SerializeField] private GameObject grid;
        [SerializeField] private GameObject gridDrag;
        [SerializeField] private GameObject arcSlider;
        /// <summary>
        /// Height of one item in the drag collider, separate from uiGrid.cellHeight, which is the
        /// spacing between rows.
        /// </summary>
        [SerializeField] private int gridCellHeight;

        /// <summary>
        /// Stored by Redraw so RemoveItem can redraw the items without being given the delegate
        /// again.
        /// </summary>
        private Action<int> redrawDelegate;

        private int itemsCount;
        /// <summary>
        /// Set by the ItemsCount setter, and also set directly by RemoveItem when it hides the last
        /// remaining child.
        /// </summary>
        private bool isEmpty;

        /// <summary>
        /// Parent of gridDrag that carries the UIScrollView, UIPanel and SpringPanel. Its local y
        /// is the scroll offset that drives the arc.
        /// </summary>
        private GameObject ItemListDrag;
        private UIGrid uiGrid;
        /// <summary>
        /// Full height of the scroll view's content bounds, cached in Redraw. updateArcSlider
        /// compares it with the panel height.
        /// </summary>
        private float scrollBoundHeight;
        private ArcListItemScaleConfig arcListItemScaleConfig;

        private int currentItemIndex;

        public event Action<int> OnCurrentItemSet;
        public event Action OnItemsEmpty;

        private Transform currentItemTransform;

        /// <summary>
        /// Panel y at the last arc update. LateUpdate compares against it to detect movement.
        /// </summary>
        private float lastDeltaY;
        /// <summary>
        /// Starts true so the first LateUpdate draws the arc even before any scrolling.
        /// </summary>
        private bool dirty = true;
        private bool shouldReposition = false;
        /// <summary>
        /// Number of rows one pass of an item's clip spans, recomputed in updateItemArc. RemoveItem
        /// uses it to time a one-row rewind.
        /// </summary>
        private int arcSegCount;
       
        private void Awake()
        {
            // Speed 0 stops the clip from advancing by itself; updateArcSlider sets its time by
            // hand.
            arcSlider.animation.playAutomatically = false;
            arcSlider.animation[arcSlider.animation.clip.name].speed = 0;

            unlockItem();

            ItemListDrag = gridDrag.transform.parent.gameObject;

            uiGrid = gridDrag.GetComponent<UIGrid>();

            arcListItemScaleConfig = GetComponent<ArcListItemScaleConfig>();
        }

        public bool Locked { get; private set; }

        public int ItemsCount
        {
            private get
            {
                return itemsCount;
            }
            set
            {
                itemsCount = value;
                // A count of zero or below marks the list as empty.
                isEmpty = (itemsCount <= 0);
            }
        }

        public int GetCurrentItemIndex()
        {
            return currentItemIndex;
        }

        /// <summary>
        /// Indexes grid children directly; Redraw keeps them named Item1..ItemN in index order.
        /// </summary>
        public GameObject GetListItem(int itemIndex)
        {
            Transform trans = grid.transform.GetChild(itemIndex);
            return trans.gameObject;
        }

        public void ResetArcList()
        {
            SetDefaultItem(0, true);
        }

        /// <summary>
        /// Does not raise OnCurrentItemSet, and an out-of-range index is ignored.
        /// </summary>
        public void SetSelectedItem(int index)
        {
            setItemSelected(index, false);
        }

        public void SetDefaultItem(int index)
        {
            SetDefaultItem(index, true);
        }

        /// <summary>
        /// With autoRoll the panel springs to the item's offset; without it the panel jumps there
        /// at once.
        /// </summary>
        public void SetDefaultItem(int index, bool autoRoll)
        {
            if (autoRoll)
            {
                setAutoRollToDefaultItem(index);
                return;
            }

            setNotAutoRollToDefaultItem(index);
        }

        public void SetDirty()
        {
            dirty = true;
        }

        public void RemoveItem(int itemIndex)
        {
            // Stays locked through the whole timer chain; each finishing branch unlocks.
            lockItem();

            GameObject goItem = grid.transform.GetChild(itemIndex).gameObject;

            // Decremented before the animation, so the selection later in the chain already sees
            // the new count.
            ItemsCount--;

            Vector3 tweenScaleFrom = Vector3.one;
            Vector3 tweenScaleTo = Vector3.one;

            // When only one child is left it is hidden and kept as the clone template instead of
            // being destroyed. Its tween endpoints are saved because TweenScale.Begin overwrites
            // them.
            if (grid.transform.childCount == 1)
            {
                TweenScale tweenScale = goItem.GetComponent<TweenScale>();
                tweenScaleFrom = tweenScale.from;
                tweenScaleTo = tweenScale.to;
            }

            TweenScale.Begin(goItem, arcListItemScaleConfig.EnlargeDuration, arcListItemScaleConfig.EnlargeScale);

            // Durations are in seconds and are converted to milliseconds for the timer, so 0.2
            // becomes 200.
            Timer.SetTimer((double)(arcListItemScaleConfig.EnlargeDuration * 1000F),
                delegate(object s, ElapsedEventArgs e)
                {
                    TweenScale.Begin(goItem, arcListItemScaleConfig.DisappearDuration, arcListItemScaleConfig.DisappearScale);

                    Timer.SetTimer((double)(arcListItemScaleConfig.DisappearDuration * 1000F),
                        delegate(object s2, ElapsedEventArgs e2)
                        {
                            // DestroyImmediate removes the item and its drag counterpart at the
                            // same index at once, so childCount and the indices used below already
                            // reflect the removal.
                            if (grid.transform.childCount > 1)
                            {
                                DestroyImmediate(goItem);
                                GameObject deleteGoItem = gridDrag.transform.GetChild(itemIndex).gameObject;
                                DestroyImmediate(deleteGoItem);
                            }
                            else
                            {
                                // Child 0 has to survive because Redraw clones it, so it is only
                                // hidden and its tween values are restored.
                                isEmpty = true;

                                goItem.SetActive(false);
                                GameObject deleteGoItem = gridDrag.transform.GetChild(itemIndex).gameObject;
                                deleteGoItem.SetActive(false);
                                goItem.GetComponent<TweenScale>().from = tweenScaleFrom;
                                goItem.GetComponent<TweenScale>().to = tweenScaleTo;
                            }

                            // Also true when the decrement above brought ItemsCount to zero while
                            // hidden children remain.
                            if (isEmpty)
                            {
                                unlockItem();

                                if (OnItemsEmpty != null)
                                {
                                    OnItemsEmpty();
                                }

                                return;
                            }

                            // Selects the item that moved into the gap, or the new last item.
                            // Removing index 4 of 5 gives ItemsCount 4, so index 3 is selected and
                            // the event fires.
                            setItemSelected(Mathf.Min(ItemsCount - 1, itemIndex), true);

                            // The removed item was the last child, so nothing needs to slide up
                            // and the list is redrawn straight away.
                            if (itemIndex == grid.transform.childCount)
                            {
                                dirty = true;

                                Redraw(redrawDelegate);

                                unlockItem();

                                // Sends a press release to the scroll view so it settles at its
                                // position after the change.
                                fakePress();

                                return;
                            }

                            float maxAnimTime = 0;

                            // Every item after the gap plays its clip backwards so it slides one
                            // row toward the gap.
                            for (int i = itemIndex; i < grid.transform.childCount; i++)
                            {
                                goItem = grid.transform.GetChild(i).gameObject;
                                AnimationState anim = goItem.animation[goItem.animation.clip.name];
                                anim.speed = -1F;

                                if (i == itemIndex)
                                {
                                    // Time for one row of the clip. A clip length of 2 with
                                    // arcSegCount 6 gives about 0.333.
                                    maxAnimTime = anim.length / arcSegCount; 
                                }
                            }

                            Timer.SetTimer((double)(maxAnimTime * 1000F),
                                delegate(object s3, ElapsedEventArgs e3)
                                {
                                    // Freezes the rewound items. The repositioned grid and Redraw
                                    // then set every clip time from the scroll offset again.
                                    for (int i = itemIndex; i < grid.transform.childCount; i++)
                                    {
                                        goItem = grid.transform.GetChild(i).gameObject;
                                        AnimationState anim = goItem.animation[goItem.animation.clip.name];
                                        anim.speed = 0;
                                    }

                                    shouldReposition = true;
                                    dirty = true;

                                    Redraw(redrawDelegate);

                                    unlockItem();

                                    fakePress();
                                }
                                , false);

                        }
                        , false);
                }
                , false);
        }

        /// <summary>
        /// Brings both child sets in line with ItemsCount by renaming, hiding extras and cloning
        /// child 0 for missing ones. It then calls the delegate for each item and recomputes the
        /// bounds, collider and arc.
        /// </summary>
        public void Redraw(Action<int> redrawItemDelegate)
        {
            this.redrawDelegate = redrawItemDelegate;

            for (int i = 0; i < grid.transform.childCount; i++)
            {
                GameObject gameObject = grid.transform.GetChild(i).gameObject;
                gameObject.name = "Item" + (i + 1).ToString();

                // Children past the count are hidden, not destroyed, so later redraws can reuse
                // them.
                if (i >= ItemsCount)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    gameObject.SetActive(true);
                    // Stopping the clip and setting speed 0 means only updateItemArc's time
                    // decides the pose.
                    gameObject.animation.playAutomatically = false;
                    gameObject.animation.Stop();
                    gameObject.animation[gameObject.animation.clip.name].speed = 0;
                }
            }

            for (int i = 0; i < gridDrag.transform.childCount; i++)
            {
                GameObject gameObject = gridDrag.transform.GetChild(i).gameObject;
                gameObject.name = "Item" + (i + 1).ToString();

                if (i >= ItemsCount)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    gameObject.SetActive(true);
                }
            }

            // Child 0 is the template. RemoveItem never destroys the last child, so this index
            // always exists when called after a removal.
            GameObject prefabItem = grid.transform.GetChild(0).gameObject;

            for (int i = grid.transform.childCount; i < ItemsCount; ++i)
            {
                GameObject instantiateGoItem = Instantiate(prefabItem) as GameObject;
                instantiateGoItem.animation.enabled = true;
                instantiateGoItem.animation.playAutomatically = false;
                instantiateGoItem.name = "Item" + (i + 1).ToString();
                instantiateGoItem.transform.parent = grid.transform;
                instantiateGoItem.transform.position = prefabItem.transform.position;
                instantiateGoItem.transform.rotation = prefabItem.transform.rotation;
                instantiateGoItem.transform.localScale = prefabItem.transform.localScale;
                
                // New children need a grid layout pass, done once after the loop.
                shouldReposition = true;

                instantiateGoItem.animation[instantiateGoItem.animation.clip.name].speed = 0;
            }

            GameObject prefabItemDrag = gridDrag.transform.GetChild(0).gameObject;

            for (int i = gridDrag.transform.childCount; i < ItemsCount; ++i)
            {
                GameObject instantiateGoItemDrag = Instantiate(prefabItemDrag) as GameObject;
                instantiateGoItemDrag.name = "Item" + (i + 1).ToString();
                instantiateGoItemDrag.transform.parent = gridDrag.transform;
                instantiateGoItemDrag.transform.position = prefabItemDrag.transform.position;
                instantiateGoItemDrag.transform.rotation = prefabItemDrag.transform.rotation;
                instantiateGoItemDrag.transform.localScale = prefabItemDrag.transform.localScale;
            }

            for (int i = 0; i < ItemsCount; i++)
            {
                // Called for every index from 0 to ItemsCount-1, after both child sets have enough
                // items.
                redrawItemDelegate(i);

                GameObject gameObject = GetListItem(i);
                gameObject.animation.enabled = true;

                UIButtonMessage[] uiButtonMessages = gameObject.GetComponentsInChildren<UIButtonMessage>(true);

                foreach (UIButtonMessage uiButtonMessage in uiButtonMessages)
                {
                    // Button messages from the item are aimed at this component's GameObject, so
                    // clicks reach its handlers.
                    uiButtonMessage.target = this.gameObject;
                }

                UIDragScrollViewEx[] dragScrollViewExs = gameObject.GetComponentsInChildren<UIDragScrollViewEx>(true);

                foreach (UIDragScrollViewEx uiDragScrollViewEx in dragScrollViewExs)
                {
                    // Dragging on any part of an item scrolls the shared list panel.
                    uiDragScrollViewEx.scrollView = ItemListDrag.GetComponent<UIScrollView>();
                }
            }

            if (shouldReposition)
            {
                // Lays the children out once by hand and leaves the grid component disabled.
                uiGrid.enabled = false;
                uiGrid.Reposition();
                shouldReposition = false;
            }

            // Extents are half-sizes, so doubling gives the full content height.
            scrollBoundHeight = ItemListDrag.GetComponent<UIScrollView>().bounds.extents.y * 2;

            calcCollider();

            arcSlider.animation.Stop();

            updateArc(ItemListDrag.transform.localPosition.y);
        }

        /// <summary>
        /// Finds which grid item contains the clicked object by checking ancestry against each
        /// child in order.
        /// </summary>
        private void onSelectItem(GameObject go)
        {
            int itemIndex = -1;

            for (int i = 0; i < grid.transform.childCount; ++i)
            {
                Transform item = grid.transform.GetChild(i);

                if (go.transform.IsChildOf(item))
                {
                    itemIndex = i;
                    break;
                }
            }

            // Selecting the current item again raises no event.
            if (currentItemIndex == itemIndex)
            {
                return;
            }

            int preItemIndex = currentItemIndex;
            currentItemIndex = itemIndex;

            // The drag collider is recomputed only when the selection enters or leaves either end
            // of the list.
            if (preItemIndex == 0 || preItemIndex == ItemsCount - 1 || 
                currentItemIndex == 0 || currentItemIndex == ItemsCount - 1)
            {
                calcCollider();
            }

            if (OnCurrentItemSet != null)
            {
                OnCurrentItemSet(currentItemIndex);
            }
        }

        private void setAutoRollToDefaultItem(int index)
        {
            SetSelectedItem(index);

            float offsetY = defaultYOffest(index);

            // A SpringPanel is added if missing, and its target y animates the panel to the
            // offset.
            var springPanel = ItemListDrag.GetComponent<SpringPanel>();

            if (springPanel == null)
            {
                springPanel = ItemListDrag.AddComponent<SpringPanel>();
            }

            springPanel.enabled = true;

            springPanel.target.y = offsetY;

            dirty = true;
        }

        private void setNotAutoRollToDefaultItem(int index)
        {
            SetSelectedItem(index);

            float offestY = defaultYOffest(index);

            // Moves the panel and shifts its clip offset by the opposite amount, so the visible
            // region follows the move.
            var localPosition = ItemListDrag.transform.localPosition;
            localPosition.y = offestY;
            ItemListDrag.transform.localPosition = localPosition;

            var uiPanel = ItemListDrag.GetComponent<UIPanel>();
            var clipOffset = uiPanel.clipOffset;
            clipOffset.y = -offestY;
            uiPanel.clipOffset = clipOffset;

            var springPanel = ItemListDrag.GetComponent<SpringPanel>();

            // Updating an existing spring's target keeps it from pulling the panel back to an old
            // position.
            if (springPanel != null)
            {
                springPanel.target.y = offestY;
            }

            dirty = true;
        }

        /// <summary>
        /// Uses 1-based positions. Panel 300, cell 100 and 10 items give visibleItemNum 4,
        /// centerIndex 2 and rightEdgeIndex 9. Index 4 returns (5-2)*100 = 300, and index 8 is
        /// clamped to (9-2)*100 = 700.
        /// </summary>
        private float defaultYOffest(int index)
        {
            // This local is the panel clip height, not the cached content height field.
            float scrollBoundHeight = ItemListDrag.GetComponent<UIPanel>().baseClipRegion.w;
            int visibleItemNum = (int)(scrollBoundHeight / uiGrid.cellHeight) + 1;
            int centerIndex = (visibleItemNum - 1) / 2 + 1;
            int rightEdgeIndex = itemsCount - centerIndex + 1;

            if (index + 1 <= centerIndex)
            {
                return 0;
            }
            else if (index + 1 < rightEdgeIndex)
            {
                return (index + 1 - centerIndex) * uiGrid.cellHeight;
            }
            else 
            {
                // With too few items to fill the panel, rightEdgeIndex is not past centerIndex and
                // the offset stays 0.
                if (rightEdgeIndex - centerIndex > 0)
                {
                    return (rightEdgeIndex - centerIndex) * uiGrid.cellHeight;
                }
                else 
                {
                    return 0;
                }
            }
        }

        private void calcCollider()
        {
            var collider = gridDrag.GetComponent<BoxCollider>();

            Vector3 center, size;
            calcDragRegion(false, out center, out size);
            collider.center = center;
            collider.size = size;
        }

        /// <summary>
        /// Collider height is spacing times the gaps plus one full cell. Five active items, cell
        /// 100 and gridCellHeight 120 give 520 with center -200, so the box reaches 60 above the
        /// first item. gridCellHeight / 2 is integer division.
        /// </summary>
        private void calcDragRegion(bool considerScale, out Vector3 center, out Vector3 size)
        {
            var collider = gridDrag.GetComponent<BoxCollider>();

            int activeChildCount = 0;

            foreach (Transform t in gridDrag.transform)
            {
                if (t.gameObject.activeSelf)
                {
                    ++activeChildCount;
                }
            }

            size = collider.size;
            size.y = (activeChildCount - 1) * uiGrid.cellHeight + gridCellHeight;

            center = collider.center;
            center.y = -size.y / 2 + gridCellHeight / 2;

            // Only an enlarged first or last item changes the box. A scale of 1.5 with height 120
            // adds 30 to the size and shifts the center 15 toward that end.
            if (considerScale)
            {
                if (currentItemIndex != 0 && currentItemIndex != activeChildCount - 1)
                {
                    return;
                }

                TweenScale tweenScale = grid.transform.GetChild(currentItemIndex).gameObject.GetComponent<TweenScale>();

                if (tweenScale == null)
                {
                    return;
                }

                float scale = tweenScale.to.y;
                float offsetY = gridCellHeight * (scale - 1) / 2;

                size.y += offsetY;

                if (currentItemIndex == 0)
                {
                    center.y += offsetY / 2;
                }
                else 
                {
                    center.y -= offsetY / 2;
                }
            }
        }

        private void lockItem()
        {
            Locked = true;
        }

        private void unlockItem()
        {
            Locked = false;
        }

        private void setItemSelected(int itemIndex, bool triggerEvent)
        {
            if (itemIndex < 0 || itemIndex >= ItemsCount)
            {
                return;
            }

            currentItemIndex = itemIndex;

            if (triggerEvent)
            {
                if (OnCurrentItemSet != null)
                {
                    OnCurrentItemSet(currentItemIndex);
                }
            }
        }

        private void fakePress()
        {
            ItemListDrag.GetComponent<UIScrollView>().Press(false);
        }

        void LateUpdate()
        {
            float deltaY = ItemListDrag.transform.localPosition.y;

            // The threshold ignores float noise, so a still panel does not trigger a redraw every
            // frame.
            if (Mathf.Abs(deltaY - lastDeltaY) > 0.000001f)
            {
                dirty = true;
            }

            if (!dirty)
            {
                return;
            }

            updateArc(deltaY);
        }

        private void updateArc(float deltaY)
        {
            updateItemArc(deltaY);

            updateArcSlider(deltaY);

            lastDeltaY = deltaY;
            dirty = false;
        }

        private void updateItemArc(float deltaY)
        {
            // rowCount is the scroll offset in rows. Panel 300 and cell 100 give arcSegCount 5; at
            // deltaY 150, item 3 gets (3-1.5)/5 = 0.3 of its clip length.
            float rowCount = deltaY / uiGrid.cellHeight;
            float uiPanelHeight = ItemListDrag.GetComponent<UIPanel>().baseClipRegion.w;
            int visibleItemNum = (int)(uiPanelHeight / uiGrid.cellHeight) + 1;
            arcSegCount = visibleItemNum + 2 - 1;

            int itemIndex = 0;

            foreach (Transform t in grid.transform)
            {
                ++itemIndex;

                AnimationState anim = t.animation[t.animation.clip.name];
                float frameIndex = itemIndex - rowCount;
                float time = frameIndex / arcSegCount;
                anim.time = time * anim.length;

                // The clips run at speed 0, so Play followed by Sample applies the pose at the set
                // time without advancing it.
                if (!t.animation.isPlaying)
                {
                    t.animation.Play();
                    t.animation.Sample();
                }
            }
        }

        private void updateArcSlider(float deltaY)
        { 
            float uiPanelHeight = ItemListDrag.GetComponent<UIPanel>().baseClipRegion.w;

            // When all content fits inside the panel there is nothing to scroll, so the slider is
            // hidden.
            if (scrollBoundHeight <= uiPanelHeight)
            {
                arcSlider.SetActive(false);
                return;
            }

            arcSlider.SetActive(true);

            // Offset as a share of the scrollable range. Bounds 1000 and panel 300 give a range of
            // 700, so deltaY 350 gives 0.5, and overscroll is clamped to the ends.
            float fraction = deltaY / (scrollBoundHeight - uiPanelHeight);
            AnimationState anim = arcSlider.animation[arcSlider.animation.clip.name];
            anim.time = anim.length * Mathf.Clamp01(fraction);

            if (!arcSlider.animation.isPlaying)
            {
                arcSlider.animation.Play();
                arcSlider.animation.Sample();
            }
        }
    }
}
