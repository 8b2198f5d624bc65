using System;
using Neurotec;
using Neurotec.Licensing;
using Xunit;

namespace Licensing.Tests
{
	public class LicensingTests
	{
		// L1: a dongle update ticket made from its native type is wrapped as the ticket info class, and
		// its details are refused by the licence manager as not activated.
		[Fact]
		public void TicketDetailsAreRefusedAsNotActivated()
		{
			var ticket = Assert.IsType<NLicManDongleUpdateTicketInfo>(NLicManDongleUpdateTicketInfo.NativeType.CreateInstance());
			using (ticket)
			{
				Assert.Throws<NotActivatedException>(() => ticket.Number);
				Assert.Throws<NotActivatedException>(() => ticket.Status);
				Assert.Throws<NotActivatedException>(() => ticket.IssueDate);
				Assert.Throws<NotActivatedException>(() => ticket.DongleDistributorId);
				Assert.Throws<NotActivatedException>(() => ticket.DongleHardwareId);
				Assert.Throws<NotActivatedException>(() => ticket.GetLicenses());
			}
		}
	}
}
