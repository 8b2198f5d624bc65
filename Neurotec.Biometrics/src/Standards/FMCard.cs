/*
 * Converts an NFRecord's minutiae to and from normal-size and compact-size card encodings by
 * wrapping native NBiometrics functions. Each public overload either forwards its arguments with
 * flags set to 0, or checks its arguments, calls the native entry point, passes the returned code
 * to NResult.Check, and wraps any native handle it gets back as a managed NBuffer or NFRecord. The
 * static constructor registers three native type-of functions with NTypeMap. The language runs it
 * before any static member is used, so the NativeType properties and handle wrapping always see
 * those registrations.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics.Standards
{
	[Obsolete("Use FMCRecord instead.")]
	public static class FMCard
	{
		public const int DefaultMinEnrollMC = 16;
		public const int DefaultMinVerifyMC = 12;
		public const int DefaultMaxEnrollMC = 60;
		public const int DefaultMaxVerifyMC = 60;
		/// <summary>
		/// Every native import returns an int result code, and callers pass it to NResult.Check. An
		/// out HNObject is a new handle that the managed wrapper must take over or dispose.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int FmcMinutiaOrderTypeOf(out Neurotec.Interop.HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int FmcFeatureHandlingTypeOf(out Neurotec.Interop.HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int FMCardTypeOf(out Neurotec.Interop.HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int FMCardWriteNormalSizeMinutiaeN(Neurotec.Interop.HNObject hNFRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, Neurotec.Interop.HNObject hBuffer, uint flags, out nuint size);
		[DllImport("NBiometrics")]
		private static extern int FMCardWriteNormalSizeMinutiaeToMemoryN(Neurotec.Interop.HNObject hNFRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out Neurotec.Interop.HNObject hBuffer);
		[DllImport("NBiometrics")]
		private static extern int FMCardWriteCompactSizeMinutiaeN(Neurotec.Interop.HNObject hNFRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, Neurotec.Interop.HNObject hBuffer, uint flags, out nuint size);
		[DllImport("NBiometrics")]
		private static extern int FMCardWriteCompactSizeMinutiaeToMemoryN(Neurotec.Interop.HNObject hNFRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out Neurotec.Interop.HNObject hBuffer);
		[DllImport("NBiometrics")]
		private static extern int FMCardReadNormalSizeMinutiaeN(Neurotec.Interop.HNObject hBuffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out nuint pSize, out Neurotec.Interop.HNObject hNFRecord);
		/// <summary>
		/// The Ex readers take a raw byte array plus an explicit length rather than an NBuffer
		/// handle.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int FMCardReadNormalSizeMinutiaeEx(byte[] buffer, nuint bufferSize, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out nuint pSize, out Neurotec.Interop.HNObject hNFRecord);
		[DllImport("NBiometrics")]
		private static extern int FMCardReadCompactSizeMinutiaeN(Neurotec.Interop.HNObject hBuffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out nuint pSize, out Neurotec.Interop.HNObject hNFRecord);
		[DllImport("NBiometrics")]
		private static extern int FMCardReadCompactSizeMinutiaeEx(byte[] buffer, nuint bufferSize, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out nuint pSize, out Neurotec.Interop.HNObject hNFRecord);
		static FMCard()
		{
			NTypeMap.Add(FmcMinutiaOrderTypeOf, typeof(Neurotec.Biometrics.Standards.FmcMinutiaOrder));
			NTypeMap.Add(FmcFeatureHandlingTypeOf, typeof(Neurotec.Biometrics.Standards.FmcFeatureHandling));
			// FMCard is registered together with BdifTypes as a second type argument, unlike the
			// two enum registrations above it.
			NTypeMap.Add(FMCardTypeOf, typeof(Neurotec.Biometrics.Standards.FMCard), typeof(Neurotec.Biometrics.Standards.BdifTypes));
		}
		public static NType FmcMinutiaOrderNativeType
		{
			// Each get asks native code for the type object through the registered type-of
			// function; nothing is cached here.
			get { return NObject.GetObject<NType>(FmcMinutiaOrderTypeOf, true); }
		}
		public static NType FmcFeatureHandlingNativeType
		{
			get { return NObject.GetObject<NType>(FmcFeatureHandlingTypeOf, true); }
		}
		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(FMCardTypeOf, true); }
		}
		public static int WriteNormalSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, Neurotec.IO.NBuffer buffer)
		{
			// Overloads without flags always pass 0.
			return WriteNormalSizeMinutiae(nfRecord, order, buffer, 0);
		}
		public static int WriteNormalSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, Neurotec.IO.NBuffer buffer, uint flags)
		{
			if (nfRecord == null) throw new ArgumentNullException("nfRecord");
			nuint size;
			// Writes into the caller's buffer and receives the size the native call reports. The
			// buffer is passed through NObject.ToHandle without a null check here.
			NResult.Check(FMCardWriteNormalSizeMinutiaeN(nfRecord.SafeHandle, order, NObject.ToHandle(buffer), flags, out size));
			// The nuint passes through UIntPtr and uint to int inside a checked context. A size
			// above int.MaxValue, such as 3,000,000,000, throws OverflowException instead of
			// becoming a negative int.
			return checked((int)(uint)(UIntPtr)size);
		}
		public static Neurotec.IO.NBuffer WriteNormalSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order)
		{
			return WriteNormalSizeMinutiae(nfRecord, order, 0);
		}
		public static Neurotec.IO.NBuffer WriteNormalSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags)
		{
			if (nfRecord == null) throw new ArgumentNullException("nfRecord");
			Neurotec.Interop.HNObject hBuffer;
			// Here native code allocates the output buffer itself, so no buffer argument is taken.
			NResult.Check(FMCardWriteNormalSizeMinutiaeToMemoryN(nfRecord.SafeHandle, order, flags, out hBuffer));
			try
			{
				return NObject.FromHandle<Neurotec.IO.NBuffer>(hBuffer);
			}
			catch
			{
				// If wrapping the new handle fails, it is disposed so the native buffer does not
				// leak, and the original exception is rethrown unchanged.
				hBuffer.Dispose();
				throw;
			}
		}
		public static int WriteCompactSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, Neurotec.IO.NBuffer buffer)
		{
			return WriteCompactSizeMinutiae(nfRecord, order, buffer, 0);
		}
		public static int WriteCompactSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, Neurotec.IO.NBuffer buffer, uint flags)
		{
			if (nfRecord == null) throw new ArgumentNullException("nfRecord");
			nuint size;
			// Same flow as the normal-size writer, but calls the compact-size native encoder.
			NResult.Check(FMCardWriteCompactSizeMinutiaeN(nfRecord.SafeHandle, order, NObject.ToHandle(buffer), flags, out size));
			return checked((int)(uint)(UIntPtr)size);
		}
		public static Neurotec.IO.NBuffer WriteCompactSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order)
		{
			return WriteCompactSizeMinutiae(nfRecord, order, 0);
		}
		public static Neurotec.IO.NBuffer WriteCompactSizeMinutiae(Neurotec.Biometrics.NFRecord nfRecord, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags)
		{
			if (nfRecord == null) throw new ArgumentNullException("nfRecord");
			Neurotec.Interop.HNObject hBuffer;
			// The native code allocates the compact-size buffer, and the catch below disposes it
			// if wrapping fails.
			NResult.Check(FMCardWriteCompactSizeMinutiaeToMemoryN(nfRecord.SafeHandle, order, flags, out hBuffer));
			try
			{
				return NObject.FromHandle<Neurotec.IO.NBuffer>(hBuffer);
			}
			catch
			{
				hBuffer.Dispose();
				throw;
			}
		}
		public static Neurotec.Biometrics.NFRecord ReadNormalSizeMinutiae(Neurotec.IO.NBuffer buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order)
		{
			return ReadNormalSizeMinutiae(buffer, order, 0);
		}
		public static Neurotec.Biometrics.NFRecord ReadNormalSizeMinutiae(Neurotec.IO.NBuffer buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags)
		{
			int size;
			// The reported size is read and then discarded.
			return ReadNormalSizeMinutiae(buffer, order, flags, out size);
		}
		public static Neurotec.Biometrics.NFRecord ReadNormalSizeMinutiae(Neurotec.IO.NBuffer buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out int size)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			Neurotec.Interop.HNObject hRecord;
			nuint size_;
			// size_ receives the size the native reader reports, and hRecord receives a newly
			// created record handle.
			NResult.Check(FMCardReadNormalSizeMinutiaeN(buffer.SafeHandle, order, flags, out size_, out hRecord));
			try
			{
				// The size conversion sits inside the try, so an OverflowException here also
				// disposes hRecord before it propagates.
				size = checked((int)(uint)(UIntPtr)size_);
				return NObject.FromHandle<Neurotec.Biometrics.NFRecord>(hRecord);
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}
		/// <summary>
		/// There is no null check here. A null array is passed to native code with length 0, and
		/// the native call decides the outcome. Flags are fixed at 0 and the reported size is
		/// dropped.
		/// </summary>
		public static Neurotec.Biometrics.NFRecord ReadNormalSizeMinutiae(byte[] buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order)
		{
			Neurotec.Interop.HNObject hRecord;
			nuint size;
			// The length comes from the array itself, so a 300-byte array is passed as UIntPtr
			// 300.
			NResult.Check(FMCardReadNormalSizeMinutiaeEx(buffer, new UIntPtr((buffer == null) ? 0 : (uint)buffer.Length), order, 0, out size, out hRecord));
			try
			{
				return NObject.FromHandle<Neurotec.Biometrics.NFRecord>(hRecord);
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}
		public static Neurotec.Biometrics.NFRecord ReadCompactSizeMinutiae(Neurotec.IO.NBuffer buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order)
		{
			return ReadCompactSizeMinutiae(buffer, order, 0);
		}
		public static Neurotec.Biometrics.NFRecord ReadCompactSizeMinutiae(Neurotec.IO.NBuffer buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags)
		{
			int size;
			return ReadCompactSizeMinutiae(buffer, order, flags, out size);
		}
		public static Neurotec.Biometrics.NFRecord ReadCompactSizeMinutiae(Neurotec.IO.NBuffer buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order, uint flags, out int size)
		{
			// Unlike the byte-array overload, a null NBuffer is rejected before the native call.
			if (buffer == null) throw new ArgumentNullException("buffer");
			Neurotec.Interop.HNObject hRecord;
			nuint size_;
			NResult.Check(FMCardReadCompactSizeMinutiaeN(buffer.SafeHandle, order, flags, out size_, out hRecord));
			try
			{
				// As in the normal-size reader, an overflowing size disposes the record handle
				// before rethrowing.
				size = checked((int)(uint)(UIntPtr)size_);
				return NObject.FromHandle<Neurotec.Biometrics.NFRecord>(hRecord);
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}
		public static Neurotec.Biometrics.NFRecord ReadCompactSizeMinutiae(byte[] buffer, Neurotec.Biometrics.Standards.FmcMinutiaOrder order)
		{
			Neurotec.Interop.HNObject hRecord;
			nuint size;
			// A null array gives length 0 and flags are fixed at 0, the same as the normal-size
			// byte-array reader.
			NResult.Check(FMCardReadCompactSizeMinutiaeEx(buffer, new UIntPtr((buffer == null) ? 0 : (uint)buffer.Length), order, 0, out size, out hRecord));
			try
			{
				return NObject.FromHandle<Neurotec.Biometrics.NFRecord>(hRecord);
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}
	}
}
