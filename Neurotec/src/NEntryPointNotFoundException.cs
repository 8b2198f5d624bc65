using System;
using System.Runtime.Serialization;

namespace Neurotec
{
	/// <summary>
	/// Exception raised for native error code -28. The parameter is folded into the message
	/// through NError.GetMessage.
	/// </summary>
	[Serializable]
	internal sealed class NEntryPointNotFoundException : EntryPointNotFoundException, INeurotecException
	{
		private readonly string _callStack;

		private NEntryPointNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NEntryPointNotFoundException(string message, string paramName, string callStack, Exception innerException)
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
				return -28;
			}
		}
	}
}
