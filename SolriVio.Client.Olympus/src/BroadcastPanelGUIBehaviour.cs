/*
 * Plays broadcast notices one at a time through the NoticeAnim on the "Broadcast" child. A newly
 * received notice starts playback only when the animation says it can show a new one. When
 * playback finishes, the shown notice is deleted from the current character and the character's
 * next display notice, if any, is played, so queued notices chain through the finish callback.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class BroadcastPanelGUIBehaviour : GUIBehaviour
    {
        private NoticeAnim noticeAnim;
        /// <summary>
        /// The notice now playing, kept so the finish handler deletes exactly that one; null when
        /// nothing is playing.
        /// </summary>
        private NoticeInfo displayNoticeInfo;

        public BroadcastPanelGUIBehaviour() { }

        private void Awake()
        {
            gameObject.transform.Find("Broadcast").gameObject.SetActive(true);
            noticeAnim = gameObject.transform.Find("Broadcast").gameObject.GetComponent<NoticeAnim>();
            // Set before subscribing below, so any notice started from the receive handler already
            // has its finish callback.
            noticeAnim.onFinish = handleOnNoticeFinished;

            NoticeCore.Instance.OnNewNoticeRecieved += handleOnNoticeRecieved;
        }

        private void handleOnNoticeRecieved()
        {
            if (!noticeAnim.CanDisplayNewNotice)
                return;

            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            NoticeInfo noticeInfo = currentCharacter.GetDisplayNotice();
            displayNoticeInfo = noticeInfo;
            if (noticeInfo != null)
                noticeAnim.OnPlay(noticeInfo.Msg, noticeInfo.ScanTimes);
        }

        private void handleOnNoticeFinished()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            if (displayNoticeInfo != null)
                currentCharacter.DelNotice(displayNoticeInfo);
            NoticeInfo noticeInfo = currentCharacter.GetDisplayNotice();
            displayNoticeInfo = noticeInfo;
            if (noticeInfo != null)
                noticeAnim.OnPlay(noticeInfo.Msg, noticeInfo.ScanTimes);
        }
    }
}
