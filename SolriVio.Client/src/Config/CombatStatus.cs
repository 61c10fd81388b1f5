/*
 * Plain config record pairing a combat status name with an alias, registered through ConfigClass
 * under "CombatStatus" as an array type.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("CombatStatus", typeof(CombatStatus[]))]
    public class CombatStatus
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string alias;
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }

    }
}
