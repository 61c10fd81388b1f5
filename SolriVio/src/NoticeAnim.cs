/*
 * Scrolls a notice label leftward from a right-hand start marker until it passes a left-hand end
 * marker, repeating for a set number of passes before hiding itself and invoking the finish
 * callback. OnPlay starts a run. Update moves the label only while CanDisplayNewNotice is false,
 * so that flag also tells callers whether the banner is idle.
 */
using UnityEngine;

public class NoticeAnim : MonoBehaviour {
    public float Speed;
	//标识是否能显示新的一条记录
    public bool CanDisplayNewNotice;
    private float beginPos;
    private float endPos;
	public OnFinished onFinish ;
	private UILabel labelDisplayMsg ;

	private int scanTimes;        //播放次数，默认播放一次

	void Awake()
    {
		// Needs the child markers Anchor_Left/EndPos and Anchor_Right/StartPos and a Notice child
		// with a UILabel; a missing child makes these lookups throw.
		endPos = transform.Find("Anchor_Left").Find("EndPos").localPosition.x;
		beginPos = transform.Find("Anchor_Right").Find("StartPos").localPosition.x;
		labelDisplayMsg = transform.Find("Notice").gameObject.GetComponent<UILabel>();
        CanDisplayNewNotice = true;
		labelDisplayMsg.transform.localPosition = new Vector3(beginPos, labelDisplayMsg.transform.localPosition.y, labelDisplayMsg.transform.localPosition.z) ;

		gameObject.SetActive (false);
    }
	
	// Update is called once per frame
	void Update () {
        //if no new notice, just return
        if(CanDisplayNewNotice)
        {
            return;
        }

        labelDisplayMsg.transform.localPosition = new Vector3(labelDisplayMsg.transform.localPosition.x - Speed * Time.deltaTime, labelDisplayMsg.transform.localPosition.y, labelDisplayMsg.transform.localPosition.z);
		// A pass ends once x plus the label width drops below endPos. A repeat count of 0 or 1
		// both stop after one pass.
		if (labelDisplayMsg.transform.localPosition.x + labelDisplayMsg.localSize.x < endPos)
		{
			if(scanTimes <= 1)
			{
				CanDisplayNewNotice = true;
                gameObject.SetActive(false);

				//if the notice is finished, do the callback.
				if(onFinish != null)
				{
					onFinish();
				}
			}
			else
			{
				scanTimes -- ;
				labelDisplayMsg.transform.localPosition = new Vector3(beginPos, labelDisplayMsg.transform.localPosition.y, labelDisplayMsg.transform.localPosition.z) ;
			}
		}
	}

	public void OnPlay(string msg, int repeatTime) {
		scanTimes = repeatTime ;
		labelDisplayMsg.text = msg ;
		CanDisplayNewNotice = false ;
		gameObject.SetActive(true);
		labelDisplayMsg.transform.localPosition = new Vector3(beginPos, labelDisplayMsg.transform.localPosition.y, labelDisplayMsg.transform.localPosition.z) ;
		labelDisplayMsg.MakePixelPerfect() ;
    }

    public delegate void OnFinished();
}
