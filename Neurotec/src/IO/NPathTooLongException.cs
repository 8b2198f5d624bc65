using System;
using System.Runtime.Serialization;

namespace Neurotec.IO
{
	/// <summary>
	/// Path-too-long exception that keeps the native call stack text and reports a fixed error
	/// code.
	/// </summary>
	[Serializable]
	sealed class NPathTooLongException : System.IO.PathTooLongException, INeurotecException
	{
		private readonly string _callStack;

		#region Constructor

		/// <summary>
		/// Deserialization constructor; it restores the call stack that GetObjectData stores under
		/// "CallStack".
		/// </summary>
		private NPathTooLongException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_callStack = info.GetString("CallStack");
		}

		internal NPathTooLongException(string message, string path, string callStack, Exception innerException)
			: base(NError.GetMessage(message, "Path", path), innerException)
		{
			_callStack = callStack;
		}

		#endregion
		/// <summary>Get object data.</summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The key must match the one the deserialization constructor reads, or the call stack
			// is lost in a round trip.
			info.AddValue("CallStack", _callStack, typeof(string));
		}
		#region Overriden properties
		/// <summary>Gets a string representation of the immediate frames on the call stack.</summary>
		/// <value>String representation of the immediate frames on the call stack.</value>
		public override string StackTrace
		{
			get
			{
				// The native call stack comes before the managed trace, so the native frames are
				// listed first.
				return _callStack + base.StackTrace;
			}
		}
		#endregion
		#region INeurotecException Members
		/// <summary>Gets the HRESULT of specified exception.</summary>
		/// <value>The HRESULT of specified exception.</value>
		public int Code
		{
			// Fixed native error code for this exception type.
			get { return -23; }
		}
		#endregion
	}
}
