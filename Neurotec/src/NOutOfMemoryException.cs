using System;
using System.Runtime.Serialization;

namespace Neurotec
{
	/// <summary>
	/// Exception raised for native error code -4.
	/// </summary>
	[Serializable]
	internal sealed class NOutOfMemoryException : OutOfMemoryException, INeurotecException
	{
		private readonly string _callStack;

		private NOutOfMemoryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NOutOfMemoryException(string message, string callStack, Exception innerException)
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
				// The native call stack is placed in front of the managed trace.
				return _callStack + base.StackTrace;
			}
		}

		public int Code
		{
			get
			{
				return -4;
			}
		}
	}
}
