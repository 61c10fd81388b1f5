/*
 * Config record, loaded as the "HallowPowerInfos" array, holding an Id, an integer Type, an
 * Addition amount and a LvLimit. All four are plain ints with public get and set.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("HallowPowerInfos", typeof(HallowPowerInfo[]))]
    public class HallowPowerInfo
    {
        private int __id;
        public int Id
        {
            get { return __id; }
            set { __id = value; }
        }

        private int __type;
        public int Type
        {
            get { return __type; }
            set { __type = value; }
        }

        private int __addition;
        public int Addition
        {
            get { return __addition; }
            set { __addition = value; }
        }

        private int __lvLimit;
        public int LvLimit
        {
            get { return __lvLimit; }
            set { __lvLimit = value; }
        }
    }
}
