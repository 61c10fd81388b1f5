/*
 * Config record for a card with an id, an integer duration, charge and present amounts, and a name
 * and description; each property simply wraps its backing field.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	/// <summary>
	/// This ConfigClass attribute takes no arguments, matching the Mail config rather than the
	/// array-typed entries.
	/// </summary>
	[ConfigClass]
	public class VipCard
	{
		private int id;

		private int duration;

		private int chargeAmount;

		private int presentAmount;

		private string name;

		private string desc;

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public int Duration
		{
			get
			{
				return duration;
			}
			set
			{
				duration = value;
			}
		}

		public int ChargeAmount
		{
			get
			{
				return chargeAmount;
			}
			set
			{
				chargeAmount = value;
			}
		}

		public int PresentAmount
		{
			get
			{
				return presentAmount;
			}
			set
			{
				presentAmount = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Desc
		{
			get
			{
				return desc;
			}
			set
			{
				desc = value;
			}
		}

		public VipCard()
		{
		}
	}
}
