/*
 * Wraps a native licensing object that describes a dongle update ticket: its number, status, issue
 * date, dongle distributor and hardware IDs, and the product licenses it carries. Each getter
 * passes the object's SafeHandle to an exported NLicensing function and hands the returned result
 * code to NResult.Check before using the output. The static constructor registers the native
 * type-of functions with NTypeMap, so native handles of this type are wrapped through the private
 * constructor, and the status enum is linked to its native type. Callers never construct instances
 * directly.
 */
using System;
using System.Runtime.InteropServices;

using Neurotec.Interop;

using N_RESULT = System.Int32;

namespace Neurotec.Licensing
{
	public class NLicManDongleUpdateTicketInfo : NObject
	{
		#region Static internal

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketInfoTypeOf(out HNObject hValue);

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketInfoGetNumber(HNObject hUpdateTicket, out HNString hValue);

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketInfoGetStatus(HNObject hUpdateTicket, out NLicManDongleUpdateTicketStatus value);

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketInfoGetIssueDate(HNObject hUpdateTicket, out long value);

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketInfoGetDongleDistributorId(HNObject hUpdateTicket, out int distributorId);

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketInfoGetDongleHardwareId(HNObject hUpdateTicket, out uint distributorId);

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketInfoGetLicenses(HNObject hUpdateTicket, out IntPtr arhProductInfo, out int productInfoCount);

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicManDongleUpdateTicketStatusTypeOf(out HNObject hValue);

		static NLicManDongleUpdateTicketInfo()
		{
			// The factory lambda is how wrappers get created, because the constructor is private.
			NTypeMap.Add(NLicManDongleUpdateTicketInfoTypeOf, typeof(NLicManDongleUpdateTicketInfo), h => new NLicManDongleUpdateTicketInfo(h));
			// The enum is registered without a factory, since it is a value type rather than a
			// handle wrapper.
			NTypeMap.Add(NLicManDongleUpdateTicketStatusTypeOf, typeof(NLicManDongleUpdateTicketStatus));
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of NLicManDongleUpdateTicketInfo class.
		/// </summary>
		/// <param name="handle">Handle to native nlic dongle update ticket info object.</param>
		private NLicManDongleUpdateTicketInfo(HNObject handle)
			:base(handle)
		{

		}

		/// <summary>
		/// Gets native type.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NLicManDongleUpdateTicketInfoTypeOf, true);
			}
		}

		/// <summary>
		/// Gets update ticket number.
		/// </summary>
		public string Number
		{
			get
			{
				return GetString(NLicManDongleUpdateTicketInfoGetNumber);
			}
		}

		/// <summary>
		/// Gets update ticket status.
		/// </summary>
		public NLicManDongleUpdateTicketStatus Status
		{
			get
			{
				NLicManDongleUpdateTicketStatus value;
				NResult.Check(NLicManDongleUpdateTicketInfoGetStatus(SafeHandle, out value));

				return value;
			}
		}

		/// <summary>
		/// Gets update ticket issue date.
		/// </summary>
		public DateTime IssueDate
		{
			get
			{
				long value;
				NResult.Check(NLicManDongleUpdateTicketInfoGetIssueDate(SafeHandle, out value));

				// The native value is read as DateTime ticks, in 100-nanosecond units from
				// 0001-01-01, and marked as UTC; for example, 0 gives 0001-01-01 00:00 UTC. A
				// value outside the DateTime range makes the constructor throw
				// ArgumentOutOfRangeException.
				return new DateTime(value, DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// Gets dongle distributor ID.
		/// </summary>
		public int DongleDistributorId
		{
			get
			{
				int distributorId;
				NResult.Check(NLicManDongleUpdateTicketInfoGetDongleDistributorId(SafeHandle, out distributorId));

				return distributorId;
			}
		}

		/// <summary>
		/// Gets dongle hardware ID.
		/// </summary>
		public uint DongleHardwareId
		{
			get
			{
				// The local receives the unsigned hardware ID, not a distributor ID.
				uint distributorId;
				NResult.Check(NLicManDongleUpdateTicketInfoGetDongleHardwareId(SafeHandle, out distributorId));

				return distributorId;
			}
		 }

		/// <summary>
		/// Gets updated licenses.
		/// </summary>
		public NLicenseProductInfo[] GetLicenses()
		{
			IntPtr arhProductInfo;
			int productInfoCount;
			// The native call returns a pointer to an array of product info handles together with
			// their count.
			NResult.Check(NLicManDongleUpdateTicketInfoGetLicenses(SafeHandle, out arhProductInfo, out productInfoCount));

			try
			{
				// The NObjectArray wrapper takes over the handles and releases them when disposed.
				using (var objs = new NObjectArray<NLicenseProductInfo>(arhProductInfo, productInfoCount))
				{
					// Clearing the locals stops the catch block from releasing handles the wrapper
					// now owns, so they are not released twice.
					arhProductInfo = IntPtr.Zero;
					productInfoCount = 0;
					// The managed array is built before the using block disposes the wrapper.
					return objs.ToArray();
				}
			}
			catch
			{
				// This runs only if the native call succeeded but wrapping failed, so the handles
				// still belong to this method and must be released here.
				NObject.UnrefArray(arhProductInfo, productInfoCount);
				throw;
			}
		}
	}
}
