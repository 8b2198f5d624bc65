/*
 * Wraps a native buffered stream around an existing NStream, using either the library's default
 * buffer size or one the caller gives. Both public constructors check their arguments in a static
 * Create helper, obtain the native handle and pass it to the NStream base. The static constructor
 * registers a factory with NTypeMap so native handles of this type are wrapped as NBufferedStream.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.IO
{
	public sealed class NBufferedStream : NStream
	{
		#region Static members

		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferedStreamTypeOf(out HNObject hValue);

		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferedStreamCreate(HNObject hInnerStream, out HNObject hStream);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferedStreamCreateWithBufferSize(HNObject hInnerStream, UIntPtr bufferSize, out HNObject hStream);

		static NBufferedStream()
		{
			NTypeMap.Add(NBufferedStreamTypeOf, typeof(NBufferedStream), (h) => new NBufferedStream(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NBufferedStreamTypeOf, true); }
		}

		#endregion

		#region Constructors and destructor

		private static HNObject Create(NStream innerStream)
		{
			if (innerStream == null) throw new ArgumentNullException("innerStream");
			HNObject hStream;
			NResult.Check(NBufferedStreamCreate(innerStream.SafeHandle, out hStream));
			return hStream;
		}

		private static HNObject Create(NStream innerStream, int bufferSize)
		{
			if (innerStream == null) throw new ArgumentNullException("innerStream");
			// Negative sizes are rejected here because the cast to UIntPtr below is unchecked and
			// would turn them into very large values; zero is passed on unchanged.
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			HNObject hStream;
			NResult.Check(NBufferedStreamCreateWithBufferSize(innerStream.SafeHandle, (UIntPtr)bufferSize, out hStream));
			return hStream;
		}

		private NBufferedStream(HNObject handle)
			: base(handle)
		{
		}

		public NBufferedStream(NStream innerStream)
			: base(Create(innerStream))
		{
		}

		public NBufferedStream(NStream innerStream, int bufferSize)
			: base(Create(innerStream, bufferSize))
		{
		}

		#endregion
	}
}
