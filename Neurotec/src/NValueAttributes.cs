/*
 * Flag set of value attributes; the members combine bitwise, and None is zero.
 */
using System;

namespace Neurotec
{
	[Flags]
	public enum NValueAttributes
	{
		None = 0,
		SignNeutral = 0x00000001,
		SingleValue = 0x00000002,
		Local = 0x00000010,
		Universal = 0x00000020,
		Cache = 0x00000100
	}
}
