/*
 * A sealed, serializable exception carrying an error code, message and call stack through the
 * shared base; only this assembly can create it.
 */
namespace Neurotec
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public sealed class NWrappedException : NeurotecExceptionBase
	{
		internal NWrappedException(int code, string message, string callStack, Exception innerException)
		: base(code, message, callStack, innerException)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the stored state.
		/// </summary>
		private NWrappedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion
	}
}
