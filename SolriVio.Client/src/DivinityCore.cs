/*
 * Builds each divinity template's attributes at every divinity level from configuration, plus a
 * lookup of rank bonuses by rank. Init must run first: it reads the maximum level from ConfigCore,
 * then fills a table per template in which each level holds the running sum of all levels up to
 * it. GetTotalDivinityAttributes returns that sum directly. GetDivinityAttributes subtracts the
 * previous level's sum to recover one level's own gain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class DivinityCore
    {
        private static readonly DivinityCore _instance = new DivinityCore();
        public static DivinityCore Instance { get { return _instance; } }

        private int maxDivinityLevel;
        public int MaxDivinityLevel { get { return this.maxDivinityLevel; } private set { this.maxDivinityLevel = value; } }

        /// <summary>
        /// Maps template ID to a map from divinity level (1 to MaxDivinityLevel) to the cumulative
        /// attributes at that level.
        /// </summary>
        private Dictionary<int, Dictionary<int, DivinityAttributes>> divinityAttributes;
        private Dictionary<int, DivinityRankBonus> rankBonusConfigs;

        public DivinityCore ()
        {
            divinityAttributes = new Dictionary<int, Dictionary<int, DivinityAttributes>> ();
            rankBonusConfigs = new Dictionary<int, DivinityRankBonus> ();
        }

        /// <summary>
        /// The dictionaries are not cleared here, so a second call throws on Add for template IDs
        /// and ranks already present.
        /// </summary>
        public void Init ()
        {
            MaxDivinityLevel = ConfigCore.Instance.CommonConfig.MaxDivinityLevel;
            loadDivinityTemplates ();
            loadDivinityRankBonusConfig ();
        }

        /// <summary> get divinity attributes of the specified petID, which is the sum of divinity. </summary>
        /// <param name="divinityLevel">the total sum value of the divinity level</param>
        public DivinityAttributes GetTotalDivinityAttributes (int templateID, int divinityLevel)
        {
            // An unknown template or level yields default(DivinityAttributes) instead of an
            // exception.
            if (divinityAttributes.ContainsKey (templateID) == false || divinityAttributes [templateID].ContainsKey (divinityLevel) == false)
                return default(DivinityAttributes);

            return divinityAttributes [templateID] [divinityLevel];
        }

        /// <summary> get divinity attributes of the specified petID at the designated divinity level. </summary>
        /// <param name="divinityLevel">the specified divinity level, not sum value</param>
        public DivinityAttributes GetDivinityAttributes (int templateID, int divinityLevel)
        {
            DivinityAttributes current = new DivinityAttributes ();
			
			// On a miss this returns a freshly constructed value, unlike
			// GetTotalDivinityAttributes, which returns default.
			if (divinityAttributes.ContainsKey (templateID) == false || divinityAttributes [templateID].ContainsKey (divinityLevel) == false)
                return current;

            current = divinityAttributes [templateID] [divinityLevel];
            if (divinityLevel == 1)
                return current;

            // Levels are stored contiguously from 1, so the previous level exists. For example,
            // cumulative level 3 minus cumulative level 2 gives level 3's own attributes.
            int previousIndex = divinityLevel - 1;
            DivinityAttributes previous = divinityAttributes [templateID] [previousIndex];

            return current - previous;
        }

        public DivinityRankBonus GetRankBonusConfig (int rank)
        {
            if (rankBonusConfigs.ContainsKey (rank))
                return rankBonusConfigs [rank];
            else
                return null;
        }

        private void loadDivinityTemplates ()
        {
            DivinityTemplate[] divinityTemplates = ConfigManager.Instance.GetConfig<DivinityTemplate[]> ();

            // get template by templateID
            foreach (var template in divinityTemplates) {
                int id = template.ID;
                var propInfos = template.Props;
                var attributes = new Dictionary<int, DivinityAttributes> ();
                divinityAttributes.Add (id, attributes);

                // get the divinity rank and level by MaxDivinityLevel
                	
                for (int i = 1; i <= MaxDivinityLevel; i++) {
                    // Formulas derives two values from the running level i: the rank passed to
                    // parseAttributeInfo, and jinjie, which picks the row in Props.
                    int level = Formulas.CalcDivinityRank (i);
                    int jinjie = Formulas.CalcDivinityLevel (i);

                    // template DatasetID start from 1, DivinityLevel start from 1 also
                    var propInfo = propInfos [jinjie - 1];

                    var attribute = parseAttributeInfo (propInfo, level);
                    int previousIndex = i - 1;
                    // Level 1 has no entry at 0 and is stored alone. Each later level adds its own
                    // attributes to the previous total, so steps a, b, c become 1: a, 2: a+b, 3:
                    // a+b+c.
                    if (attributes.ContainsKey (previousIndex) == false)
                        attributes.Add (i, attribute);
                    else {
                        var previousAttr = attributes [previousIndex];
                        attributes.Add (i, previousAttr + attribute);
                    }
                }
            }
        }

        private DivinityAttributes parseAttributeInfo (Dictionary<string, object> propInfo, int divinityRank)
        {
            string propName = (string)propInfo ["PropName"];
            int initValue = Convert.ToInt32 (propInfo ["InitValue"]);
            int addValue = Convert.ToInt32 (propInfo ["AddValue"]);
            // Held as object so that the reflective SetValue and the final cast act on the same
            // instance.
            object attribute = new DivinityAttributes ();
           
            FieldInfo field = attribute.GetType ().GetField (propName);
            // Rank 1 and below use InitValue alone. With InitValue 10 and AddValue 5, rank 3 gives
            // 10 + 5 * 2 = 20.
            int finalValue = initValue + addValue * Math.Max (0, divinityRank - 1);

            // Only the one field named by PropName is set. Any exception, including a missing
            // field or a mismatched type, is swallowed and leaves every field at its default.
            try {
                field.SetValue (attribute, finalValue);
            } catch (Exception) {
            }

            return (DivinityAttributes)attribute;
        }

        private void loadDivinityRankBonusConfig ()
        {
            DivinityRankBonus[] bonusConfigs = ConfigManager.Instance.GetConfig<DivinityRankBonus[]> ();
            foreach (var config in bonusConfigs) {
                rankBonusConfigs.Add (config.Rank, config);
            }
        }
    }
}
