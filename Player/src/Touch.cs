// Player (the program that plays the engine's part): the phone's screen and touch.
// Each input line is delivered as NGUI delivers a tap, a drag or a key, and `screen` prints the active UI as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace SolriVio.Player
{
    public static class Touch
    {
        /// <summary>
        /// Printed whenever the first word is not a known command.
        /// </summary>
        public const string Usage = "click PATH | drag PATH DX DY | type PATH TEXT | key KEYCODE | wait SECONDS | screen | quit";

        /// <summary>Carries out one input line; returns the seconds to let pass before the next one.</summary>
        public static float Execute(string line, TextWriter output)
        {
            // With a count of 3, the third entry keeps the rest of the line, spaces included.
            // "type Root/Input hello world" gives words[2] = "hello world", and "drag Root/Item 10
            // -5" gives "10 -5", which the drag case splits again.
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // An empty or all-space line does nothing and asks for no delay.
            if (words.Length == 0)
            {
                return 0f;
            }
            // Null when only the command word was given; find then reports the object as missing,
            // and key fails to parse it.
            string argument = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "click":
                    // find has already printed a message when nothing matches, so click only acts
                    // on a non-null result.
                    GameObject target = find(argument, output);
                    if (target != null)
                    {
                        // The finger stays down for the next frame, where scenes read the held button.
                        EngineHost.SetMouseButton(0, true);
                        UICamera.Click(target);
                    }
                    break;
                case "drag":
                    string[] deltas = words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
                    float dx, dy;
                    // Exactly two numbers are needed after the path. The invariant culture makes
                    // "0.5" parse the same whatever the machine's locale is.
                    if (deltas.Length != 2 || !float.TryParse(deltas[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                        || !float.TryParse(deltas[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
                    {
                        output.WriteLine("drag PATH DX DY");
                        break;
                    }
                    // The deltas are checked before the path is looked up, so a bad number prints
                    // only the usage form and no missing-object line.
                    GameObject dragged = find(argument, output);
                    if (dragged != null)
                    {
                        UICamera.Drag(dragged, new Vector2(dx, dy));
                    }
                    break;
                case "type":
                    GameObject field = find(argument, output);
                    UIInput input = field == null ? null : field.GetComponent<UIInput>();
                    if (input != null)
                    {
                        // Makes the field NGUI's selected object and then sets its value; with no
                        // text after the path, the value becomes empty.
                        UICamera.selectedObject = field;
                        input.value = words.Length > 2 ? words[2] : "";
                    }
                    else if (field != null)
                    {
                        // Only an object that exists but has no UIInput reaches this line; a
                        // missing object already got find's message, so each failure prints one
                        // line.
                        output.WriteLine("no input at " + argument);
                    }
                    break;
                case "key":
                    KeyCode key;
                    // Case is ignored, so "escape" and "Escape" both parse; Enum.TryParse also
                    // accepts a numeric string as the raw enum value.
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
                        // This is the only command that returns a nonzero delay, and the parsed
                        // value is returned unchanged, negative values included.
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

        /// <summary>
        /// Walks depth first and builds each child's path from its parent's. Returning on an
        /// inactive object skips its whole subtree, so everything printed under an active root is
        /// active in the hierarchy.
        /// </summary>
        private static void print(Transform t, string path, TextWriter output)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            // Objects with none of these components print no line, but the walk still goes through
            // them, so their names still appear in their children's paths.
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
            // The second and later children of one name are NAME#2, NAME#3, ..., as find takes them.
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (Transform child in t)
            {
                string name = child.gameObject.name;
                int n;
                // TryGetValue leaves n at 0 for a name not seen yet, so the first child gets 1 and
                // its plain name. Children A, B, A print as A, B, A#2.
                seen.TryGetValue(name, out n);
                seen[name] = ++n;
                // Inactive siblings are counted here too, just as child counts them, so a NAME#N
                // printed by screen resolves to the same object in find.
                print(child, path + "/" + (n == 1 ? name : name + "#" + n), output);
            }
        }

        /// <summary>The active object at a path of names from a root of the scene; NAME#N is the N-th child
        /// named NAME.</summary>
        private static GameObject find(string path, TextWriter output)
        {
            if (path != null)
            {
                // names[0] must equal a root's name exactly; a "#N" suffix is only read on later
                // names.
                string[] names = path.Split('/');
                foreach (GameObject root in EngineHost.Roots)
                {
                    // Roots are tried in order, and the first one whose path resolves to an object
                    // active in the hierarchy wins; a root with the same name further on is only
                    // tried when the earlier one fails.
                    Transform found = root.name != names[0] ? null : root.transform;
                    for (int i = 1; i < names.Length && found != null; i++)
                    {
                        found = child(found, names[i]);
                    }
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
            }
            // Reached both for a null path and for no match; a null path prints the message with
            // nothing after it.
            output.WriteLine("no active object " + path);
            return null;
        }

        private static Transform child(Transform parent, string name)
        {
            int n = 1;
            // mark > 0 means a name that starts with '#' is taken whole, as a literal name.
            int mark = name.LastIndexOf('#');
            if (mark > 0 && int.TryParse(name.Substring(mark + 1), out n))
            {
                name = name.Substring(0, mark);
            }
            else
            {
                // A failed TryParse sets n to 0, so without this reset a name such as "a#b" would
                // never match; it is searched for whole, as the first child of that name.
                n = 1;
            }
            foreach (Transform t in parent)
            {
                // The && means n counts down only on matching names; "#0" or a negative number
                // starts below 1, never reaches 0, and returns null.
                if (t.gameObject.name == name && --n == 0)
                {
                    return t;
                }
            }
            return null;
        }
    }
}
