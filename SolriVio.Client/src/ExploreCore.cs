/*
 * Indexes ExploreEvent configs by ID and picks the model name and dialog text for an explore
 * event. Init must run first; until then every lookup misses and returns an empty string. The
 * model name comes from the config's ModelName if set. Otherwise it comes from the hero card among
 * the item rewards, through ItemCore and MonsterCore, and failing that from a randomly chosen
 * goddess through GoddessCore.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public sealed class ExploreCore
    {
        private static readonly ExploreCore instance = new ExploreCore();
        public static ExploreCore Instance
        {
            get { return instance; }
        }

        private Dictionary<int, ExploreEvent> allExploreEvents;

        private ExploreCore()
        {
            allExploreEvents = new Dictionary<int, ExploreEvent>();
        }

        public void Init()
        {
            // Add throws on a repeated ID, so IDs must be unique and Init must run only once.
            ExploreEvent[] events = ConfigManager.Instance.GetConfig<ExploreEvent[]>();
            foreach (var item in events)
            {
                allExploreEvents.Add(item.ID, item);
            }
        }

        public string GetExploreEventModelName(int eventID, Dictionary<int, int> itemRewards, Dictionary<RewardType, int> propRewards)
        {
            ExploreEvent exploreEvent = getExploreEventConfigByEventID(eventID);
            if (exploreEvent == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(exploreEvent.ModelName))
            {
                return exploreEvent.ModelName;
            }

            if (exploreEvent.ItemType == ItemType.SoulOfHero)
            {
                int cardID = -1;
                // Takes the first key other than -1 in the dictionary's enumeration order. For
                // rewards {-1: 5, 1203: 1}, cardID becomes 1203.
                foreach (var itemReward in itemRewards)
                {
                    if (itemReward.Key != -1)
                    {
                        cardID = itemReward.Key;
                        break;
                    }
                }
                // If no key qualifies, control falls through to the RewardType check instead of
                // returning.
                if (cardID != -1)
                {
                    int monsterID = ItemCore.Instance.GetMonsterId(cardID);
                    return MonsterCore.Instance.GetMonsterModelByID(monsterID);
                }
            }
            if (exploreEvent.RewardType == RewardType.Goddess)
            {
                List<int> allGoddesses = GoddessCore.Instance.GetAllGoddessIDs();
                // Next(0, Count) yields an index from 0 to Count - 1, so repeated calls for the
                // same event may return different goddess models.
                int randomIndex = Base.Utils.GetRandom().Next(0, allGoddesses.Count);
                int randomGoddessId = allGoddesses[randomIndex];
                string goddessModelName = GoddessCore.Instance.GetGoddessModelName(randomGoddessId);
                return goddessModelName;
            }
            // Reached when no rule matched, for example a SoulOfHero event whose rewards hold only
            // key -1 and whose RewardType is not Goddess.
            return string.Empty;
        }

        public string GetExploreEventDialog(int eventID)
        {
            if (getExploreEventConfigByEventID(eventID) == null)
            {
                return string.Empty;
            }
            return getExploreEventConfigByEventID(eventID).Dialog;
        }

        private ExploreEvent getExploreEventConfigByEventID(int eventID)
        {
            // Unknown IDs give null, which both public callers turn into an empty string.
            if (!allExploreEvents.ContainsKey(eventID))
            {
                return null;
            }
            return allExploreEvents[eventID];
        }
    }
}
