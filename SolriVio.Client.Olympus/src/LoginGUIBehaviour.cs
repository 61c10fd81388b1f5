/*
 * Runs the login screen's startup flow and wires its three child panels together. Enabling the
 * object starts a coroutine that downloads the notice text over HTTP from the host and file
 * DistCore gives for `distType`. If the notice is non-empty and `IsKickout` is false, the notice
 * panel is shown, and closing it continues the flow; otherwise the flow continues at once.
 * Continuing opens the login-entry panel directly for the two distribution types tested in
 * `doWhenNoticeViewed`, or else fetches the server list first. A successful auth on the
 * login-entry panel sets `subDistType` and fetches the server list, which feeds the select-server
 * panel and reseeds the login-entry panel. Panel events are subscribed in `OnEnable` and removed
 * in `OnDisable`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 登陆界面.
    /// </summary>
    public class LoginGUIBehaviour : ModalGUIBehaviour
    {

        #region Fields

        private GameObject goSelectServerPanel = null;
        private GameObject goLoginEnterPanel = null;
        private GameObject goNoticePanel = null;

        private SelectServerPanel selectServerPanel = null;
        private LoginEnterPanel loginEnterPanel = null;
        private NoticePanel noticePanel = null;

        private GameObject goTips = null;
        private UILabel labelTips = null;

        private SolriVio.Base.DistType distType;
        private SolriVio.Base.SubDistType subDistType;

        private string strServerList;
        private string strNoticeInfo;

        #endregion

        #region Properties

        /// <summary>
        /// Single live instance: Awake asserts this is still null before storing itself, so a
        /// second instance trips the assertion, and nothing here clears it again.
        /// </summary>
        private static LoginGUIBehaviour instance = null;
        public static LoginGUIBehaviour Instance
        {
            get
            { 
                return LoginGUIBehaviour.instance; 
            }
        }

        #endregion

        /// <summary>
        /// Awake runs before OnEnable, so every panel reference and component used for event wiring
        /// in OnEnable is already set. A panel component that is missing from its object is added,
        /// which keeps the subscriptions from hitting null.
        /// </summary>
        void Awake()
        {
            OlympusDebug.Assert(instance == null);
            instance = this;

            this.distType = SolriVio.Base.DistType.Tencent;

            GameObjectRef goRef = this.GetComponent<GameObjectRef>();

            this.goSelectServerPanel = goRef["SelectServerPanel"];
            this.goLoginEnterPanel = goRef["LoginEnterPanel"];
            this.goNoticePanel = goRef["NoticePanel"];

            this.goTips = goRef["Tips"];
            this.labelTips = goRef["Label_Tips"].GetComponent<UILabel>();

            UILabel labelVersion = goRef["Label_Version"].GetComponent<UILabel>();
            labelVersion.text = string.Format("版本号：{0}", ClientVersion.Instance.Version);

            // All three panels start hidden; the notice and login flow activates them one at a
            // time.
            this.goSelectServerPanel.SetActive(false);
            this.goLoginEnterPanel.SetActive(false);
            this.goNoticePanel.SetActive(false);

            this.selectServerPanel = this.goSelectServerPanel.GetComponent<SelectServerPanel>();
            if (this.selectServerPanel == null) 
            {
                this.selectServerPanel = this.goSelectServerPanel.AddComponent<SelectServerPanel>();
            }
            this.loginEnterPanel = this.goLoginEnterPanel.GetComponent<LoginEnterPanel>();
            if (this.loginEnterPanel == null) 
            {
                this.loginEnterPanel = this.goLoginEnterPanel.AddComponent<LoginEnterPanel>();
            }
            // The login-entry panel gets the distribution type before it is ever shown.
            this.loginEnterPanel.SetDistType(this.distType);
            
            this.noticePanel = this.goNoticePanel.GetComponent<NoticePanel>();
            if (this.noticePanel == null) 
            {
                this.noticePanel = this.goNoticePanel.AddComponent<NoticePanel>();
            }
        }

        protected override void OnEnable() 
        {
            base.OnEnable();

            // Starts the whole chain: notice, then login entry or server list.
            this.StartCoroutine(this.fetchNoticeInfo());

            this.noticePanel.OnClose += this.handleOnNoticePanelClosed;

            this.loginEnterPanel.OnClickServerSelect += this.handleOnClickServerSelect;
            this.loginEnterPanel.OnTencentAuthSuccess += this.handleOnTencentAuthSuccess;

            this.selectServerPanel.OnServerSelected += this.handleOnServerSelected;
        }

        protected override void OnDisable() 
        {
            base.OnDisable();

            this.HideTip();
            // Stops any download in flight, so a disable during a fetch drops it; the next enable
            // starts again from the notice fetch.
            this.StopAllCoroutines();

            this.noticePanel.OnClose -= this.handleOnNoticePanelClosed;

            this.loginEnterPanel.OnClickServerSelect -= this.handleOnClickServerSelect;
            this.loginEnterPanel.OnTencentAuthSuccess -= this.handleOnTencentAuthSuccess;

            this.selectServerPanel.OnServerSelected -= this.handleOnServerSelected;
        }

        #region Private

        public void ShowTip(string tip) 
        {
            this.goTips.SetActive(true);
            this.labelTips.text = tip;
        }

        public void HideTip() 
        {
            this.goTips.SetActive(false);
            this.labelTips.text = string.Empty;
        }

        private IEnumerator fetchNoticeInfo() 
        {
            this.ShowTip("■ 正在获取公告信息 ■");

            string host = DistCore.Instance.GetHost(this.distType);
            string noticeFile = DistCore.Instance.GetNoticeFile(this.distType);

            string url = string.Format("http://{0}/{1}", host, noticeFile);
            WWW www = new WWW(url);
            yield return www;

            // A failed request is stored as an empty string, which the continuation treats the
            // same as an empty notice.
            if (www.error != null && www.error.Length > 0) 
            {
                this.strNoticeInfo = string.Empty;
            }
            else 
            {
                this.strNoticeInfo = www.text;
            }

            this.doWhenNoticeFetched();
        }

        private IEnumerator fetchServerList() 
        {
            this.ShowTip("■ 正在获取服务器列表 ■");

            string host = DistCore.Instance.GetHost(this.distType);
            string distListFile = DistCore.Instance.GetDistListFile(this.distType, this.subDistType);

            string url = string.Format("http://{0}/{1}", host, distListFile);

            WWW www = new WWW(url);
            yield return www;

            if (www.error != null && www.error.Length > 0) 
            {
                this.strServerList = string.Empty;
            }
            else 
            {
                this.strServerList = www.text;
            }

            this.doWhenServerListFetched();
        }

        #endregion

        #region Do Logic

        private void doWhenNoticeFetched() 
        {
            // The notice is shown only when there is text and `IsKickout` is false; in every other
            // case the flow skips straight on as if the notice had been closed.
            if (!LoginCharacter.Instance.IsKickout && this.strNoticeInfo.Length > 0) 
            {
                this.openNotice();
            }
            else 
            {
                this.doWhenNoticeViewed();
            }
        }

        private void doWhenServerListFetched() 
        {
            // An empty list, from an error or an empty body, starts the fetch again right away,
            // and this repeats for as long as the result stays empty.
            if (this.strServerList.Length <= 0) 
            {
                this.StartCoroutine(this.fetchServerList());
                return;
            }
            this.selectServerPanel.SetServerList(this.strServerList);
            this.openLoginEnter();
        }

        private void doWhenNoticeViewed()
        {
            // With the value Awake assigns to distType, this branch is the one taken, so the login
            // panel opens before any server list is fetched.
            if (this.distType == Base.DistType.Tencent || this.distType == Base.DistType.TencentLab) 
            {
                this.openLoginEnter();
            }
            else 
            {
                this.StartCoroutine(this.fetchServerList());
            }
        }

        #endregion

        #region Event Handlers.

        private void handleOnNoticePanelClosed()
        {
            this.doWhenNoticeViewed();
        }

        private void handleOnTencentAuthSuccess(TencentAuthType authType)
        {
            // Only this one auth type selects the first sub-distribution; every other value falls
            // to the second. The choice picks which list file is fetched next.
            if (authType == TencentAuthType.QQ) 
            {
                this.subDistType = SolriVio.Base.SubDistType.QQ;
            }
            else 
            {
                this.subDistType = SolriVio.Base.SubDistType.WX;
            }

            this.StartCoroutine(this.fetchServerList());
        }

        private void handleOnClickServerSelect()
        {
            this.goSelectServerPanel.SetActive(true);
        }

        private void handleOnServerSelected(Dictionary<string, object> selectedServer)
        {
            this.loginEnterPanel.SetCurrentServer(selectedServer);
        }

        #endregion

        private void openNotice() 
        {
            this.HideTip();
            this.goNoticePanel.SetActive(true);
            this.noticePanel.SetNoticeInfo(this.strNoticeInfo);
        }

        /// <summary>
        /// Seeds the login panel with whatever DefaultServer holds at that moment. It runs again
        /// after each successful list fetch, so the seed follows the newest list.
        /// </summary>
        private void openLoginEnter() 
        {
            this.HideTip();
            this.goLoginEnterPanel.SetActive(true);
            this.loginEnterPanel.SetCurrentServer(this.selectServerPanel.DefaultServer);
        }

    }
}
