/*
 * A serializable KeyNotFoundException that carries an extra call-stack string and reports the
 * fixed code -32 through INeurotecException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Neurotec.Collections.Generic
{
	[Serializable]
	internal sealed class NKeyNotFoundException : KeyNotFoundException, INeurotecException
	{
		private readonly string _callStack;

		private NKeyNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The "CallStack" key must match the one GetObjectData writes, or deserialization
			// cannot find the value.
			_callStack = info.GetString("CallStack");
		}

		internal NKeyNotFoundException(string message, string callStack, Exception innerException)
			: base(message, innerException)
		{
			_callStack = callStack;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		/// <summary>
		/// Puts the stored call stack before the managed stack trace, so readers see it first.
		/// </summary>
		public override string StackTrace => _callStack + base.StackTrace;

		public int Code => -32;
	}
}
