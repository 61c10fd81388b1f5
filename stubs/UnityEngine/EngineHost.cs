// Stand-in for the Unity engine (plain replacement written from the callers' use): the host's side. The program
// that plays the engine's part (Player) runs frames, hands in input and reads the scene through this class.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void RunFrame(float deltaTime)
        {
            Engine.RunFrame(deltaTime);
        }

        /// <summary>The key reads as pressed (Input.GetKeyDown) in the next frame and released in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void SetMouseButton(int button, bool held)
        {
            Input.SetMouse(button, held);
        }

        /// <summary>The objects of the running scene that have no parent, in the order they were made.</summary>
        public static GameObject[] Roots
        {
            get { return Engine.SceneObjects.FindAll(go => go.transform.parent == null).ToArray(); }
        }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested
        {
            get { return Application.quitting; }
        }

        public static string StreamingAssetsPath
        {
            get { return Application.streamingAssetsPath; }
            set { Application.streamingAssetsPath = value; }
        }
    }
}
