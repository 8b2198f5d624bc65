/*
 * A sealed exception that carries an integer error code, with each constructor passing its
 * arguments to the base class, and text formatting handed to NError.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Neurotec
{
	[Serializable]
	public sealed class NeurotecException : NeurotecExceptionBase
	{
		/// <summary>
		/// The runtime's serializer calls this constructor when rebuilding the exception from
		/// serialized data.
		/// </summary>
		private NeurotecException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		internal NeurotecException(int code, string message, string callStack, Exception innerException) : base(code, message, callStack, innerException)
		{
		}

		public NeurotecException(int code) : base(code, null as string, null as System.Exception)
		{
		}

		public NeurotecException(int code, string message) : base(code, message, null as System.Exception)
		{
		}

		public NeurotecException(int code, string message, Exception innerException) : base(code, message, innerException)
		{
		}

		public override string ToString()
		{
			// Invariant culture keeps the code's text the same under any locale.
			return NError.ToString(this, Code.ToString(CultureInfo.InvariantCulture));
		}
	}
}
