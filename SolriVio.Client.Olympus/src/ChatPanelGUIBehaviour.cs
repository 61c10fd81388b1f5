/*
 * Runs the world chat panel: received messages become cloned rows in a scrolling table, a cost
 * area shows whether the next message is free or costs gems, and new messages are sent after
 * several checks. Awake caches the widgets and hooks initDelayed to the end of the open tween.
 * initDelayed either asks the server for chat info or rebuilds the rows from the character's
 * cached messages, then subscribes to the character's chat events, which Dispose removes.
 * worldMessageQueue holds the row objects in display order and is shared by the add, sort, delete
 * and event-handler methods.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System.Collections;
using System.Timers;

namespace SolriVio.Client.Olympus
{
    public class ChatPanelGUIBehaviour : ModalGUIBehaviour
    {
		private GameObject goMessageTemplate;
		private UITable uiWorldMessageTable;
		private UIPanel uiWorldMessagePanel;
		private UIScrollView uiWorldMessageScrollView;
		private UIInput uiInput;
		
		private GameObject goFree;
		private GameObject goGem;
		private UILabel labelFreeTimes;
		private UILabel labelCost;
		
		/// <summary>
		/// Set after each send and cleared by the timer callback; while it is true,
		/// onClickSubmitButton refuses to send.
		/// </summary>
		private bool locked;
		
		/// <summary>
		/// Row objects in the order they were added; after sorting, the front of the queue is the
		/// top row.
		/// </summary>
		private Queue<GameObject> worldMessageQueue;

        void Awake()
        {
            GameObjectRef go_ref = GetComponent<GameObjectRef>();

            goMessageTemplate = go_ref["MessageTemplate"];
            // The template stays hidden and is only cloned, so clones start inactive and
            // addWorldMessage has to activate them.
            goMessageTemplate.SetActive(false);
            GameObject goTable = go_ref["Table"];
            uiWorldMessageTable = goTable.GetComponent<UITable>();
            uiWorldMessageTable.sorting = UITable.Sorting.Vertical;
            uiWorldMessagePanel = goTable.transform.parent.GetComponent<UIPanel>();
            uiWorldMessageScrollView = goTable.transform.parent.GetComponent<UIScrollView>();
            // The configured maximum is only the queue's starting capacity; the queue itself can
            // grow past it.
            worldMessageQueue = new Queue<GameObject>(ChatCore.Instance.ChatConfig.MaxDisplayedMsgCount);

            uiInput = go_ref["TextInput"].GetComponent<UIInput>();

            goFree = go_ref["Free"];
            goGem = go_ref["Gem"];
            labelFreeTimes = go_ref["Free_Label"].GetComponent<UILabel>();
            labelCost = go_ref["Cost_Label"].GetComponent<UILabel>();

            Transform panel_transform = this.transform.Find("Anchor_Left");
            if (panel_transform != null)
            {
                // Loading and event subscription wait until the panel's open tween has finished.
                // If Anchor_Left or its tween is absent, initDelayed is never called, so no rows
                // are built and no chat events are received.
                UIPlayTweenEx tween = panel_transform.gameObject.GetComponent<UIPlayTweenEx>();
                if (tween != null)
                    EventDelegate.Add(tween.onFinished, initDelayed);
            }

            // Sending is refused until BanWordCore reports IsReady.
            BanWordCore.Instance.Init();
        }

        public override void Init()
        {
            // Only the cost area is drawn here; message rows are built later, from initDelayed.
            redraw();
        }

        public override void Dispose()
        {
            base.Dispose();

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;

            // Removing a handler that was never added does nothing in C#, so these lines also work
            // when initDelayed never ran.
            character.OnWorldChatMessageReceived -= handleOnWorldChatMessageReceived;
            character.OnLastWorldChatMessageDeleted -= handleOnLastWorldChatMessageDeleted;
            character.OnWorldChatMsgSendTimesChanged -= handleOnWorldChatMsgSendTimesChanged;
            character.OnWorldChatInfoEnd -= handleOnWorldChatInfoEnd;
        }

		private void initDelayed()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // When a refetch is needed, the rows are built later: the reply ends with
            // OnWorldChatInfoEnd, and handleOnWorldChatInfoEnd rebuilds the rows and completes
            // this online operation.
            if (character.ShouldRefetchWorldChatInfo)
            {
				OperationCore.Instance.DoOnlineOperation(OperationType.RequestWorldChatInfo, RequestWorldChatInfo.Build());
            }
            else
            {
                refreshAllWorldMessages();
            }

            character.OnWorldChatMessageReceived += handleOnWorldChatMessageReceived;
            character.OnLastWorldChatMessageDeleted += handleOnLastWorldChatMessageDeleted;
            character.OnWorldChatMsgSendTimesChanged += handleOnWorldChatMsgSendTimesChanged;
            character.OnWorldChatInfoEnd += handleOnWorldChatInfoEnd;
        }

		private void onClickSubmitButton()
        {
            // An empty or null input only shows a notification and sends nothing.
            if (string.IsNullOrEmpty(uiInput.value))
            {
                NotifyCore.DisplayTextNotify("■ 发空消息不能啊 ■");
                return;
            }

			Character character = GameWorld.Instance.CurrentCharacter;

            // Example: with FreeMsgCountPerDay 10 and 10 messages already sent, isFree is false
            // and the character needs at least GemCostPerMsg gems. With fewer gems, the gem
            // acquire panel opens and nothing is sent.
            bool isFree = character.WorldChatMsgSendTimes < ChatCore.Instance.ChatConfig.FreeMsgCountPerDay;
            if (!isFree)
            {
                int costGemPerMsg = ChatCore.Instance.ChatConfig.GemCostPerMsg;
                if (character.Gem < costGemPerMsg)
                {
                    GUIHelper.ResourceAcquireAppear(Resource.Gem);
                    return;
                }
            }

            // Sending stops silently until the ban-word list is ready, because the text must be
            // filtered before it goes out.
            if (!BanWordCore.Instance.IsReady)
                return;

			// Within two seconds of the previous send, a notification is shown instead.
			if (locked) {
				NotifyCore.DisplayTextNotify("■ 请不要频繁发消息 ■");
				return;
			}
			
			// The input box is not cleared here; handleOnWorldChatMessageReceived clears it when a
			// message arrives whose sender UID is this character's.
			string value = filterSensitiveWords(uiInput.value);
			NetworkCore.Instance.Send(PostWorldChatMessage.Build(value));
			
			// Two-second send cooldown. The timer callback clears the flag; the false argument is
			// passed through to SolriVio.Base.Timer.
			locked = true;
			SolriVio.Base.Timer.SetTimer (2000d, delegate(object s, ElapsedEventArgs e) {
				locked = false;
			}, false);
		}

        private void onClickFoldButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Chat, true, false);
        }
		
		private void redraw()
		{
			redrawCost();
		}
		
		private void redrawCost()
		{
            Character character = GameWorld.Instance.CurrentCharacter;
            // remain is the number of free sends left. For example, 10 free and 3 sent gives 7,
            // and the label shows "7/10". At zero or below, the gem cost is shown instead.
            int remain = ChatCore.Instance.ChatConfig.FreeMsgCountPerDay - character.WorldChatMsgSendTimes;
            if (remain > 0)
            {
                goFree.SetActive(true);
                goGem.SetActive(false);
                labelFreeTimes.text = string.Format("{0}/10", remain);
            }
            else
            {
                goFree.SetActive(false);
                goGem.SetActive(true);
                labelCost.text = ChatCore.Instance.ChatConfig.GemCostPerMsg.ToString();
            }
		}
		
		private void redrawMessage(GameObject goMessage, ChatMsg msg)
		{
			GameObjectRef goRef = goMessage.GetComponent<GameObjectRef>();
			
			UILabel labelName = goRef["Label_Name"].GetComponent<UILabel>();
			UILabel labelLevel = goRef["Label_Lv"].GetComponent<UILabel>();
			UILabel labelMessage = goRef["TextMessage"].GetComponent<UILabel>();
			UILabel labelTime = goRef["Time"].GetComponent<UILabel>();
			
			labelName.text = msg.SenderName;
			labelLevel.text = string.Format("【LV.{0}】", msg.SenderLevel);
			labelMessage.text = msg.Content;
			// Hours and minutes are padded to two digits, so 9:05 becomes "09:05".
			labelTime.text = string.Format("{0:00}:{1:00}", msg.Time.Hour, msg.Time.Minute);

            GameObject go_portrait = goRef["Portrait"].transform.Find("PetItem").gameObject;
            GUIPortraitItem portrait_item = go_portrait.GetComponent<GUIPortraitItem>();
            // The portrait component is added on first use and reused on later draws.
            if (portrait_item == null)
                portrait_item = go_portrait.AddComponent<GUIPortraitItem>();
            portrait_item.RedrawCharacterPortraitItem(msg.SenderSurface, msg.SenderStarLevel, msg.SenderHallowPowerLevel, false, false, false, -1);

            // The row collider takes the measured height and vertical centre of all the row's
            // widgets, so input reaches a message that wraps over several lines; the collider's x
            // and z are kept.
            Bounds local_message_bounds = NGUIMath.CalculateRelativeWidgetBounds(goMessage.transform);
            BoxCollider col = goRef["Collider"].GetComponent<BoxCollider>();
            col.size = new Vector3(col.size.x, local_message_bounds.size.y, col.size.z);
            col.center = new Vector3(col.center.x, local_message_bounds.center.y, col.center.z);
		}
		
		private void sortWorldMessages()
		{
			// The first row gets y = -1, the second -2, and so on, so the table's vertical sorting
			// keeps queue order from top to bottom. Each row is also renamed with a padded number,
			// for example Message03 for the third row.
			int order = 1;
			foreach (GameObject go in worldMessageQueue)
			{
				Vector3 orgLocalPos = go.transform.localPosition;
				go.transform.localPosition = new Vector3(orgLocalPos.x, -order, orgLocalPos.z);
				go.name = string.Format("Message{0:00}", order);
				
				order++;
			}
			
			uiWorldMessageTable.Reposition();
		}

        private GameObject addWorldMessage(ChatMsg msg)
		{
			GameObject goMessage = Instantiate(goMessageTemplate) as GameObject;
			// Clones share the template's parent, so they land in the same table.
			goMessage.transform.parent = goMessageTemplate.transform.parent;
			goMessage.transform.SetTransformToIdentity();
			goMessage.SetActive(true);
			
			redrawMessage(goMessage, msg);
			
			// The row is only queued here; callers must call sortWorldMessages to lay it out.
			worldMessageQueue.Enqueue(goMessage);
			
			return goMessage;
		}
		
		private void refreshAllWorldMessages()
		{
			// Existing rows are destroyed first, so the table ends up matching the character's
			// WorldChatMessages.
			deleteAllWorldMessages();

            foreach (var msg in GameWorld.Instance.CurrentCharacter.WorldChatMessages)
            {
				addWorldMessage(msg);
			}
			sortWorldMessages();
			
			scrollToBottom();
		}
		
		private void deleteAllWorldMessages()
		{
			while (worldMessageQueue.Count > 0)
			{
				GameObject go = worldMessageQueue.Dequeue();
				// Deactivating before Destroy hides the row at once, because Unity only destroys
				// the object at the end of the frame.
				go.SetActive(false);
				Destroy(go);
			}
		}

        private void handleOnWorldChatMessageReceived(ChatMsg msg)
        {
            addWorldMessage(msg);
            sortWorldMessages();
            scrollToBottom();

            // Only the sender's own message clears the input, so text still being typed survives
            // other players' messages.
            if (msg.SenderUID.Equals(GameWorld.Instance.CurrentCharacter.UID))
            {
                uiInput.value = string.Empty;
            }
        }

        private void handleOnLastWorldChatMessageDeleted()
        {
            // Removes the row at the front of the queue, which is the first one added. At least
            // one row must be shown here, because Queue.Dequeue throws on an empty queue.
            GameObject go = worldMessageQueue.Dequeue();
            go.SetActive(false);
            Destroy(go);
        }
        
        private void handleOnWorldChatMsgSendTimesChanged()
        {
            redrawCost();
        }

        private void handleOnWorldChatInfoEnd()
        {
            refreshAllWorldMessages();

            // The online operation started in initDelayed is completed only after the rows are
            // rebuilt.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestWorldChatInfo);       
        }
		
		private void scrollToBottom()
		{
			// A drag amount of 1 moves the view to its end. The panel transform is then set to the
			// negative clip offset, and any SpringPanel target gets the same y, so a running
			// spring does not pull the view back.
			uiWorldMessageScrollView.SetDragAmount(1.0f, 1.0f, true);
			
			float panelHeight = uiWorldMessagePanel.clipOffset.y;
			Transform transform = uiWorldMessagePanel.gameObject.transform;
			transform.localPosition = new Vector3(transform.localPosition.x, -panelHeight, transform.localPosition.z);
			
			SpringPanel springPanel = uiWorldMessagePanel.GetComponent<SpringPanel>();
			if (springPanel != null)
			{
				springPanel.target = new Vector3(springPanel.target.x, -panelHeight, springPanel.target.z);
			}
		}

        private string filterSensitiveWords(string content)
        {
            return BanWordCore.Instance.ReplaceBanWord(content);
        }
    }
}
