using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Neurotec.Runtime.InteropServices
{
	/// <summary>
	/// Base of the exceptions that carry an error code of an outside source (the CLR, C++, the
	/// system); NError reads that code back through ErrorCode.
	/// </summary>
	[Serializable]
	public abstract class NeurotecExternalException : ExternalException
	{
		protected NeurotecExternalException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		protected NeurotecExternalException()
		{
		}

		protected NeurotecExternalException(string message)
			: base(message)
		{
		}

		protected NeurotecExternalException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// ErrorCode reads HResult, so the outside code is stored there.
		/// </summary>
		protected NeurotecExternalException(string message, int errorCode, Exception innerException)
			: base(message, innerException)
		{
			HResult = errorCode;
		}
	}
}
