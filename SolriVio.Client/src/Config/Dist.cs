/*
 * Config record, loaded as the "Dists" array, describing one distribution: its DistType, host,
 * notice file and list files. DistCore indexes these records by DistType and reads each property
 * through its getters.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("Dists", typeof(Dist[]))]
    public class Dist
    {
        private DistType __distType;
        public DistType DistType
        {
            get { return __distType; }
            set { __distType = value; }
        }

        private string __host;
        public string Host
        {
            get { return __host; }
            set { __host = value; }
        }


        private string __noticeFile;
        public string NoticeFile
        {
            get { return __noticeFile; }
            set { __noticeFile = value; }
        }

        /// <summary>
        /// Keys must be SubDistType member names, because DistCore looks them up with
        /// subDistType.ToString().
        /// </summary>
        private Dictionary<string, string> __distListFiles;
        public Dictionary<string, string> DistListFiles
        {
            get { return __distListFiles; }
            set { __distListFiles = value; }
        }
    }
}
