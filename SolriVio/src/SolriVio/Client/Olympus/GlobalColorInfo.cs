/*
 * Turns a small colour index into a fill or outline colour chosen on the component, with one table
 * for general text and one for hallowpower. Awake copies the thirty general fields and the
 * fourteen hallowpower fields into two dictionaries and publishes the component through the static
 * Instance property. Every getter reads those dictionaries, so it throws if it is called before
 * this component's Awake has run. On a missing key, each getter returns the entry at key 1 of its
 * own table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Singleton table of text and outline colour pairs, stored as odd and even keys.
    /// </summary>
    public class GlobalColorInfo : MonoBehaviour
    {
        // Colour indexes of the mission goals: a reached goal and one not yet reached.
        public const int ColorImportantText = 1;
        /// <summary>
        /// Passed to GetColorByIndex, 7 reads key 13, which holds color7, and ColorImportantText
        /// reads key 1, which holds color1.
        /// </summary>
        public const int ColorUnAchieveTask = 7;

        /// <summary>
        /// Awake reads these fields only once, and each fill and its _Outline field are added one
        /// after the other. Keep each colorN next to its outline there, or the odd and even keys
        /// stop pairing up.
        /// </summary>
        public Color color1 = Color.red;
        public Color color1_Outline = Color.blue;
        public Color color2 = Color.yellow;
        public Color color2_Outline = Color.green;
        public Color color3 = Color.white;
        public Color color3_Outline = Color.cyan;
        public Color color4 = Color.red;
        public Color color4_Outline = Color.blue;
        public Color color5 = Color.yellow;
        public Color color5_Outline = Color.green;
        public Color color6 = Color.white;
        public Color color6_Outline = Color.cyan;
        public Color color7 = Color.red;
        public Color color7_Outline = Color.blue;
        public Color color8 = Color.yellow;
        public Color color8_Outline = Color.green;
        public Color color9 = Color.white;
        public Color color9_Outline = Color.cyan;
        public Color color10 = Color.yellow;
        public Color color10_Outline = Color.green;
        public Color color11 = Color.white;
        public Color color11_Outline = Color.cyan;
        public Color color12 = Color.white;
        public Color color12_Outline = Color.cyan;
        public Color color13 = Color.white;
        public Color color13_Outline = Color.cyan;
        public Color color14 = Color.white;
        public Color color14_Outline = Color.cyan;
        public Color color15 = Color.white;
        public Color color15_Outline = Color.cyan;

        /// <summary>
        /// Hallowpower has its own table with the same layout, so valid indexes run from 1 to 7
        /// here, against 1 to 15 for the general colours.
        /// </summary>
        public Color hallowpower1 = Color.red;
        public Color hallowpower1_Outline = Color.blue;
        public Color hallowpower2 = Color.yellow;
        public Color hallowpower2_Outline = Color.green;
        public Color hallowpower3 = Color.white;
        public Color hallowpower3_Outline = Color.cyan;
        public Color hallowpower4 = Color.red;
        public Color hallowpower4_Outline = Color.blue;
        public Color hallowpower5 = Color.yellow;
        public Color hallowpower5_Outline = Color.green;
        public Color hallowpower6 = Color.white;
        public Color hallowpower6_Outline = Color.cyan;
        public Color hallowpower7 = Color.red;
        public Color hallowpower7_Outline = Color.blue;

        private Dictionary<int, Color> index2Color;
        private Dictionary<int, Color> index2HollowpowerColor;
        /// <summary>
        /// This is a dictionary key, not an index, so the fallback is the first fill colour of
        /// whichever table misses.
        /// </summary>
        private int defaultIndex = 1;

        // Use this for initialization
        void Awake()
        {
            // Only one instance may exist; the last Awake wins.
            OlympusDebug.Assert(instance == null);
            instance = this;
            // Color is a struct, so the dictionaries hold copies, and edits to the colour fields
            // after Awake do not reach the getters.
            index2Color = new Dictionary<int, Color>();
            index2Color.Add(1, color1);
            index2Color.Add(2, color1_Outline);
            index2Color.Add(3, color2);
            index2Color.Add(4, color2_Outline);
            index2Color.Add(5, color3);
            index2Color.Add(6, color3_Outline);
            index2Color.Add(7, color4);
            index2Color.Add(8, color4_Outline);
            index2Color.Add(9, color5);
            index2Color.Add(10, color5_Outline);
            index2Color.Add(11, color6);
            index2Color.Add(12, color6_Outline);
            index2Color.Add(13, color7);
            index2Color.Add(14, color7_Outline);
            index2Color.Add(15, color8);
            index2Color.Add(16, color8_Outline);
            index2Color.Add(17, color9);
            index2Color.Add(18, color9_Outline);
            index2Color.Add(19, color10);
            index2Color.Add(20, color10_Outline);
            index2Color.Add(21, color11);
            index2Color.Add(22, color11_Outline);
            index2Color.Add(23, color12);
            index2Color.Add(24, color12_Outline);
            index2Color.Add(25, color13);
            index2Color.Add(26, color13_Outline);
            index2Color.Add(27, color14);
            index2Color.Add(28, color14_Outline);
            index2Color.Add(29, color15);
            index2Color.Add(30, color15_Outline);

            index2HollowpowerColor = new Dictionary<int, Color>();
            index2HollowpowerColor.Add(1, hallowpower1);
            index2HollowpowerColor.Add(2, hallowpower1_Outline);
            index2HollowpowerColor.Add(3, hallowpower2);
            index2HollowpowerColor.Add(4, hallowpower2_Outline);
            index2HollowpowerColor.Add(5, hallowpower3);
            index2HollowpowerColor.Add(6, hallowpower3_Outline);
            index2HollowpowerColor.Add(7, hallowpower4);
            index2HollowpowerColor.Add(8, hallowpower4_Outline);
            index2HollowpowerColor.Add(9, hallowpower5);
            index2HollowpowerColor.Add(10, hallowpower5_Outline);
            index2HollowpowerColor.Add(11, hallowpower6);
            index2HollowpowerColor.Add(12, hallowpower6_Outline);
            index2HollowpowerColor.Add(13, hallowpower7);
            index2HollowpowerColor.Add(14, hallowpower7_Outline);
        }

        /// <summary>
        /// Stays null until an instance's Awake runs, so Instance returns null before then.
        /// </summary>
        private static GlobalColorInfo instance = null;
        public static GlobalColorInfo Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Index n maps to key 2n-1. For example, 3 gives key 5, color3. An index out of range
        /// falls back to key 1.
        /// </summary>
        public Color GetColorByIndex(int index)
        {
            // Index 0 gives key -1, and any negative index gives a negative key; both miss and
            // return color1.
            int newIndex = index * 2 - 1;
            if (!index2Color.ContainsKey(newIndex))
            {
                newIndex = defaultIndex;
            }

            return index2Color[newIndex];
        }

        /// <summary>
        /// Index n maps to key 2n. A miss falls back to key 1, which is a fill colour, not an
        /// outline.
        /// </summary>
        public Color GetOutLineColorByIndex(int index)
        {
            // Index 16 gives key 32, which misses, so the fill colour color1 comes back instead of
            // an outline.
            int newIndex = index * 2;

            if (!index2Color.ContainsKey(newIndex))
            {
                newIndex = defaultIndex;
            }

            return index2Color[newIndex];
        }

        /// <summary>
        /// A miss, such as index 8 giving key 15, returns hallowpower1 from the hallowpower table,
        /// not color1.
        /// </summary>
        public Color GetHallowpowerColorByIndex(int index)
        {
            int newIndex = index * 2 - 1;

            if (!index2HollowpowerColor.ContainsKey(newIndex))
            {
                newIndex = defaultIndex;
            }

            return index2HollowpowerColor[newIndex];
        }
        /// <summary>
        /// Key 2n holds hallowpowerN_Outline, and a miss, such as index 0 giving key 0, returns
        /// hallowpower1, which is a fill colour.
        /// </summary>
        public Color GetHallowpowerOutLineColorByIndex(int index)
        {
            int newIndex = index * 2;

            if (!index2HollowpowerColor.ContainsKey(newIndex))
            {
                newIndex = defaultIndex;
            }

            return index2HollowpowerColor[newIndex];
        }
    }
}
