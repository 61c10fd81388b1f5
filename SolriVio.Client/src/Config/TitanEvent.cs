/*
 * Describes one Titan map event. These records are loaded as an array under "TitanEvents" and
 * indexed by ID in TitanCore, which returns their model and combo animation names, or an empty
 * string when the ID is not found.
 */
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Config
{
    [ConfigClass("TitanEvents", typeof(TitanEvent[]))]
    public class TitanEvent
    {
        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private int eventType;
        /// <summary>
        /// Stored as an int; TitanCore casts it to MissionEventType without checking that it is a
        /// defined value.
        /// </summary>
        public int EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        private string modelBefore;
        public string ModelBefore
        {
            get { return modelBefore; }
            set { modelBefore = value; }
        }

        private string comboAnimBefore;
        public string ComboAnimBefore
        {
            get { return comboAnimBefore; }
            set { comboAnimBefore = value; }
        }
    }
}
