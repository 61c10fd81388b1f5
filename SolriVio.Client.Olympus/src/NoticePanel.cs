/*
 * Shows a notice decoded from a JSON string. Awake caches the four labels and hides the content.
 * SetNoticeInfo parses the array, and redraw then fills the labels and reveals the content. The
 * close handler deactivates the whole object and then raises OnClose.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JsonFx.Json;

namespace SolriVio.Client.Olympus
{
    public class NoticePanel : MonoBehaviour
    {
        GameObject goContent;

        UILabel labelTitle;
        UILabel labelDate;
        UILabel labelBody;
        UILabel labelTips;

        Dictionary<string, object>[] noticeContents;

        public event Action OnClose;

        void Awake()
        {
            GameObjectRef goRef = GetComponent<GameObjectRef>();
            goContent = goRef["Content"];

            labelTitle = goRef["Label_Title"].GetComponent<UILabel>();
            labelDate = goRef["Label_Date"].GetComponent<UILabel>();
            labelBody = goRef["Label_Body"].GetComponent<UILabel>();
            labelTips = goRef["Label_Tips"].GetComponent<UILabel>();

            goContent.SetActive(false);
        }

        public void SetNoticeInfo(string strNotice)
        {
            // Expects a JSON array of objects. redraw reads index 0 at once, so the array needs at
            // least one entry whose Title, Date, Body and Tips values are strings.
            noticeContents = JsonReader.Deserialize<Dictionary<string, object>[]>(strNotice);
            redraw();
        }

        void redraw()
        {
            // 现在只显示最近的一条信息，不用遍历整个数组：
            Dictionary<string, object> noticeInfo = noticeContents[0];
            labelTitle.text = (string)noticeInfo["Title"];
            labelDate.text = (string)noticeInfo["Date"];
            labelBody.text = (string)noticeInfo["Body"];
            labelTips.text = (string)noticeInfo["Tips"];
            goContent.SetActive(true);
        }

        void onClickCloseNoticePanel()
        {
            // The panel is already inactive by the time OnClose subscribers run.
            gameObject.SetActive(false);
            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
