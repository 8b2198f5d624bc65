/*
 * Translates errors both ways between native NCore error objects and .NET exceptions. Get reads a
 * native error handle: it converts the inner errors first, by recursion. It then reads the code,
 * message, parameter, external error and call stack through the private getters, and GetException
 * picks the exception type that matches the code. SetLast runs the other way. GetError sorts an
 * exception by its runtime type into a result code and extracted fields, builds native inner
 * errors by recursion, and creates a native error, which SetLast hands to NErrorSetLastEx. The
 * private getters swallow native failures and return 0, an empty string or an empty handle, so
 * conversion keeps going when a field cannot be read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Neurotec.Collections.Generic;
using Neurotec.ComponentModel;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Net.Sockets;
using Neurotec.Runtime.InteropServices;
using Neurotec.Security;
using Neurotec.Threading;

namespace Neurotec
{
	public static class NError
	{
		/// <summary>
		/// Flag bits for the native set and get calls.
		/// </summary>
		private const uint FlagPreserveInnerError = 1;
		private const uint FlagNoCallStack = 2;
		private const uint FlagMergeCallStack = 4;

		private const uint FlagIsDirectoryAccess = 0x0100;
		/// <summary>
		/// The private SetLast adds this value to the flags with plain addition, not a bitwise OR.
		/// The public SetLast already passes it in, so the flags that reach NErrorSetLastEx on that
		/// path are 0x02000000.
		/// </summary>
		private const uint FlagSkipOneFrame = 0x01000000;

		// Get error information
		[DllImport("NCore")]
		private static extern int NErrorGetDefaultMessageN(int code, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NErrorGetSysErrorMessageN(int errnum, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NErrorGetMacErrorMessageN(int err, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NErrorCreateN(int code, HNString hMessage, HNString hParam, int externalError,
			HNString hExternalCallStack, IntPtr arhInnerErrors, int innerErrorCount, out HNObject hError);

		[DllImport("NCore")]
		private static extern int NErrorCreateN(int code, HNString hMessage, HNString hParam, int externalError,
			HNString hExternalCallStack, ref HNObject hInnerError, int innerErrorCount, out HNObject hError);

		[DllImport("NCore")]
		private static extern int NErrorSetLastEx(HNObject hError, uint flags);

		[DllImport("NCore")]
		private static extern int NErrorSetLastN(int code, HNString hMessage, HNString hParam, int externalError,
			HNString hExternalCallStack, uint flags);

		[DllImport("NCore")]
		private static extern void NErrorSuppress(int result);

		[DllImport("NCore")]
		private static extern int NErrorGetLastEx(uint flags, out HNObject hError);

		[DllImport("NCore")]
		private static extern int NErrorGetCodeEx(HNObject hError, out int value);

		[DllImport("NCore")]
		private static extern int NErrorGetMessageN(HNObject hError, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NErrorGetParamN(HNObject hError, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NErrorGetExternalErrorEx(HNObject hError, out int value);

		[DllImport("NCore")]
		private static extern int NErrorGetCallStackN(HNObject hError, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NErrorGetInnerErrorEx(HNObject hError, out HNObject value);

		[DllImport("NCore")]
		private static extern int NErrorGetInnerErrorCount(HNObject hError, out int value);

		[DllImport("NCore")]
		private static extern int NErrorGetInnerErrorAt(HNObject hError, int index, out HNObject value);

		/// <summary>
		/// Returns 0 when the native read fails. Get(int, HNObject) compares this against the
		/// expected code, so a failed read sends any nonzero expected code down the default-message
		/// path.
		/// </summary>
		private static int GetCode(HNObject hError)
		{
			int code;
			if (NResult.IsFailed(NErrorGetCodeEx(hError, out code)))
				return 0;

			return code;
		}

		/// <summary>
		/// Each string getter returns an empty string on native failure; otherwise it copies the
		/// native string to a managed string and disposes the native one.
		/// </summary>
		private static string GetMessage(HNObject hError)
		{
			HNString hValue;
			if (NResult.IsFailed(NErrorGetMessageN(hError, out hValue)))
				return string.Empty;

			using (hValue)
			{
				return hValue.ToString();
			}
		}

		private static string GetParam(HNObject hError)
		{
			HNString hValue;
			if (NResult.IsFailed(NErrorGetParamN(hError, out hValue)))
				return string.Empty;

			using (hValue)
			{
				return hValue.ToString();
			}
		}

		private static int GetExternalError(HNObject hError)
		{
			int code;
			if (NResult.IsFailed(NErrorGetExternalErrorEx(hError, out code)))
				return 0;

			return code;
		}

		/// <summary>
		/// Unlike the other getters, this one appends a separator after a non-empty native stack.
		/// The exception types prefix this text to their managed StackTrace, so the two traces stay
		/// visibly apart.
		/// </summary>
		private static string GetCallStack(HNObject hError)
		{
			HNString hValue;
			if (NResult.IsFailed(NErrorGetCallStackN(hError, out hValue)))
				return string.Empty;

			using (hValue)
			{
				string callStack = hValue.ToString();

				// An empty native stack gets no marker, so an exception without native frames
				// shows only its managed trace.
				if (callStack != string.Empty)
					callStack += "   --- End of unmanaged stack trace ---" + Environment.NewLine;

				return callStack;
			}
		}

		/// <summary>
		/// Gives HNObject.Empty rather than null on failure, so callers can test IsInvalid without
		/// a null check.
		/// </summary>
		private static HNObject GetInnerError(HNObject hError)
		{
			HNObject value;
			if (NResult.IsFailed(NErrorGetInnerErrorEx(hError, out value)))
				return HNObject.Empty;

			return value;
		}

		/// <summary>
		/// A failed read gives 0, and Get then treats the error as having no inner errors.
		/// </summary>
		private static int GetInnerErrorCount(HNObject hError)
		{
			int code;
			if (NResult.IsFailed(NErrorGetInnerErrorCount(hError, out code)))
				return 0;

			return code;
		}

		private static HNObject GetInnerErrorAt(HNObject hError, int index)
		{
			HNObject value;
			if (NResult.IsFailed(NErrorGetInnerErrorAt(hError, index, out value)))
				return HNObject.Empty;

			return value;
		}

		/// <summary>
		/// Maps a native result code to a concrete exception type.
		/// </summary>
		private static Exception GetException(int code, string message, string param, int externalError,
			string callStack, IList<Exception> innerExceptions)
		{
			// Most exception types take a single inner exception, so only the first converted
			// inner error is kept. AggregateError is the exception: it keeps the whole list.
			Exception innerException = innerExceptions == null || innerExceptions.Count == 0 ? null : innerExceptions[0];

			switch (code)
			{
				case NResult.Error:
					return new NException(message, callStack, innerException);
				case NResult.SystemError:
					return new NSystemException(message, callStack, innerException);
				case NResult.Abandoned:
					return new NAbandonedMutexException(message, callStack, innerException);
				case NResult.AggregateError:
					// Gets an empty array when there are no inner errors, so the aggregate never
					// receives null.
					return new NAggregateException(message, callStack, innerExceptions ?? new Exception[0]);
				case NResult.ArgumentError:
					return new NArgumentException(message, param, callStack, innerException);
				case NResult.ArgumentNullError:
					// These types use a separate constructor when there is no inner exception,
					// instead of passing null.
					return innerException != null ? new NArgumentNullException(message, param, callStack, innerException)
						: new NArgumentNullException(message, param, callStack);
				case NResult.ArgumentOutOfRange:
					return innerException != null ? new NArgumentOutOfRangeException(message, param, callStack, innerException)
						: new NArgumentOutOfRangeException(message, param, callStack);
				case NResult.InvalidEnumArgument:
					return new NInvalidEnumArgumentException(message, param, callStack, innerException);
				case NResult.Arithmetic:
					return new NArithmeticException(message, callStack, innerException);
				case NResult.Overflow:
					return new NOverflowException(message, callStack, innerException);
				case NResult.BadImageFormat:
					return new NBadImageFormatException(message, param, callStack, innerException);
				case NResult.DllNotFound:
					return new NDllNotFoundException(message, param, callStack, innerException);
				case NResult.EntryPointNotFound:
					return new NEntryPointNotFoundException(message, param, callStack, innerException);
				case NResult.Format:
					return new NFormatException(message, param, callStack, innerException);
				case NResult.FileFormat:
					return new NFileFormatException(message, param, callStack, innerException);
				case NResult.IndexOutOfRange:
					return new NIndexOutOfRangeException(message, callStack, innerException);
				case NResult.InvalidCast:
					return new NInvalidCastException(message, callStack, innerException);
				case NResult.InvalidOperation:
					return new NInvalidOperationException(message, callStack, innerException);
				case NResult.InputOutput:
					return new NIOException(message, callStack, innerException);
				case NResult.DirectoryNotFound:
					return new NDirectoryNotFoundException(message, param, callStack, innerException);
				case NResult.DriveNotFound:
					return new NDriveNotFoundException(message, param, callStack, innerException);
				case NResult.EndOfStream:
					return new NEndOfStreamException(message, callStack, innerException);
				case NResult.FileNotFound:
					return new NFileNotFoundException(message, param, callStack, innerException);
				case NResult.FileLoad:
					return new NFileLoadException(message, param, callStack, innerException);
				case NResult.PathTooLong:
					return new NPathTooLongException(message, param, callStack, innerException);
				case NResult.Socket:
					return new NSocketException(message, callStack, innerException);
				case NResult.KeyNotFound:
					return new NKeyNotFoundException(message, callStack, innerException);
				case NResult.NotImplemented:
					return new NNotImplementedException(message, callStack, innerException);
				case NResult.NotSupported:
					return new NNotSupportedException(message, callStack, innerException);
				case NResult.NullReference:
					return new NNullReferenceException(message, callStack, innerException);
				case NResult.OperationCanceled:
					return new NOperationCanceledException(message, callStack, innerException);
				case NResult.OutOfMemory:
					return new NOutOfMemoryException(message, callStack, innerException);
				case NResult.Security:
					return new NSecurityException(message, callStack, innerException);
				case NResult.Timeout:
					return new NTimeoutException(message, callStack, innerException);
				case NResult.NotActivated:
					return new NotActivatedException(message, callStack, innerException);
				case NResult.ExternalError:
					return new NExternalException(message, externalError, callStack, innerException);
				case NResult.Win32Error:
					return innerException != null ? new NWin32Exception(message, externalError, callStack, innerException)
						: new NWin32Exception(message, externalError, callStack);
				case NResult.ComError:
					return new NComException(message, externalError, callStack, innerException);
				case NResult.ClrError:
					return new ClrException(message, externalError, callStack, innerException);
				case NResult.CppError:
					// CppError and CppStdError both produce CppException; the code alone does not
					// tell them apart afterwards.
					return new CppException(message, callStack, innerException);
				case NResult.CppStdError:
					return new CppException(message, callStack, innerException);
				case NResult.MacError:
					return new MacException(message, externalError, callStack, innerException);
				case NResult.SysError:
					return new SysException(message, externalError, callStack, innerException);
			}
			// Any code with no case here becomes a NeurotecException that carries the raw code.
			return new NeurotecException(code, message, callStack, innerException);
		}

		/// <summary>
		/// Converts a managed exception into a new native error handle and reports the chosen
		/// result code through code. The first matching branch wins, and the nested checks test
		/// derived types before their base type, so an ArgumentNullException gets ArgumentNullError
		/// and not ArgumentError. The caller owns the returned handle and must dispose it.
		/// </summary>
		private static HNObject GetError(Exception error, out int code)
		{
			if (error == null)
				throw new ArgumentNullException("error");

			Type errorType = error.GetType();

			code = 0;
			string message = error.Message, param = null;
			int externalError = 0;
			bool isSocketException = false;
			// By default only the direct InnerException is carried over; the AggregateException
			// branch replaces this with its full list.
			IList<Exception> innerExceptions = error.InnerException != null ? new Exception[] { error.InnerException } : null;

			// These two are exact type comparisons, so only a plain Exception or a plain
			// SystemException matches; subclasses go on to the specific checks below.
			if (typeof(Exception) == errorType)
			{
				code = NResult.Error;
			}
			else if (typeof(SystemException) == errorType)
			{
				code = NResult.SystemError;
			}
			else if (NTypeMap.Is<AbandonedMutexException>(errorType))
			{
				code = NResult.Abandoned;
			}
			else if (NTypeMap.Is<AggregateException>(errorType))
			{
				code = NResult.AggregateError;
				innerExceptions = ((AggregateException)(object)error).InnerExceptions;
			}
			else if (NTypeMap.Is<ArgumentException>(errorType))
			{
				// Every argument exception carries its ParamName as the native parameter,
				// whichever sub-code is chosen.
				param = ((ArgumentException)(object)error).ParamName;

				if (NTypeMap.Is<ArgumentNullException>(errorType))
				{
					code = NResult.ArgumentNullError;
				}
				else if (NTypeMap.Is<ArgumentOutOfRangeException>(errorType))
				{
					code = NResult.ArgumentOutOfRange;
				}
				else if (NTypeMap.Is<InvalidEnumArgumentException>(errorType))
				{
					code = NResult.InvalidEnumArgument;
				}
				else
				{
					code = NResult.ArgumentError;
				}
			}
			else if (NTypeMap.Is<ArithmeticException>(errorType))
			{
				code = NTypeMap.Is<OverflowException>(errorType) ? NResult.Overflow : NResult.Arithmetic;
			}
			else if (NTypeMap.Is<BadImageFormatException>(errorType))
			{
				code = NResult.BadImageFormat;

				// For these file-related types the FileName becomes the native parameter.
				param = ((BadImageFormatException)(object)error).FileName;
			}
			else if (NTypeMap.Is<DllNotFoundException>(errorType))
			{
				code = NResult.DllNotFound;
			}
			else if (typeof(EntryPointNotFoundException).IsAssignableFrom(errorType))
			{
				code = NResult.EntryPointNotFound;
			}
			else if (NTypeMap.Is<FormatException>(errorType))
			{
				code = NResult.Format;
			}
			else if (NTypeMap.Is<IndexOutOfRangeException>(errorType))
			{
				code = NResult.IndexOutOfRange;
			}
			else if (NTypeMap.Is<InvalidCastException>(errorType))
			{
				code = NResult.InvalidCast;
			}
			else if (NTypeMap.Is<InvalidOperationException>(errorType))
			{
				code = NResult.InvalidOperation;
			}
			else if (NTypeMap.Is<System.IO.IOException>(errorType))
			{
				if (NTypeMap.Is<System.IO.DirectoryNotFoundException>(errorType))
				{
					code = NResult.DirectoryNotFound;
				}
				else if (NTypeMap.Is<System.IO.DriveNotFoundException>(errorType))
				{
					code = NResult.DriveNotFound;
				}
				else if (NTypeMap.Is<System.IO.EndOfStreamException>(errorType))
				{
					code = NResult.EndOfStream;
				}
				else if (NTypeMap.Is<System.IO.FileNotFoundException>(errorType))
				{
					code = NResult.FileNotFound;

					param = ((System.IO.FileNotFoundException)(object)error).FileName;
				}
				else if (NTypeMap.Is<System.IO.FileLoadException>(errorType))
				{
					code = NResult.FileLoad;

					param = ((System.IO.FileLoadException)(object)error).FileName;
				}
				else if (NTypeMap.Is<System.IO.PathTooLongException>(errorType))
				{
					code = NResult.PathTooLong;
				}
				else
				{
					code = NResult.InputOutput;
				}
			}
			else if (NTypeMap.Is<KeyNotFoundException>(errorType))
			{
				code = NResult.KeyNotFound;
			}
			else if (NTypeMap.Is<NotImplementedException>(errorType))
			{
				code = NResult.NotImplemented;
			}
			else if (NTypeMap.Is<NotSupportedException>(errorType))
			{
				code = NResult.NotSupported;
			}
			else if (NTypeMap.Is<NullReferenceException>(errorType))
			{
				code = NResult.NullReference;
			}
			else if (NTypeMap.Is<OperationCanceledException>(errorType))
			{
				code = NResult.OperationCanceled;
			}
			else if (NTypeMap.Is<OutOfMemoryException>(errorType))
			{
				code = NResult.OutOfMemory;
			}
			else if (NTypeMap.Is<System.Security.SecurityException>(errorType))
			{
				code = NResult.Security;
			}
			else if (NTypeMap.Is<TimeoutException>(errorType))
			{
				code = NResult.Timeout;
			}
			else if (NTypeMap.Is<ExternalException>(errorType))
			{
				// ErrorCode from ExternalException is taken first. For a Win32Exception it is
				// replaced by NativeErrorCode whenever that is nonzero.
				externalError = ((ExternalException)(object)error).ErrorCode;

				if (NTypeMap.Is<COMException>(errorType))
				{
					code = NResult.ComError;
				}
				else if (NTypeMap.Is<Win32Exception>(errorType))
				{
					code = NResult.Win32Error;

					int nativeErrorCode = ((Win32Exception)(object)error).NativeErrorCode;
					if (nativeErrorCode != 0)
						externalError = nativeErrorCode;

					// A plain .NET SocketException is marked here so that it is wrapped in a
					// Socket-coded root error further down. An NSocketException is excluded, and
					// it gets its own code from the branch below.
					if (NTypeMap.Is<System.Net.Sockets.SocketException>(errorType) && !NTypeMap.Is<NSocketException>(errorType))
						isSocketException = true;
				}
				else
				{
					code = NResult.ExternalError;
				}
			}

			// Exceptions that implement INeurotecException overwrite the type-derived code with
			// their own Code. They also supply their external error, unless the code is Socket.
			if (NTypeMap.Is<INeurotecException>(errorType))
			{
				code = ((INeurotecException)(object)error).Code;
				if (code != NResult.Socket && NTypeMap.Is<NeurotecExternalException>(errorType))
					externalError = ((NeurotecExternalException)(object)error).ErrorCode;
			}
			else if (code == 0)
			{
				code = NResult.ClrError;
				message = (message.Length == 0 ? error.GetType().ToString() : (error.GetType() + ": " + message));
				externalError = Marshal.GetHRForException(error);
			}

			// The managed StackTrace is sent as the external call stack. The wrappers live until
			// the native error has been created.
			using (NStringWrapper hMessage = new NStringWrapper(message), hParam = new NStringWrapper(param), hStackTrace = new NStringWrapper(error.StackTrace))
			{
				// The native handle array is allocated only when there are inner exceptions, with
				// one pointer slot for each.
				IntPtr ahInnerErrors = innerExceptions == null || innerExceptions.Count == 0
					? IntPtr.Zero : NCore.CAlloc(IntPtr.Size * innerExceptions.Count);
				int innerErrorCount = 0;

				try
				{
					if (innerExceptions != null)
					{
						for (int i = 0; i < innerExceptions.Count; i++)
						{
							int innerErrorCode;

							// Each inner exception is converted by recursion and so may build its
							// own nested native errors.
							using (HNObject hInnerError = GetError(innerExceptions[i], out innerErrorCode))
							{
								if (!hInnerError.IsInvalid)
								{
									// Adds a reference before the using block disposes the managed
									// handle, so the array holds its own reference until the
									// finally block releases it.
									NObject.Ref(hInnerError.DangerousGetHandle());
									Marshal.WriteIntPtr(ahInnerErrors, i * IntPtr.Size, hInnerError.DangerousGetHandle());
									innerErrorCount++;
								}
							}
						}
					}

					// The native result is ignored. A null handle is turned into HNObject.Empty so
					// the caller always receives an object it can dispose.
					HNObject hError = null;
					NErrorCreateN(code, hMessage, hParam, externalError, hStackTrace, ahInnerErrors,
						innerErrorCount, out hError);

					if (hError == null)
						hError = HNObject.Empty;

					// Wraps the converted error as the single inner error of a new root with code
					// Socket. The root holds its own reference, so the local handle is disposed
					// and replaced by the root.
					if (isSocketException)
					{
						HNObject hRootError = null;
						NErrorCreateN(NResult.Socket, hMessage, null, 0, null, ref hError, 1, out hRootError);
						hError.Dispose();

						if (hRootError == null)
							hRootError = HNObject.Empty;

						hError = hRootError;
					}

					return hError;
				}
				finally
				{
					// Releases exactly the innerErrorCount references taken above, on success and
					// on exception alike.
					NObject.UnrefArray(ahInnerErrors, innerErrorCount);
				}
			}
		}

		/// <summary>
		/// NoInlining keeps this method as its own stack frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int SetLast(Exception error, uint flags)
		{
			if (error == null)
				throw new ArgumentNullException("error");

			// unchecked lets the addition wrap around rather than throw if a caller's flags are
			// already near the top of the range.
			flags = unchecked(flags + FlagSkipOneFrame);

			int code;

			using (HNObject hError = GetError(error, out code))
			{
				NErrorSetLastEx(hError, flags);
			}

			// Returns the code chosen by GetError, not the result of the native call.
			return code;
		}

		/// <summary>
		/// Returns an empty string if the native lookup fails. Get(int, HNObject) and
		/// NeurotecExceptionBase use this text when no message is given.
		/// </summary>
		public static string GetDefaultMessage(int code)
		{
			HNString hValue;
			if (NResult.IsFailed(NErrorGetDefaultMessageN(code, out hValue)))
				return string.Empty;

			using (hValue)
			{
				return hValue.ToString();
			}
		}

		public static string GetSysErrorMessage(int errno)
		{
			HNString hValue;
			if (NResult.IsFailed(NErrorGetSysErrorMessageN(errno, out hValue)))
				return string.Empty;

			using (hValue)
			{
				return hValue.ToString();
			}
		}

		public static string GetMacErrorMessage(int err)
		{
			HNString hValue;
			if (NResult.IsFailed(NErrorGetMacErrorMessageN(err, out hValue)))
				return string.Empty;

			using (hValue)
			{
				return hValue.ToString();
			}
		}

		/// <summary>
		/// Returns null for a null or invalid handle. Inner errors are converted first, by
		/// recursion. Inner handles that are invalid are skipped, so the list can be shorter than
		/// the reported count.
		/// </summary>
		public static Exception Get(HNObject hError)
		{
			if (hError == null || hError.IsInvalid)
				return null;

			int innerErrorCount = GetInnerErrorCount(hError);
			List<Exception> innerExceptions = innerErrorCount == 0 ? null : new List<Exception>(innerErrorCount);

			for (int i = 0; i < innerErrorCount; i++)
			{
				using (HNObject hInnerError = GetInnerErrorAt(hError, i))
				{
					if (!hInnerError.IsInvalid)
						innerExceptions.Add(Get(hInnerError));
				}
			}

			return GetException(GetCode(hError), GetMessage(hError), GetParam(hError), GetExternalError(hError),
				GetCallStack(hError), innerExceptions);
		}

		/// <summary>
		/// Returns null for a success code. If the handle is missing, or its code differs from the
		/// code given, the exception is built from the code alone with the default message. For
		/// example, a Timeout code paired with a stored InvalidOperation error gives a timeout
		/// exception and ignores the stored details.
		/// </summary>
		public static Exception Get(int code, HNObject hError)
		{
			if (NResult.IsSucceeded(code))
				return null;

			if (hError == null || hError.IsInvalid || GetCode(hError) != code)
			{
				return GetException(code, GetDefaultMessage(code), null, 0, null, null);
			}

			return Get(hError);
		}

		/// <summary>
		/// Reads the last native error with flags 0, converts it against the given code, then
		/// disposes the handle; the native call's own result is ignored.
		/// </summary>
		public static Exception GetLast(int code)
		{
			HNObject hError;
			NErrorGetLastEx(0, out hError);

			using (hError)
			{
				return Get(code, hError);
			}
		}

		/// <summary>
		/// NoInlining keeps this wrapper as a separate frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int SetLast(Exception error)
		{
			return SetLast(error, FlagSkipOneFrame);
		}

		/// <summary>
		/// Stores the exception as the last native error first, then passes the resulting code to
		/// NErrorSuppress.
		/// </summary>
		public static void Suppress(Exception error)
		{
			NErrorSuppress(SetLast(error));
		}

		/// <summary>
		/// Builds text in the form "Type (additionalCode): message ---&gt; inner", followed by the
		/// stack trace on a new line. Each part is left out when its value is null; the message is
		/// also left out when empty. For example, "System.Exception (42): fail". Throws
		/// NullReferenceException when e is null.
		/// </summary>
		public static string ToString(Exception e, string additionalCode)
		{
			string message = e.Message;

			string str = e.GetType().ToString();
			if (additionalCode != null)
				str += " (" + additionalCode + ")";
			if (!string.IsNullOrEmpty(message))
				str += ": " + message;

			Exception exception = e.InnerException;
			if (exception != null)
				str = str + " ---> " + exception;

			string stackTrace = e.StackTrace;
			if (stackTrace != null)
				str += Environment.NewLine + stackTrace;

			return str;
		}

		/// <summary>
		/// Appends a line "paramName: param" only when param is non-empty. Otherwise the added
		/// value is null, and concatenating null leaves message unchanged. For example, ("Bad",
		/// "ParamName", "x") gives "Bad", a newline, then "ParamName: x".
		/// </summary>
		public static string GetMessage(string message, string paramName, string param)
		{
			return message + (string.IsNullOrEmpty(param) ? null : (Environment.NewLine + paramName + ": " + param));
		}
	}
}
