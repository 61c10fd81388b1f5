	
namespace SolriVio.Message
{
	// Return the successful info of buying vitality
	public static class BuyVitalitySuccessful
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(BuyVitalitySuccessful), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
