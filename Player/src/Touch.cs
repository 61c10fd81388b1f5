// Player (the program that plays the engine's part): the phone's screen and touch.
// Each input line is delivered as NGUI delivers a tap or a key, and `screen` prints the active UI as text.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace SolriVio.Player
{
    public static class Touch
    {
        public const string Usage = "click PATH | type PATH TEXT | key KEYCODE | wait SECONDS | screen | quit";

        /// <summary>Carries out one input line; returns the seconds to let pass before the next one.</summary>
        public static float Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return 0f;
            }
            string argument = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "click":
                    GameObject target = find(argument, output);
                    if (target != null)
                    {
                        // The finger stays down for the next frame, where scenes read the held button.
                        EngineHost.SetMouseButton(0, true);
                        UICamera.Click(target);
                    }
                    break;
                case "type":
                    GameObject field = find(argument, output);
                    UIInput input = field == null ? null : field.GetComponent<UIInput>();
                    if (input != null)
                    {
                        UICamera.selectedObject = field;
                        input.value = words.Length > 2 ? words[2] : "";
                    }
                    else if (field != null)
                    {
                        output.WriteLine("no input at " + argument);
                    }
                    break;
                case "key":
                    KeyCode key;
                    if (Enum.TryParse(argument, true, out key))
                    {
                        EngineHost.PressKey(key);
                    }
                    else
                    {
                        output.WriteLine("no key " + argument);
                    }
                    break;
                case "wait":
                    float seconds;
                    if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return seconds;
                    }
                    output.WriteLine("wait SECONDS");
                    break;
                case "screen":
                    Screen(output);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    output.WriteLine(Usage);
                    break;
            }
            return 0f;
        }

        /// <summary>One line per active UI object: its path, its label's or input's text, and [click] where a
        /// tap reaches a script.</summary>
        public static void Screen(TextWriter output)
        {
            output.WriteLine("-- screen");
            foreach (GameObject root in EngineHost.Roots)
            {
                print(root.transform, root.name, output);
            }
            output.WriteLine("--");
        }

        private static void print(Transform t, string path, TextWriter output)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            if (go.GetComponent<UIRect>() != null || go.GetComponent<UIInput>() != null || go.GetComponent<UIButtonMessage>() != null)
            {
                StringBuilder line = new StringBuilder(path);
                UILabel label = go.GetComponent<UILabel>();
                UIInput input = go.GetComponent<UIInput>();
                if (label != null)
                {
                    line.Append(" \"").Append(label.text).Append('"');
                }
                if (input != null)
                {
                    line.Append(" [input] \"").Append(input.value).Append('"');
                }
                if (go.GetComponent<UIButtonMessage>() != null)
                {
                    line.Append(" [click]");
                }
                output.WriteLine(line);
            }
            foreach (Transform child in t)
            {
                print(child, path + "/" + child.gameObject.name, output);
            }
        }

        /// <summary>The active object at a path of names from a root of the scene.</summary>
        private static GameObject find(string path, TextWriter output)
        {
            if (path != null)
            {
                string[] names = path.Split('/', 2);
                foreach (GameObject root in EngineHost.Roots)
                {
                    Transform found = root.name != names[0] ? null
                        : names.Length == 1 ? root.transform : root.transform.Find(names[1]);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
            }
            output.WriteLine("no active object " + path);
            return null;
        }
    }
}
