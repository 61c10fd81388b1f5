/*
 * Layered HP bar driven by a SmoothFillSprite on the same object. The integer part of its current
 * value is the layer index. The top sprite takes that layer's color, the lower sprite the next
 * layer's color, and the label shows the layer count. Update redraws only when the layer index
 * changes.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class CompoundHp : MonoBehaviour
    {
        public UISprite spriteHpAbove;
        public UISprite spriteHpBelow;

        public UILabel labelHpNum;

        private SmoothFillSprite smoothFillSprite;

        /// <summary>
        /// Starting at 1 means a first reading of layer 1 causes no redraw.
        /// </summary>
        private int currentHpNum = 1;

        void Awake()
        {
            this.smoothFillSprite = this.GetComponent<SmoothFillSprite>();
            OlympusDebug.Assert(this.smoothFillSprite != null);
        }

        void Update()
        {
            if (this.spriteHpAbove == null || this.spriteHpBelow == null)
            {
                return;
            }

            float value = this.smoothFillSprite.GetCurrentValue();

            // Exact integers count as the layer below: 3.0 and 2.4 both give layer 2 and the label
            // x3.
            if (value == Mathf.Floor(value))
            {
                value--;
            }

            int newValue = (int)Mathf.Floor(value);

            if (newValue == this.currentHpNum)
            {
                return;
            }
            this.currentHpNum = newValue;

            this.redraw();
        }

        private void redraw()
        {
            this.redrawHpColor();
            this.redrawHpNum();
        }

        private void redrawHpColor()
        {
            if (this.currentHpNum < 0)
            {
                return;
            }

            this.spriteHpAbove.color = this.getShowColor(this.currentHpNum);

            // On the last layer there is nothing underneath, so the lower sprite is hidden.
            if (this.currentHpNum == 0)
            {
                this.spriteHpBelow.enabled = false;
            }
            else
            {
                if (!this.spriteHpBelow.enabled)
                {
                    this.spriteHpBelow.enabled = true;
                }

                this.spriteHpBelow.color = this.getShowColor(this.currentHpNum - 1);
            }
        }

        private void redrawHpNum()
        {
            if (this.currentHpNum < 0)
            {
                return;
            }

            if (this.currentHpNum == 0)
            {
                this.labelHpNum.gameObject.SetActive(false);
                return;
            }
            if (!this.labelHpNum.gameObject.activeSelf)
            {
                this.labelHpNum.gameObject.SetActive(true);
            }

            // The label shows layers remaining, currentHpNum + 1: index 2 shows x3.
            this.labelHpNum.text = string.Format("x{0}",this.currentHpNum + 1);
        }

        private Color getShowColor(int value)
        {
            return GlobalColorInfo.Instance.GetColorByIndex(getColorIndex(value));
        }

        private int getColorIndex(int value)
        {
            // (value % 7) + 1 is 1 to 7, so indices run 7 down to 1 and repeat: 0 gives 7, 6 gives
            // 1, 7 gives 7 again.
            return 8 - ((value % 7) + 1);
        }
    }
}
