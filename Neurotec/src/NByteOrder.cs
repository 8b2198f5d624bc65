/*
 * Names the two byte orders, little-endian and big-endian.
 */
using System;

namespace Neurotec
{
	[Serializable]
	public enum NByteOrder
	{
		LittleEndian,
		BigEndian
	}
}
