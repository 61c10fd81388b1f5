/*
 * Counts a displayed number toward a target with the same timing rules as the label counter, but
 * draws digits with sprite objects. Awake files the children of goSprites into ten digit slots.
 * OnEnable hides this object's children and OnDisable resets the count. Each redraw tints every
 * digit sprite and hands layout to CommonUtils.DisplaySpriteNumsByOverlap.
 */
using System;
using SolriVio.Client.Olympus;

using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class AccumulationNumbers:MonoBehaviour {
        private void Awake () {
			this.spriteNums=new GameObject[10];
            foreach(Transform trans in this.goSprites.transform){
                // The first number in each child's name picks its slot, so it must be 0 to 9. A
                // repeated number replaces the earlier child in that slot.
                int i=CommonUtils.GetFirstNumber(trans.gameObject.name);
                this.spriteNums[i]=trans.gameObject;
            }
			this.startNum=0;
			this.endNum=0;
		}

		private void OnEnable(){
            // Hides the children of this object so nothing stale shows before the first redraw.
            foreach(Transform item in this.gameObject.transform){
                item.gameObject.SetActive(false);
            }
		}
		private void OnDisable(){
            this.ResetNum();
		}

		private void Update(){
            if(!this.isPlaying){
                return;
            }
			this.elapseTime+=Time.deltaTime;

            // This fires only with a subscriber. It needs the total reached and duration plus
            // delayTime elapsed, e.g. duration 1 and delayTime 0.5 means more than 1.5 s.
            if(this.currentNum == this.totalEndNum && this.elapseTime > duration + delayTime && OnReachTotalEndNum != null)
            {
                OnReachTotalEndNum();
                this.ResetNum();

				return;
			}

			if(this.currentNum == this.endNum ){
				return;
			}

			
			float progress=Mathf.Min(1,Mathf.Max(0,this.elapseTime/duration));
			// Floor interpolation: start 0, end 9, progress 0.5 gives floor(4.5) = 4.
			this.currentNum=this.startNum+(int)Mathf.Floor((this.endNum-this.startNum)*progress);
			this.redrawNumValue(this.currentNum);
		}

        public void SetEndNumber(int endNum,int totalEndNum)
        {
            this.isPlaying=true;
            this.elapseTime=0f;
			this.startNum=this.currentNum;
			this.endNum=endNum;
            this.totalEndNum = totalEndNum;
		}

        public Color spriteColor = Color.yellow;
		public float duration=1.0f;
		
		public float delayTime;
        public GameObject goSprites;
        public int startNum;
        public int endNum;
		private GameObject[] spriteNums;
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
            // GetComponent is called on every slot, so all ten digit slots must be filled, each
            // with a UISprite.
            foreach(GameObject item in this.spriteNums)
            {
                item.GetComponent<UISprite>().color = spriteColor;
            }

            CommonUtils.DisplaySpriteNumsByOverlap(numValue, this.spriteNums, this.gameObject.transform, new Vector3(0, 15, 0), 5, Alignment.Right);
        }

    }
}
