/*
 * Encodes an arena challenge start as the opponent UID string followed by two 4-byte rankings.
 * Unpack reads the same fields in the same order, so both layouts must change together.
 */
using System;
	
namespace SolriVio.Message
{
	// Client start arena challenge
	public static class ArenaChallengeStart
	{
		public static byte[] Build(string opponentUID, int clientSelfRanking, int clientOpponentRanking)
		{			
			int	length = MessageCore.GetASCIIStringBuildLength(opponentUID);
			// Eight bytes hold the two int rankings that follow the string.
			length += 8;
			byte[] data = new byte[length];
			int index = 0;
			index = MessageCore.BuildASCIIString(opponentUID, data, index);
			
			// One copy writes both ints back to back in native byte order, self ranking first,
			// which matches the two BitConverter reads in Unpack.
			System.Buffer.BlockCopy(new int[]{clientSelfRanking, clientOpponentRanking}, 0, data, index, 8);
			
			return MessageCore.Instance.BuildWithCode(typeof(ArenaChallengeStart), data);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			// The ref index moves past the string, so the rankings are read from where it ended.
			string opponentUID = MessageCore.UnpackASCIIString(data, ref index);
			int clientSelfRanking = BitConverter.ToInt32(data, index);
			index += 4;
			int clientOpponentRanking = BitConverter.ToInt32(data, index);
			
			return new object[]{opponentUID, clientSelfRanking, clientOpponentRanking};
		}
	}
}
