/*
 * Base panel for choosing how many times to repeat a clean-up, by dragging a horizontal strip of
 * number labels. Awake caches widgets through GameObjectRef and copies the grid's cell width. Init
 * runs the subclass scroll-view setup before redraw. While the SpringPanel is enabled, Update
 * turns the strip's x offset into cleanUpTimes, and setDefaultSection does the reverse for a
 * default count. Subclasses call didCleanUpMissionResult, which raises the close event and then
 * the open-result event.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;
using System.Collections.Generic;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class BaseCleanUpMissionPanel : SubGUIBehaviour
    {

        protected GameObject goTimesScrollView;
        protected GameObject goGrid;
        protected GameObject goLevelUpNotifyStart;
        protected GameObject goLevelUpNotifyEnd;
		protected GameObject[] numberSprites;
        protected UILabel labelDescription;
        protected UILabel labelVitalityCost;
        protected UILabel labelVitalityRemain;
        protected UILabel labelHintCleanUpTimes;
        protected float cellWidth;
		protected int cleanUpTimes;
		private GameObject goNumTemplate;

		public int CleanUpTimes { get { return cleanUpTimes; } }
		/// <summary>
		/// Starts at -1 until a caller assigns a stage.
		/// </summary>
		public int SelectedStage = -1;
		
		public event Action OnCloseCleanUpMissionPanel;
		public event Action<int, int, Dictionary<RewardType, int>, Dictionary<int, int>> OnOpenCleanUpResultPanel;
		
		public event Action OnReturnFromCleanUpMissionPanel;
		
        protected virtual void Awake()
        {
            GameObjectRef pRef = GetComponent<GameObjectRef>();
            goTimesScrollView = pRef["TimesScroll"];
            goGrid = goTimesScrollView.GetComponentInChildren<UIGrid>().gameObject;
            // Copied once here, so later changes to the grid's cellWidth do not affect the count
            // math or label placement.
            cellWidth = goGrid.GetComponent<UIGrid>().cellWidth;
            goLevelUpNotifyStart = pRef["LabelGuideStart"];
            goLevelUpNotifyEnd = pRef["LabelGuideEnd"];
            goNumTemplate = pRef["LabelTemplate"];

            labelHintCleanUpTimes = pRef["GuideTimes"].GetComponent<UILabel>();
            labelDescription = pRef["Description"].GetComponent<UILabel>();
            labelVitalityCost = pRef["Vitality_Cost"].GetComponent<UILabel>();
            labelVitalityRemain = pRef["Vitality_Remain"].GetComponent<UILabel>();

			// The template stays hidden so that only its instantiated copies show.
			goNumTemplate.SetActive(false);
        }

        public override void Init()
        {
			base.Init();
			
            // Setup runs first so that a count chosen during it is what the redraw hooks display.
            initCleanUpTimesScrollView();
            redraw();
        }
		
		public override void Close()
		{
			base.Close();
			gameObject.SetActive(false);
		}

        void Update()
        {
            // The count is recomputed only while the SpringPanel is enabled; on other frames
            // Update returns at once.
            SpringPanel springPanel = goTimesScrollView.GetComponent<SpringPanel>();
            if (!springPanel.enabled)
            {
                return;
            }
            UIScrollView scrollView = goTimesScrollView.GetComponent<UIScrollView>();
            float relativeScrollViewPositionX = Math.Abs(scrollView.transform.localPosition.x);
            // Example: x = -250 with cellWidth 100 gives 2.5, Math.Round rounds half to even to 2,
            // so cleanUpTimes is 3. Abs gives a positive offset the same count as the matching
            // negative one.
            cleanUpTimes = (int)Math.Round(relativeScrollViewPositionX / cellWidth) + 1;
            // Only the cost depends on the count, so it is the only part redrawn each frame.
            redrawVitalityCost();
        }
		
		protected void didCleanUpMissionResult(int mission, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
		{
			// Close is raised before open-result, and each event is raised only if it has
			// subscribers.
			if (OnCloseCleanUpMissionPanel != null)
				OnCloseCleanUpMissionPanel();
			
			if (OnOpenCleanUpResultPanel != null)
				OnOpenCleanUpResultPanel (mission, times, propRewards, itemRewards);
		}
		
        /// <summary>
        /// Cell n sits at (n - 1) * cellWidth, since the snap formula maps offset k cells to count k + 1.
        /// </summary>
        protected void createNumberLabel(int number)
        {
            GameObject newGameObject = (GameObject)Instantiate(goNumTemplate);
            newGameObject.SetActive(true);
            newGameObject.name = string.Format("Number{0}", number);
            // Copies take the panel's layer so they are drawn and hit-tested with it.
            newGameObject.layer = this.gameObject.layer;
            newGameObject.transform.parent = goGrid.transform;
            newGameObject.transform.localPosition = new Vector3((number - 1) * cellWidth, 0f, 0f);
            newGameObject.transform.localScale = Vector3.one;

            // The drag script and a collider one cell wide and 80 high let a drag that starts on a
            // number move the strip.
            newGameObject.AddComponent<UIDragScrollView>();
            BoxCollider boxCollider = newGameObject.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(cellWidth, 80f, 0f);
            boxCollider.center = new Vector3(0f, 0f, -10f);
            UILabel label = newGameObject.GetComponent<UILabel>();
            label.text = number.ToString();
        }

        protected void setDefaultSection()
        {
            selectDefaultCleanUpTimes();

            // Inverse of the Update formula: a count of 3 with cellWidth 100 gives offset 200, so
            // the view sits at x -200, and Update maps 200 / 100 + 1 back to 3.
            float offsetX = cellWidth * (cleanUpTimes - 1);
            Vector3 scrollViewPos = goTimesScrollView.transform.localPosition;
            scrollViewPos.x = -offsetX;
            goTimesScrollView.transform.localPosition = scrollViewPos;

            UIPanel panel = goTimesScrollView.GetComponent<UIPanel>();
            Vector2 clipPos = panel.clipOffset;
            // The clip offset moves opposite to the panel, so the visible window stays fixed on
            // screen while the content shifts.
            clipPos.x = offsetX;
            panel.clipOffset = clipPos;

            SpringPanel springPanel = goTimesScrollView.GetComponent<SpringPanel>();
            // The spring target is aligned as well, so an enabled SpringPanel does not pull the
            // strip back toward its old target.
            springPanel.target.x = -offsetX;
        }

        /// <summary>
        /// These hooks are empty here; subclasses override them.
        /// </summary>
        protected virtual void redrawLabelCaption() { }
        protected virtual void redrawVitalityCost() { }
        protected virtual void redrawVitalityRemain() { }
        protected virtual void redrawGuideCleanUpTimes() { }
        protected virtual void selectDefaultCleanUpTimes() { }
        protected virtual void initCleanUpTimesScrollView() { }

        private void redraw()
        {
            redrawLabelCaption();
            redrawVitalityCost();
            redrawVitalityRemain();

            redrawGuideCleanUpTimes();
        }

        private void OnClickLeaveButton()
        {
			// The return event is raised before Close, so handlers run while the panel is still
			// active.
			if (OnReturnFromCleanUpMissionPanel != null)
				OnReturnFromCleanUpMissionPanel();
			
			Close();
        }
    }
}
