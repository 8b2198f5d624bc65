using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Neurotec
{
	/// <summary>
	/// Exception raised for native error code -33. It keeps every inner error.
	/// </summary>
	[Serializable]
	internal sealed class NAggregateException : AggregateException, INeurotecException
	{
		private readonly string _callStack;

		private NAggregateException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NAggregateException(string message, string callStack, IList<Exception> innerExceptions)
			: base(message, innerExceptions)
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
				return -33;
			}
		}
	}
}
