/*
 * Represents a user handle produced by the Nffv engine. Instances are created only through the
 * factory registered with NTypeMap in the static constructor. Each accessor calls a native getter
 * with this object's SafeHandle, checks the result, and wraps the returned handle, disposing the
 * handle if wrapping throws.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Ffv
{
	using Neurotec.Images;
	public sealed class NffvUser : NObject
	{
		#region Public static methods

		#region NativeTypeOf

		[DllImport("NBiometricClient")]
		private static extern int NffvUserTypeOf(out HNObject hValue);

		#endregion

		#endregion

		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NffvUserGetImageEx(HNObject hUser, out HNObject hImage);

		[DllImport("NBiometricClient")]
		private static extern int NffvUserGetId(HNObject hUser, out int value);

		[DllImport("NBiometricClient")]
		private static extern int NffvUserGetRecord(HNObject hUser, out HNObject hRecord);

		[DllImport("NBiometricClient")]
		private static extern int NffvUserGetOriginalImage(HNObject hUser, out HNObject hImage);

		#endregion

		static NffvUser()
		{
			// Supplies a factory so native handles of this type can be turned into NffvUser
			// through the private constructor.
			NTypeMap.Add(NffvUserTypeOf, typeof(NffvUser), h => new NffvUser(h));
		}

		#region Private constructors

		private NffvUser(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Public properties
		/// <summary>
		/// Gets the native type.
		/// </summary>
		/// <value>The native type.</value>
		public static NType NativeType { get { return GetObject<NType>(NffvUserTypeOf, true); } }

		#endregion

		#region Public methods
		/// <summary>
		/// Unlike the image getters, this calls FromHandle without the extra true argument.
		/// </summary>
		public NFRecord GetRecord()
		{
			HNObject result;
			NResult.Check(NffvUserGetRecord(SafeHandle, out result));
			try
			{
				return FromHandle<NFRecord>(result);
			}
			catch
			{
				result.Dispose();
				throw;
			}
		}

		public NImage GetImage()
		{
			HNObject result;
			NResult.Check(NffvUserGetImageEx(SafeHandle, out result));
			try
			{
				return FromHandle<NImage>(result, true);
			}
			catch
			{
				result.Dispose();
				throw;
			}
		}

		public NImage GetOriginalImage()
		{
			HNObject result;
			NResult.Check(NffvUserGetOriginalImage(SafeHandle, out result));
			try
			{
				return FromHandle<NImage>(result, true);
			}
			catch
			{
				result.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Read from native code on every access and never cached.
		/// </summary>
		public int Id
		{
			get
			{
				int result;
				NResult.Check(NffvUserGetId(SafeHandle, out result));
				return result;
			}
		}
		#endregion
	}
}
