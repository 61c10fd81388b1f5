using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolriVio.Client;
using SolriVio.Client.Olympus;
using UnityEngine;
using Xunit;

namespace SolriVio.Tests
{
    public class OlympusTests
    {
        // GUIManager is built once per process and initialised once, as the game does at start.
        static OlympusTests()
        {
            GUIManager.Instance.Init();
            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.tag = "MainCamera";
        }

        [Fact]
        public void PanelsStackAndOnlyTheTopOneCloses()
        {
            GUIManager gui = GUIManager.Instance;
            var appeared = new List<GUIPanel>();
            var disappeared = new List<GUIPanel>();
            gui.OnPreGUIPanelAppear += appeared.Add;
            gui.OnGUIPanelDisappear += disappeared.Add;
            try
            {
                gui.OpenGUI(GUITab.Task, Vector3.zero, null, false);
                gui.OpenGUI(GUITab.VIP, Vector3.zero, null, false);
                Assert.Equal(2, gui.PanelCount);
                Assert.Equal(GUIPanel.VIP, gui.CurrentPanel);

                // A panel further down may not be closed; the top one goes back to the one below.
                gui.CloseGUI(GUIPanel.Task);
                Assert.Equal(2, gui.PanelCount);
                gui.CloseGUI(GUIPanel.VIP);
                Assert.Equal(1, gui.PanelCount);
                Assert.Equal(GUIPanel.Task, gui.CurrentPanel);

                // Opening a panel that is already in the stack pops the ones above it.
                gui.OpenGUI(GUITab.Mail, Vector3.zero, null, false);
                gui.OpenGUI(GUITab.Setting, Vector3.zero, null, false);
                gui.OpenGUI(GUITab.Task, Vector3.zero, null, false);
                Assert.Equal(1, gui.PanelCount);
                Assert.Equal(GUIPanel.Task, gui.CurrentPanel);

                gui.CloseGUI(GUIPanel.Task);
                Assert.Equal(0, gui.PanelCount);
                Assert.False(gui.HasGUI);
                // Only the first panel announces itself; closing the last one reports it gone.
                Assert.Equal(new[] { GUIPanel.Task }, appeared);
                Assert.Equal(new[] { GUIPanel.Task }, disappeared);
            }
            finally
            {
                gui.OnPreGUIPanelAppear -= appeared.Add;
                gui.OnGUIPanelDisappear -= disappeared.Add;
                gui.ResetGUIs();
            }
        }

        /// <summary>
        /// The shipped MainGame view's ResourceAcquirePanel with the behaviour GUIResource puts on it: its way items
        /// are AcquireWay names (Awake parses them), every resource a panel may find short has its ways
        /// (ResourceAcquireWay) with an item for one at least, and each close pops the request it showed.
        /// </summary>
        [Fact]
        public void EveryShortResourceShowsItsTextAndAWayToGetIt()
        {
            TestConfig.Use("ResourceAcquireWay", File.ReadAllText(Path.Combine(TestConfig.Dir, "ResourceAcquireWay.json")));
            ResourceAcquireCore.Instance.Init();
            GameObject mainGame = TestConfig.MainGameView();
            var panel = (GameObject)UnityEngine.Object.Instantiate(mainGame.transform.Find("ResourceAcquirePanel").gameObject);
            panel.transform.parent = new GameObject("GUI").AddComponent<UIRoot>().transform;
            var behaviour = panel.AddComponent<ResourceAcquirePanelGUIBehaviour>();
            panel.SetActive(true);
            GameObjectRef refs = panel.GetComponent<GameObjectRef>();
            foreach (var resource in Enum.GetValues(typeof(SolriVio.Base.Resource)).Cast<SolriVio.Base.Resource>().Skip(1))
            {
                behaviour.SetLackingResource(resource);
                behaviour.Init();
                Assert.EndsWith("不足", refs["Label_ResourceName"].GetComponent<UILabel>().text);
                Assert.Contains(refs["WayItems"].transform.Cast<Transform>(), way => way.gameObject.activeSelf);
                behaviour.Dispose();
                Assert.Equal(0, behaviour.MultipleInstanceTimes);
            }
        }

        /// <summary>
        /// A bundle that has no folder under StreamingAssets (a missing or failed download) is dropped, and a bundle
        /// asked for after it still loads.
        /// </summary>
        [Fact]
        public void AMissingBundleDoesNotStopTheBundlesAfterIt()
        {
            UnityEngine.Object dists = null;
            ResourceLoader.Load("NoSuchBundle", "Nothing", o => { });
            ResourceLoader.Load("ConfigFiles", "Dists", o => dists = o);
            for (int i = 0; i < 3; i++)
                ResourceLoader.Process();
            Assert.NotNull(dists);
        }

        /// <summary>
        /// The shipped pet panel: what CharacterPanel.redraw hides for a pet still to synthesize (Force_And_Level,
        /// Anchor_Conjured) holds the force, level, attributes and skills it draws only for the hero or a pet, what it
        /// shows only for that pet (Anchor_Unconjured's Label_Prompt, which a hero's "where to get" list hides) holds
        /// the description it draws only for it, and every button
        /// that sends QualityPanel onClickConfirm lies in the slot info (SoulAttribute) that only a picked slot shows.
        /// </summary>
        [Fact]
        public void ThePetPanelShowsStatsAndConfirmOnlyWhereTheyAreDrawn()
        {
            GameObject mainGame = TestConfig.MainGameView();
            GameObjectRef character = mainGame.transform.Find("PetPanel/CharacterPanel").GetComponent<GameObjectRef>();
            foreach (string name in new[] { "Label_Force", "Label_Lv" })
                Assert.True(character[name].transform.IsChildOf(character["Force_And_Level"].transform), name);
            foreach (string name in new[] { "Label_Num_HP", "Label_Num_ATK", "Label_Num_DEF", "Label_Num_MagicDef", "Label_Crit",
                "Label_Dodge", "Label_Block", "Label_HitBack", "Label_Atk", "Sprite_Atk", "SkillItems" })
                Assert.True(character[name].transform.IsChildOf(character["Anchor_Conjured"].transform), name);
            GameObject unconjuredDescription = character["Anchor_Unconjured"].GetComponent<GameObjectRef>()["Label_Prompt"];
            Assert.True(character["Label_Description"].transform.IsChildOf(unconjuredDescription.transform), "Label_Description");
            GameObjectRef quality = mainGame.transform.Find("PetPanel/QualityPanel").GetComponent<GameObjectRef>();
            var confirms = mainGame.GetComponentsInChildren<UIButtonMessage>(true)
                .Where(b => b.target == quality.gameObject && b.functionName == "onClickConfirm").ToList();
            Assert.NotEmpty(confirms);
            Assert.All(confirms, b => Assert.True(b.transform.IsChildOf(quality["SoulAttribute"].transform), b.name));
        }

        /// <summary>
        /// A move started from a finished move's callback, as an unfocus chained after a focus, runs to its end:
        /// the camera comes back to where it started.
        /// </summary>
        [Fact]
        public void AnUnfocusStartedWhenTheFocusFinishesRunsToItsEnd()
        {
            GameObject camera = new GameObject("Focused Camera");
            SmoothFocus focus = camera.AddComponent<SmoothFocus>();
            Vector3 start = new Vector3(0, 2, -6);
            focus.FocusTarget(start, Quaternion.identity, new Vector3(0, 1, -2), Quaternion.Euler(10, 0, 0), 0.5f,
                () => focus.UnfocusTarget(null));
            for (int i = 0; i < 20; i++)
                EngineHost.RunFrame(0.1f);
            Assert.Equal(start, camera.transform.position);
            Assert.Equal(Quaternion.identity, camera.transform.rotation);
            UnityEngine.Object.Destroy(camera);
        }
    }
}
