/*
 * Carries an error from the native socket layer as a SocketException, keeping its own message,
 * external error code and a call stack that joins unmanaged and managed frames. When the inner
 * exception is an NWin32Exception, its error code feeds both the SocketException base and
 * ErrorCode, and its unmanaged stack trace goes before the given call stack; otherwise ErrorCode
 * is 0. Serialization stores the three fields under fixed keys.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security;
using Neurotec.Runtime.InteropServices;

namespace Neurotec.Net.Sockets
{
	[Serializable]
	internal sealed class NSocketException : SocketException, INeurotecException
	{
		private readonly int _externalError;
		private readonly string _message;
		private readonly string _callStack;

		/// <summary>
		/// Restores the fields that GetObjectData writes, under the same keys.
		/// </summary>
		private NSocketException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_message = info.GetString("Message");
			_externalError = info.GetInt32("ExternalError");
			_callStack = info.GetString("CallStack");
		}

		internal NSocketException(string message, string callStack, Exception innerException)
			: base(innerException is NWin32Exception ? ((NWin32Exception)innerException).ErrorCode : 0)
		{
			NWin32Exception win32Exception = innerException as NWin32Exception;
			_message = message;
			if (win32Exception != null)
			{
				_externalError = win32Exception.ErrorCode;
				_callStack = win32Exception.UnmanagedStackTrace + callStack;
			}
			else
			{
				_callStack = callStack;
			}
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Message", _message, typeof(string));
			info.AddValue("ExternalError", _externalError, typeof(int));
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		public override string ToString()
		{
			return NError.ToString(this, _externalError.ToString(CultureInfo.InvariantCulture));
		}

		public override int ErrorCode
		{
			get
			{
				return _externalError;
			}
		}

		public override string Message
		{
			get
			{
				return _message;
			}
		}

		public override string StackTrace
		{
			get
			{
				// The stored native call stack comes before the managed trace.
				return _callStack + base.StackTrace;
			}
		}

		public int Code
		{
			get
			{
				return -31;
			}
		}
	}
}
