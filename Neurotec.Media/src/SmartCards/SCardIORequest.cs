using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// Protocol control information that goes with a transmitted command (PC/SC SCARD_IO_REQUEST):
	/// the protocol in use; the header length is that of the structure itself.
	/// </summary>
	[Serializable]
	public sealed class SCardIORequest
	{
		private readonly SCardProtocols _protocol;

		public SCardIORequest(SCardProtocols protocol)
		{
			_protocol = protocol;
		}

		public SCardProtocols Protocol
		{
			get { return _protocol; }
		}
	}
}
