using System;
using SolriVio.Base;

namespace SolriVio.Client
{
	public abstract class Operation
	{
		private bool isSent;

		protected abstract void doSend();

		public bool IsSent {
			get{ return isSent; }
			protected set { isSent = value; }
		}

		protected Operation ()
		{
			IsSent = false;
		}

		/// <summary>
		/// forceSend bypasses both the already-sent check and the online check.
		/// </summary>
		public void Send(bool forceSend = false)
		{
			// online or offline character
			if (forceSend || 
				(!IsSent && GameWorld.Instance.CurrentCharacter != null && GameWorld.Instance.CurrentCharacter.Online)) {
				doSend ();
			}
		}
	}

	public class OnlineOperation : Operation
	{
		public OperationType Type { get; private set; }
		public bool Success { get; private set; }
		public bool IsTimeout { get; private set; }
		private byte[] message;

		public OnlineOperation (OperationType type, byte[] message)
		{
			this.Type = type;
			this.Success = false;
			this.IsTimeout = false;
			this.message = message;
		}

		/// <summary>
		/// Resets the timeout flag so a redo starts fresh; Success is never reset, so a redone
		/// completed operation stays successful.
		/// </summary>
		public void StartTimer (float t, Action todo)
		{
			IsTimeout = false;
			Timer.SetTimer (t, delegate {
				// this is to assure complete() is called before
				// timeout flag set
				if(!Success)
				{
					IsTimeout = true;
				}

				if (todo != null) {
					todo ();
				}
			}, false);
		}

		/// <summary>
		/// Called on the arrival of server response.
		/// </summary>
		public void Complete ()
		{
			Success = true;
		}

		protected override void doSend ()
		{
			if (message == null) {
				return;
			}

			// IsSent becomes true only in the send callback, so a second Send before it runs can
			// send twice.
			NetworkCore.Instance.Send (message, delegate {
				IsSent = true;
			});
		}
	}
		
	/// <summary>
	/// Offline operation: may be executed offline. The execution result may be cached to local storage
	/// and wait for next time to send to server.
	/// </summary>
	public abstract class OfflineOperation : Operation
	{
		protected abstract byte[] message { get; }

		protected OfflineOperation ()
		{
		}			

		protected abstract void doExecute(Character theChar);

		/// <summary>
		/// Null character skips the local change only; the caller may still send or cache it.
		/// </summary>
		public void Execute (Character theChar)
		{
			if (theChar == null) {
				return;
			}

			doExecute (theChar);
		}			

		protected override void doSend ()
		{
			// Read once, since each read of message builds a new byte array.
			byte[] bytes = message;
			if (bytes == null) {
				return;
			}

			NetworkCore.Instance.Send (bytes, delegate {
				IsSent = true;
			});
		}
	}
}
