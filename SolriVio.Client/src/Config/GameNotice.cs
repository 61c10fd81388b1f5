/*
 * Config record, loaded as the "GameNotices" array, that pairs a GameNoticeType and an integer
 * CompleteValue with a notice string.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("GameNotices", typeof(GameNotice[]))]
    public class GameNotice
    {
        private GameNoticeType __type;
        public GameNoticeType Type
        {
            get { return __type; }
            set { __type = value; }
        }

        private int __completeValue;
        public int CompleteValue
        {
            get { return __completeValue; }
            set { __completeValue = value; }
        }

        private string __notice;
        public string Notice
        {
            get { return __notice; }
            set { __notice = value; }
        }
    }
}
