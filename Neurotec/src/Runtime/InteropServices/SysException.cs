using System;
using System.Runtime.Serialization;

namespace Neurotec.Runtime.InteropServices
{
	/// <summary>
	/// Exception raised for native error code -94; ErrorCode holds the system errno.
	/// </summary>
	[Serializable]
	public sealed class SysException : NeurotecExternalException, INeurotecException
	{
		private readonly string _callStack;

		private SysException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal SysException(string message, int externalError, string callStack, Exception innerException)
			: base(message, externalError, innerException)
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
				// The native call stack is placed in front of the managed trace.
				return _callStack + base.StackTrace;
			}
		}

		public int Code
		{
			get
			{
				return -94;
			}
		}
	}
}
