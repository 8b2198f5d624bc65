/*
 * Exception raised for a missing directory; it keeps a separate call-stack string, includes the
 * path in its message, and reports a fixed code through INeurotecException.
 */
using System;
using System.Runtime.Serialization;

namespace Neurotec.IO
{
	[Serializable]
	internal sealed class NDirectoryNotFoundException : System.IO.DirectoryNotFoundException, INeurotecException
	{
		private readonly string _callStack;

		private NDirectoryNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads the same "CallStack" key that GetObjectData writes, so the extra stack
			// survives a serialization round trip.
			_callStack = info.GetString("CallStack");
		}

		internal NDirectoryNotFoundException(string message, string path, string callStack, Exception innerException)
			: base(NError.GetMessage(message, "Path", path), innerException)
		{
			_callStack = callStack;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		public override string StackTrace
		{
			get
			{
				// The stored call stack is placed before the managed stack trace, so it is the
				// first part a reader sees.
				return _callStack + base.StackTrace;
			}
		}

		public int Code
		{
			get
			{
				return -19;
			}
		}
	}
}
