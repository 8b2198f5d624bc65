/*
 * Wraps a native NCore type handle in a value type and forwards type queries to NCore through
 * P/Invoke. Each query passes the handle and an out parameter to a native function, hands the
 * returned status code to NResult.Check, and then returns the out value. Equality, hashing and the
 * == and != operators look only at the handle, so any two wrappers around the same handle are
 * equal. Parameter reads and writes are passed to NParameters together with this type.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public struct NNativeType
	{
		/// <summary>
		/// default(NNativeType) also holds IntPtr.Zero, so it compares equal to Empty.
		/// </summary>
		public static readonly NNativeType Empty = new NNativeType(IntPtr.Zero);

		[DllImport("NCore")]
		private static extern int NTypeIsSubclassOf(IntPtr hType, IntPtr hOtherType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsAssignableFrom(IntPtr hType, IntPtr hOtherType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsInstanceOfType(IntPtr hType, IntPtr hObject, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeReset(IntPtr hType, IntPtr hObject);

		[DllImport("NCore", CharSet = CharSet.Unicode)]
		private static extern int NTypeGetName(IntPtr hType, [Out] byte[] value);

		[DllImport("NCore")]
		private static extern int NTypeGetBaseType(IntPtr hType, out IntPtr value);

		[DllImport("NCore")]
		private static extern int NTypeIsAbstract(IntPtr hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeSupportsParameters(IntPtr hType, out bool value);

		public NNativeType(IntPtr handle)
		{
			this.handle = handle;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			// The type test guards the unboxing cast below, so any other boxed type gives false
			// instead of an exception.
			if (!(obj is NNativeType))
			{
				return false;
			}
			return handle == ((NNativeType)obj).handle;
		}

		public override int GetHashCode()
		{
			return handle.GetHashCode();
		}

		public bool IsSubclassOf(NNativeType type)
		{
			bool value;
			NResult.Check(NTypeIsSubclassOf(handle, type.handle, out value));
			return value;
		}

		public bool IsAssignableFrom(NNativeType type)
		{
			bool value;
			NResult.Check(NTypeIsAssignableFrom(handle, type.handle, out value));
			return value;
		}

		public bool IsInstanceOfType(IntPtr hObject)
		{
			// A zero handle is rejected here, before the native call is made.
			if (hObject == IntPtr.Zero)
			{
				throw new ArgumentException("hObject is IntPtr.Zero", "hObject");
			}
			bool value;
			NResult.Check(NTypeIsInstanceOfType(handle, hObject, out value));
			return value;
		}

		public bool IsInstanceOfType(NObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			// The NObject overload rejects null and then reuses the handle overload, which also
			// rejects a zero handle.
			return IsInstanceOfType(obj.Handle);
		}

		public object GetParameter(NObject obj, ushort partId, ushort parameterId)
		{
			return NParameters.GetValue(this, obj, partId, parameterId);
		}

		public void SetParameter(NObject obj, ushort partId, ushort parameterId, object value)
		{
			NParameters.SetValue(this, obj, partId, parameterId, value);
		}

		public IntPtr Handle
		{
			get
			{
				return handle;
			}
		}

		public string Name
		{
			get
			{
				// The first call passes a null buffer, and its result goes to
				// NCore.GetNativeStringBytesWithCheck to get a buffer. The second call fills that
				// buffer, which is then turned into the string.
				byte[] data = NCore.GetNativeStringBytesWithCheck(NTypeGetName(handle, null));
				return NCore.GetStringFromNativeWithCheck(NTypeGetName(handle, data), data);
			}
		}

		public NNativeType BaseType
		{
			get
			{
				IntPtr hType;
				NResult.Check(NTypeGetBaseType(handle, out hType));
				// The returned handle is wrapped as it is, with no check for zero.
				return new NNativeType(hType);
			}
		}

		public bool IsAbstract
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsAbstract(handle, out value));
				return value;
			}
		}

		public bool SupportsParameters
		{
			get
			{
				bool value;
				NResult.Check(NTypeSupportsParameters(handle, out value));
				return value;
			}
		}

		public static bool operator ==(NNativeType value1, NNativeType value2)
		{
			return value1.handle == value2.handle;
		}

		public static bool operator !=(NNativeType value1, NNativeType value2)
		{
			return value1.handle != value2.handle;
		}

		/// <summary>
		/// Only the constructor assigns this field.
		/// </summary>
		private IntPtr handle;
	}
}
