/*
 * Config entries each hold an ID, a charge amount, a first-time present amount, a regular present
 * amount and a ChargeRecommendType, all exposed as plain get/set properties.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	/// <summary>
	/// Unlike VipCard's bare attribute, this one names the entry VipChargeTypes and declares an
	/// array type, so the config is read as a list of charge options.
	/// </summary>
	[ConfigClass("VipChargeTypes", typeof(VipChargeType[]))]
	public class VipChargeType
	{
		private int iD;

		private int chargeAmount;

		private int firstPresentAmount;

		private int presentAmount;

		private ChargeRecommendType chargeRecommendType;

		public int ID
		{
			get
			{
				return iD;
			}
			set
			{
				iD = value;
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

		public int FirstPresentAmount
		{
			get
			{
				return firstPresentAmount;
			}
			set
			{
				firstPresentAmount = value;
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

		public ChargeRecommendType ChargeRecommendType
		{
			get
			{
				return chargeRecommendType;
			}
			set
			{
				chargeRecommendType = value;
			}
		}

		public VipChargeType()
		{
	}
}
}
