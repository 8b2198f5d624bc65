/*
 * Format error from native code surfaced as a .NET FormatException. The native call stack is kept
 * in a field, serialized under "CallStack", and prefixed to the managed StackTrace.
 */
using System;
using System.Runtime.Serialization;

namespace Neurotec
{
	[Serializable]
	internal sealed class NFormatException : FormatException, INeurotecException
	{
		private readonly string _callStack;

		private NFormatException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		/// <summary>
		/// The parameter name goes into the message under the label "ParamName" when it is
		/// non-empty, because the base class has no parameter field.
		/// </summary>
		internal NFormatException(string message, string paramName, string callStack, Exception innerException)
			: base(NError.GetMessage(message, "ParamName", paramName), innerException)
		{
			_callStack = callStack;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		public override string StackTrace { get { return _callStack + base.StackTrace; } }

		public int Code { get { return -13; } }
	}
}
