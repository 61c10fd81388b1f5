/*
 * Loads GUI prefabs, parents each instance under a shared GUI root, and indexes their panel
 * behaviours by GUIPanel in a static table. Init must finish first. It pauses the initializer,
 * loads the font bundle and then the root GUI, caches the shared displayers named in the root's
 * GameObjectRef, wires OperationCore's online-operation events to the connecting display, and
 * resumes initialization. The static display helpers dereference those cached displayers, so they
 * depend on Init having completed. Each instance registers its behaviours in initialResource and
 * removes them in onRelease before destroying its GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    public class GUIResource : GameObjectResource, IGUIResource
    {
        private static AssetBundle allFonts;
        /// <summary>
        /// This is the parent of every GUI instance. Its Camera serves as the UI camera for anchors
        /// that lack one.
        /// </summary>
        private static GameObject GUIRoot;

        private static GameObject tooltipCamera;

        private static RiseTextDisplayer riseTextDisplayer;

        private static LoadProcessSlider loadSlider;

        private static ConnectingDisplayer connectingDisplayer;

        private static NotifyDisplayer notifyDisplayer;

        public GUIResource(string name)
            : base(name)
        {
            OlympusDebug.Log("GUI", "Load GUI {0}", Name);

            loadResource();
        }

        /// <summary>
        /// The behaviour table is created before any instance can register into it.
        /// </summary>
        static GUIResource()
        {
            allGUIBehaviours = new Dictionary<GUIPanel, GUIBehaviour>();
        }

        public static void Init()
        {
            // Initialization stays paused until the nested callbacks finish. The nesting forces
            // the order: font bundle first, then the root GUI.
            Initializer.Instance.PauseInit();

            ResourceLoader.LoadAssetBundle("AllFonts",
                delegate(AssetBundle bundle)
                {
                    allFonts = bundle;
                    ResourceLoader.Load("GUIs/GUI", "GUI", delegate(UnityEngine.Object asset)
                    {
                        GUIRoot = GameObject.Instantiate(asset) as GameObject;
                        GUIRoot.name = asset.name;
                        GUIRoot.SetActive(true);
                        refreshPanelDepth(GUIRoot);

                        // The shared panels are looked up by name in the root's GameObjectRef.
                        GameObjectRef guiRef = GUIRoot.GetComponent<GameObjectRef>();
                        tooltipCamera = guiRef["TooltipCamera"];

                        notifyDisplayer = guiRef["NotifyPanel"].GetComponent<NotifyDisplayer>();
                        loadSlider = guiRef["LoadingPanel"].GetComponent<LoadProcessSlider>();
                        connectingDisplayer = guiRef["ConnectingPanel"].GetComponent<ConnectingDisplayer>();
                        riseTextDisplayer = guiRef["ForceChangePanel"].GetComponent<RiseTextDisplayer>();
                        // The component is added if the prefab lacks it, so later calls always
                        // find one.
                        if(riseTextDisplayer == null)
                        {
                            riseTextDisplayer = guiRef["ForceChangePanel"].AddComponent<RiseTextDisplayer>();
                        }

                        MessageBox msgBox = guiRef["MessageBox"].GetComponent<MessageBox>();
                        if (msgBox == null)
                        {
                            msgBox = guiRef["MessageBox"].AddComponent<MessageBox>();
                        }
                        msgBox.gameObject.SetActive(true);//Awake方法需要在active时才会被调用
                        // The dialog is hidden again right after activation.
                        msgBox.gameObject.SetActive(false);

                        QuitDialog quitDialog = guiRef["Quit"].GetComponent<QuitDialog>();
                        if (quitDialog == null)
                        {
                            quitDialog = guiRef["Quit"].AddComponent<QuitDialog>();
                        }
                        quitDialog.gameObject.SetActive(true);//Awake方法需要在active时才会被调用
                        quitDialog.gameObject.SetActive(false);

                        // Redo asks OperationCore to retry the operation.
                        connectingDisplayer.OnRedoClicked += delegate()
                        {
                            OperationCore.Instance.RedoOperation();
                        };

                        // Online-operation events map to connecting states as follows: Trigger
                        // when an operation starts, Prompt after the delay, None on completion,
                        // and Timeout on timeout.
                        SolriVio.Client.OperationCore.Instance.OnOnlineOperationTriggered += delegate() {
                            SetConnectingStatus(ConnectingStatus.Trigger);
                        };

                        SolriVio.Client.OperationCore.Instance.OnOnlineOperationPromptDelayReached += delegate() {
                            SetConnectingStatus(ConnectingStatus.Prompt);
                        };

                        SolriVio.Client.OperationCore.Instance.OnOnlineOperationCompleted += delegate() {
                            SetConnectingStatus(ConnectingStatus.None);
                        };

                        SolriVio.Client.OperationCore.Instance.OnOnlineOperationTimeout += delegate() {
                            SetConnectingStatus(ConnectingStatus.Timeout);
                        };

                        guiRef["GMPanel"].AddComponent<GMPanelGUIBehaviour>();
                        guiRef["BroadcastPanel"].AddComponent<BroadcastPanelGUIBehaviour>();
                        guiRef["Tooltip"].SetActive(true);
                        guiRef["NewbieGuidePanel"].SetActive(true);
                        // Every UIEffectInfo under the root, including inactive ones, gets a
                        // UIEffectDisplayer if it lacks one.
                        UIEffectInfo[] uiEffectInfoDisplayers = GUIRoot.GetComponentsInChildren<UIEffectInfo>(true);
                        foreach (UIEffectInfo uIEffectInfo in uiEffectInfoDisplayers)
                        {
                            UIEffectDisplayer uIEffectDisplayer = uIEffectInfo.gameObject.GetComponent<UIEffectDisplayer>();
                            if (uIEffectDisplayer == null)
                            {
                                uIEffectDisplayer = uIEffectInfo.gameObject.AddComponent<UIEffectDisplayer>();
                            }
                        }

                        Initializer.Instance.ContinueInit();
                    }
                    );
                }
            );
        }

        public static void SetConnectingStatus(ConnectingStatus status)
        {
            connectingDisplayer.SetStatus(status);
        }

        public static void ShowLoading(bool show)
        {
            // Hiding the panel also resets the slider for the next load.
            loadSlider.gameObject.SetActive(show);
            if (!show)
            {
                loadSlider.ResetSlider();
            }
        }

        public static void UpdateLoadingProcess(float process)
        {
            loadSlider.targetSliderValue = process;
        }

        public static void DisplayNotify(string msg)
        {
            // Each display helper activates its displayer first, so a hidden panel becomes visible
            // before the text is shown.
            notifyDisplayer.gameObject.SetActive(true);
            notifyDisplayer.DisplayTextNotify(msg);
        }

        public static void DisplayForceChanged(int changedValue)
        {
            riseTextDisplayer.gameObject.SetActive(true);
            riseTextDisplayer.DisplayForceChanged(changedValue);
        }

        public static void DisplayRiseText(string riseText, GameObject goPos = null)
        {
            riseTextDisplayer.gameObject.SetActive(true);
            riseTextDisplayer.DisplayRiseText(riseText, goPos);
        }


        public static void DisplaySkillEffectChanged(string effectChange)
        {
            riseTextDisplayer.gameObject.SetActive(true);
            riseTextDisplayer.DisplaySkillEffectChanged(effectChange);
        }

        public static void PerformWhenFinishLoading(Action action)
        {
            loadSlider.PerformWhenFinished(action);
        }

        public static void SetButtonMessageTarget(GameObject gui, GameObject target)
        {
            // The search includes inactive children.
            UIButtonMessage[] uiButtonMsgs = gui.GetComponentsInChildren<UIButtonMessage>(true);
            foreach (var item in uiButtonMsgs)
            {
                item.target = target;
            }
        }

        /// <summary>
        /// One behaviour is held per panel. replaceGUIBehaviour fills the table and onRelease
        /// prunes it.
        /// </summary>
        private static Dictionary<GUIPanel, GUIBehaviour> allGUIBehaviours;

        public static GUIBehaviour GetGUIBehaviour(GUIPanel guiPanel)
        {
            // Returns null for a panel that no loaded GUI has registered.
            if (!allGUIBehaviours.ContainsKey(guiPanel))
            {
                return null;
            }

            return allGUIBehaviours[guiPanel];
        }

        public static Camera GetGUIRootCamera()
        {
            return GUIRoot.GetComponent<Camera>();
        }

        /// <summary>
        /// Passing true disables every UICamera under the root, inactive ones included, except the
        /// tooltip camera; passing false re-enables them. The tooltip camera itself is never
        /// changed.
        /// </summary>
        public static void ToggleTooltipUICamera(bool enabled)
        {
            UICamera TooltipUICamera = tooltipCamera.GetComponent<UICamera>();
            UICamera[] UICameraList = GUIRoot.GetComponentsInChildren<UICamera>(true);
            foreach (var camera in UICameraList)
            {
                if (camera == TooltipUICamera)
                {
                    continue;
                }

                camera.enabled = !enabled;
            }
        }

        public new GameObject Resource
        {
            get { return base.Resource; }
            private set { base.Resource = value; }
        }

        protected override void onRelease()
        {
            if (ReferenceCount > 1) //如果自己持有的counter有不止一个引用，那么使用其Duplicated对象的实际资源而不是自己的，所以直接Relase自身即可
            {
                base.onRelease();
                return;
            }

            // Keys are collected first and removed afterwards, because removing from the
            // dictionary while enumerating its keys would throw. Entries whose behaviour is null
            // or destroyed are pruned too.
            List<GUIPanel> removeGUIList = new List<GUIPanel>();
            foreach (var item in allGUIBehaviours.Keys)
            {
                GUIBehaviour guiBehaviour = allGUIBehaviours[item];

                if (guiBehaviour == null || guiBehaviour.transform.IsChildOf(Resource.transform))
                {
                    removeGUIList.Add(item);
                }
            }

            foreach(var panel in removeGUIList)
            {
                OlympusDebug.Log("GUI", "GUI {0} with behaviour destroyed", panel.ToString());

                allGUIBehaviours.Remove(panel);
            }

            GameObject.Destroy(Resource);

            base.onRelease();
        }

        /// <summary>
        /// The GameObject is destroyed in onRelease, which also prunes the behaviour table
        /// beforehand.
        /// </summary>
        protected override void destroyResource()
        {
            //nothing to do
        }

        /// <summary>
        /// Setting parent keeps the world pose, so the local transform is saved and restored to
        /// keep the prefab's layout relative to GUIRoot. Behaviours are registered and panel depths
        /// refreshed before the instance is returned.
        /// </summary>
        protected override UnityEngine.Object initialResource(UnityEngine.Object asset)
        {
            GameObject resourceGO = GameObject.Instantiate(asset) as GameObject;
            resourceGO.name = asset.name;

            Vector3 pos = resourceGO.transform.localPosition;
            Quaternion qua = resourceGO.transform.localRotation;
            Vector3 scale = resourceGO.transform.localScale;

            resourceGO.transform.parent = GUIRoot.transform;
            resourceGO.transform.localPosition = pos;
            resourceGO.transform.localRotation = qua;
            resourceGO.transform.localScale = scale;

            initializeGUI(resourceGO);
            refreshPanelDepth(resourceGO);
            return resourceGO;
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            // The asset is used as an existing GameObject. Its registered behaviours are
            // deactivated before the base duplication also deactivates the object.
            Resource = (GameObject)asset;

            foreach (var item in allGUIBehaviours.Values)
            {
                if (item.transform.IsChildOf(Resource.transform))
                {
                    item.gameObject.SetActive(false);
                }
            }

            base.duplicateResource(asset);
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            // For a Name of X this loads the asset X from the path GUIs/X, with no ".prefab"
            // suffix, unlike the other loaders.
            ResourceLoader.Load("GUIs/" + Name, Name, load);
        }

        private void initializeGUI(GameObject gui)
        {
            Camera GUICamera = GUIRoot.GetComponent<Camera>();

            UIAnchor[] guiAnchors = gui.GetComponentsInChildren<UIAnchor>(true);

            // Only anchors without a camera get the root camera, and only if the root has one.
            foreach (UIAnchor ancher in guiAnchors)
            {
                if (ancher.uiCamera != null)
                {
                    continue;
                }
                else
                {
                    if (GUICamera != null)
                    {
                        ancher.uiCamera = GUICamera;
                    }
                }
            }

            // Behaviours are replaced on the GUI object and its direct children only; deeper
            // descendants are not examined.
            replaceGUIBehaviour(gui);

            foreach (Transform child in gui.transform)
            {
                replaceGUIBehaviour(child.gameObject);
            }

			UIEffectInfo[] uiEffectInfoDisplayers = gui.GetComponentsInChildren<UIEffectInfo>(true);
			foreach (UIEffectInfo uIEffectInfo in uiEffectInfoDisplayers)
			{
				UIEffectDisplayer uIEffectDisplayer = uIEffectInfo.gameObject.GetComponent<UIEffectDisplayer>();
				if (uIEffectDisplayer == null)
				{
					uIEffectDisplayer = uIEffectInfo.gameObject.AddComponent<UIEffectDisplayer>();
				}
			}
        }

        private void replaceGUIBehaviour(GameObject go)
        {
            GUIBehaviour guiBehaviour = go.GetComponent<GUIBehaviour>();

            if (guiBehaviour != null)
            {
                // The type name is built from the object name, for example an object named
                // BagPanel looks for SolriVio.Client.Olympus.BagPanelGUIBehaviour. If that type is
                // found, it replaces the generic component.
                Type t = Type.GetType(this.GetType().Namespace + "." + go.name + "GUIBehaviour");
                if (t != null)
                {
                    GameObject.Destroy(guiBehaviour);
                    guiBehaviour = go.AddComponent(t) as GUIBehaviour;
                }

                string goName = go.name;
                // A trailing "Panel" is stripped before lookup, so BagPanel is looked up as Bag.
                if (goName.EndsWith("Panel"))
                {
                    goName = goName.Substring(0, goName.Length - "Panel".Length);
                }

                GUIPanel guiPanel = GUIManager.Instance.GetGUIPanel(goName);

                if(guiPanel != GUIPanel.None)
                {
                     // Dictionary.Add throws if the panel is already registered, so each panel may
                     // be registered by only one live GUI.
                     allGUIBehaviours.Add(guiPanel, guiBehaviour);
                }
            }
        }

        private static void refreshPanelDepth(GameObject goGUI)
        {
            UIPanel[] panels = goGUI.GetComponentsInChildren<UIPanel>(true);
            foreach (var panel in panels)
            {
                if (panel.renderQueue == UIPanel.RenderQueue.StartAt)
                {
                    // Integer division maps the start queue to a depth, for example 3050 becomes
                    // 30.
                    panel.depth = panel.startingRenderQueue / 100;
                }
            }
        }
    }
}
