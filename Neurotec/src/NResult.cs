using System;

namespace Neurotec
{
	/// <summary>
	/// Result codes of the native calls. Zero or more is success (some calls return a count this
	/// way); every failure is negative and equals the Code of the exception that NError builds for it.
	/// </summary>
	public static class NResult
	{
		public const int OK = 0;
		public const int Error = -1;
		public const int SystemError = -2;
		public const int NullReference = -3;
		public const int OutOfMemory = -4;
		public const int NotImplemented = -5;
		public const int NotSupported = -6;
		public const int InvalidOperation = -7;
		public const int Overflow = -8;
		public const int IndexOutOfRange = -9;
		public const int ArgumentError = -10;
		public const int ArgumentNullError = -11;
		public const int ArgumentOutOfRange = -12;
		public const int Format = -13;
		public const int InputOutput = -14;
		public const int EndOfStream = -15;
		public const int InvalidEnumArgument = -16;
		public const int Arithmetic = -17;
		public const int InvalidCast = -18;
		public const int DirectoryNotFound = -19;
		public const int DriveNotFound = -20;
		public const int FileNotFound = -21;
		public const int FileLoad = -22;
		public const int PathTooLong = -23;
		public const int Security = -24;
		public const int Abandoned = -25;
		public const int BadImageFormat = -26;
		public const int DllNotFound = -27;
		public const int EntryPointNotFound = -28;
		public const int FileFormat = -29;
		public const int Timeout = -30;
		public const int Socket = -31;
		public const int KeyNotFound = -32;
		public const int AggregateError = -33;
		public const int OperationCanceled = -34;
		public const int ExternalError = -90;
		public const int Win32Error = -91;
		public const int ComError = -92;
		public const int ClrError = -93;
		public const int SysError = -94;
		public const int MacError = -95;
		public const int CppError = -96;
		/// <summary>
		/// A C++ standard library exception. NError maps it to CppException like CppError.
		/// </summary>
		public const int CppStdError = -98;
		public const int NotActivated = -200;

		/// <summary>
		/// Throws the exception of the native last error when result is a failure; otherwise
		/// returns result, which some calls use as a count.
		/// </summary>
		public static int Check(int result)
		{
			if (IsFailed(result))
			{
				throw NError.GetLast(result);
			}
			return result;
		}

		public static bool IsFailed(int result)
		{
			return result < 0;
		}

		public static bool IsSucceeded(int result)
		{
			return result >= 0;
		}

		/// <summary>
		/// Records the exception as the native last error and returns its code, so a callback can
		/// return the result of this call.
		/// </summary>
		public static int SetLastError(Exception error)
		{
			return NError.SetLast(error);
		}
	}
}
