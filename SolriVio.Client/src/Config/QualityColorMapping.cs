/*
 * Config record, loaded as the "QualityColorMapping" array, that maps an integer quality to a
 * background color stored as an int.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("QualityColorMapping", typeof(QualityColorMapping[]))]
    public class QualityColorMapping
    {
        private int __quality;
        public int Quality
        {
            get { return __quality; }
            set { __quality = value; }
        }

        private int __backgroundColor;
        public int BackgroundColor
        {
            get { return __backgroundColor; }
            set { __backgroundColor = value; }
        }
    }
}
