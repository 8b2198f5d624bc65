/*
 * Invalid-operation error from native code surfaced as an InvalidOperationException. The native
 * call stack is held in a field, kept across serialization under the "CallStack" key, and prefixed
 * to StackTrace.
 */
using System;
using System.Runtime.Serialization;

namespace Neurotec
{
	[Serializable]
	internal sealed class NInvalidOperationException : InvalidOperationException, INeurotecException
	{
		private readonly string _callStack;

		private NInvalidOperationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NInvalidOperationException(string message, string callStack, Exception innerException)
			: base(message, innerException)
		{
			_callStack = callStack;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		public override string StackTrace { get { return _callStack + base.StackTrace; } }

		public int Code { get { return NResult.InvalidOperation; } }
	}
}
