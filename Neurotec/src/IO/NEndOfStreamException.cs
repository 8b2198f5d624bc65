/*
 * End-of-stream exception that carries an extra call-stack string, serializes it under
 * "CallStack", puts it before the managed stack trace, and reports a fixed code.
 */
using System;
using System.Runtime.Serialization;

namespace Neurotec.IO
{
	[Serializable]
	internal sealed class NEndOfStreamException : System.IO.EndOfStreamException, INeurotecException
	{
		private readonly string _callStack;

		private NEndOfStreamException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		/// <summary>
		/// Unlike the path-based exceptions, the message is passed through unchanged, since there
		/// is no path to add.
		/// </summary>
		internal NEndOfStreamException(string message, string callStack, Exception innerException)
			: base(message, innerException)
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
				return _callStack + base.StackTrace;
			}
		}

		public int Code
		{
			get
			{
				return -15;
			}
		}
	}
}
