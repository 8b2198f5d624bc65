/*
 * Format exception for a bad file; it adds the file name to its message, keeps an extra call stack
 * that is serialized under "CallStack" and placed before the stack trace, and reports a fixed
 * code.
 */
using System;
using System.Runtime.Serialization;

namespace Neurotec.IO
{
	[Serializable]
	internal sealed class NFileFormatException : FormatException, INeurotecException
	{
		private readonly string _callStack;

		private NFileFormatException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NFileFormatException(string message, string fileName, string callStack, Exception innerException)
			: base(NError.GetMessage(message, "FileName", fileName), innerException)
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
				return -29;
			}
		}
	}
}
