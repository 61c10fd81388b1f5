/*
 * Shows one guide arrow at a time, chosen by direction from eight prebuilt objects, with a text
 * label and a follow component that pins it to a target object. DisplayNewbieGuide records the
 * guide id and target and activates the arrow. ClearGuide hides the arrow only when given the same
 * id, so clearing an older guide leaves a newer one in place. IsInGuide reports whether an id is
 * held.
 */
using System.Collections.Generic;
using UnityEngine ;

namespace SolriVio.Client.Olympus {
    /// <summary>
    /// 所有NPC新手指导显示器
    /// </summary>
    public class NewbieGuideDisplayer : MonoBehaviour
    {
	    private static NewbieGuideDisplayer instance = null ;
        public static NewbieGuideDisplayer Instance {
		    get { return NewbieGuideDisplayer.instance ; }
	    }

        public bool IsInGuide
        {
            get { return CurrentGuideID != -1; }
        }

	    public int CurrentGuideID { get; private set; }
	    public GameObject CurrentTarget { get; private set; }
	    
	    private Dictionary<GuideDirection, GameObject> guideGos;
	    private GameObject currentGuideGo;

	    void Awake ()
	    {
	        OlympusDebug.Assert (instance == null);
	        instance = this;

	        CurrentGuideID = -1;
	        guideGos = new Dictionary<GuideDirection, GameObject> ();

	        // Requires a GameObjectRef on this object, whose eight named entries map each
	        // GuideDirection to its arrow object.
	        GameObjectRef refs = gameObject.GetComponent<GameObjectRef> ();
	        guideGos.Add (GuideDirection.Left, refs ["GuideLeft"]);
	        guideGos.Add (GuideDirection.Right, refs ["GuideRight"]);
	        guideGos.Add (GuideDirection.Up, refs ["GuideUp"]);
	        guideGos.Add (GuideDirection.Down, refs ["GuideDown"]);

	        guideGos.Add (GuideDirection.UpRight, refs ["GuideUpRight"]);
	        guideGos.Add (GuideDirection.DownRight, refs ["GuideDownRight"]);
	        guideGos.Add (GuideDirection.DownLeft, refs ["GuideDownLeft"]);
	        guideGos.Add (GuideDirection.UpLeft, refs ["GuideUpLeft"]);
	    }

        /// <summary>
        /// 显示新手指导
        /// </summary>
        public void DisplayNewbieGuide(int guideID, GameObject target, GuideDirection direction, Vector3 offset, string guideText)
        {
            DisplayNewbieGuide(guideID, target, direction, offset, guideText, false);
        }

        /// <summary>
        /// 是否显示背景
        /// </summary>
        public void DisplayNewbieGuide(int guideID, GameObject target, GuideDirection direction, Vector3 offset, string guideText, bool showBackground)
        {
            CurrentGuideID = guideID;
            CurrentTarget = target;

            // The assert expects the previous guide to be cleared first, since only the newest
            // arrow is tracked for hiding.
            OlympusDebug.Assert(currentGuideGo == null);
            OlympusDebug.Assert(guideGos.ContainsKey(direction) && guideGos[direction] != null);

            currentGuideGo = guideGos [direction];
            
            // 设置箭头下的板子的激活状态
            Transform boardTransform = currentGuideGo.transform.Find("Compel");
            GameObject boardGo = boardTransform != null ? boardTransform.gameObject : null;
            // Arrows without a Compel child simply ignore showBackground.
            if (boardGo != null)
            {
                boardGo.SetActive(showBackground);
            }

            currentGuideGo.SetActive(true);
            // Needs a UILabel somewhere under the arrow to hold the text.
            UILabel label = currentGuideGo.GetComponentInChildren<UILabel>();
            label.text = guideText;

            UIFollowTarget followTarget = currentGuideGo.GetComponent<UIFollowTarget>() ;
            // The follow component is added on first use and reused afterwards.
            if (followTarget == null) {
                followTarget = currentGuideGo.AddComponent<UIFollowTarget>();
            }
            followTarget.FollowTarget (target, offset);
        }
	    
        /// <summary>
        /// 清除指导
        /// </summary>
        public void ClearGuide(int guideID)
	    {
		    if (guideID != CurrentGuideID) {
			    return ;
		    }
		
		    CurrentGuideID = -1;
		    CurrentTarget = null;
		
		    if (currentGuideGo == null) {
			    return ;
		    }

		    UIFollowTarget followTarget = currentGuideGo.GetComponent<UIFollowTarget>() ;
		    if (followTarget != null) {
			    // Detaches the follower with a null target before hiding, so the arrow stops
			    // tracking the old object.
			    followTarget.FollowTarget(null, Vector3.zero) ;
		    }
		    currentGuideGo.SetActive (false);
            currentGuideGo = null;
	    }

        public GameObject GetGuideGameObject(GuideDirection direction)
        {
            // Returns the arrow for a direction even when no guide is showing, and null for an
            // unknown direction.
            if(!guideGos.ContainsKey(direction))
            {
                return null;
            }

            return guideGos[direction];
        }

        /// <summary>
        /// Requires an active guide, because currentGuideGo is null otherwise.
        /// </summary>
        public void ShowGuideGo(bool isActive)
        {
            currentGuideGo.SetActive(isActive);
        }
   }
}
