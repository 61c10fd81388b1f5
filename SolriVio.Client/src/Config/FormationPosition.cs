/*
 * Config record that pairs a camp type and an index with an X and Y position given as floats; all
 * of its properties can be set publicly.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config {
    /// <summary>
    /// Tagged with the FormationPositions key and an array type, so the config holds many entries
    /// rather than a single record.
    /// </summary>
    [ConfigClass ("FormationPositions", typeof(FormationPosition[]))]
    public class FormationPosition {
        /// <summary>
        /// Kept as a plain int rather than the Base.CampType enum used in combat code, so any
        /// conversion between the two is left to callers.
        /// </summary>
        private int mCampType;
        private int mIndex;
        private float mPosX;
        private float mPosY;

        public int CampType {
            get {
                return mCampType;
            }
            set {
                mCampType = value;
            }
        }

        public int Index {
            get {
                return mIndex;
            }
            set {
                mIndex = value;
            }
        }

        public float PosX {
            get {
                return mPosX;
            }
            set {
                mPosX = value;
            }
        }

        public float PosY {
            get {
                return mPosY;
            }
            set {
                mPosY = value;
            }
        }
    }
}
