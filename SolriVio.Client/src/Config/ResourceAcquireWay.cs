/*
 * A config row linking an integer resource code to the ways that resource can be acquired.
 * ResourceAcquireCore casts both codes to enums.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("ResourceAcquireWay", typeof(ResourceAcquireWay[]))]
    public class ResourceAcquireWay
    {
        int resourceName;
        public int ResourceName 
        {
            get {return resourceName;}
            set { resourceName = value; }
        }

        AcquireWay[] acquireWays;
        public AcquireWay[] AcquireWays
        {
            get { return acquireWays; }
            set { acquireWays = value; }
        }

        
    }

    public class AcquireWay
    {
        /// <summary>
        /// Raw code, cast to SolriVio.Base.AcquireWay when looked up.
        /// </summary>
        public int Name;
    }
}
