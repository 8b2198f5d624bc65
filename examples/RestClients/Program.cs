using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grant.Bio.Api;
using Grant.Bio.Api.Capture;
using Grant.Bio.Client;
using Stubs.Servers;

namespace RestClients
{
    /// <summary>
    /// Starts the stand-in servers on loopback ports and runs each REST client example against them.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            GrantBioExample().GetAwaiter().GetResult();
            var admin = new AdminServer(0);
            admin.Start();
            try { AdminExample.Run(admin.BaseUrl); } finally { admin.Stop(); }
        }

        /// <summary>
        /// Grant Bio enrollment: create a record, complete a capture through its link, read its status.
        /// </summary>
        private static async Task GrantBioExample()
        {
            var server = new GrantBioServer(0);
            server.Start();
            try {
                var client = new GrantBioClient(server.EndpointUri);
                BioDataResponse record = await client.CreateBiometricDataAsync("example", Guid.NewGuid());
                Console.WriteLine("Record id: " + record.Id);
                Console.WriteLine("Capture link: " + record.Link);

                BioCaptureLink link = BioCaptureLink.Parse(record.Link);
                var capture = new GrantBioClient(link.Endpoint);
                await capture.StartBioCaptureAsync(link.BioDataId, link.AccessTicket);
                var images = new List<FingerprintImage> { new FingerprintImage { Finger = Fingers.RightIndex, Content = new byte[] { 1, 2, 3, 4 } } };
                await capture.CompleteFingerprintSetCaptureAsync(link.BioDataId, link.AccessTicket, new FinishCaptureRequest { Images = images, Template = new byte[] { 5, 6, 7 } });

                GetBioDataStatusResponse status = await client.GetBioDataStatusAsync(record.Id);
                Console.WriteLine("Captured: " + status.IsCaptured + ", confirmed: " + status.IsConfirmed);
            } finally {
                server.Stop();
            }
        }
    }
}
