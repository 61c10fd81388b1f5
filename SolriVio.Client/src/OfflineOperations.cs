/*
 * Wraps single player actions as offline operations that are applied to the local character at
 * once and sent to the server then or later. Each class stores the action's arguments in its
 * constructor. The message getter builds the wire bytes from those arguments through the matching
 * builder's Build, and doExecute replays the same action on the Character.
 * OperationCore.DoOfflineOperation calls Execute first, then sends when the character is online
 * and connected; otherwise it queues the operation until the next character login flushes the
 * queue. Because message is read only in doSend, a queued operation's bytes are built at flush
 * time from the stored fields.
 */
using System.Collections.Generic;
using SolriVio.Message;
using SolriVio.Base;

namespace SolriVio.Client
{
	public class OperationMoveMissionStep : OfflineOperation
	{
		private int step;

		/// <summary>
		/// Evaluated on every read, so no bytes are built until the operation is sent.
		/// </summary>
		protected override byte[] message
		{
			get
			{
				return MissionMoveStep.Build (step);
			}
		}

		public OperationMoveMissionStep(int step)
		{
			this.step = step;
		}

		protected override void doExecute(Character theChar)
		{
			// The local effect, applied before any send, so client state changes without waiting
			// for the server.
			theChar.MoveMissionStep (step);
		}
	}

	public class OperationJumpMissionStep : OfflineOperation
	{
		private int jumpStep;

		protected override byte[] message
		{
			get
			{
				return MissionJumpStep.Build (jumpStep);
			}
		}

		public OperationJumpMissionStep(int jumpStep)
		{
			this.jumpStep = jumpStep;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.JumpMissionStep (jumpStep);
		}
	}

	public class OperationFireMissionEvent : OfflineOperation
	{
		private int eventStep;

		protected override byte[] message
		{
			get
			{
				return FireMissionEvent.Build (eventStep);
			}
		}

		public OperationFireMissionEvent (int eventStep)
		{
			this.eventStep = eventStep;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.FireMissionEvent (eventStep);
		}
	}

	public class OperationOpenMissionEvent : OfflineOperation
	{
		private int eventStep;

		protected override byte[] message
		{
			get
			{
				return OpenMissionEvent.Build (eventStep);
			}
		}

		public OperationOpenMissionEvent (int eventStep)
		{
			this.eventStep = eventStep;
		}

		protected override void doExecute (Character theChar)
		{
			theChar.OpenMissionEvent (eventStep);
		}
	}

	public class OperationMoveExpeditionStep : OfflineOperation
	{
		private int step;

		protected override byte[] message
		{
			get
			{
				return ExpeditionMoveStep.Build (step);
			}
		}

		public OperationMoveExpeditionStep(int step)
		{
			this.step = step;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.MoveExpeditionStep (step);
		}
	}

	public class OperationMoveTitanStep : OfflineOperation
	{
		private int step;

		protected override byte[] message
		{
			get
			{
				return TitanMoveStep.Build (step);
			}
		}

		public OperationMoveTitanStep(int step)
		{
			this.step = step;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.MoveTitanStep (step);
		}
	}

	public class OperationJumpTitanStep : OfflineOperation
	{
		private int jumpStep;

		protected override byte[] message
		{
			get
			{
				return TitanJumpStep.Build (jumpStep);
			}
		}

		public OperationJumpTitanStep(int jumpStep)
		{
			this.jumpStep = jumpStep;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.JumpTitanStep (jumpStep);
		}
	}

	public class OperationFireTitanEvent : OfflineOperation
	{
		private int eventStep;

		protected override byte[] message
		{
			get
			{
				return FireTitanEvent.Build (eventStep);
			}
		}

		public OperationFireTitanEvent (int eventStep)
		{
			this.eventStep = eventStep;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.FireTitanEvent (eventStep);
		}
	}

	public class OperationActivateGoddess : OfflineOperation
	{
		/// <summary>
		/// The goddess is identified by a string uid, while the step and event operations carry an
		/// int.
		/// </summary>
		private string goddessUID;

		protected override byte[] message
		{
			get
			{
				return ActivateGoddess.Build (goddessUID);
			}
		}

		public OperationActivateGoddess (string goddessUID)
		{
			this.goddessUID = goddessUID;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.ActivateGoddess (goddessUID);
		}
	}

	public class OperationOpenTitanEvent : OfflineOperation
	{
		private int eventStep;

		protected override byte[] message
		{
			get
			{
				return OpenTitanEvent.Build (eventStep);
			}
		}

		public OperationOpenTitanEvent(int eventStep)
		{
			this.eventStep = eventStep;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.OpenTitanEvent (eventStep);
		}
	}

	public class OperationChangeMissionFormation : OfflineOperation
	{
		/// <summary>
		/// Holds the caller's dictionary itself, not a copy. Changing it before a queued operation
		/// is flushed changes the bytes that are sent.
		/// </summary>
		Dictionary<string, int> formationChangeInfo;

		protected override byte[] message
		{
			get
			{
				return ChangeMissionFormation.Build (formationChangeInfo);
			}
		}

		public OperationChangeMissionFormation(Dictionary<string, int> formationChangeInfo)
		{
			this.formationChangeInfo = formationChangeInfo;
		}

		protected override void doExecute(Character theChar)
		{
			// Applies the same change set that message serializes, so local state and the server
			// receive the same edits.
			theChar.ChangeMissionFormation (formationChangeInfo);
		}
	}

	public class OperationChangeTitanFormation : OfflineOperation
	{
		Dictionary<string, int> formationChangeInfo;

		protected override byte[] message
		{
			get
			{
				return ChangeTitanFormation.Build (formationChangeInfo);
			}
		}

		public OperationChangeTitanFormation(Dictionary<string, int> formationChangeInfo)
		{
			this.formationChangeInfo = formationChangeInfo;
		}

		protected override void doExecute(Character theChar)
		{
			// Merges into FormationForTitan. The local merge is skipped when that map is null, but
			// sending does not depend on it.
			theChar.ChangeTitanFormation (formationChangeInfo);
		}
	}

	public class OperationChangeSanctuaryFormation : OfflineOperation
	{
		/// <summary>
		/// Selects the sanctuary round both in the message and locally, where it indexes
		/// FormationForSanctuary, so it must be 0 to 2.
		/// </summary>
		int round;
		Dictionary<string, int> formationChangeInfo;

		protected override byte[] message
		{
			get
			{
				return ChangeSanctuaryFormation.Build (round, formationChangeInfo);
			}
		}

		public OperationChangeSanctuaryFormation(int round, Dictionary<string, int> formationChangeInfo)
		{
			this.round = round;
			this.formationChangeInfo = formationChangeInfo;
		}

		protected override void doExecute(Character theChar)
		{
			theChar.ChangeSanctuaryFormation (round, formationChangeInfo);
		}
	}

	public class OperationStrengthenEquipment : OfflineOperation
	{
		private string uid;
		protected override byte[] message
		{
			get
			{
				return StrengthenEquipment.Build (uid);
			}
		}

		public OperationStrengthenEquipment(string uid)
		{
			this.uid = uid;
		}
			
		protected override void doExecute(Character theChar)
		{
			// Applies the strengthening locally by uid. The server request goes out separately
			// through Send, and nothing here waits for its answer.
			theChar.StrengthenEquipment (uid);
		}
	}
}
