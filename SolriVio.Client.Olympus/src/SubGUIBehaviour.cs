/*
 * Base for tab-like panels that tracks whether Init has run: Init sets the flag, InitOK reports
 * it, Close clears it, and subclasses override all three while calling the base versions.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus {
    public abstract class SubGUIBehaviour : MonoBehaviour {

        bool initialized = false;

        protected SubGUIBehaviour() {

        }

        public bool InitOK {
            get {
                return initialized;
            }
        }

        /// <summary>
        /// 初始化标签页
        /// </summary>
        public virtual void Init() {
            // Init must not run twice without a Close in between, because only Close clears the
            // flag.
            OlympusDebug.Assert(!initialized, string.Format("Panel {0} init multiple times", this.name));
            initialized = true;
        }

        /// <summary>
        /// 更新标签页
        /// </summary>
        public virtual void Refresh() {
            return;
        }

        public virtual void Close() {
            initialized = false;
        }
    }
}
