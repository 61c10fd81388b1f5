/*
 * Screen-space panel for a combat actor, showing HP and rage bars, a fighting-mode sprite,
 * rage-cell separators and a row of status icons. Init must run first: it resolves parts through
 * GameObjectRef, clones the status template maxStatusCount times and maps rage cell counts to
 * separator objects. LateUpdate projects the target's bone from the main camera onto the UI
 * camera. Status icons move through states kept in statusList. ApplyStatus and ClearStatus request
 * fades, redrawStatus starts the tweens, and OnStatusIconAnimeDone settles an icon to Normal or
 * removes it.
 */
using System;
using System.Collections.Generic;
using SolriVio.Client.Olympus;

using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ActorInfo:MonoBehaviour
    {
        public CombatActor target;
        public float offsetX;
        public float offsetY;

        /// <summary>
        /// MaxRage is divided by this with integer division to pick a separator set; MaxRage 300
        /// gives 3 cells.
        /// </summary>
        public int ragePerCell = 100;

        private List<GameObject> statusItems;

        /// <summary>
        /// Number of icon slots cloned in Init; changing it later does not add or remove clones.
        /// </summary>
        public int maxStatusCount = 8;

        /// <summary>
        /// Horizontal spacing between cloned icons; with 22, slot 3 sits 66 units right of the
        /// template.
        /// </summary>
        public int cellInterval = 22;

        private GameObject goStatus;
        private GameObject goHpBar;
        private SmoothFillSprite hpSmoothFill;
        private SmoothFillSprite rageSmoothFill;
        /// <summary>
        /// Keys are cell counts 2 to 5, mapped to the 1 to 4 separator objects.
        /// </summary>
        protected Dictionary<int, GameObject> maxRageToSeparaters;

        public enum ShowState
        {
            Invisible,
            Normal,
            FadeIn,
            FadeOut,
            FadeInAnime,
            FadeOutAnime,
        }
        /// <summary>
        /// showIndex is the slot in statusItems that the status occupies, not its position in
        /// statusList.
        /// </summary>
        public struct StatusInfo
        {
            public int showIndex;
            public string statusName;
            public ShowState showState;
        }

        /// <summary>
        /// StatusInfo is a struct, so entries are changed by copying, editing and writing back.
        /// </summary>
        private List<StatusInfo> statusList;

        public virtual void Init()
        {
            this.statusList = new List<StatusInfo>();

            GameObjectRef refs = base.GetComponent<GameObjectRef>();

            this.hpSmoothFill = refs["Slider_HP"].GetComponent<SmoothFillSprite>();
            this.rageSmoothFill = refs["Slider_Rage"].GetComponent<SmoothFillSprite>();
            GameObject goSeparater1 = refs["1Separater"];
            GameObject goSeparater2 = refs["2Separaters"];
            GameObject goSeparater3 = refs["3Separaters"];
            GameObject goSeparater4 = refs["4Separaters"];
            this.spriteFightingMode = refs["FightingMode"].GetComponent<UISprite>();
            this.goStatus = refs["Status"];
            this.goHpBar = refs["HpBar"];
            this.statusItems = new List<GameObject>();
            // Needs a child named StatusTemplate under the Status object.
            GameObject goTemplate = this.goStatus.transform.Find("StatusTemplate").gameObject;
            Vector3 firstPosition = goTemplate.transform.localPosition;
            for (int i = 0; i < this.maxStatusCount; i++)
            {
                GameObject go = UnityEngine.Object.Instantiate(goTemplate) as GameObject;
                go.transform.parent = goTemplate.transform.parent;
                go.transform.localScale = goTemplate.transform.localScale;
                go.transform.localPosition = firstPosition + new Vector3(i * cellInterval, 0, 0);
                go.name = string.Format("Status{0}", i);
                go.SetActive(true);
                this.statusItems.Add(go);
            }
            // Hiding the template after cloning leaves only the clones as slots.
            goTemplate.SetActive(false);
            maxRageToSeparaters = new Dictionary<int, GameObject>();
            maxRageToSeparaters.Add(2, goSeparater1);
            maxRageToSeparaters.Add(3, goSeparater2);
            maxRageToSeparaters.Add(4, goSeparater3);
            maxRageToSeparaters.Add(5, goSeparater4);

            // With an empty statusList this hides every slot.
            this.redrawStatus();
        }
        private void Start()
        {
        }
        private void LateUpdate()
        {
            if(target == null || target.BipBone == null)
            {
                return;
            }

            Transform root = target.BipBone;

            Vector3 vTargetPos = UnityEngine.Camera.main.WorldToViewportPoint(root.position + new Vector3(offsetX, offsetY, 0f));

            // A negative z means the point is behind the camera, so the panel is parked far
            // off-screen instead of being mirrored.
            if (vTargetPos.z < 0)
            {
                this.gameObject.transform.position = new Vector3(1000, 1000, 0);
            }
            else
            {
                // The viewport point is turned into UI-camera world space, and z is flattened to
                // 0.
                Vector3 vPos = UICamera.mainCamera.ViewportToWorldPoint(vTargetPos);
                this.gameObject.transform.position = new Vector3(vPos.x, vPos.y, 0f);
            }
        }

        public void SetGoHpBarDisplay(float nowValue)
        {
            bool showGoHpBar;
            // The bar is hidden at a full value of 1 and shown below it, which assumes HP is
            // normalized.
            showGoHpBar = nowValue < 1;
            if(this.goHpBar != null)
            {
                this.goHpBar.SetActive(showGoHpBar);
            }
        }

        public void SetGoHpBarDisplay(bool isVisible)
        {
            if (this.goHpBar != null)
            {
                //重置血量shader，当shader由动画控制，显示HpBar本身继续隐藏时，下一次显示出来会有残影，问题在SmoothFillSprite里动态设置了shader，活血条不显示就不设置新的shader切换
                this.goHpBar.SetActive(isVisible);
                // Reapplies the last stored HP and rage values without smoothing, so the bars snap
                // to their current state.
                this.UpdateHpSlider(nowHpValue, false);
                this.UpdateRageSlider(nowRageValue, false);
            }
        }
        /// <summary>
        /// A null target only clears the field; LateUpdate then skips positioning.
        /// </summary>
        public void FollowTarget(CombatActor target)
        {
            this.target = target;

            if (target == null)
            {
                return;
            }

            this.gameObject.transform.localScale = Vector3.one;
            this.gameObject.name = string.Format("HPBar({0}/{1})", target.UID, target.Name);
            this.gameObject.SetActive(true);
            foreach (int key in this.maxRageToSeparaters.Keys)
            {
                // At most one separator is active, when the cell count is 2 to 5. MaxRage 250 with
                // ragePerCell 100 gives 2, so only 1Separater shows; other counts show none.
                this.maxRageToSeparaters[key].SetActive(key == (target.MaxRage / this.ragePerCell));
            }
        }
        /// <summary>
        /// Last values given to the sliders, cached for SetGoHpBarDisplay(bool).
        /// </summary>
        private float nowHpValue;
        private float nowRageValue; 
		public void UpdateHpSlider(float sliderValue,bool isSmoothFill)
        {
            this.nowHpValue = sliderValue;
            this.hpSmoothFill.SmoothFill = isSmoothFill;
            this.hpSmoothFill.SetValue(sliderValue);
		}

        public void UpdateRageSlider(float sliderValue,bool isSmoothFill)
        {
            this.nowRageValue = sliderValue;
            this.rageSmoothFill.SmoothFill = isSmoothFill;
            this.rageSmoothFill.SetValue(sliderValue);
		}

		private UISprite spriteFightingMode;
		public void UpdateSpriteFightingMode(string fightingMode,Color color){
			this.spriteFightingMode.spriteName=fightingMode;
			this.spriteFightingMode.color=color;
		}

		/// <summary>
		/// A status that is already fading in is left alone. One that is Normal or fading out
		/// restarts its fade-in. A new one takes the lowest free slot and is dropped when all slots
		/// are in use.
		/// </summary>
		public void ApplyStatus(string statusName)
        {
			if (this.isStatusExisted(statusName))
            {
                ShowState state=this.getStatusShowState(statusName);
				if (state==ShowState.FadeIn || state==ShowState.FadeInAnime)
                {
					return;
				}
				this.setStatusShowState(statusName, ShowState.FadeIn);
        }
        else
        {
        	int firstUnShowIndex=this.getFirstUnShowStatusIndex();
			if (firstUnShowIndex >= 0 && firstUnShowIndex < this.maxStatusCount) {
				StatusInfo newStatus;
				newStatus=new StatusInfo ();
				newStatus.showIndex = firstUnShowIndex;
				newStatus.statusName = statusName;
				newStatus.showState = ShowState.FadeIn;
				this.statusList.Add (newStatus);
				this.goStatus.GetComponent<UIGrid>().repositionNow = true;
			}
        }
			this.redrawStatus ();
        }

        public void ClearStatus(string statusName)
        {
            if (!this.isStatusExisted(statusName))
            {
                return;
            }
			this.setStatusShowState(statusName, ShowState.FadeOut);
			
			this.redrawStatus ();
        }

        public void OnStatusIconAnimeDone(GameObject finishedObj)
        {
            // Objects that are not one of the cloned icons are ignored.
            int index = this.statusItems.IndexOf(finishedObj);

            if (index == -1)
            {
                return;
            }

            string statusName = this.getStatusName (index);
            if (!this.isStatusExisted (statusName)) {
                return;
            }
            ShowState state = this.getStatusShowState (statusName);
            if (state == ShowState.FadeOutAnime) {
                // The entry is removed only after its fade-out tween reports done, so the icon
                // stays visible while it fades.
                this.removeStatus (statusName);
                this.goStatus.GetComponent<UIGrid>().repositionNow = true;
            } else if (state == ShowState.FadeInAnime) {
                this.setStatusShowState (statusName, ShowState.Normal);
            }

            this.redrawStatus ();
        }

        public void HideActorInfo()
        {
			goStatus.SetActive (false);
			goHpBar.SetActive (false);
        }

        private void removeStatus(string name)
        {//这个函数不能和redrawStatus放在一起，会造成动画显示错误
        	int index = this.getStatusInfoIndex(name);
			if (index != -1) {
				statusList.RemoveAt (index);
			}
        }

        private int getStatusInfoIndex(string name){
			int index = -1;
			for (int i = 0; i < this.statusList.Count; ++i)
			{
				if (this.statusList[i].statusName == name )
                {
                    index = i;

                    break;
                }
            }
			return index;
        }

        private bool isStatusExisted(string name)
        {
            return this.getStatusShowIndex(name) != -1;
        }

        /// <summary>
        /// Returns the lowest slot no entry uses: with slots 0 and 2 taken it returns 1, and with
        /// all taken it returns -1.
        /// </summary>
        private int getFirstUnShowStatusIndex(){
            int unShowIndex=-1;
			for(int i=0;i<this.maxStatusCount;i++){
				if(!this.isStatusItemVisible(i)){
					unShowIndex=i;
					break;
				}
			}
			return unShowIndex;
		}

		/// <summary>
		/// Stored entries always have showIndex of 0 or more, so -1 here means the name is absent.
		/// </summary>
		private int getStatusShowIndex(string name){
			int showIndex=-1;
			foreach(StatusInfo info in this.statusList){
				if(info.statusName==name){
					showIndex=info.showIndex;
					break;	
				}
			}
			return showIndex;
		}

		private void setStatusShowState(string name,ShowState state){
			for (int i = 0; i < this.statusList.Count; ++i)
			{
				if (this.statusList[i].statusName == name )
                {
					StatusInfo statusInfo=this.statusList[i];
					statusInfo.showState=state;
					this.statusList[i]=statusInfo;
                    break;
                }
            }
        }

		private ShowState getStatusShowState(string name){
			ShowState showState=ShowState.Invisible;
			foreach(StatusInfo info in this.statusList){
				if(info.statusName==name){
					showState=info.showState;
					break;
				}
			}
			return showState;
		}

		private string getStatusName(int index){
			string name=string.Empty;
			foreach(StatusInfo info in this.statusList){
				if(info.showIndex==index){
					name=info.statusName;
					break;
				}
			}
			return name;
		}

		/// <summary>
		/// Each call scans statusList, so redrawStatus is quadratic in slots; with 8 slots this is
		/// negligible.
		/// </summary>
		private bool isStatusItemVisible(int index){
            foreach (StatusInfo info in this.statusList)
            {
				if(index==info.showIndex){
					return true;
				}
			}
			return false;
        }

		/// <summary>
		/// Each slot is shown only if an entry uses it, and its sprite is set to BattleStatus_ plus
		/// the status name. FadeIn resets the alpha tween, stops it, and plays the scale tween.
		/// FadeOut plays the alpha tween. Other states only refresh the sprite.
		/// </summary>
		private void redrawStatus()
        {
			int index=0;
			UISprite sprite;
			TweenScale statusTweenScale;
			TweenAlpha statusTweenAlpha;
			foreach(GameObject status in this.statusItems){
				//根据showIndex显示图片
				bool showStatus=this.isStatusItemVisible(index);
				status.SetActive(showStatus);
				if(showStatus){
					string statusName=this.getStatusName(index);
					sprite=status.GetComponent<UISprite>();
					sprite.spriteName = string.Format("BattleStatus_{0}", statusName);
					
					//设置各showIndex的动画
					ShowState state=this.getStatusShowState(statusName);

					if (state==ShowState.FadeIn)
                    {
                        statusTweenAlpha = status.GetComponent<TweenAlpha>();
                        statusTweenAlpha.ResetToBeginning();
                        statusTweenAlpha.enabled = false;


                        statusTweenScale=status.GetComponent<TweenScale>();
                        statusTweenScale.ResetToBeginning();
                        statusTweenScale.enabled=true;
                        statusTweenScale.PlayForward();

                        
                        

						// Moving to FadeInAnime keeps the next redraw from restarting the tween;
						// the animation-done callback later sets Normal.
						this.setStatusShowState(statusName,ShowState.FadeInAnime);
					}else if(state==ShowState.FadeOut){
                        statusTweenAlpha = status.GetComponent<TweenAlpha>();
                        statusTweenAlpha.ResetToBeginning();
                        statusTweenAlpha.enabled = true;
                        statusTweenAlpha.PlayForward();

                        

						// FadeOutAnime marks the entry for removal when the alpha tween finishes.
						this.setStatusShowState(statusName,ShowState.FadeOutAnime);
					}
				}
				index++;
			}
		}
    }
}
