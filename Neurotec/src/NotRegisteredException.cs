/*
 * A sealed, serializable exception whose code is fixed at -200; callers in this assembly pass only
 * the message, call stack and inner exception.
 */
namespace Neurotec
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public sealed class NotRegisteredException : NeurotecExceptionBase
	{
		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the stored state.
		/// </summary>
		private NotRegisteredException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion

		internal NotRegisteredException(string message, string callStack, Exception innerException)
			: base(-200, message, callStack, innerException)
		{
		}
	}
}
