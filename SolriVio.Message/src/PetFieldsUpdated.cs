/*
 * Sends a batch of changed pet fields as a pet UID followed by repeated pairs of a one-byte
 * variable code and a typed value. Build walks its params as name/value pairs and validates each
 * pair. It encodes each name to a byte, checks the value type, and sums the sizes before
 * allocating, then writes the pairs in dictionary order. Unpack reads the UID and then consumes
 * pairs until the data ends, decoding each code back to its name.
 */
using SolriVio.Base;
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
	//宠物字段更新，多字段一起发，有花括号表示数组
	//	UID + VariableCodeID + Variable + {VariableCodeID + Variable}
	public static class PetFieldsUpdated
	{
		//	param key formatter: string must be a VariableCode recorded VariableCode name.
		//	param variable formatter as MessageCore.BuildValueObject support
		//	EXAMPLE：Build("14f16e13-ff04-4900-afcc-e4a87124b8de", "Id", 1003, "Vitality", 1, "Experience", 29, "Level", 8);
		public static byte[] Build(string petUID, params object[] infos)
		{
			int length = 0;				//总长度
			length += MessageCore.GetASCIIStringBuildLength(petUID);
			Dictionary<byte, object> fieldContent = new Dictionary<byte, object>();
			//ChangedFieldsCount * (変数ID(1) + 実装サイズ)
			for (int i = 0; i < infos.Length; i += 2)
			{
				// Keys sit at even positions and must be strings, and infos must hold an even
				// count, or infos[i + 1] throws IndexOutOfRangeException.
				if (!(infos[i] is string))
					throw new Exception(string.Format("Invalid key type {0} when build PetFieldsUpdated.", infos[i].GetType().ToString()));
				// Each field name becomes a single byte code, so every field costs one code byte
				// plus the size of its value.
				byte variableCode = VariableCode.Encode(infos[i] as string);
				object variable = infos[i + 1];
				//如果是List<>则强制转换成对应Array
				if (variable is List<int>)
					variable = (variable as List<int>).ToArray();
				//如果附加值的类型不是支持类型，给出错误
				if (!(
				    variable is bool || variable is byte || variable is short || variable is ushort || variable is int || variable is uint || variable is float || variable is string
				    || variable is byte[] || variable is short[] || variable is ushort[] || variable is int[] || variable is uint[] || variable is float[] || variable is string[]))
					throw new Exception(string.Format("Invalid PetFieldsUpdated value type {0} for {1}", variable.GetType().ToString(), variableCode));
				
				length += 1;
				length += MessageCore.GetValueObjectBuildLength(variable);

				// Dictionary.Add throws ArgumentException if two names encode to the same code, so
				// duplicate fields are rejected before anything is written.
				fieldContent.Add(variableCode, variable);
			}

			//构建缓冲
			byte[] data = new byte[length];
			//索引
			int index = 0;
			// The UID goes first so Unpack can read it before the loop that runs to the end of the
			// data.
			index = MessageCore.BuildASCIIString(petUID, data, index);
			
			//缓冲填值
			foreach (var item in fieldContent)
			{
				System.Buffer.BlockCopy(new byte[] { item.Key }, 0, data, index, 1);
				index += 1;
				// BuildValueObject returns the index after the value, which moves the cursor to
				// the next pair's code byte.
				index = MessageCore.BuildValueObject(item.Value, data, index);
			}

			//构建
			return MessageCore.Instance.BuildWithCode(typeof(PetFieldsUpdated), data);
		}
		
		//解消息
		//	return key formatter: string must be a VariableCode recorded VariableCode name.
		public static object[] Unpack(byte[] data)
		{
			int index = 0; 				//索引
			string uid = MessageCore.UnpackASCIIString(data, ref index);
			Dictionary<string, object> fieldContent = new Dictionary<string, object>();

			// The loop depends on the payload ending exactly after the last value; there is no
			// count field.
			while (index < data.Length)
			{
				byte vCode = data[index];
				index += 1;
				object content = MessageCore.UnpackValueObject(data, ref index);

				//弹出值
				fieldContent.Add(VariableCode.Decode(vCode), content);
			}

			return new object[] { uid, fieldContent };
		}
	}
}
