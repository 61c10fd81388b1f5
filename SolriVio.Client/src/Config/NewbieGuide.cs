/*
 * Guide config row: an ID, its script text, the previous guide's ID and a list of following guide
 * IDs, indexed by ID in NewbieGuideCore.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("NewbieGuides", typeof(NewbieGuide[]))]
    public class NewbieGuide
    {
        public int ID { get; set; }
        public string Script { get; set; }
        public int PreGuideID { get; set; }
        public List<int> NextGuideIDs { get; set; }
    }
}
