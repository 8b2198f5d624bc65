namespace Neurotec
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Raised for native error code -200: the operation needs a licence that is not activated.
	/// </summary>
	[Serializable]
	public sealed class NotActivatedException : NeurotecExceptionBase
	{
		private NotActivatedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		internal NotActivatedException(string message, string callStack, Exception innerException)
			: base(NResult.NotActivated, message, callStack, innerException)
		{
		}
	}
}
