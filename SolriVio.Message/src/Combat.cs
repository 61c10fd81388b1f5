/*
 * Encodes and decodes combat message payloads. Each static class pairs two methods. Build sizes a
 * byte buffer, writes fields in a fixed order and passes the buffer with its own type to
 * MessageCore.Instance.BuildWithCode. Unpack reads the same fields back in the same order and
 * returns them as an object array. Combat.RegisterCombatMessages registers each listed type with
 * MessageCore under a numeric code, together with a delegate to its Unpack. Integers, floats and
 * the bool are written with Buffer.BlockCopy and read with BitConverter, both in the machine's
 * native byte order, so both ends must share that order.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
	/// <summary>
	/// Request message with no payload bytes; only its type is passed to BuildWithCode.
	/// </summary>
	public static class CanRequestSanctuaryCombat
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( CanRequestSanctuaryCombat ), buffer );
		}

		/// <summary>
		/// Ignores data because Build writes nothing, and returns an empty array.
		/// </summary>
		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	/// <summary>
	/// Same empty-payload shape as CanRequestSanctuaryCombat, built under its own type.
	/// </summary>
	public static class RequestSanctuaryCombat
	{
		public static byte[] Build()
		{
			byte[] buffer = new byte[0];
			return MessageCore.Instance.BuildWithCode( typeof( RequestSanctuaryCombat ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			return new object[] {};
		}
	}

	public static class Combat
	{
		static Combat()
		{
		}

		public static void RegisterCombatMessages()
		{
			// Codes are assigned by position in this list, so inserting, removing or reordering an
			// entry shifts the code of every type after it.
			List<Type> messageTypes = new List<Type>();
			messageTypes.Add( typeof( CombatStart ) );
			messageTypes.Add( typeof( CombatEnd ) );

			messageTypes.Add( typeof( EnterBattlefield ) );
			messageTypes.Add( typeof( CombatAttack ) );
			messageTypes.Add( typeof( CombatMove ) );
			messageTypes.Add( typeof( ActorActionStart ) );
			messageTypes.Add( typeof( ActorUpdated ) );
			messageTypes.Add( typeof( ActorRageChanged ) );
			messageTypes.Add( typeof( CombatCure ) );
			messageTypes.Add( typeof( CombatApplyAura ) );			
			messageTypes.Add( typeof( CombatCast ) );			
			messageTypes.Add( typeof( ReceiveDamage ) );
			messageTypes.Add( typeof( CombatHitBack ) );
			messageTypes.Add( typeof( CombatDodge ) );
			messageTypes.Add( typeof( CombatBlock ) );
			messageTypes.Add( typeof( CombatCriticalHit ) );
			messageTypes.Add( typeof( RoundEnd ) );
			messageTypes.Add( typeof( CastUniqueSkill ) );
			messageTypes.Add( typeof( ExecuteNextRound ) );
			messageTypes.Add( typeof( ActorActionEnd ) );
			messageTypes.Add( typeof( ReceiveCure ) );
			messageTypes.Add( typeof( CombatDeadRushTip ) );
			messageTypes.Add( typeof( CombatStatusRushTip ) );
			messageTypes.Add( typeof( CombatDamageRushTip ) );
			messageTypes.Add( typeof( CombatBuffRushTip ) );
			messageTypes.Add( typeof( CombatMagicImmune ) );
			messageTypes.Add( typeof( CombatPhysicalImmune ) );
			messageTypes.Add( typeof( CombatAbsorbDamage ) );
			messageTypes.Add( typeof( CombatStatusInfoUpdated ) );

			// The first code is 0x1000, so the 29 entries above take 0x1000 through 0x101C. Each
			// type needs a public static Unpack that matches UnpackMethod. Otherwise GetMethod
			// returns null or the signature differs, and Delegate.CreateDelegate throws.
			short i = 0x1000;
			foreach( Type type in messageTypes )
				MessageCore.Instance.RegisterMessage( type, i++, (UnpackMethod)Delegate.CreateDelegate( typeof( UnpackMethod ), type.GetMethod( "Unpack" ) ) );
		}
	}


	/// <summary>
	/// Payload: source UID, cast ID, then two counted maps of UID to int. Each map is written as an
	/// int count followed by (ASCII string, int) pairs.
	/// </summary>
	public static class CombatAttack
	{
		public static byte[] Build( string sourceUID, int castID, Dictionary<string, int> damageInfo, Dictionary<string, int> extraDamageInfo )
		{
			// The size is totalled before allocating so that the write pass below fills the buffer
			// exactly. Both passes enumerate the same unmodified dictionaries, so they see the
			// same entries. Example: one damage entry and an empty extra map cost UID length + 4 +
			// (4 + key length + 4) + 4.
			int len = 0;
			len += MessageCore.GetASCIIStringBuildLength( sourceUID );
			len += 4; // cast ID
			
			len += 4; // damageInfo.Count
			foreach( KeyValuePair<string, int> pair in damageInfo )
			{
				len += MessageCore.GetASCIIStringBuildLength( pair.Key );
				len += 4;
			}

			len += 4; // extraDamageInfo.Count
			foreach( KeyValuePair<string, int> pair in extraDamageInfo )
			{
				len += MessageCore.GetASCIIStringBuildLength( pair.Key );
				len += 4;
			}

			byte[] buffer = new byte[len];
			int index = 0;

			// BuildASCIIString returns the index just past what it wrote, and each following write
			// uses that as its offset.
			index = MessageCore.BuildASCIIString( sourceUID, buffer, 0 );
			Buffer.BlockCopy( new int[] { castID }, 0, buffer, index, 4 );
			index += 4;

			Buffer.BlockCopy( new int[] { damageInfo.Count }, 0, buffer, index, 4 );
			index += 4;
			foreach( KeyValuePair<string, int> pair in damageInfo )
			{
				index = MessageCore.BuildASCIIString( pair.Key, buffer, index );
				Buffer.BlockCopy( new int[] { pair.Value }, 0, buffer, index, 4 );
				index += 4;
			}

			Buffer.BlockCopy( new int[] { extraDamageInfo.Count }, 0, buffer, index, 4 );
			index += 4;
			foreach( KeyValuePair<string, int> pair in extraDamageInfo )
			{
				index = MessageCore.BuildASCIIString( pair.Key, buffer, index );
				Buffer.BlockCopy( new int[] { pair.Value }, 0, buffer, index, 4 );
				index += 4;
			}
			
			return MessageCore.Instance.BuildWithCode( typeof(CombatAttack), buffer );
		}

		/// <summary>
		/// Reads fields in the order Build writes them. Dictionary.Add throws if a decoded payload
		/// repeats a UID within one map.
		/// </summary>
		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			string sourceUID = MessageCore.UnpackASCIIString( data, ref index );
			int castID = BitConverter.ToInt32( data, index );
			index += 4;

			int damageInfoCount = BitConverter.ToInt32( data, index );
			index += 4;
			Dictionary<string, int> damageInfo = new Dictionary<string, int>();
			for( int i =0; i < damageInfoCount; i++ )
			{
				string uid = MessageCore.UnpackASCIIString( data, ref index);
				int damage = BitConverter.ToInt32( data, index );
				index += 4;

				damageInfo.Add( uid, damage );
			}

			int extraInfoCount = BitConverter.ToInt32( data, index );
			index += 4;
			Dictionary<string, int> extraDamageInfo = new Dictionary<string, int>();
			for( int i =0; i < extraInfoCount; i++ )
			{
				string uid = MessageCore.UnpackASCIIString( data, ref index);
				int extraDamage = BitConverter.ToInt32( data, index );
				index += 4;

				extraDamageInfo.Add( uid, extraDamage );
			}

			return new object[] { sourceUID, castID, damageInfo, extraDamageInfo };
		}
	}

	public static class CombatEnd
	{
		/// <summary>
		/// The result is cut to one byte, so only 0 through 255 survive; for example -1 is sent as
		/// 255 and unpacked as 255.
		/// </summary>
		public static byte[] Build( int result )
		{
			return MessageCore.Instance.BuildWithCode( typeof( CombatEnd ), new byte[] { (byte)result } );
		}

		public static object[] Unpack( byte[] data )
		{
			// The byte is read unsigned, so the returned int is always between 0 and 255.
			return new object[] { (int)( data[0] ) };
		}
	}

	public static class CombatMove
	{
		/// <summary>
		/// Payload: source UID followed by x and y as two 4-byte floats.
		/// </summary>
		public static byte[] Build( string sourceUID, float x, float y )
		{
			byte[] buffer = new byte[MessageCore.GetASCIIStringBuildLength( sourceUID ) + 8];
			int index = 0;
			index = MessageCore.BuildASCIIString( sourceUID, buffer, index );
			Buffer.BlockCopy( new float[] { x, y }, 0, buffer, index, 8 );

			return MessageCore.Instance.BuildWithCode( typeof( CombatMove ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			// y sits 4 bytes after x. index is not advanced past the floats because nothing
			// follows them.
			return new object[] { MessageCore.UnpackASCIIString( data, ref index ),
			BitConverter.ToSingle( data, index ),
				BitConverter.ToSingle( data, index + 4 ) };
		}
	}

	public static class CombatStart
	{
		/// <summary>
		/// Both values are truncated to one byte each, giving a 2-byte payload that Unpack reads
		/// back as unsigned values.
		/// </summary>
		public static byte[] Build( int combatType, int combatSource )
		{
			int len = 2;

			byte[] buffer = new byte[len];

			Buffer.BlockCopy( new byte[] { (byte)combatType, (byte)combatSource }, 0, buffer, 0, 2);

			return MessageCore.Instance.BuildWithCode( typeof( CombatStart ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			int combatType = data[index];
			index++;
			int combatSource = data[index];

			return new object[] { combatType, combatSource };
		}		
	}
	
	public static class EnterBattlefield
	{
		/// <summary>
		/// Convenience overload that packs x and y into a two-element position array for the
		/// overload below.
		/// </summary>
		public static byte[] Build( string sourceUID, string name, CampType camp, CombatantType combatantType, bool isBoss, uint surface, int hp, int maxHp,
			int rage, int maxRage, int hallowPowerLv, int starLevel, int formation, float x, float y )
		{
			return Build( sourceUID, name, camp, combatantType, isBoss, surface, hp, maxHp, rage, maxRage, hallowPowerLv, starLevel, formation, new float[] { x, y } );
		}

		public static byte[] Build( string sourceUID, string name, CampType camp, CombatantType combatantType, bool isBoss, uint surface, int hp, int maxHp,
			int rage, int maxRage, int hallowPowerLv, int starLevel, int formation, float[] position )
		{
			// After the two strings comes a fixed part of 41 bytes: ten 4-byte fields plus the
			// 1-byte isBoss. Then come 4 bytes per position component, so two components make the
			// tail 49 bytes.
			int len = 0;

			len += MessageCore.GetASCIIStringBuildLength( sourceUID );
			// name is sized and written as UTF-8, while sourceUID uses the ASCII helpers; Unpack
			// mirrors that choice for each field.
			len += MessageCore.GetUTF8StringBuildLength( name );
			len += 4; // camp
			len += 4; // combant type
			len ++; // isBoss
			len += 4; // surface
			len += 4; // hp
			len += 4; // maxHp
			len += 4; // rage
			len += 4; // maxRage
			len += 4; // hallow power lv
			len += 4; // star level
			len += 4; // formation
			len += 4*position.Length; // pos[]

			byte[] buffer = new byte[len];
			int index = 0;

			index = MessageCore.BuildASCIIString( sourceUID, buffer, index );
			index = MessageCore.BuildUTF8String( name, buffer, index );

			// camp and combatantType go out as their int values, and Unpack returns them as plain
			// ints, not as the enum types.
			Buffer.BlockCopy( new int[] { (int)camp }, 0, buffer, index, 4 );
			index += 4;

			Buffer.BlockCopy( new int[] { (int)combatantType }, 0, buffer, index, 4 );
			index += 4;

			// isBoss takes a single byte, the only 1-byte field in this layout.
			Buffer.BlockCopy( new bool[] { isBoss }, 0, buffer, index, 1 );
			index += 1;

			Buffer.BlockCopy( new uint[] { surface }, 0, buffer, index, 4 ); 
			index += 4;

			Buffer.BlockCopy( new int[] { hp }, 0, buffer, index, 4 );
			index += 4;

			Buffer.BlockCopy( new int[] { maxHp }, 0, buffer, index, 4 );				
			index += 4;				

			Buffer.BlockCopy( new int[] { rage }, 0, buffer, index, 4 );				
			index += 4;												

			Buffer.BlockCopy( new int[] { maxRage }, 0, buffer, index, 4 );
			index += 4;												

			Buffer.BlockCopy( new int[] { hallowPowerLv }, 0, buffer, index, 4 );
			index += 4;												

			Buffer.BlockCopy( new int[] { starLevel }, 0, buffer, index, 4 );
			index += 4;			

			Buffer.BlockCopy( new int[] {formation}, 0, buffer, index, 4 );
			index += 4;			

			// position is written last with no length prefix. Unpack relies on this and treats
			// everything after formation as floats.
			Buffer.BlockCopy( position, 0, buffer, index, 4*position.Length );
			index += 4*position.Length;			

			return MessageCore.Instance.BuildWithCode( typeof( EnterBattlefield ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			string sourceUID = MessageCore.UnpackASCIIString( data, ref index );
			string name = MessageCore.UnpackUTF8String( data, ref index );

			int camp = BitConverter.ToInt32( data, index );
			index += 4;

			int combatantType = BitConverter.ToInt32( data, index );
			index += 4;

			// Any nonzero byte decodes as true.
			bool isBoss = BitConverter.ToBoolean( data, index );
			index ++;

			uint surface = BitConverter.ToUInt32( data, index );
			index += 4;			

			int hp = BitConverter.ToInt32( data, index );
			index += 4;			

			int maxHp = BitConverter.ToInt32( data, index );
			index += 4;			

			int rage = BitConverter.ToInt32( data, index );
			index += 4;			

			int maxRage = BitConverter.ToInt32( data, index );
			index += 4;			

			int hallowPowerLv = BitConverter.ToInt32( data, index );
			index += 4;			

			int starLevel = BitConverter.ToInt32( data, index );
			index += 4;			
			
			int formation = BitConverter.ToInt32( data, index );
			index += 4;

			// The float count comes from the remaining bytes: 8 bytes left give a two-element
			// array, as the x, y overload produces.
			float[] pos = new float[(data.Length - index)/4];
			Buffer.BlockCopy( data, index, pos, 0, data.Length - index );

			return new object[] { sourceUID, name, camp, combatantType, isBoss, surface, hp, maxHp, rage, maxRage, hallowPowerLv, starLevel, formation, pos };
		}
	}

	public static class ActorActionStart
	{
		/// <summary>
		/// Payload: source UID, target UID, then the skill ID as a 4-byte int.
		/// </summary>
		public static byte[] Build( string sourceUID, string targetUID, int skillID )
		{
			int len = 0;

			len += MessageCore.GetASCIIStringBuildLength( sourceUID );
			len += MessageCore.GetASCIIStringBuildLength( targetUID );
			len += 4;

			byte[] buffer = new byte[len];
			int index = 0;

			index = MessageCore.BuildASCIIString( sourceUID, buffer, index );
			index = MessageCore.BuildASCIIString( targetUID, buffer, index );

			Buffer.BlockCopy( new int[] { skillID }, 0, buffer, index, 4 );
			index += 4;

			return MessageCore.Instance.BuildWithCode( typeof( ActorActionStart ), buffer );
		}

		public static object[] Unpack( byte[] data )
		{
			int index = 0;

			// Both UIDs are read in the order Build writes them, each advancing index past its own
			// encoding.
			string sourceUID = MessageCore.UnpackASCIIString( data, ref index );
			string targetUID = MessageCore.UnpackASCIIString( data, ref index );
			int skillID = BitConverter.ToInt32( data, index );
			index += 4;

			return new object[] { sourceUID, targetUID, skillID  };
		}
	}


}
