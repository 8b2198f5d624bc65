using System;
using System.Runtime.Serialization;

namespace Neurotec
{
	/// <summary>
	/// Exception raised for native error code -12. With an inner exception the parameter name is
	/// folded into the message, as the base has no constructor taking both.
	/// </summary>
	[Serializable]
	internal sealed class NArgumentOutOfRangeException : ArgumentOutOfRangeException, INeurotecException
	{
		private readonly string _callStack;

		private NArgumentOutOfRangeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NArgumentOutOfRangeException(string message, string paramName, string callStack)
			: base(paramName, message)
		{
			_callStack = callStack;
		}

		internal NArgumentOutOfRangeException(string message, string paramName, string callStack, Exception innerException)
			: base(NError.GetMessage(message, "ParamName", paramName), innerException)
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
				return -12;
			}
		}
	}
}
