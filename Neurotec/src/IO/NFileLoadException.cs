/*
 * File-load exception that keeps an extra call-stack string, serializes it under "CallStack", puts
 * it before the managed stack trace, and reports a fixed code through INeurotecException.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Neurotec.IO
{
	[Serializable]
	internal sealed class NFileLoadException : FileLoadException, INeurotecException
	{
		private readonly string _callStack;

		private NFileLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NFileLoadException(string message, string fileName, string callStack, Exception innerException)
			: base(message, fileName, innerException)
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
				return -22;
			}
		}
	}
}
