// Stands in for Photon's ExitGames.Client.Photon.Protocol, which turns message values into bytes and back.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Each value is a type code then its data. Types: null, bool, byte, short, int, long, float, double, string,
	/// byte[], object[], Hashtable, Vector2, Vector3, Quaternion, and one-dimensional arrays of those.
	/// </summary>
	public static class Protocol
	{
		private const byte NullCode = (byte)'n';
		private const byte ObjectArrayCode = (byte)'z';
		private const byte TypedArrayCode = (byte)'y';

		/// <summary>
		/// In PUN, Vector2, Vector3 and Quaternion are registered custom types, written inside
		/// Photon's custom-type wrapper; this stub gives them plain type codes of their own.
		/// </summary>
		private static readonly Dictionary<Type, byte> codes = new Dictionary<Type, byte>
		{
			{ typeof(bool), (byte)'o' },
			{ typeof(byte), (byte)'b' },
			{ typeof(short), (byte)'k' },
			{ typeof(int), (byte)'i' },
			{ typeof(long), (byte)'l' },
			{ typeof(float), (byte)'f' },
			{ typeof(double), (byte)'d' },
			{ typeof(string), (byte)'s' },
			{ typeof(byte[]), (byte)'x' },
			{ typeof(Hashtable), (byte)'h' },
			{ typeof(Vector2), (byte)'W' },
			{ typeof(Vector3), (byte)'V' },
			{ typeof(Quaternion), (byte)'Q' },
		};

		private static readonly Dictionary<byte, Type> types = new Dictionary<byte, Type>();

		static Protocol()
		{
			foreach (KeyValuePair<Type, byte> pair in codes)
			{
				types[pair.Value] = pair.Key;
			}
		}

		/// <summary>
		/// BinaryWriter writes numbers little-endian and strings with a 7-bit length prefix, while
		/// Photon writes big-endian with a 16-bit string length, so only this stub's Deserialize
		/// reads these bytes.
		/// </summary>
		public static byte[] Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					Write(writer, obj);
				}
				return stream.ToArray();
			}
		}

		public static object Deserialize(byte[] serializedData)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(serializedData)))
			{
				return Read(reader, reader.ReadByte());
			}
		}

		private static void Write(BinaryWriter writer, object value)
		{
			if (value == null)
			{
				writer.Write(NullCode);
				return;
			}
			byte code = CodeOf(value.GetType());
			writer.Write(code);
			WriteData(writer, code, value);
		}

		private static byte CodeOf(Type type)
		{
			byte code;
			if (codes.TryGetValue(type, out code))
			{
				return code;
			}
			if (type == typeof(object[]))
			{
				return ObjectArrayCode;
			}
			if (type.IsArray && type.GetArrayRank() == 1 && codes.ContainsKey(type.GetElementType()))
			{
				return TypedArrayCode;
			}
			// PUN also registers PhotonPlayer as a custom type; this stub throws for it, as it
			// does for every type not in the table.
			throw new ArgumentException("Protocol cannot serialize a value of type " + type + ".");
		}

		private static void WriteData(BinaryWriter writer, byte code, object value)
		{
			switch ((char)code)
			{
				case 'o': writer.Write((bool)value); break;
				case 'b': writer.Write((byte)value); break;
				case 'k': writer.Write((short)value); break;
				case 'i': writer.Write((int)value); break;
				case 'l': writer.Write((long)value); break;
				case 'f': writer.Write((float)value); break;
				case 'd': writer.Write((double)value); break;
				case 's': writer.Write((string)value); break;
				case 'x':
					byte[] bytes = (byte[])value;
					writer.Write(bytes.Length);
					writer.Write(bytes);
					break;
				case 'h':
					Hashtable table = (Hashtable)value;
					writer.Write(table.Count);
					foreach (KeyValuePair<object, object> pair in table)
					{
						Write(writer, pair.Key);
						Write(writer, pair.Value);
					}
					break;
				case 'W':
					Vector2 v2 = (Vector2)value;
					WriteFloats(writer, v2.x, v2.y);
					break;
				case 'V':
					Vector3 v3 = (Vector3)value;
					WriteFloats(writer, v3.x, v3.y, v3.z);
					break;
				case 'Q':
					Quaternion q = (Quaternion)value;
					WriteFloats(writer, q.x, q.y, q.z, q.w);
					break;
				case 'z':
					object[] items = (object[])value;
					writer.Write(items.Length);
					foreach (object item in items)
					{
						Write(writer, item);
					}
					break;
				case 'y':
					Array array = (Array)value;
					byte elementCode = codes[value.GetType().GetElementType()];
					writer.Write(elementCode);
					writer.Write(array.Length);
					foreach (object element in array)
					{
						WriteData(writer, elementCode, element);
					}
					break;
			}
		}

		private static void WriteFloats(BinaryWriter writer, params float[] values)
		{
			foreach (float value in values)
			{
				writer.Write(value);
			}
		}

		private static object Read(BinaryReader reader, byte code)
		{
			switch ((char)code)
			{
				case 'n': return null;
				case 'o': return reader.ReadBoolean();
				case 'b': return reader.ReadByte();
				case 'k': return reader.ReadInt16();
				case 'i': return reader.ReadInt32();
				case 'l': return reader.ReadInt64();
				case 'f': return reader.ReadSingle();
				case 'd': return reader.ReadDouble();
				case 's': return reader.ReadString();
				case 'x': return reader.ReadBytes(reader.ReadInt32());
				case 'h':
					Hashtable table = new Hashtable();
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						object key = Read(reader, reader.ReadByte());
						table[key] = Read(reader, reader.ReadByte());
					}
					return table;
				case 'W': return new Vector2(reader.ReadSingle(), reader.ReadSingle());
				case 'V': return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				case 'Q': return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				case 'z':
					object[] items = new object[reader.ReadInt32()];
					for (int i = 0; i < items.Length; i++)
					{
						items[i] = Read(reader, reader.ReadByte());
					}
					return items;
				case 'y':
					byte elementCode = reader.ReadByte();
					Array array = Array.CreateInstance(types[elementCode], reader.ReadInt32());
					for (int i = 0; i < array.Length; i++)
					{
						array.SetValue(Read(reader, elementCode), i);
					}
					return array;
			}
			throw new InvalidDataException("Protocol cannot read type code " + code + ".");
		}
	}
}
