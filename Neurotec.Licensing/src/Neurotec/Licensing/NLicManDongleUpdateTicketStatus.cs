/*
 * Values reported by a dongle update ticket's Status, from Enabled to Returned.
 */
using System;

namespace Neurotec.Licensing
{
	[Serializable]
	public enum NLicManDongleUpdateTicketStatus
	{
		Enabled = 0,
		Disabled = 1,
		Used = 2,
		Returned = 3,
	};
}
