/*
 * Wraps a native NCore memory stream behind the NStream API, adding capacity control, access to
 * the backing buffer and bulk copying to another stream. Every public constructor reaches the
 * private handle constructor through one of the static Create overloads, which call a native
 * create function and hand back the new handle. Streams built over a byte array or NBuffer default
 * to read-only access, with read-write chosen by the canWrite flag, and pass false for buffer
 * exposure unless the three-argument NBuffer constructor is used. Capacity and position cross the
 * boundary as pointer-sized integers, with checked conversions guarding the int and long views.
 */
namespace Neurotec.IO
{
	public sealed class NMemoryStream : NStream
	{
		#region Imports

		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamTypeOf(out Neurotec.Interop.HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamCreate(out Neurotec.Interop.HNObject hStream);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamCreateWithCapacity(System.UIntPtr capacity, out Neurotec.Interop.HNObject hStream);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamCreateFromBufferN(Neurotec.Interop.HNObject hBuffer, System.IO.FileAccess access, bool bufferExposable, out Neurotec.Interop.HNObject hStream);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamGetBuffer(Neurotec.Interop.HNObject hStream, out Neurotec.Interop.HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamWriteTo(Neurotec.Interop.HNObject hStream, Neurotec.Interop.HNObject hDstStream);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamGetCapacity(Neurotec.Interop.HNObject hStream, out System.UIntPtr value);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamSetCapacity(Neurotec.Interop.HNObject hStream, System.UIntPtr value);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamGetPositionPtr(Neurotec.Interop.HNObject hStream, out System.IntPtr value);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NMemoryStreamSetPositionPtr(Neurotec.Interop.HNObject hStream, System.IntPtr value);

		#endregion

		private static Neurotec.Interop.HNObject Create()
		{
			Neurotec.Interop.HNObject h;
			Neurotec.NResult.Check(NMemoryStreamCreate(out h));
			return h;
		}

		private static Neurotec.Interop.HNObject Create(System.UIntPtr capacity)
		{
			Neurotec.Interop.HNObject h;
			Neurotec.NResult.Check(NMemoryStreamCreateWithCapacity(capacity, out h));
			return h;
		}

		/// <summary>
		/// The byte array is first wrapped in an NBuffer by NBuffer.FromArray, and that wrapper is
		/// disposed as soon as the native stream has been created from it.
		/// </summary>
		private static Neurotec.Interop.HNObject Create(byte[] buffer, System.IO.FileAccess access, bool bufferExposable)
		{
			using (var s = Neurotec.IO.NBuffer.FromArray(buffer))
			{
				return Create(s, access, bufferExposable);
			}
		}

		private static Neurotec.Interop.HNObject Create(NBuffer buffer, System.IO.FileAccess access, bool bufferExposable)
		{
			if (buffer == null)
				throw new System.ArgumentNullException("buffer");
			Neurotec.Interop.HNObject h;
			Neurotec.NResult.Check(NMemoryStreamCreateFromBufferN(buffer.SafeHandle, access, bufferExposable, out h));
			return h;
		}

		static NMemoryStream()
		{
			// The factory lambda lets the type map build an NMemoryStream around a native handle
			// of this type.
			NTypeMap.Add(new NObject.GetObjectPlain(NMemoryStreamTypeOf), typeof(NMemoryStream),
				h => new NMemoryStream(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NMemoryStreamTypeOf, true); }
		}

		private NMemoryStream(Neurotec.Interop.HNObject handle)
			: base(handle)
		{
		}

		public NMemoryStream()
			: this(Create())
		{
		}

		/// <summary>
		/// The checked conversion turns a negative capacity into an OverflowException before any
		/// native call; for example -1 never reaches NMemoryStreamCreateWithCapacity.
		/// </summary>
		public NMemoryStream(int capacity)
			: this((System.UIntPtr)(checked((ulong)capacity)))
		{
		}

		public NMemoryStream(long capacity)
			: this((System.UIntPtr)(checked((ulong)capacity)))
		{
		}

		public NMemoryStream(System.UIntPtr capacity)
			: this(Create(capacity))
		{
		}

		public NMemoryStream(byte[] buffer)
			: this(Create(buffer, System.IO.FileAccess.Read, false))
		{
		}

		public NMemoryStream(byte[] buffer, bool canWrite)
			: this(Create(buffer, canWrite ? System.IO.FileAccess.ReadWrite : System.IO.FileAccess.Read, false))
		{
		}

		public NMemoryStream(NBuffer buffer)
			: this(Create(buffer, System.IO.FileAccess.Read, false))
		{
		}

		public NMemoryStream(NBuffer buffer, bool canWrite)
			: this(Create(buffer, canWrite ? System.IO.FileAccess.ReadWrite : System.IO.FileAccess.Read, false))
		{
		}

		public NMemoryStream(NBuffer buffer, System.IO.FileAccess access, bool bufferExposable)
			: this(Create(buffer, access, bufferExposable))
		{
		}

		public NBuffer GetBuffer()
		{
			Neurotec.Interop.HNObject h;
			Neurotec.NResult.Check(NMemoryStreamGetBuffer(SafeHandle, out h));
			// If wrapping the handle throws, the handle is disposed before rethrowing so the
			// native reference obtained above is not left without an owner.
			try
			{
				return Neurotec.NObject.FromHandle<NBuffer>(h);
			}
			catch
			{
				h.Dispose();
				throw;
			}
		}

		public byte[] ToArray()
		{
			// Length, not Capacity, sets the copy size, so only bytes up to the stream length are
			// returned, and a length above int.MaxValue throws OverflowException in the checked
			// cast. For example, capacity 1024 with length 10 yields a 10-byte array copied from
			// offset 0 of the buffer.
			var count = checked((int)Length);
			var result = new byte[count];
			GetBuffer().CopyTo(0, result, 0, count);
			return result;
		}

		public void WriteTo(NStream stream)
		{
			if (stream == null)
				throw new System.ArgumentNullException("stream");
			Neurotec.NResult.Check(NMemoryStreamWriteTo(SafeHandle, stream.SafeHandle));
		}

		public int Capacity
		{
			get
			{
				// The int view fails with OverflowException for a capacity beyond int.MaxValue;
				// LongCapacity or NativeCapacity read larger values.
				return checked((int)(uint)NativeCapacity);
			}
			set
			{
				// Negative values are rejected by the checked conversion to ulong before the
				// native setter is called.
				NativeCapacity = (System.UIntPtr)checked((ulong)value);
			}
		}

		public long LongCapacity
		{
			get
			{
				return checked((long)(ulong)NativeCapacity);
			}
			set
			{
				NativeCapacity = (System.UIntPtr)checked((ulong)value);
			}
		}

		public System.UIntPtr NativeCapacity
		{
			get
			{
				System.UIntPtr value;
				Neurotec.NResult.Check(NMemoryStreamGetCapacity(SafeHandle, out value));
				return value;
			}
			set
			{
				Neurotec.NResult.Check(NMemoryStreamSetCapacity(SafeHandle, value));
			}
		}

		public System.IntPtr PositionPtr
		{
			get
			{
				System.IntPtr value;
				Neurotec.NResult.Check(NMemoryStreamGetPositionPtr(SafeHandle, out value));
				return value;
			}
			set
			{
				Neurotec.NResult.Check(NMemoryStreamSetPositionPtr(SafeHandle, value));
			}
		}
	}
}
