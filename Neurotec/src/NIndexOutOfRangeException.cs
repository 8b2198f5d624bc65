/*
 * Index-out-of-range error from native code with its native call stack kept. It derives from
 * SystemException, not IndexOutOfRangeException, so a catch for IndexOutOfRangeException does not
 * catch it.
 */
using System;
using System.Runtime.Serialization;

namespace Neurotec
{
	[Serializable]
	internal sealed class NIndexOutOfRangeException : SystemException, INeurotecException
	{
		private readonly string _callStack;

		private NIndexOutOfRangeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NIndexOutOfRangeException(string message, string callStack, Exception innerException)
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
		/// A null native stack adds nothing, because concatenating null yields only the managed
		/// trace.
		/// </summary>
		public override string StackTrace { get { return _callStack + base.StackTrace; } }

		public int Code { get { return NResult.IndexOutOfRange; } }
	}
}
