/*
 * Keeps a single stack of open GUI panels, the camera poses and highlighted object of each, and
 * switches between them as tabs are opened and panels closed. A tab is mapped to its panel and tab
 * index. The first panel on an empty stack may play a camera appear animation, which blocks
 * further opens and closes until it finishes; later panels hide the one below and move the camera
 * at once. Closing pops the top panel: the one below is shown again, or, for the last one, the
 * camera returns and CurrentPanel becomes None. Before a panel opens, the character visibility
 * flags are saved and the panel's class attributes are applied, and the saved flags come back on
 * close. Init must run first: it builds the tab tables, scans the attributes and hooks the stage
 * events that reset, hide or restore the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class GUIManager
	{
		/// <summary>
		/// Raised only when a panel opens on an empty stack, before the highlight and camera
		/// animation; panels opened on top of another do not raise it.
		/// </summary>
		public event Action<GUIPanel> OnPreGUIPanelAppear;
		/// <summary>
		/// Raised only when the last panel closes through CloseGUI, after its character state is
		/// restored; ResetGUIs does not raise it.
		/// </summary>
		public event Action<GUIPanel> OnGUIPanelDisappear;
		
		//--------------------------------------------------------------------------------------------------
		public static GUIManager Instance
		{
			get { return instance; }
		}
		
		/// <summary>
		/// Set as soon as an open is accepted, before any animation ends, so repeating the same
		/// open during the animation is ignored; during a first-panel animation it already names a
		/// panel that is not yet on the stack.
		/// </summary>
		public GUIPanel CurrentPanel		{ get; private set; }

		//--------------------------------------------------------------------------------------------------
		private static readonly GUIManager instance = new GUIManager();
		/// <summary>
		/// The top entry is the visible panel; entries below are hidden but not disposed until
		/// popped.
		/// </summary>
		private Stack<GUIPanelInfo> panelStack;
		//存放每个GUI打开时Character的状态，GUI关闭时恢复character
		private Dictionary<GUIPanel, GUIPanelCharacterInfo> panelToCharacterInfo;
		/// <summary>
		/// The order of tabs in each list gives the index passed to the panel's SetGUITab.
		/// </summary>
		private Dictionary<GUIPanel, List<GUITab>> panelToTabs;
		/// <summary>
		/// Reverse of panelToTabs, filled with Add, so each tab may appear under only one panel.
		/// </summary>
		private Dictionary<GUITab, GUIPanel> tabToPanel;
		/// <summary>
		/// These three tables are filled by generatePanelAttribute, keyed by the panel parsed from
		/// the behaviour class name.
		/// </summary>
		private Dictionary<GUIPanel, ShowCharacterNameAttribute> allShowCharacterNameAttributes;
		private Dictionary<GUIPanel, ShowCharacterAttribute> allShowCharacterAttributes;
		private Dictionary<GUIPanel, ShowOtherCharactersAttribute> allShowOtherCharactersAttributes;
		/// <summary>
		/// Object currently moved to the highlight layer, or null when nothing is highlighted.
		/// </summary>
		private GameObject highlightGo;
		/// <summary>
		/// Only one layer is saved, so the current highlight must be cancelled before another
		/// object is highlighted to restore the right layer.
		/// </summary>
		private int layerBeforeHighlight;
		//播放动画的过程中点击键盘按键会使得面板错误的关闭，例如进入战斗，用此限制界面关闭
		private bool isPlayingAnim;
		private bool mainButtonShowed;

		//--------------------------------------------------------------------------------------------------
		private GUIManager()
		{
			CurrentPanel = GUIPanel.None;
			
			panelStack = new Stack<GUIPanelInfo>();
			panelToCharacterInfo = new Dictionary<GUIPanel, GUIPanelCharacterInfo>();
			panelToTabs = new Dictionary<GUIPanel, List<GUITab>>();
			tabToPanel = new Dictionary<GUITab, GUIPanel>();
			allShowCharacterNameAttributes = new Dictionary<GUIPanel, ShowCharacterNameAttribute>();
			allShowCharacterAttributes = new Dictionary<GUIPanel, ShowCharacterAttribute>();
			allShowOtherCharactersAttributes = new Dictionary<GUIPanel, ShowOtherCharactersAttribute>();
			
			isPlayingAnim = false;
		}

		//--------------------------------------------------------------------------------------------------
		public void Init()
		{
			// Replaces the table made in the constructor; Init is meant to run once, since a
			// second run would Add the same tabs to tabToPanel again and throw.
			panelToTabs = new Dictionary<GUIPanel, List<GUITab>>()
			{
				{ GUIPanel.Adventure, new List<GUITab>() { GUITab.Adventure } },
				{ GUIPanel.CombatFormation, new List<GUITab>() { GUITab.CombatFormation } },
				{ GUIPanel.Conjure, new List<GUITab>() { GUITab.Conjure } },
				{ GUIPanel.Dialog, new List<GUITab>() { GUITab.Dialog } },
				{ GUIPanel.Divinity, new List<GUITab>() { GUITab.Divinity } },
				{ GUIPanel.DragonTreasure, new List<GUITab>() { GUITab.Dragon } },				
				{ GUIPanel.Equipment, new List<GUITab>() { GUITab.StrengthenEquipment, GUITab.UpgradeEquipment } },
				{ GUIPanel.Exchange, new List<GUITab>() { GUITab.Shop, GUITab.ItemExchange, GUITab.Exchange } },
				{ GUIPanel.ForceComparison, new List<GUITab>() { GUITab.ForceComparison } },
				{ GUIPanel.Goddess, new List<GUITab>() { GUITab.Goddess } },
				{ GUIPanel.GodTrial, new List<GUITab>() { GUITab.GodTrial } },				
				{ GUIPanel.Honor, new List<GUITab>() { GUITab.Honor } },
				{ GUIPanel.Mission, new List<GUITab>() { GUITab.Mission, GUITab.EliteMission } },
				{ GUIPanel.MissionReward, new List<GUITab>() { GUITab.MissionReward } },
				{ GUIPanel.NPCLock, new List<GUITab>() { GUITab.NPCLock } },
				{ GUIPanel.Pet, new List<GUITab>() { GUITab.Character, GUITab.Skill, GUITab.Quality } },
				{ GUIPanel.PVP, new List<GUITab>() { GUITab.PVP } },
				{ GUIPanel.ResourceAcquire, new List<GUITab>() { GUITab.ResourceAcquire } },
				{ GUIPanel.Reward, new List<GUITab>() { GUITab.Reward } },
				{ GUIPanel.SlaveGuardFormation, new List<GUITab>() { GUITab.SlaveGuardFormation } },
				{ GUIPanel.SynthesizeDemonSoul, new List<GUITab>() { GUITab.DemonSoul } },
				{ GUIPanel.TaskComplete, new List<GUITab>() { GUITab.TaskComplete } },
				{ GUIPanel.Task, new List<GUITab>() { GUITab.Task } },
				{ GUIPanel.VIP, new List<GUITab>() { GUITab.VIP } },
				{ GUIPanel.SignIn, new List<GUITab>() { GUITab.SignIn } },
				{ GUIPanel.CommonReward, new List<GUITab>() { GUITab.CommonReward } },
				{ GUIPanel.CharacterLevelUp, new List<GUITab>() { GUITab.CharacterLevelUp } },
				{ GUIPanel.TitanFormation, new List<GUITab>() { GUITab.TitanFormation } },
				{ GUIPanel.Notice, new List<GUITab>() { GUITab.Notice } },
				{ GUIPanel.SlaveFunction, new List<GUITab>() { GUITab.SlaveFunction } },
				{ GUIPanel.Chat, new List<GUITab>() { GUITab.WorldChat } },
				{ GUIPanel.SlaveFormation, new List<GUITab>() { GUITab.SlaveFormation } },
				{ GUIPanel.ArenaFormation, new List<GUITab>() { GUITab.ArenaFormation } },
				{ GUIPanel.TrialSiteFormation, new List<GUITab>() { GUITab.TrialSiteFormation } },
				{ GUIPanel.CombatReward, new List<GUITab>() { GUITab.CombatReward } },
				{ GUIPanel.Mail, new List<GUITab>() { GUITab.Mail } },
				{ GUIPanel.Setting, new List<GUITab>() { GUITab.Setting } },
				{ GUIPanel.Package, new List<GUITab>() { GUITab.Package } },
				{ GUIPanel.PVPGuardFormation, new List<GUITab>() { GUITab.PVPGuardFormation } },
				{ GUIPanel.SanctuaryFormation, new List<GUITab>() { GUITab.SanctuaryFormation } },
				{ GUIPanel.SanctuaryGuardFormation, new List<GUITab>() { GUITab.SanctuaryGuardFormation } },
			};
			
			// Example: Exchange lists Shop, ItemExchange and Exchange, so all three tabs map to
			// GUIPanel.Exchange and ItemExchange gets index 1.
			foreach (var panel in panelToTabs.Keys)
			{
				foreach (var tab in panelToTabs[panel])
				{
					tabToPanel.Add(tab, panel);
				}
			}
			
			generatePanelAttribute();
			// A stage change closes every panel; adding an overlay stage hides the top panel and
			// removing it shows that panel again.
			GameStageManager.Instance.OnPreChangeStage += handleOnPreChangeStage;
			GameStageManager.Instance.OnPreAddStageToOverlay += handleOnPreAddStageToOverlay;
			GameStageManager.Instance.OnOverlayStageRemoved += handleOnOverlayStageRemoved;
		}
		
		//--------------------------------------------------------------------------------------------------
		public void OpenGUI(GUITab guiTab, bool activateBackground = true)
		{
			// Focuses the camera on the player's own character and highlights nothing.
			var character = CharacterManager.Instance.MyCharacter;
			OpenGUI(guiTab, character.transform.position, null, activateBackground);
		}
		
		public void OpenGUI(
			GUITab guiTab,
			Vector3 focusTarget,
			GameObject highlightGo = null,
			bool activateBackground = true)
		{
			// An unknown tab resolves to GUIPanel.None, which openGUI ignores.
			openGUI(getPanel(guiTab), focusTarget, highlightGo, activateBackground, getGUITabIndex(guiTab));
		}
		
		public void CloseGUI(GUIPanel guiPanel, bool inactivateBackground = true, bool directly = false)
		{
			// Only the top panel can be closed; a request for any other panel, or one made while
			// an animation plays, is dropped without effect.
			if (guiPanel == GUIPanel.None)
				return;
			
			if (isPlayingAnim)
				return;
			
			if (guiPanel != lastPanel)
				return;
			
			// The last panel needs the camera and background restored; otherwise the panel below
			// is shown again.
			if (PanelCount == 1)
				closeFirstPanel(inactivateBackground, directly);
			else
				closeSubsequentPanel();
		}

		/// <summary>
		/// Closes every panel at once with no animation, restoring character visibility for each.
		/// </summary>
		public void ResetGUIs()
		{
			if (PanelCount <= 0)
				return;
			
			GUIPanelInfo panelInfo = null;
			while (PanelCount > 0)
			{
				// Each pop disposes the panel; after the loop panelInfo holds the bottom panel,
				// whose OldCameraTransform is the camera before any GUI opened.
				panelInfo = closeLastPanel();
				onClosePanel(panelInfo.Panel);
			}
			
			// Only the bottom panel's delegate runs, so the camera jumps straight back to its
			// pre-GUI pose.
			var disappearDelegate = CameraAnimationCore.Instance.GetDisappearDirectlyDelegate(panelInfo.Panel);
			if (disappearDelegate != null)
				disappearDelegate(panelInfo.OldCameraTransform);
	
			// The background is turned off without smoothing, and OnGUIPanelDisappear is not
			// raised here.
			cancelHighlightObject();
			disableBackground(false);
			CurrentPanel = GUIPanel.None;
		}

		//--------------------------------------------------------------------------------------------------
		//根据配置表里字段，返回GUIPanel
		//--------------------------------------------------------------------------------------------------
		public GUIPanel GetGUIPanel(string panelName)
		{
			if (string.IsNullOrEmpty(panelName))
				return GUIPanel.None;
			
			try
			{
				// Enum.Parse is case-sensitive and also accepts a numeric string; any other
				// unknown name throws and is turned into GUIPanel.None below.
				return (GUIPanel)Enum.Parse(typeof(GUIPanel), panelName);;
			}
			catch (Exception exc)
			{
				OlympusDebug.LogWarning("GUI", exc);
				return GUIPanel.None;
			}
		}

		//--------------------------------------------------------------------------------------------------
		private bool isPanelOpened(GUIPanel guiPanel)
		{
			if (PanelCount <= 0)
				return false;
			
			// Stack enumeration runs from the top down.
			foreach (var panelInfo in panelStack)
			{
				if (panelInfo.Panel == guiPanel)
					return true;
			}
			
			return false;
		}
		
		private bool isMultipleInstanceAllowed(GUIPanel guiPanel)
		{
			// A panel with no loaded behaviour counts as single-instance with zero instance times.
			var behaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (behaviour == null)
				return false;
			
			return behaviour.AllowMultipleInstance;
		}
		
		private int multipleInstanceTimes(GUIPanel guiPanel)
		{
			var behaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (behaviour == null)
				return 0;
			
			return behaviour.MultipleInstanceTimes;
		}
		
		//--------------------------------------------------------------------------------------------------
		//返回集合中元素的个数
		//--------------------------------------------------------------------------------------------------
		public int PanelCount
		{
			get { return panelStack.Count; }
		}
		
		//查看堆栈顶的元素
		private GUIPanel lastPanel
		{
			// 注意一下逻辑，先判断堆栈中元素的个数是否大于0,是则返回stack的top的面板，否则返回No
			get { return PanelCount > 0 ? panelStack.Peek().Panel : GUIPanel.None; }
		}

		public bool HasGUI
		{
			get { return CurrentPanel != GUIPanel.None; }
		}
		
		private void openGUI(
			GUIPanel guiPanel,
			Vector3 focusTarget,
			GameObject highlightGo = null,
			bool activateBackground = true,
			int guiTabIndex = 0)
		{
			// Opening the panel that is already current does nothing, even with a different tab.
			if (guiPanel == GUIPanel.None || guiPanel == CurrentPanel)
				return;
			
			if (isPlayingAnim)
				return;
			
			CurrentPanel = guiPanel;
			// A single-instance panel already on the stack is brought back to the top instead of
			// pushed again.
			if (isPanelOpened(guiPanel) && !isMultipleInstanceAllowed(guiPanel))
			{
				// Example: with Pet, Equipment, Package (Package on top), opening Pet pops Package
				// then Equipment. The loop ends because isPanelOpened found the panel.
				while (panelStack.Peek().Panel != guiPanel)
				{
					var panelInfo = closeLastPanel();
					onClosePanel(panelInfo.Panel);
				}
				
				cancelHighlightObject();
				// Returns the camera to the pose recorded when this panel was first shown.
				CameraAnimationCore.Instance.UnfocusOnDirectly(panelStack.Peek().DestCameraTransform);
				highlightObject(panelStack.Peek().HighlightGo);
				
				// setNewTab is true, so the requested tab is applied, but only if the panel's
				// GameObject is inactive.
				reopenLastPanel(guiTabIndex, true);
				return;
			}
			
			// Character state is saved and the panel's attributes applied before any animation
			// starts.
			onOpenPanel(guiPanel);
			if (PanelCount <= 0)
				openFirstPanel(guiPanel, focusTarget, highlightGo, activateBackground, guiTabIndex);
			else
				openSubsequentPanel(guiPanel, focusTarget, highlightGo, activateBackground, guiTabIndex);
		}
		
		private void openFirstPanel(
			GUIPanel guiPanel,
			Vector3 focusTarget,
			GameObject highlightGo = null,
			bool activateBackground = true,
			int guiTabIndex = 0)
		{
			if (OnPreGUIPanelAppear != null)
				OnPreGUIPanelAppear(guiPanel);
			
			highlightObject(highlightGo);
			
			var panelInfo = new GUIPanelInfo();
			panelInfo.Panel = guiPanel;
			panelInfo.HighlightGo = highlightGo;
			// The camera pose before the animation, used to move the camera back when this panel
			// closes.
			panelInfo.OldCameraTransform = new CameraTransformInfo()
			{
				Position = Camera.main.transform.position,
				Rotation = Camera.main.transform.rotation
			};
			
			var appearDelegate = CameraAnimationCore.Instance.GetAppearDelegate(guiPanel);
			if (appearDelegate != null)
			{
				// The push happens in the callback, so PanelCount stays 0 and isPlayingAnim blocks
				// OpenGUI and CloseGUI until the animation ends.
				isPlayingAnim = true;
				appearDelegate(focusTarget, () =>
				{
					isPlayingAnim = false;
					if (activateBackground)
						enableBackground(true);
					
					openNewPanel(panelInfo, guiTabIndex);
				});
			}
			else
			{
				if (activateBackground)
					enableBackground(true);
				
				openNewPanel(panelInfo, guiTabIndex);
			}
		}
		
		private void openSubsequentPanel(
			GUIPanel guiPanel,
			Vector3 focusTarget,
			GameObject highlightGo = null,
			bool activateBackground = true,
			int guiTabIndex = 0)
		{
			//取出Stack栈的顶部的面板
			var currentPanel = panelStack.Peek().Panel;
			// The panel below is hidden but kept on the stack, so it can be shown again when this
			// one closes.
			hidePanel(currentPanel);
			cancelHighlightObject();

			//把要打开的面板的一些信息放进一个新的GUIPanelInfo里边	
			var panelInfo = new GUIPanelInfo();
			panelInfo.Panel = guiPanel;
			panelInfo.HighlightGo = highlightGo;
			panelInfo.OldCameraTransform = new CameraTransformInfo()
			{
				Position = Camera.main.transform.position,
				Rotation = Camera.main.transform.rotation
			};
			
			// Later panels move the camera at once, so isPlayingAnim is never set on this path.
			var appearDirectlyDelegate = CameraAnimationCore.Instance.GetAppearDirectlyDelegate(guiPanel);
			if (appearDirectlyDelegate != null)
				appearDirectlyDelegate(focusTarget);
			
			highlightObject(highlightGo);
			if (activateBackground)
				enableBackground(true);
			
			openNewPanel(panelInfo, guiTabIndex);
		}

		private void openNewPanel(GUIPanelInfo panelInfo, int guiTabIndex)
		{
			// Recorded after any camera move, so it is this panel's own view, used when a later
			// open unwinds back to it.
			panelInfo.DestCameraTransform = new CameraTransformInfo()
			{
				Position = Camera.main.transform.position,
				Rotation = Camera.main.transform.rotation
			};
			
			// The panel is pushed, shown, given its tab and only then initialised, so Init sees
			// the chosen tab.
			panelStack.Push(panelInfo);
			toggleGUIPanel(panelInfo.Panel, true);
			setGUITab(panelInfo.Panel, guiTabIndex);
			initPanel(panelInfo.Panel);
		}

		//--------------------------------------------------------------------------------------------------
		private void closeFirstPanel(bool inactivateBackground = true, bool directly = false)
		{
			OlympusDebug.Assert(PanelCount == 1);
			// The panel is popped and disposed at once; the highlight, character restore and
			// CurrentPanel reset wait for the callback.
			var panelInfo = closeLastPanel();
			var callback = new Action(() =>
			{
				cancelHighlightObject();
				onClosePanel(panelInfo.Panel);
				
				if (OnGUIPanelDisappear != null)
					OnGUIPanelDisappear(panelInfo.Panel);
				
				CurrentPanel = GUIPanel.None;
			});
			
			if (!directly)
			{
				var disAppearDelegate = CameraAnimationCore.Instance.GetDisappearDelegate(panelInfo.Panel);
				if (disAppearDelegate != null)
				{
					isPlayingAnim = true;
					// The background starts fading while the camera animation still plays, not
					// after it.
					disAppearDelegate(panelInfo.OldCameraTransform, () =>
					{
						isPlayingAnim = false;
						callback();
					});
					
					if (inactivateBackground)
						disableBackground(true);
				}
				else
				{
					if (inactivateBackground)
						disableBackground(true);
					
					callback();
				}
			}
			else
			{
				// With directly set, the camera jumps back with no animation and the callback runs
				// at once.
				var appearDirectlyDelegate = CameraAnimationCore.Instance.GetDisappearDirectlyDelegate(panelInfo.Panel);
				if (appearDirectlyDelegate != null)
					appearDirectlyDelegate(panelInfo.OldCameraTransform);
				
				if (inactivateBackground)
					disableBackground(true);
				
				callback();
			}
		}

		//--------------------------------------------------------------------------------------------------
		private void closeSubsequentPanel()
		{
			OlympusDebug.Assert(PanelCount > 1);
			var panelInfo = closeLastPanel();
			cancelHighlightObject();

			// The camera returns to the pose it had just before this panel opened, which is the
			// view of the panel below.
			var unfocusDelegate = CameraAnimationCore.Instance.GetDisappearDirectlyDelegate(panelInfo.Panel);
			if (unfocusDelegate != null)
				unfocusDelegate(panelInfo.OldCameraTransform);
			
			onClosePanel(panelInfo.Panel);
			
			var lastPanelInfo = panelStack.Peek();
			// The panel below gets its highlight back before it is shown again.
			highlightObject(lastPanelInfo.HighlightGo);
			reopenLastPanel();
			CurrentPanel = lastPanelInfo.Panel;
		}
		
		//关闭显示当前面板，停止显示当前panel并弹栈，返回弹栈的panel
		private GUIPanelInfo closeLastPanel()
		{
			// Returns null on an empty stack; callers check PanelCount first.
			if (PanelCount <= 0)
				return null;
			
			var panelInfo = panelStack.Peek();
			// Disposed while still the top entry, then popped.
			disposePanel(panelInfo.Panel);
			panelStack.Pop();
			
			return panelInfo;
		}
		
		private void reopenLastPanel(int guiTabIndex = 0, bool setNewTab = false)
		{
			if (PanelCount <= 0)
				return;
			
			var guiPanel = panelStack.Peek().Panel;
			var behaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (behaviour == null)
				return;
			
			// Does nothing when the top panel's GameObject is already active, so the tab and
			// Refresh apply only to an inactive panel.
			if (behaviour.gameObject.activeSelf == false)
			{
				toggleGUIPanel(guiPanel, true);
				if (setNewTab)
					setGUITab(behaviour, guiTabIndex);
				
				refreshPanel(behaviour);
			}
		}

		//--------------------------------------------------------------------------------------------------
		//显示面板或者关闭面板
		//--------------------------------------------------------------------------------------------------
		private void toggleGUIPanel(GUIPanel guiPanel, bool toggle)
		{
			var guiPanelBehaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (guiPanelBehaviour == null)
				return;
			
			guiPanelBehaviour.gameObject.SetActive(toggle);
			
			// Only showing a panel notifies the newbie guide; hiding it does not.
			if (toggle)
				NewbieGuideMonitor.Instance.FireGUIPanelAppearedEvent(guiPanel);
		}
		
		//根据guiPanel来初始化当前Panel属性和界面元素
		private void initPanel(GUIPanel guiPanel)
		{
			var behaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (behaviour == null)
				return;
			
			behaviour.Init();
		}

		private void refreshPanel(GUIBehaviour behaviour)
		{
			if (behaviour == null)
				return;
			
			behaviour.Refresh();
		}
		
		//隐藏面板
		private void hidePanel(GUIPanel guiPanel)
		{
			var behaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (behaviour == null)
				return;
			
			behaviour.Hide();
		}
		
		//dispose面板
		private void disposePanel(GUIPanel guiPanel)
		{
			var behaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (behaviour == null)
				return;
			
			// Passing true also collects effect displayers on inactive children, so effects under
			// hidden sub-objects are disposed too.
			var effectDisplayers = behaviour.GetComponentsInChildren<UIEffectDisplayer>(true);
			foreach (var displayer in effectDisplayers)
			{
				displayer.Dispose();
			}
			
			behaviour.Dispose();
		}

		//--------------------------------------------------------------------------------------------------
		private void setGUITab(GUIBehaviour behaviour, int guiTabIndex)
		{
			if (behaviour == null)
				return;
			
			behaviour.SetGUITab(guiTabIndex);
		}
		
		//将选项卡对应的tab放进去
		private void setGUITab(GUIPanel guiPanel, int guiTabIndex)
		{
			var behaviour = GUIResource.GetGUIBehaviour(guiPanel);
			if (behaviour == null)
				return;
			
			behaviour.SetGUITab(guiTabIndex);
		}

		//--------------------------------------------------------------------------------------------------
		//物体高亮显示等于把物体layer修改成另外一个layer，原有的layer存储在变量layerBeforeHighlight
		private void highlightObject(GameObject go)
		{
			// Stored even when null, which makes cancelHighlightObject a no-op until something is
			// highlighted.
			highlightGo = go;
			if (highlightGo == null)
				return;
			
			// An object already on the highlight layer keeps the earlier saved layer rather than
			// saving the highlight layer itself.
			if (highlightGo.layer == Utils.HighlightLayer)
				return;
			
			layerBeforeHighlight = highlightGo.layer;
			Utils.HighlightWithAdditionalCamera(highlightGo);
		}
		
		//取消高亮,将物体的layer恢复成默认值
		private void cancelHighlightObject()
		{
			if (highlightGo == null)
				return;
			
			//日志断言
			OlympusDebug.Assert(highlightGo.layer == Utils.HighlightLayer);
			Utils.CancelHighlight(highlightGo, layerBeforeHighlight);
			highlightGo = null;
		}

		//--------------------------------------------------------------------------------------------------
		//设置背景
		private void enableBackground(bool smooth)
		{
			// Does nothing when the main game GUI behaviour has no instance.
			var background = MainGameGUIBehaviour.Instance;
			if (background != null)
				background.EnableBackground(smooth);
		}
		
		private void disableBackground(bool smooth)
		{
			var background = MainGameGUIBehaviour.Instance;
			if (background != null)
				background.DisableBackground(smooth);
		}

		//--------------------------------------------------------------------------------------------------
		#region About Character Show/Hide
		//遍历当前加载的域都有什么类，根据GUIPanel中的相关类来存储GUIPanel名称对应的ShowCharacterNameAttribute、ShowCharacterAttribute
		//和ShowOtherCharactersAttribute到三个字典类型变量中
		private void generatePanelAttribute()
		{
			//获取当前加载域
			var domain = AppDomain.CurrentDomain;
			
			//获取当前加在域中的全部装配件
			var appAssemblies = domain.GetAssemblies();
			// Every loaded assembly is scanned, so behaviours from any of them get their
			// attributes registered.
			foreach (var appAssembly in appAssemblies)
			{
				//返回当前程序集中定义的全部类型列表
				var types = appAssembly.GetTypes();
				foreach (var type in types)
				{
					if (!type.IsClass)
						continue;
					
					//获取当前类型的类或者接口信息
					//前者：确定一个当前类型（泛型）是否可由指定类型的实例赋值（只适用于对象）
					//必须是GUIBehaviour的子类
					if (!typeof(GUIBehaviour).IsAssignableFrom(type))
						continue;
					
					//依次加载程序集中定义的类
					//获取类的名称
					var panelName = type.Name;
					//检测类名称是否是GUIBehaviour结尾
					if (!panelName.EndsWith("GUIBehaviour"))
						continue;
					
					//截取类名称xxxxGUIBehaviour，截取掉GUIBehaviour，变成xxxx
					panelName = panelName.Substring(0, panelName.Length - "GUIBehaviour".Length);
					//如果截取后剩下的xxxxPanel，再截取至剩下xxxx
					if (panelName.EndsWith("Panel"))
						panelName = panelName.Substring(0, panelName.Length - "Panel".Length);
					
					//只有GUIBehaviour中使用标签[ShowOtherCharacters]才会走_showOtherCharsAttr
					//获取表示一个类的特性信息
					ShowCharacterNameAttribute _showCharNameAttr =
						Attribute.GetCustomAttribute(type, typeof(ShowCharacterNameAttribute)) as
						ShowCharacterNameAttribute;
					ShowCharacterAttribute _showCharAttr =
						Attribute.GetCustomAttribute(type, typeof(ShowCharacterAttribute)) as ShowCharacterAttribute;
					ShowOtherCharactersAttribute _showOtherCharsAttr =
						Attribute.GetCustomAttribute(type, typeof(ShowOtherCharactersAttribute)) as
						ShowOtherCharactersAttribute;
					
					// A name that does not parse is stored under GUIPanel.None, and a second class
					// mapping to the same panel makes Add throw.
					if (_showCharNameAttr != null)
						allShowCharacterNameAttributes.Add(GetGUIPanel(panelName), _showCharNameAttr);
					
					if (_showCharAttr != null)
						allShowCharacterAttributes.Add(GetGUIPanel(panelName), _showCharAttr);
					
					if (_showOtherCharsAttr != null)
						allShowOtherCharactersAttributes.Add(GetGUIPanel(panelName), _showOtherCharsAttr);
				}
			}
		}
		#endregion

		private GUIPanel getPanel(GUITab guiTab)
		{
			if (!tabToPanel.ContainsKey(guiTab))
				return GUIPanel.None;
			
			return tabToPanel[guiTab];
		}

		private int getGUITabIndex(GUITab guiTab)
		{
			// Returns -1 for a tab missing from the tables; openGUI passes this index on
			// unchanged.
			if (!tabToPanel.ContainsKey(guiTab))
				return -1;
			
			var panel = tabToPanel[guiTab];
			if (!panelToTabs.ContainsKey(panel) || !panelToTabs[panel].Contains(guiTab))
				return -1;
			
			// Example: GUITab.EliteMission is second in the Mission list, so its index is 1.
			return panelToTabs[panel].IndexOf(guiTab);
		}

		//--------------------------------------------------------------------------------------------------
		private void onOpenPanel(GUIPanel guiPanel)
		{
			storePanelCharacterInfo(guiPanel);
			applyPanelCharacterAttribute(guiPanel);
		}
		
		private void storePanelCharacterInfo(GUIPanel guiPanel)
		{
			// Saved only once per panel key, so the first snapshot is kept until
			// restorePanelCharacterInfo removes it.
			if (panelToCharacterInfo.ContainsKey(guiPanel))
				return;
			
			var characterInfo = new GUIPanelCharacterInfo();
			// Captured before applyPanelCharacterAttribute changes anything, so it holds the state
			// the panel found.
			characterInfo.CharacterNameStatus = CharacterManager.Instance.NeedShowMyCharacterName;
			characterInfo.CharacterStatus = CharacterManager.Instance.NeedShowMyCharacter;
			characterInfo.OtherCharactersStatus = CharacterManager.Instance.NeedShowOtherCharacters;
			
			panelToCharacterInfo.Add(guiPanel, characterInfo);
		}
		
		private void applyPanelCharacterAttribute(GUIPanel guiPanel)
		{
			// Only flags that the panel's class declares are changed; the others keep their
			// current value.
			if (allShowCharacterNameAttributes.ContainsKey(guiPanel))
			{
				CharacterManager.Instance.ShowMyCharacterName(allShowCharacterNameAttributes[guiPanel].ShowCharacterName);
			}
			if (allShowCharacterAttributes.ContainsKey(guiPanel))
			{
				CharacterManager.Instance.ShowMyCharacter(allShowCharacterAttributes[guiPanel].ShowCharacter);
			}
			if (allShowOtherCharactersAttributes.ContainsKey(guiPanel))
			{
				CharacterManager.Instance.ShowOtherCharacters(allShowOtherCharactersAttributes[guiPanel].ShowOtherCharacters);
			}
		}

		//--------------------------------------------------------------------------------------------------
		private void onClosePanel(GUIPanel guiPanel)
		{
			restorePanelCharacterInfo(guiPanel);
		}
		
		private void restorePanelCharacterInfo(GUIPanel guiPanel)
		{
			// Every closed panel must have been opened through onOpenPanel, which stored its
			// snapshot.
			OlympusDebug.Assert(panelToCharacterInfo.ContainsKey(guiPanel));
			
			var characterInfo = panelToCharacterInfo[guiPanel];
			CharacterManager.Instance.ShowMyCharacterName(characterInfo.CharacterNameStatus);
			CharacterManager.Instance.ShowMyCharacter(characterInfo.CharacterStatus);
			CharacterManager.Instance.ShowOtherCharacters(characterInfo.OtherCharactersStatus);
			
			// Multi-instance panels with non-zero instance times keep their snapshot, so a later
			// open reuses the state saved by the first one.
			if (isMultipleInstanceAllowed(guiPanel) && multipleInstanceTimes(guiPanel) != 0)
				return;
			
			panelToCharacterInfo.Remove(guiPanel);
		}
		

		//--------------------------------------------------------------------------------------------------
		//游戏场景改变就重置GUIManager事件
		private void handleOnPreChangeStage()
		{
			ResetGUIs();
		}
		
		private void handleOnPreAddStageToOverlay()
		{
			// The top panel is hidden and unhighlighted while an overlay stage covers it; the
			// stack stays as it is.
			if (PanelCount > 0)
			{
				hidePanel(panelStack.Peek().Panel);
				cancelHighlightObject();
			}
		}
		
		private void handleOnOverlayStageRemoved()
		{
			if (PanelCount > 0)
			{
				// Restores the top panel's highlight, shows it again if inactive, and turns the
				// background on without smoothing.
				highlightObject(panelStack.Peek().HighlightGo);
				reopenLastPanel();
				enableBackground(false);
			}
		}
	}
}
