/*
 * Collects numeric matching parameters, each tagged with a part and an id, and serializes them
 * into a flat byte buffer. Every AddParameter overload widens its value to 64 bits and stores an
 * MParameter whose fields are already byte-reversed. GetBuffer then writes the parameters in
 * insertion order as 16-byte records.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Neurotec.Cluster
{
	// Strucure used for passing custom parameters to Cluster Server
	[Obsolete]
	public class MatchingParameters
	{

		/// <summary>
		/// Keeps insertion order and duplicates; nothing here merges entries that share a part and
		/// id.
		/// </summary>
		private readonly List<MParameter> _parameters = new List<MParameter>();

		// Method for adding custom parameters for matching engines, that handle more than one finger/palm/iris/face
		public void AddParameter(uint part, uint id, byte value)
		{
			_parameters.Add(new MParameter(part, id, (ulong)value));
		}
		public void AddParameter(uint part, uint id, short value)
		{
			// In an unchecked context a negative short sign-extends, so -1 is stored as
			// 0xFFFFFFFFFFFFFFFF; the int overload behaves the same way.
			_parameters.Add(new MParameter(part, id, (ulong)value));
		}
		public void AddParameter(uint part, uint id, ushort value)
		{
			_parameters.Add(new MParameter(part, id, (ulong)value));
		}
		public void AddParameter(uint part, uint id, int value)
		{
			_parameters.Add(new MParameter(part, id, (ulong)value));
		}
		public void AddParameter(uint part, uint id, uint value)
		{
			_parameters.Add(new MParameter(part, id, (ulong)value));
		}
		public void AddParameter(uint part, uint id, ulong value)
		{
			_parameters.Add(new MParameter(part, id, value));
		}

		public void AddParameter(uint part, uint id, bool value)
		{
			// A bool is stored as the integer 1 or 0 in the 64-bit value.
			_parameters.Add(new MParameter(part, id, (ulong)(value ? 1 : 0)));
		}


		// Method for adding custom parameters for matching engines
		// same as AddParameter - part is assumed as 0
		public void AddParameter(uint id, byte value)
		{
			// The two-argument overloads only fill in part as 0, so AddParameter(7, true) equals
			// AddParameter(0, 7, true).
			AddParameter(0, id, value);
		}
		public void AddParameter(uint id, short value)
		{
			AddParameter(0, id, value);
		}
		public void AddParameter(uint id, ushort value)
		{
			AddParameter(0, id, value);
		}
		public void AddParameter(uint id, int value)
		{
			AddParameter(0, id, value);
		}
		public void AddParameter(uint id, uint value)
		{
			AddParameter(0, id, value);
		}
		public void AddParameter(uint id, long value)
		{
			// A long goes through the double overload, so it is stored as IEEE 754 bits: 5 becomes
			// 5.0, whose bits are 0x4014000000000000, not the integer 5.
			AddParameter(0, id, (double)value);
		}
		public void AddParameter(uint id, double value)
		{
			AddParameter(0, id, value);
		}
		public void AddParameter(uint id, bool value)
		{
			AddParameter(0, id, value);
		}
		public void AddParameter(uint part, uint id, double value)
		{
			// The double's raw bit pattern is reinterpreted as an integer, not converted
			// numerically.
			AddParameter(part, id, (ulong)BitConverter.DoubleToInt64Bits(value));
		}

		internal byte[] GetBuffer()
		{
			// Each record holds 4 bytes of part, 4 of id and 8 of value, so three parameters give
			// a 48-byte buffer.
			byte[] buffer = new byte[_parameters.Count * (4 + 4 + 8)];
			using (MemoryStream stream = new MemoryStream(buffer, true))
			{
				using (BinaryWriter bw = new System.IO.BinaryWriter(stream))
				{
					foreach (MParameter p in _parameters)
					{
						bw.Write(p.Part);
						bw.Write(p.Id);
						// BinaryWriter writes little-endian, so the pre-reversed fields come out
						// most significant byte first: an id of 1 is written as 00 00 00 01.
						bw.Write(p.Value);

					}
					// Returning inside the using blocks still disposes the writer and the stream,
					// and the array stays valid for the caller.
					return buffer;
				}
			}
		}


		#region Private classes

		private struct MParameter
		{
			public readonly uint Part;
			public readonly uint Id;
			public readonly ulong Value;

			static ushort SwapBytes(ushort value)
			{
				// Swaps the two bytes of a 16-bit value, so 0x1234 becomes 0x3412.
				return (ushort)(((value >> 8) & 0x00FF) | (((value << 8) & 0xFF00)));
			}

			static uint SwapWords(uint value)
			{
				// Reverses all four bytes by swapping the halves and the bytes within each, so
				// 0x12345678 becomes 0x78563412; SwapDWords does the same for eight bytes.
				return ((uint)SwapBytes((ushort)(value >> 16)) & 0x0000FFFF) | (((uint)SwapBytes((ushort)value) << 16) & 0xFFFF0000);
			}

			static ulong SwapDWords(ulong value)
			{
				return ((ulong)SwapWords((uint)(value >> 32)) & 0x00000000FFFFFFFF) | (((ulong)SwapWords((uint)value) << 32) & 0xFFFFFFFF00000000);
			}

			public MParameter(uint part, uint id, ulong value)
			{
				// Because the swap happens at construction, the readonly fields already hold the
				// serialized byte order.
				this.Part = SwapWords(part);
				this.Id = SwapWords(id);
				this.Value = SwapDWords(value);
			}
		}

		#endregion
	}
}
