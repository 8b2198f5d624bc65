/*
 * Contract for managed wrappers of native objects, covering native type, formatted text, disposal
 * state, handles, owner and flags.
 */
using System;
using Neurotec.Interop;

namespace Neurotec
{
	public unsafe interface INObject : IDisposable, IFormattable
	{
		NType GetNativeType();

		String ToString(string format);

		Boolean IsDisposed { get; }
		[Obsolete("Use SafeHandle instead.")]
		IntPtr Handle { get; }
		HNObject SafeHandle { get; }
		INObject Owner { get; }
		UInt32 Flags { get; }
	}
}
