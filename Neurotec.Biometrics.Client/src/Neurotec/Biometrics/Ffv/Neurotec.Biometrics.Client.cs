/*
 * Wraps a native engine from the NBiometricClient library for enrolling and verifying users stored
 * in a named database. The constructor initializes the engine and Dispose uninitializes it, while
 * the other members pass through to global native functions. Each native return code goes through
 * NResult.Check, which surfaces failures as exceptions. Returned native handles are wrapped as
 * NffvUser objects, and a handle is disposed if wrapping it fails. A nested collection exposes the
 * stored users by index or id, supporting reads, removal and clearing, and throws
 * NotSupportedException for every other list operation.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Ffv
{
	public class Nffv : NDisposable
	{
		public const int MaxUserCount = 2147483647;

		private readonly UserCollection _users;

		#region Public static methods

		#region NativeTypeOf

		[DllImport("NBiometricClient")]
		private static extern int NffvStatusTypeOf(out HNObject hValue);

		[DllImport("NBiometricClient")]
		private static extern int NffvTypeOf(out HNObject hValue);

		#endregion

		#endregion

		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NffvInitializeExN(HNString hDbName);

		[DllImport("NBiometricClient")]
		private static extern int NffvUninitialize();

		[DllImport("NBiometricClient")]
		private static extern int NffvGetUserByIdEx(int id, out HNObject value);

		[DllImport("NBiometricClient")]
		private static extern int NffvEnrollEx(int timeout, out NffvStatus status, out HNObject hUser);

		[DllImport("NBiometricClient")]
		private static extern int NffvVerify(HNObject hUser, int timeout, out NffvStatus status, out int score);

		[DllImport("NBiometricClient")]
		private static extern int NffvCancel();

		[DllImport("NBiometricClient")]
		private static extern int NffvGetQualityThreshold(out byte pValue);

		[DllImport("NBiometricClient")]
		private static extern int NffvSetQualityThreshold(byte value);

		[DllImport("NBiometricClient")]
		private static extern int NffvGetMatchingThreshold(out int pValue);

		[DllImport("NBiometricClient")]
		private static extern int NffvSetMatchingThreshold(int value);

		#endregion

		/// <summary>
		/// Registers the native type getters with NTypeMap so native Nffv, NffvUser and NffvStatus
		/// values can be matched to these managed types.
		/// </summary>
		static Nffv()
		{
			NTypeMap.Add(NffvTypeOf, typeof(Nffv), typeof(NffvUser));
			NTypeMap.Add(NffvStatusTypeOf, typeof(NffvStatus));
		}

		#region Public properties

		/// <summary>
		/// Gets the native type.
		/// </summary>
		/// <value>The native type.</value>
		public static NType NativeType { get { return NObject.GetObject<NType>(NffvTypeOf, true); } }
		/// <summary>
		/// Gets the NFFV status native type.
		/// </summary>
		/// <value>The NFFV status native type.</value>
		public static NType NffvStatusNativeType { get { return NObject.GetObject<NType>(NffvStatusTypeOf, true); } }

		#endregion

		/// <summary>
		/// The native string wrapper lives only for the initialize call. The user collection is
		/// created only after initialization succeeds, so a failing init throws before _users is
		/// assigned.
		/// </summary>
		public Nffv(string dbName)
		{
			using (NStringWrapper dbNameWrapper = new NStringWrapper(dbName))
			{
				NResult.Check(NffvInitializeExN(dbNameWrapper));
			}

			_users = new UserCollection(this);
		}

		/// <summary>
		/// The native call fills an out handle. GC.KeepAlive keeps this instance reachable until
		/// the native call has returned. If wrapping the handle as NffvUser throws, the handle is
		/// disposed before rethrowing so it is not leaked.
		/// </summary>
		public NffvUser GetUserById(int id)
		{
			HNObject result;
			NResult.Check(NffvGetUserByIdEx(id, out result));
			GC.KeepAlive(this);
			try
			{
				return NObject.FromHandle<NffvUser>(result, true);
			}
			catch
			{
				result.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Blocks in native code up to the given timeout. The capture outcome comes back through
		/// status and the new user through a handle. Handle wrapping and cleanup follow the same
		/// pattern as GetUserById.
		/// </summary>
		public NffvUser Enroll(int timeout, out NffvStatus status)
		{
			HNObject result;
			NResult.Check(NffvEnrollEx(timeout, out status, out result));
			GC.KeepAlive(this);
			try
			{
				return NObject.FromHandle<NffvUser>(result, true);
			}
			catch
			{
				result.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Passes the user's native handle, so a null user throws NullReferenceException before any
		/// native call. The native score is returned as is, and the outcome is reported through
		/// status.
		/// </summary>
		public int Verify(NffvUser user, int timeout, out NffvStatus status)
		{
			int result;
			NResult.Check(NffvVerify(user.SafeHandle, timeout, out status, out result));
			GC.KeepAlive(this);
			return result;
		}

		public void Cancel()
		{
			NResult.Check(NffvCancel());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both accessors read or write the engine-wide native setting directly, with no managed
		/// caching.
		/// </summary>
		public byte QualityThreshold
		{
			get
			{
				byte result;
				NResult.Check(NffvGetQualityThreshold(out result));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				NResult.Check(NffvSetQualityThreshold(value));
				GC.KeepAlive(this);
			}
		}

		public int MatchingThreshold
		{
			get
			{
				int result;
				NResult.Check(NffvGetMatchingThreshold(out result));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				NResult.Check(NffvSetMatchingThreshold(value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Runs the inherited Check before handing out the collection, which was created once in
		/// the constructor.
		/// </summary>
		public UserCollection Users
		{
			get
			{
				Check();
				return _users;
			}
		}

		protected override void Dispose(bool disposing)
		{
			NResult.Check(NffvUninitialize());
		}

		/// <summary>
		/// Passes a null native owner to the base class, so the handle arguments in the overrides
		/// are ignored and each supported operation calls a global native function instead.
		/// </summary>
		[Serializable]
		public sealed class UserCollection : Neurotec.Collections.ObjectModel.NObjectCollection<NffvUser>
		{
			/// <summary>
			/// Holds the Nffv that created this collection, exposed through PlainOwner and kept
			/// alive across IndexOf's native call.
			/// </summary>
			private readonly object plainOwner;
			[DllImport("NBiometricClient")]
			private static extern int NffvGetUserCount(out int value);

			[DllImport("NBiometricClient")]
			private static extern int NffvGetUserEx(int index, out HNObject hValue);

			[DllImport("NBiometricClient")]
			private static extern int NffvRemoveUser(int index);

			[DllImport("NBiometricClient")]
			private static extern int NffvClearUsers();

			[DllImport("NBiometricClient")]
			private static extern int NffvGetUserIndexById(int id, out int value);

			internal UserCollection(object owner) : base((NObject)null)
			{
				this.plainOwner = owner;
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Index lookups, the count, RemoveAt and Clear are the only base operations routed to
			/// native code.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NffvGetUserEx(index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NffvGetUserCount(out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NffvRemoveUser(index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NffvClearUsers();
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override object PlainOwner
			{
				get
				{
					return this.plainOwner;
				}
			}

			/// <summary>
			/// Returns the native index for the id. Contains treats -1 as not found, so an id whose
			/// lookup returns -1 gives false.
			/// </summary>
			public int IndexOf(int id)
			{
				int result;
				NResult.Check(NffvGetUserIndexById(id, out result));
				GC.KeepAlive(this.plainOwner);
				return result;
			}

			public bool Contains(int id)
			{
				return IndexOf(id) != -1;
			}

			/// <summary>
			/// Uses the outer class's native lookup by id and disposes the handle if wrapping
			/// fails.
			/// </summary>
			public NffvUser GetById(int id)
			{
				HNObject result;
				NResult.Check(Nffv.NffvGetUserByIdEx(id, out result));
				try
				{
					return NObject.FromHandle<NffvUser>(result, true);
				}
				catch
				{
					result.Dispose();
					throw;
				}
			}
		}
	}
}
