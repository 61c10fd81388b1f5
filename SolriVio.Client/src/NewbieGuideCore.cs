/*
 * Singleton index of newbie guide config rows by ID, filled once by Init from ConfigManager.
 * Queries for an unknown ID return a neutral value instead of throwing: an empty script, a
 * previous ID of 0 or a null next list. Before Init every query behaves as if no guide exists.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class NewbieGuideCore
    {
        private Dictionary<int, NewbieGuide> newbieGuideConfigs;

        public NewbieGuideCore()
        {
            // The dictionary starts empty, so every lookup misses until Init runs.
            newbieGuideConfigs = new Dictionary<int, NewbieGuide>();
        }
        private static readonly NewbieGuideCore instance = new NewbieGuideCore();
        public static NewbieGuideCore Instance { get { return instance; } }

        public void Init()
        {
            NewbieGuide[] newbieGuideArray = ConfigManager.Instance.GetConfig<NewbieGuide[]>();
            foreach (NewbieGuide item in newbieGuideArray)
            {
                // Dictionary.Add throws ArgumentException on a repeated ID, so the config must
                // have unique IDs and Init must run only once on this instance.
                newbieGuideConfigs.Add(item.ID, item);
            }
        }

        public List<int> GetAllNewbieGuideIDs()
        {
            // Returns a fresh copy of the keys, so callers may change the list without affecting
            // the index.
            return new List<int>(newbieGuideConfigs.Keys);
        }

        public string GetNewbieGuideScript(int guideID)
        {
            if (newbieGuideConfigs.ContainsKey(guideID) == false)
            {
                return string.Empty;
            }
            return newbieGuideConfigs[guideID].Script;
        }

        public int GetPreGuideID(int guideID)
        {
            if (newbieGuideConfigs.ContainsKey(guideID) == false)
            {
                return 0;
            }
            return newbieGuideConfigs[guideID].PreGuideID;
        }

        public List<int> GetNextGuideIDs(int guideID)
        {
            if (newbieGuideConfigs.ContainsKey(guideID) == false)
            {
                return null;
            }
            // Returns the config row's own list, not a copy, so changing it changes the stored
            // guide data.
            return newbieGuideConfigs[guideID].NextGuideIDs;
        }

        public bool IsNewbieGuideExist(int guideID)
        {
            return newbieGuideConfigs.ContainsKey(guideID);
        }
    }
}
