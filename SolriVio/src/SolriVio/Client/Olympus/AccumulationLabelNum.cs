/*
 * Counts a UILabel up or down to a target over duration seconds. SetEndNumber starts a new segment
 * from whatever value is on screen, so segments can be chained toward totalEndNum. Update
 * interpolates and floors each frame. Once the shown value equals totalEndNum and duration plus
 * delayTime has passed, it raises OnReachTotalEndNum and then resets everything to zero.
 */
using System;
using SolriVio.Client.Olympus;

using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class AccumulationLabelNum:MonoBehaviour
    {
        private void Awake()
        {
            // The UILabel must sit on the same GameObject; every redraw writes to it.
            this.labelNum = base.GetComponent<UILabel>();
            this.startNum = 0;
            this.endNum = 0;
        }

        private void Update()
        {
            if (!this.isPlaying)
            {
                return;
            }
            this.elapseTime += Time.deltaTime;

            // This fires only when a handler is attached. With no subscriber the counter stays
            // finished and isPlaying stays true.
            if(this.currentNum == this.totalEndNum && this.elapseTime > duration + delayTime && OnReachTotalEndNum != null)
            {
                OnReachTotalEndNum();
                this.ResetNum();

                return;
            }

            // Redraws stop once endNum is shown, but elapseTime keeps growing, so the totalEndNum
            // check above can still pass on a later frame.
            if(this.currentNum == this.endNum )
            {
                return;
            }

            
            float progress = Mathf.Min(1 , Mathf.Max(0 , this.elapseTime / duration));
            // Example: start 10, end 30, duration 1, elapsed 0.25 gives 10 + floor(5) = 15.
            // Counting down from 30 to 10 gives 30 + floor(-5) = 25. Progress is capped at 1, so
            // endNum is reached exactly.
            this.currentNum = this.startNum + (int)Mathf.Floor((this.endNum - this.startNum) * progress);
            this.redrawNumValue(this.currentNum);
        }

        public void SetEndNumber(int endNum, int totalEndNum)
        {
            this.isPlaying = true;
            this.elapseTime = 0;
            // The new segment begins at the value now on screen, not at the old endNum, so a call
            // in mid-count carries on without a jump.
            this.startNum = this.currentNum;
            this.endNum = endNum;
            this.totalEndNum = totalEndNum;
        }

        public void SetEndNumber(int endNum,int totalEndNum,bool needAccumulate)
        {
            // This path jumps straight to the value. It leaves isPlaying and startNum unchanged,
            // so a counter that is already running continues from endNum.
            if (!needAccumulate)
            {
                this.currentNum = endNum;
                this.endNum = endNum;
                this.totalEndNum = totalEndNum;
                this.labelNum.text = string.Format(this.strFormat, endNum);
            }
            else
            {
                this.SetEndNumber(endNum, totalEndNum);
            }
        }

        public float duration = 1f;
        public string strFormat = "{0}";

        public float delayTime;
        public int startNum;
        public int endNum;
        private UILabel labelNum;
        private float elapseTime;
        private int currentNum;
        private int totalEndNum;
        private bool isPlaying;

        public event Action OnReachTotalEndNum;

        public void ResetNum()
        {
            this.isPlaying = false;
            this.elapseTime = 0.0f;
            this.startNum = 0;
            this.endNum = 0;
            this.currentNum = 0;
            this.totalEndNum = 0;
        }
        private void redrawNumValue(int numValue)
        {
            labelNum.text = string.Format(this.strFormat, numValue);
        }

    }
}
