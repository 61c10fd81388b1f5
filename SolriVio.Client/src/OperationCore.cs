using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client
{
	/// <summary>
	/// OperationCore is like a message queue: 
	/// you can deliver an operation to the queue and it will take care of sending the message to the
	/// category depending on the message type: server or offline client.
	/// </summary>
    public class OperationCore
    {
		/// <summary>
		/// Milliseconds: the timeout after which a pending online operation is flagged, and the
		/// wait before showing the slow-response prompt.
		/// </summary>
		private const float TIMEOUT = 5000f;
		private const float DELAY = 500f;

        //////////////////////////////////
        // singleton
        //
        private static readonly OperationCore instance = new OperationCore();
        public static OperationCore Instance { get { return instance; } }

		/// <summary>
		/// An online operation has just been triggered and you may want to prevent player from triggering another operation that 
		/// finishes in an instant (like slot buy, bag sort, etc). An example application is to disable the input button
		/// on UI.
		/// </summary>
		public event Action OnOnlineOperationTriggered;

		/// <summary>
		/// Notifies that an online operation is taking long so a prompt can be show to inform the user.
		/// </summary>
		public event Action OnOnlineOperationPromptDelayReached;

		/// <summary>
		/// Notifies the completion of an online operation.
		/// </summary>
		public event Action OnOnlineOperationCompleted;

		/// <summary>
		/// For the sake of user experience, it's more reasonable to refresh the UI even when the underlying 
		/// data does not refresh. 
		/// </summary>
		public event Action OnOnlineOperationTimeout;

		// There must be only one online transaction running at a given time
		public OnlineOperation CurrentOnlineOperation{ get; private set; }

		public bool HasCachedOperation{ get { return offlineOperationQueue.Count > 0; } }

		// client cached messages
		private Queue<OfflineOperation> offlineOperationQueue;

		//////////////////////////////
		/// constructor
		/// 
        public OperationCore()
        {
			offlineOperationQueue = new Queue<OfflineOperation>();
			// Runs inside the static initialiser, so GameWorld.Instance must be usable the first
			// time OperationCore is touched.
			GameWorld.Instance.OnLoginCharacter += handleLoginCharacter;
        }

		//////////////////////////////
		/// exposed methods
		/// 
		public void DoOnlineOperation(OperationType operationType, byte[] message, bool forceSend = false)
		{
			// Only one online operation at a time; a new request while one is pending is dropped
			// silently, not queued.
			if (CurrentOnlineOperation != null) {
				return;			
			}

			OnlineOperation onlineOperation = new OnlineOperation (operationType, message);
			doOnlineOperation (onlineOperation, forceSend);
		}

		/// <summary>
		/// Redo the previous operation e.g. manual slot buy, it will repeat until succeeded.
		/// </summary>
		public void RedoOperation()
		{
			// Resends and restarts the timers for the pending operation; does nothing when none is
			// pending.
			doOnlineOperation (CurrentOnlineOperation);
		}

        public void DoOfflineOperation(OfflineOperation operation)
        {
            if (operation == null)
            {
                return;
            }

			Character theChar = GameWorld.Instance.CurrentCharacter;
			// Applied to local state before sending, so the client reflects the change even when
			// it is cached for later.
			operation.Execute (theChar);

			if (theChar.Online && 
				NetworkCore.Instance.IsConnected) {
				sendOperation (operation);
			} else {
				cacheOfflineOperation (operation);
			}
        }
			
		public void CompleteOnlineOperation(OperationType operationType)
		{
			if(CurrentOnlineOperation == null)
			{
				return;
			}

			// A response for another operation type must not clear the pending one.
			if (operationType != CurrentOnlineOperation.Type) {
				return;
			}

			CurrentOnlineOperation.Complete ();

			if (OnOnlineOperationCompleted != null) {
				OnOnlineOperationCompleted ();
			}

			// Cleared last so completion handlers can still read the operation.
			CurrentOnlineOperation = null;
		}

		//////////////////////////////
		/// private
		/// 
		private void doOnlineOperation(OnlineOperation operation, bool forceSend = false)
		{
			if (operation == null) {
				return;
			}

			// always assure first so that the message is fine
			NetworkCore.Instance.AssureConnect ();

			if (NetworkCore.Instance.IsConnected) {
				sendOperation (operation, forceSend);
			}

			// Set even when not connected, so the operation stays pending and is resent after
			// login.
			CurrentOnlineOperation = operation;

			if (OnOnlineOperationTriggered != null) {
				OnOnlineOperationTriggered ();
			}

			// delay the time, so that if operation completed in time
			// the hint prompt can be omitted 
			Timer.SetTimer (DELAY, delegate {
				// Prompt only appears if the server has not answered within DELAY.
				if (operation.Success) {
					return;
				}

				if (OnOnlineOperationPromptDelayReached != null) {
					OnOnlineOperationPromptDelayReached();
				}
			}, false);

			// timeout
			// if unsuccessful, ask user to manually redo the operation
			// automatic redo(in a fixed retry times) is an option as well
			operation.StartTimer (TIMEOUT, delegate {
				// The operation's own timer already sets IsTimeout only when unanswered; a late
				// success skips the timeout event.
				if (!operation.IsTimeout ||
					OnOnlineOperationTimeout == null) {
					return;
				}

				OnOnlineOperationTimeout ();					
			});
		}		

		private void cacheOfflineOperation(OfflineOperation operation)
		{
			offlineOperationQueue.Enqueue (operation);
		}

		private void sendOperation(Operation operation, bool forceSend = false)
		{
			if (operation == null) {
				return;
			}

			operation.Send (forceSend);
		}

		private void sendCurrentOnlineOperation(bool forceSend = false)
		{
			// A timed-out operation is left for the user to redo rather than resent automatically.
			if (CurrentOnlineOperation == null || 
				CurrentOnlineOperation.IsTimeout) {
				return;
			}

			if (NetworkCore.Instance.IsConnected) {
				sendOperation (CurrentOnlineOperation, forceSend);
			}
		}

		////////////////////////////////////
		/// event handlers
		/// 
		private void handleLoginCharacter()
		{
			// While the login request itself is pending, flushing waits for its completion.
			if (CurrentOnlineOperation != null) {
				if (CurrentOnlineOperation.Type == OperationType.LoginCharacter) {
					return;
				}
			}

			// Sends cached offline operations in the order they were queued, then the pending
			// online one.
			while (HasCachedOperation)
			{
				OfflineOperation cachedOperation = offlineOperationQueue.Dequeue();
				sendOperation (cachedOperation);
			}

			sendCurrentOnlineOperation ();
		}
    }
}
