using System;
using System.IO;
using System.Threading;
using SolriVio.Client.Olympus;
using SolriVio.Player;
using UnityEngine;
using Xunit;

namespace SolriVio.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Player's first scene, run frame by frame: the Initializer loads the configs and bundles,
        /// runs every Init and starts the stage manager, which shows the login screen.
        /// </summary>
        [Fact]
        public void FirstSceneRunsTheInitChainIntoTheLoginStage()
        {
            // The start caches each config file once; tables other tests have already parsed are
            // handed the files' rows afresh, as a first start finds them.
            string configFiles = Path.Combine(FirstScene.FindRoot(AppContext.BaseDirectory), "StreamingAssets", "ConfigFiles");
            foreach (string file in Directory.GetFiles(configFiles, "*.json"))
            {
                TestConfig.Use(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file));
            }

            FirstScene.Setup();
            for (int frame = 0; frame < 900 && !(Initializer.Instance.InitDone && GameStageManager.Instance.IsAtStage(StageTag.Login)); frame++)
            {
                FirstScene.RunFrame();
                Thread.Sleep(1);
            }

            Assert.True(Initializer.Instance.InitDone);
            Assert.True(GameStageManager.Instance.IsAtStage(StageTag.Login));
            Assert.True(LoginGUIBehaviour.Instance.gameObject.activeInHierarchy);

            // Later tests run frames of their own without this scene.
            foreach (GameObject root in EngineHost.Roots)
            {
                UnityEngine.Object.Destroy(root);
            }
            FirstScene.RunFrame();
        }
    }
}
