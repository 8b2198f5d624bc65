using System;
using System.Runtime.Serialization;

namespace Neurotec
{
	/// <summary>
	/// Exception raised for native error code -26.
	/// </summary>
	[Serializable]
	internal sealed class NBadImageFormatException : BadImageFormatException, INeurotecException
	{
		private readonly string _callStack;

		private NBadImageFormatException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NBadImageFormatException(string message, string fileName, string callStack, Exception innerException)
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
				// The native call stack is placed in front of the managed trace.
				return _callStack + base.StackTrace;
			}
		}

		public int Code
		{
			get
			{
				return -26;
			}
		}
	}
}
