/*
 * Shows the character's mail as either a list window or a single-mail content window, chosen by
 * `currentWindow`, with `redraw` activating one and filling it. The list is rebuilt from scratch
 * on each redraw by cloning a hidden template per mail, sorted unread-first then newest-first.
 * Each clone's check button is mapped to its mail UID. Opening a mail switches to the content
 * window and marks it read. Taking rewards sends an online operation; the result event completes
 * it and shows the reward panel or a failure notice. Init subscribes to the current character's
 * mail events and Dispose removes them; both do nothing when there is no current character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 邮件系统.
    /// </summary>
    public class MailPanelGUIBehaviour : ModalGUIBehaviour
    {

        #region Window

        public enum Window 
        { 
            List, 
            Content
        }
        /// <summary>
        /// Neither Init nor Dispose resets this, so a later Init redraws whichever window was
        /// showing last.
        /// </summary>
        private Window currentWindow = Window.List;

        #endregion

        #region Fields

        // List Window.
        private GameObject goMailList = null;
        private UIScrollView uiScrollView = null;
        private UIGrid uiGrid = null;
        private GameObject goMailTemplate = null;

        // Content Window.
        private GameObject goMailContent = null;
        private UIGrid uiGridReward = null;
        private GameObject goButtonTakeRewards = null;
        private GameObject goLabelTakeRewards = null;
        private GameObject goLabelRewardsTaken = null;

        // UI Labels.
        private UILabel labelNoMails = null;

        private UILabel labelTitle = null;
        private UILabel labelDate = null;
        private UILabel labelContent = null;
        private UILabel labelNew = null;

        // Others.
        private Dictionary<GameObject, string> checkButtonToMail = null;
        /// <summary>
        /// Owns the cloned list cells; every list redraw destroys them all before cloning new ones.
        /// </summary>
        private List<GameObject> mailList = null;

        /// <summary>
        /// Set when a mail is opened. `getCurrentMail` and the rewards-result filter both depend on
        /// it.
        /// </summary>
        private string currrentMailUID;

        #endregion

        void Awake()
        {
            GameObjectRef goRef = this.GetComponent<GameObjectRef>();

            // List Window.
            this.goMailList = goRef["MailList"];
            this.goMailContent = goRef["MailContent"];

            this.uiScrollView = goMailList.GetComponent<UIScrollView>();
            this.uiGrid = goRef["Grid"].GetComponent<UIGrid>();
            this.goMailTemplate = goRef["MailTemplate"];
            // The template itself stays hidden; only its clones are shown, placed under the same
            // parent so the grid lays them out.
            this.goMailTemplate.SetActive(false);

            // Content Window.
            this.uiGridReward = goRef["Grid_Reward"].GetComponent<UIGrid>();
            this.goButtonTakeRewards = goRef["Button_TakeRewards"];
            this.goLabelTakeRewards = goRef["Label_TakeRewards"];
            this.goLabelRewardsTaken = goRef["Label_RewardsTaken"];

            // UI Labels.
            this.labelNoMails = goRef["Label_NoMails"].GetComponent<UILabel>();

            this.labelTitle = goRef["Label_Title"].GetComponent<UILabel>();
            this.labelDate = goRef["Label_Date"].GetComponent<UILabel>();
            this.labelContent = goRef["Label_Content"].GetComponent<UILabel>();
            this.labelNew = goRef["Label_New"].GetComponent<UILabel>();

            // Others.
            this.checkButtonToMail = new Dictionary<GameObject, string>();
            this.mailList = new List<GameObject>();
        }

        #region Override.

        /// <summary>
        /// With no current character, nothing is drawn and no events are hooked. Otherwise the
        /// panel draws first and then subscribes.
        /// </summary>
        public override void Init() 
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null) 
            {
                return;
            }

            this.redraw();

            character.OnMailReceived += this.handleOnMailReceived;
            character.OnTakeMailRewardsResult += this.handleOnTakeMailRewardsResult;
        }

        public override void Dispose()
        {
            base.Dispose();
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null) 
            {
                return;
            }

            character.OnMailReceived -= this.handleOnMailReceived;
            character.OnTakeMailRewardsResult -= this.handleOnTakeMailRewardsResult;
        }

        #endregion

        #region Redraw.

        private void redraw() 
        {
            if (this.currentWindow == Window.List) 
            {
                this.goMailList.SetActive(true);
                this.goMailContent.SetActive(false);

                this.redrawMailList();
            }
            else 
            {
                this.goMailList.SetActive(false);
                this.goMailContent.SetActive(true);

                // The content branch needs `currrentMailUID` to name an existing mail, which
                // `getCurrentMail` asserts.
                Mail mail = this.getCurrentMail();
                this.redrawMailContent(mail);
            }
        }

        private void redrawMailList() 
        {
            // Each clone is deactivated before Destroy because Unity destroys objects only at the
            // end of the frame; deactivating hides the clone at once.
            while (this.mailList.Count > 0) 
            {
                GameObject go = this.mailList[0];
                go.SetActive(false);
                UnityEngine.Object.Destroy(go);
                this.mailList.RemoveAt(0);
            }

            this.checkButtonToMail.Clear();

            Character character = GameWorld.Instance.CurrentCharacter;

            // With no mails, only the no-mails label is shown, and the grid reposition and scroll
            // reset are skipped.
            if (character.Mails == null || character.Mails.Count <= 0) 
            {
                this.labelNoMails.gameObject.SetActive(true);
                return;
            }

            this.labelNoMails.gameObject.SetActive(false);

            // Sorting works on a copied list of the values, so the character's dictionary is left
            // unchanged.
            List<Mail> list = new List<Mail>(character.Mails.Values);
            this.sortMails(list);

            for (int i = 0; i < list.Count; i++) 
            {
                GameObject goMail = UnityEngine.Object.Instantiate(this.goMailTemplate) as GameObject;
                goMail.transform.parent = this.goMailTemplate.transform.parent;
                CommonUtils.SetTransformToIdentity(goMail.transform);
                goMail.SetActive(true);

                this.redrawMailListCell(goMail, list[i]);
                // Names are one-based with two-digit padding: index 0 becomes Mail01, index 9
                // becomes Mail10, and a hundredth mail becomes Mail100.
                goMail.name = string.Format("Mail{0:00}", i+1);

                this.mailList.Add(goMail);

                GameObjectRef goRef = goMail.GetComponent<GameObjectRef>();
                this.checkButtonToMail.Add(goRef["Button_Check"], list[i].UID);
            }

            // The grid is laid out once, after all clones exist, and then the view is moved back
            // to the top.
            this.uiGrid.Reposition();
            this.scrollToTop();
        }

        private void redrawMailListCell(GameObject goMail, Mail mail) 
        {
            GameObjectRef goRef = goMail.GetComponent<GameObjectRef>();

            UILabel labelTitle = goRef["Label_Title"].GetComponent<UILabel>();
            UILabel labelDate = goRef["Label_Date"].GetComponent<UILabel>();

            labelTitle.text = mail.Title;
            // The date is shown as a four-digit year, then the month and day as two digits each,
            // joined by dots; single-digit months and days get a leading zero.
            labelDate.text = string.Format(
                "{0:0000}.{1:00}.{2:00}",
                mail.SendTime.Year, mail.SendTime.Month, mail.SendTime.Day
            );

            GameObject goLabelNew = goRef["Label_New"];
            goLabelNew.SetActive(mail.Status == MailStatus.Unread);

            GameObject goMailTip = goRef["Upgrade_Tips"];
            // An unread mail shows only the New label. A read mail that is not finished shows the
            // tip instead, so the two never appear together.
            goMailTip.SetActive(!mail.IsFinished && mail.Status != MailStatus.Unread);
        }

        private void redrawMailContent(Mail mail) 
        {
            this.labelTitle.text = mail.Title;
            this.labelDate.text = string.Format(
                "{0:0000}.{1:00}.{2:00}",
                mail.SendTime.Year, mail.SendTime.Month, mail.SendTime.Day
            );

            this.labelNew.gameObject.SetActive(mail.Status == MailStatus.Unread);
            this.labelContent.text = mail.Content;

            // Without rewards, the reward grid and button are only hidden, not refilled, so the
            // grid keeps the previous mail's entries while it is hidden.
            bool hasRewards = GameWorld.Instance.CurrentCharacter.HasRewardsInMail(mail.UID);

            this.uiGridReward.gameObject.SetActive(hasRewards);
            this.goButtonTakeRewards.SetActive(hasRewards);

            if (hasRewards) 
            {
                this.redrawRewards(mail);
                this.redrawTakeRewardsButton(mail);
            }
        }

        private void redrawRewards(Mail mail) 
        {
            // The reward component is added the first time a mail with rewards is shown and reused
            // after that.
            UICommonReward uiCommonReward = this.uiGridReward.gameObject.GetComponent<UICommonReward>();
            if (uiCommonReward == null)
            {
                uiCommonReward = this.uiGridReward.gameObject.AddComponent<UICommonReward>();
            }

            uiCommonReward.SetRewardInfo(mail.PropRewards, mail.ItemRewards);
        }

        private void redrawTakeRewardsButton(Mail mail) 
        {
            // The button area shows "taken" only for ReadAndRewardsTaken; any other status shows
            // the take label.
            bool isTaken = (mail.Status == MailStatus.ReadAndRewardsTaken);

            this.goLabelTakeRewards.SetActive(!isTaken);
            this.goLabelRewardsTaken.SetActive(isTaken);
        }

        #endregion

        #region Private.

        private void sortMails(List<Mail> mails) 
        {
            // Unread mails sort ahead of all others. Within the same group, a later SendTime comes
            // first. Example: an unread mail from last week sorts above a read mail from today.
            // Equal times return 0, and List.Sort is unstable, so such mails may swap between
            // redraws.
            mails.Sort((Mail m1, Mail m2) =>
            {
                if (m1.Status == MailStatus.Unread && m2.Status != MailStatus.Unread) 
                {
                    return -1;
                }
                if (m2.Status == MailStatus.Unread && m1.Status != MailStatus.Unread) 
                {
                    return 1;
                }

                if (m1.SendTime > m2.SendTime) 
                {
                    return -1;
                }
                else if (m1.SendTime == m2.SendTime) 
                {
                    return 0;
                }
                else 
                {
                    return 1;
                }
            });
        }

        private Mail getCurrentMail() 
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            // If the assertion does not stop execution, the dictionary indexer below throws for a
            // missing UID.
            OlympusDebug.Assert(
                !string.IsNullOrEmpty(this.currrentMailUID)
                && character.Mails.ContainsKey(this.currrentMailUID)
            );

            Mail currentMail = character.Mails[this.currrentMailUID];
            return currentMail;
        }

        #endregion

        #region Event Handlers.

        private void onClickCheckButton(GameObject go) 
        {
            // The content window is drawn before ReadMail is called, so it shows the status from
            // before reading; an unread mail opens with its New label visible.
            this.currentWindow = Window.Content;
            this.currrentMailUID = this.checkButtonToMail[go];
            this.redraw();

            GameWorld.Instance.CurrentCharacter.ReadMail(this.currrentMailUID);
        }

        private void onClickTakeRewardsButton() 
        {
            Mail mail = this.getCurrentMail();
            // Only ReadButRewardsNotTaken mails send a claim request; pressing the button on a taken
            // mail does nothing.
            if (mail.Status == MailStatus.ReadButRewardsNotTaken) 
            {
                // 领取.
                OperationCore.Instance.DoOnlineOperation(
                    OperationType.TakeMailRewards,
                    SolriVio.Message.TakeMailRewards.Build(mail.UID),
                    false
                );
            }
        }

        private void onClickCloseButton()
        {
            // Close steps back from a mail to the list first, and closes the whole panel only from
            // the list window.
            if (this.currentWindow == Window.Content) 
            {
                currentWindow = Window.List;
                this.redraw();
            }
            else 
            {
                GUIManager.Instance.CloseGUI(GUIPanel.Mail, true, false);
            }
        }

        private void handleOnMailReceived(Mail mail)
        {
        }

        private void handleOnTakeMailRewardsResult(string uid, bool result, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // Results for any other mail are ignored entirely, including the
            // CompleteOnlineOperation call below.
            if (!uid.Equals(this.currrentMailUID)) 
            {
                return;
            }

            OperationCore.Instance.CompleteOnlineOperation(OperationType.TakeMailRewards);

            if (result) 
            {
                CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
                commonReward.SetRewardInfo("■ 获得奖励 ■", propRewards, itemRewards);

                Mail mail = this.getCurrentMail();
                // Only the button area is refreshed; this relies on the mail's status already
                // being ReadAndRewardsTaken by the time this event is raised.
                this.redrawTakeRewardsButton(mail);
            }
            else 
            {
                NotifyCore.DisplayTextNotify("■ 领取失败 ■");
            }
        }

        #endregion

        #region Misc.

        private void scrollToTop() 
        {
            // Resets the drag amount to the top. The panel is then placed at the negative of its
            // clip offset's y; for example, a clip offset y of -40 gives a local y of 40.
            this.uiScrollView.SetDragAmount(0f, 0f, true);

            UIPanel panel = this.uiScrollView.gameObject.GetComponent<UIPanel>();

            float clipOffsetY = panel.clipOffset.y;
            Vector3 localPosition = panel.gameObject.transform.localPosition;
            panel.gameObject.transform.localPosition = 
                new Vector3(localPosition.x, -clipOffsetY, localPosition.z);

            // An active SpringPanel would keep moving the panel toward its old target, so its y
            // target is set to the same value.
            SpringPanel springPanel = panel.GetComponent<SpringPanel>();
            if (springPanel != null) 
            {
                springPanel.target = new Vector3(
                    springPanel.target.x,
                    -clipOffsetY,
                    springPanel.target.z
                );
            }
        }

        #endregion
    }
}
