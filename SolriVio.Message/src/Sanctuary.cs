/*
 * Encodes and decodes sanctuary and exploration message payloads, using the same Build/Unpack
 * pairing as the combat messages. Build sizes a buffer, writes fields in a fixed order and passes
 * it to MessageCore.Instance.BuildWithCode under its own type, and Unpack reads them back in that
 * order into an object array. Many messages carry no payload, and their Unpack ignores its input.
 * Round lists and hero formations have no count prefix and are read until the data ends, so they
 * must stay the last field. Reward maps are written and read through MessageCore's prop and item
 * reward helpers.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
	/// <summary>
	/// Payload order: characterIndex byte, UID, role byte, name as a 2-byte UTF-8 byte count plus
	/// the bytes, then level, force and ranking as ints and surface as a uint.
	/// </summary>
	public static class SanctuaryOpponentInfo
	{
		public static byte[] Build( int characterIndex, string UID, int role, string name, int level, int force, int ranking, uint surface )
		{
			// The name is measured in UTF-8 bytes, not characters, so multibyte characters take
			// more than name.Length bytes. The count is sent as a short, so it has to fit in one.
			int nameLength = Encoding.UTF8.GetByteCount( name );

			// Example: a name that encodes to 3 bytes makes the payload UID length + 2 + 5 + 12 +
			// 4.
			int len = MessageCore.GetASCIIStringBuildLength( UID ); // string:UID
			len += 2; // byte:characterIndex, byte:role
			len += 2 + nameLength; // string:name
			len += 12; // int:level, force, ranking
			len += 4; // uint:surface

			byte[] buffer = new byte[len];
			int index = 0;

			// characterIndex
			Buffer.BlockCopy( new byte[] { (byte)characterIndex }, 0, buffer, index, 1 );
			// characterIndex is truncated to one byte and comes before the UID, unlike the other
			// messages, which lead with their string.
			index++;

			// UID
			index = MessageCore.BuildASCIIString( UID, buffer, index );

			// role
			Buffer.BlockCopy( new byte[] { (byte)role }, 0, buffer, index, 1 );
			index++;

			// name
			Buffer.BlockCopy( new short[] { (short)nameLength }, 0, buffer, index, 2 );
			index += 2;
			// The source range counts characters (name.Length), while index advances by the byte
			// count; that keeps the following ints aligned.
			Encoding.UTF8.GetBytes( name, 0, name.Length, buffer, index );
			index += nameLength;

			// level, force, ranking
			Buffer.BlockCopy( new int[] { level, force, ranking }, 0, buffer, index, 12 );
			index += 12;

			// surface
			Buffer.BlockCopy( new uint[] { surface }, 0, buffer, index, 4 );

			return MessageCore.Instance.BuildWithCode( typeof( SanctuaryOpponentInfo ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			// characterIndex and role are single unsigned bytes, so they decode to 0 through 255
			// whatever was passed in.
			int characterIndex = data[index];
			index++;

			string UID = MessageCore.UnpackASCIIString( data, ref index );

			int role = (int)data[index];
			index++;

			short nameLength = BitConverter.ToInt16( data, index );
			index += 2;
			// The name is decoded directly from nameLength bytes rather than through MessageCore's
			// UTF-8 helper, matching the inline encoding in Build.
			string name = Encoding.UTF8.GetString( data, index, nameLength );
			index += nameLength;

			int level = BitConverter.ToInt32( data, index );
			index += 4;

			int force = BitConverter.ToInt32( data, index );
			index += 4;

			int ranking = BitConverter.ToInt32( data, index );
			index += 4;

			// surface is the last field, so index is not advanced after it.
			uint surface = BitConverter.ToUInt32( data, index );

			return new object[] { characterIndex, UID, role, name, level, force, ranking, surface }; 
		}		
	}

	public static class SanctuaryReward
	{
		public static byte[] Build( Dictionary<RewardType, int> propRewards )
		{
			// The whole payload is the prop reward block, so GetPropRewardsBuildLength and
			// BuildPropRewards must agree on its size for the buffer to be filled exactly.
			int len = MessageCore.GetPropRewardsBuildLength( propRewards );

			byte[] buffer = new byte[len];
			int index = 0;

			index = MessageCore.BuildPropRewards( propRewards, buffer, index );			

			return MessageCore.Instance.BuildWithCode( typeof( SanctuaryReward ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			// UnpackPropRewards advances index by ref, which is not read again because nothing
			// follows the block.
			Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards( data, ref index );

			return new object[] { propRewards };
		}
	}

	public static class RefreshSanctuaryOpponents
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( RefreshSanctuaryOpponents ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class SanctuaryChallengeStart
	{
		/// <summary>
		/// Payload: opponent UID followed by the two client-side rankings as 4-byte ints, self
		/// ranking first.
		/// </summary>
		public static byte[] Build( string opponentUID, int clientSelfRanking, int clientOpponentRanking )
		{
			int len = MessageCore.GetASCIIStringBuildLength( opponentUID ) + 4*2;

			byte[] buffer = new byte[len];
			int index = 0;

			index = MessageCore.BuildASCIIString( opponentUID, buffer, index );
			Buffer.BlockCopy( new int[] { clientSelfRanking, clientOpponentRanking }, 0, buffer, index, 4*2 );

			return MessageCore.Instance.BuildWithCode( typeof( SanctuaryChallengeStart ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			string opponentUID = MessageCore.UnpackASCIIString( data, ref index );
			int clientSelfRanking = BitConverter.ToInt32( data, index );
			index += 4;
			int clientOpponentRanking = BitConverter.ToInt32( data, index );

			return new object[] { opponentUID, clientSelfRanking, clientOpponentRanking };
		}		
	}

	public static class SanctuaryCoolingDelay
	{
		/// <summary>
		/// Payload is the delay as one 4-byte int at offset 0; Unpack reads only those 4 bytes.
		/// </summary>
		public static byte[] Build( int delay )
		{
			int len = 4;

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { delay }, 0, buffer, index, 4 );

			return MessageCore.Instance.BuildWithCode( typeof( SanctuaryCoolingDelay ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;
			int delay = BitConverter.ToInt32( data, index );

			return new object[] { delay };
		}
	}

	/// <summary>
	/// No payload; Unpack returns an empty array regardless of data.
	/// </summary>
	public static class EliminateSanctuaryCooling
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( EliminateSanctuaryCooling ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class BuySanctuaryChallengeTime
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( BuySanctuaryChallengeTime ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}	
	}

	/// <summary>
	/// Payload: the sanctuary points as a single int at offset 0.
	/// </summary>
	public static class RecieveSanctuaryRankReward
	{
		public static byte[] Build( int sanctuaryPoint )
		{
			int len = 4;

			byte[] buffer = new byte[len];
			int index = 0;

			// The point value is the entire 4-byte payload.
			Buffer.BlockCopy( new int[] { sanctuaryPoint }, 0, buffer, index, 4 );

			return MessageCore.Instance.BuildWithCode( typeof( RecieveSanctuaryRankReward ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;
			int sanctuaryPoint = BitConverter.ToInt32( data, index );

			return new object[] { sanctuaryPoint };
		}		
	}

	public static class RecieveSanctuaryRankRewardReturn
	{
		public static byte[] Build()
		{
			// An empty acknowledgement, distinguished from RecieveSanctuaryRankReward only by its
			// type.
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( RecieveSanctuaryRankRewardReturn ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}	
	}

	public static class SanctuaryChallengeInvalid
	{
		/// <summary>
		/// invalidType is cut to one byte, so only values 0 through 255 round-trip.
		/// </summary>
		public static byte[] Build( int invalidType )
		{
			int len = 1;

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new byte[] { (byte)invalidType }, 0, buffer, index, 1 );

			return MessageCore.Instance.BuildWithCode( typeof( SanctuaryChallengeInvalid ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int invalidType = Convert.ToInt32( data[index] );

			return new object[] { invalidType };
		}		
	}

	public static class SanctuaryRoundInfo
	{
		/// <summary>
		/// Wire order puts currentRound first as one byte, then each round as a 4-byte int with no
		/// count. For rounds {3, 5} the payload is 1 + 8 = 9 bytes.
		/// </summary>
		public static byte[] Build( int[] rounds, int currentRound )
		{
			int len = 1 + 4 * rounds.Length;

			byte[] buffer = new byte[len];
			int index = 0;
			// currentRound is truncated to a byte, so values above 255 wrap.
			Buffer.BlockCopy( new byte[] { (byte)currentRound }, 0, buffer, index, 1 );

			index ++;
			Buffer.BlockCopy( rounds, 0, buffer, index, 4 * rounds.Length );

			return MessageCore.Instance.BuildWithCode( typeof( SanctuaryRoundInfo ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int currentRound = Convert.ToInt32( data[index] );
			index++;

			List<int> list = new List<int>();
			// Rounds are read until the data ends, so their count is (data.Length - 1) / 4. The
			// bytes after the first must be a multiple of 4, or the last ToInt32 runs past the
			// end.
			while( index < data.Length )
			{
				int round = BitConverter.ToInt32( data, index );
				index += 4;
				list.Add( round );
			}

			// Returned in Build's parameter order (rounds, then currentRound), not in wire order.
			return new object[] { list.ToArray(), currentRound };
		}	
	}

	public static class RequestFormationForSanctuaryGuard
	{
		public static byte[] Build()
		{
			// No payload; only the type is built.
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( RequestFormationForSanctuaryGuard ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class FormationForSanctuaryGuardEnd
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( FormationForSanctuaryGuardEnd ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class FormationForSanctuaryGuard
	{
		/// <summary>
		/// Payload: round as a 4-byte int, then one (hero UID, line byte) pair per entry with no
		/// count, so an empty dictionary yields a 4-byte payload. Each line is cast to a byte: -1
		/// is sent as 0xFF and restored by Unpack, 0 through 254 round-trip, and other values do
		/// not.
		/// </summary>
		public static byte[] Build( int round, Dictionary<string, int> heroFormation )
		{
			int len = 4;

			foreach( string heroUID in heroFormation.Keys )
				len += MessageCore.GetASCIIStringBuildLength( heroUID ) + 1; // string:HeroUID, byte:line

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { round }, 0, buffer, index, 4 );
			index += 4;

			// Keys are enumerated in the same order as in the sizing loop, and each value is
			// looked up by its key.
			foreach( string uid in heroFormation.Keys )
			{
				index = MessageCore.BuildASCIIString( uid, buffer, index );

				Buffer.BlockCopy( new byte[] { (byte)heroFormation[uid] }, 0, buffer, index, 1 );
				index +=1;
			}

			return MessageCore.Instance.BuildWithCode( typeof( FormationForSanctuaryGuard ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int round = BitConverter.ToInt32( data, index );
			index += 4;

			Dictionary<string, int> heroFormation = new Dictionary<string, int>();
			// Pairs are read until the data ends. Dictionary.Add throws if a UID repeats in the
			// payload.
			while( index < data.Length )
			{
				string uid = MessageCore.UnpackASCIIString( data, ref index );

				int line = data[index];
				// because 0xff to byte = 255, so return line == -1 if line == 255
				if( line == 255 )
					line = -1;
				heroFormation.Add( uid, line );
				index ++;
			}

			return new object[] { round, heroFormation };
		}		
	}

	public static class FormationForSanctuary
	{
		/// <summary>
		/// Same layout and line encoding as FormationForSanctuaryGuard, built under its own type.
		/// </summary>
		public static byte[] Build( int round, Dictionary<string, int> heroFormation )
		{
			int len = 4;

			foreach( string heroUID in heroFormation.Keys )
				len += MessageCore.GetASCIIStringBuildLength( heroUID ) + 1; // string:HeroUID, byte:line

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { round }, 0, buffer, index, 4 );
			index += 4;

			foreach( string uid in heroFormation.Keys )
			{
				index = MessageCore.BuildASCIIString( uid, buffer, index );

				Buffer.BlockCopy( new byte[] { (byte)heroFormation[uid] }, 0, buffer, index, 1 );
				index +=1;
			}


			return MessageCore.Instance.BuildWithCode( typeof( FormationForSanctuary ), buffer );
		}

		/// <summary>
		/// Decodes like FormationForSanctuaryGuard.Unpack, including the mapping of 255 to -1.
		/// </summary>
		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int round = BitConverter.ToInt32( data, index );
			index += 4;

			Dictionary<string, int> heroFormation = new Dictionary<string, int>();
			while( index < data.Length )
			{
				string uid = MessageCore.UnpackASCIIString( data, ref index );

				int line = data[index];
				// because 0xff to byte = 255, so return line == -1 if line == 255
				if( line == 255 )
					line = -1;
				heroFormation.Add( uid, line );
				index ++;
			}

			return new object[] { round, heroFormation };
		}
	}

	public static class ChangeSanctuaryGuardFormation
	{
		/// <summary>
		/// Same layout and line encoding as FormationForSanctuaryGuard, built under its own type.
		/// </summary>
		public static byte[] Build( int round, Dictionary<string, int> heroFormation )
		{
			int len = 4;

			foreach( string heroUID in heroFormation.Keys )
				len += MessageCore.GetASCIIStringBuildLength( heroUID ) + 1; // string:HeroUID, byte:line

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { round }, 0, buffer, index, 4 );
			index += 4;

			foreach( string uid in heroFormation.Keys )
			{
				index = MessageCore.BuildASCIIString( uid, buffer, index );

				Buffer.BlockCopy( new byte[] { (byte)heroFormation[uid] }, 0, buffer, index, 1 );
				index +=1;
			}

			return MessageCore.Instance.BuildWithCode( typeof( ChangeSanctuaryGuardFormation ), buffer );
		}

		/// <summary>
		/// Reads the round, then the pairs until the end of the data, mapping a line byte of 255 to
		/// -1.
		/// </summary>
		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int round = BitConverter.ToInt32( data, index );
			index += 4;

			Dictionary<string, int> heroFormation = new Dictionary<string, int>();
			while( index < data.Length )
			{
				string uid = MessageCore.UnpackASCIIString( data, ref index );

				int line = data[index];
				// because 0xff to byte = 255, so return line == -1 if line == 255
				if( line == 255 )
					line = -1;
				heroFormation.Add( uid, line );
				index ++;
			}

			return new object[] { round, heroFormation };
		}		
	}

	public static class ChangeSanctuaryGuardFormationEnd
	{
		/// <summary>
		/// No payload; this message and the two that follow differ only by their type.
		/// </summary>
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( ChangeSanctuaryGuardFormationEnd ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}			
	}

	public static class ChangeSanctuaryGuardFormationSucceed
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( ChangeSanctuaryGuardFormationSucceed ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}			
	}

	public static class ChangeSanctuaryGuardFormationFailed
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( ChangeSanctuaryGuardFormationFailed ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}			
	}

	public static class ChangeSanctuaryFormation
	{
		/// <summary>
		/// Same layout and line encoding as FormationForSanctuaryGuard, built under its own type.
		/// </summary>
		public static byte[] Build( int round, Dictionary<string, int> heroFormation )
		{
			int len = 4;

			foreach( string heroUID in heroFormation.Keys )
				len += MessageCore.GetASCIIStringBuildLength( heroUID ) + 1; // string:HeroUID, byte:line

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { round }, 0, buffer, index, 4 );
			index += 4;

			foreach( string uid in heroFormation.Keys )
			{
				index = MessageCore.BuildASCIIString( uid, buffer, index );

				Buffer.BlockCopy( new byte[] { (byte)heroFormation[uid] }, 0, buffer, index, 1 );
				index +=1;
			}

			return MessageCore.Instance.BuildWithCode( typeof( ChangeSanctuaryFormation ), buffer );
		}

		/// <summary>
		/// Decodes the round, then the pairs until the end of the data, with a line byte of 255
		/// mapped to -1.
		/// </summary>
		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int round = BitConverter.ToInt32( data, index );
			index += 4;

			Dictionary<string, int> heroFormation = new Dictionary<string, int>();
			while( index < data.Length )
			{
				string uid = MessageCore.UnpackASCIIString( data, ref index );

				int line = data[index];
				// because 0xff to byte = 255, so return line == -1 if line == 255
				if( line == 255 )
					line = -1;
				heroFormation.Add( uid, line );
				index ++;
			}

			return new object[] { round, heroFormation };
		}	
	}

	public static class ChangeSanctuaryFormationSucceed
	{
		/// <summary>
		/// Payload is the round as one 4-byte int; ChangeSanctuaryFormationFailed below uses the
		/// identical layout.
		/// </summary>
		public static byte[] Build( int round )
		{
			int len = 4;

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { round }, 0, buffer, index, 4 );

			return MessageCore.Instance.BuildWithCode( typeof( ChangeSanctuaryFormationSucceed ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int round = BitConverter.ToInt32( data, index );

			return new object[] { round };
		}		
	}

	public static class ChangeSanctuaryFormationFailed
	{
		public static byte[] Build( int round )
		{
			int len = 4;

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { round }, 0, buffer, index, 4 );

			return MessageCore.Instance.BuildWithCode( typeof( ChangeSanctuaryFormationFailed ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int round = BitConverter.ToInt32( data, index );

			return new object[] { round };
		}		
	}		

	public static class TotalSanctuaryPoint
	{
		/// <summary>
		/// Same single-int layout as RecieveSanctuaryRankReward, built under its own type.
		/// </summary>
		public static byte[] Build( int sanctuaryPoint )
		{
			int len = 4;

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { sanctuaryPoint }, 0, buffer, index, 4 );

			return MessageCore.Instance.BuildWithCode( typeof( TotalSanctuaryPoint ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int sanctuaryPoint = BitConverter.ToInt32( data, index );

			return new object[] { sanctuaryPoint };
		}		
	}

	public static class RequestTotalSanctuaryPoint
	{
		public static byte[] Build()
		{
			// No payload; only the type is built.
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( RequestTotalSanctuaryPoint ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class OpenSanctuarySystem
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( OpenSanctuarySystem ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}		
	}

	public static class RequestExploreInfo
	{
		public static byte[] Build()
		{
			// Passes a fresh empty array inline, equivalent to the empty buffer variable in the
			// other payload-less messages.
			return MessageCore.Instance.BuildWithCode( typeof( RequestExploreInfo ), new byte[0] );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class ExploreInfoEnd
	{
		public static byte[] Build()
		{
			return MessageCore.Instance.BuildWithCode( typeof( ExploreInfoEnd ), new byte[0] );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class StartExplore
	{
		public static byte[] Build()
		{
			return MessageCore.Instance.BuildWithCode( typeof( StartExplore ), new byte[0] );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class ExploreSucceed
	{
		/// <summary>
		/// Payload: event ID as a 4-byte int, then the prop reward block, then the item reward
		/// block. Each helper returns or advances the index past its block, so the order here and
		/// in Unpack must match.
		/// </summary>
		public static byte[] Build( int exploreEventID, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards )
		{
			int len = 0;

			len += 4; // exploreEventID;			
			len += MessageCore.GetPropRewardsBuildLength( propRewards );
			len += MessageCore.GetItemRewardsBuildLength( itemRewards );

			byte[] buffer = new byte[len];
			int index = 0;

			Buffer.BlockCopy( new int[] { exploreEventID }, 0, buffer, index, 4 );
			index += 4;

			index = MessageCore.BuildPropRewards( propRewards, buffer, index );
			index = MessageCore.BuildItemRewards( itemRewards, buffer, index );

			return MessageCore.Instance.BuildWithCode( typeof( ExploreSucceed ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			// Reads the ID at offset 0 and then moves index past it, so the reward helpers start
			// at byte 4.
			int exploreEventID = BitConverter.ToInt32( data, 0 );
			index += 4;
			Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards( data, ref index );
			// UnpackItemRewards starts wherever UnpackPropRewards left index, so the prop block
			// must be read first.
			Dictionary<int, int> itemRewards = MessageCore.UnpackItemRewards( data, ref index );

			return new object[] { exploreEventID, propRewards, itemRewards };
		}		
	}

	public static class ExploreFailed
	{
		public static byte[] Build()
		{
			// No payload; failure is distinguished from ExploreSucceed only by its type.
			return MessageCore.Instance.BuildWithCode( typeof( ExploreFailed ), new byte[0] );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}
}
