/*
 * Plain config record that holds a battlefield's name and its width and height as floats, each
 * with a public getter and setter.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config {
    /// <summary>
    /// Tagged with the Battlefields key and an array type, which matches how other configs are
    /// fetched as arrays through ConfigManager.GetConfig.
    /// </summary>
    [ConfigClass ("Battlefields", typeof(Battlefield[]))]
    public class Battlefield {
        private string mName;
        private float mWidth;
        private float mHeight;

        public string Name {
            get {
                return mName;
            }
            set {
                mName = value;
            }
        }

        public float Width {
            get {
                return mWidth;
            }
            set {
                mWidth = value;
            }
        }

        public float Height {
            get {
                return mHeight;
            }
            set {
                mHeight = value;
            }
        }
    }
}
