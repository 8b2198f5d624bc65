/*
 * COM interface, derived from IUnknown, whose Buffer method returns a native pointer to a buffer's
 * bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("905a0fef-bc53-11df-8c49-001e4fc686da")]
	public interface IBufferByteAccess
	{
		void Buffer(out IntPtr pByte);
	}
}
