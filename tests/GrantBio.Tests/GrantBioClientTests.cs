using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Grant.Bio.Api;
using Grant.Bio.Api.BioData;
using Grant.Bio.Api.Capture;
using Grant.Bio.Client;
using Stubs.Servers;
using Xunit;

namespace GrantBio.Tests
{
    public class GrantBioClientTests : IDisposable
    {
        /// <summary>
        /// Port 0, so the client is pointed at EndpointUri rather than a fixed port.
        /// </summary>
        private readonly GrantBioServer _server = new GrantBioServer(0);
        private readonly GrantBioClient _client;

        public GrantBioClientTests()
        {
            _server.Start();
            _client = new GrantBioClient(_server.EndpointUri, "key");
        }

        /// <summary>
        /// xUnit builds a new instance per test, so each test starts and stops its own server.
        /// </summary>
        public void Dispose()
        {
            _server.Stop();
        }

        // G1: create a record, capture through its link, read status and image links, confirm.
        [Fact]
        public async Task CreateCaptureAndConfirm()
        {
            BioDataResponse created = await _client.CreateBiometricDataAsync("alice", Guid.NewGuid());
            // The link returned on creation and the one fetched later must be the same.
            Assert.Equal(created.Link, (await _client.GetBioCaptureLinkAsync(created.Id)).Link);
            BioCaptureLink link = BioCaptureLink.Parse(created.Link);
            Assert.Equal(created.Id, link.BioDataId);

            // The capturing side reaches the service through the link alone.
            var capture = new GrantBioClient(link.Endpoint);
            StartCaptureResponse start = await capture.StartBioCaptureAsync(link.BioDataId, link.AccessTicket);
            Assert.Equal("alice", start.Alias);
            Assert.False(start.HasFingerprints);
            // Starting a capture does not mark the record captured.
            Assert.False((await _client.GetBioDataStatusAsync(created.Id)).IsCaptured);

            var images = new List<FingerprintImage> { new FingerprintImage { Finger = Fingers.RightIndex, Content = new byte[] { 1, 2, 3 } } };
            await capture.CompleteFingerprintSetCaptureAsync(link.BioDataId, link.AccessTicket, new FinishCaptureRequest { Images = images, Template = new byte[] { 9, 8 } });
            // After completion, a new start reports the stored fingerprints.
            Assert.True((await capture.StartBioCaptureAsync(link.BioDataId, link.AccessTicket)).HasFingerprints);
            Assert.Equal(Fingers.RightIndex, Assert.Single((await _client.GetImageLinksAsync(created.Id)).Links).Finger);

            await _client.ConfirmBioDataAsync(created.Id);
            GetBioDataStatusResponse status = await _client.GetBioDataStatusAsync(created.Id);
            Assert.True(status.IsCaptured);
            Assert.True(status.IsConfirmed);
        }

        [Fact]
        public async Task ServiceErrorsSurfaceAsGrantBioException()
        {
            BioCaptureLink link = BioCaptureLink.Parse((await _client.CreateBiometricDataAsync("bob", Guid.NewGuid())).Link);
            // The server refuses licenses, so the service error must surface as a
            // GrantBioException with its code.
            var refused = await Assert.ThrowsAsync<GrantBioException>(() => _client.AcquireLicenseAsync(link.BioDataId, link.AccessTicket, new List<string> { "hw1" }));
            Assert.Equal(ErrorCodes.LicenseUnavailable, refused.Code);

            Guid unknownId = Guid.NewGuid();
            var unknown = await Assert.ThrowsAsync<GrantBioException>(() => _client.GetBioDataStatusAsync(unknownId));
            Assert.Equal(ErrorCodes.BioDataNotFound, unknown.Code);
            // The exception carries the code name, the HTTP verb and the request URI holding the
            // id.
            Assert.Equal("BioDataNotFound", unknown.CodeStr);
            Assert.Equal(HttpMethod.Get, unknown.Verb);
            Assert.Contains(unknownId.ToString(), unknown.Uri.ToString());
        }

        [Fact]
        public void CaptureLinkEncodeParsesBack()
        {
            var link = new BioCaptureLink { Endpoint = new Uri("https://bio.example.com:8443"), BioDataId = Guid.NewGuid(), AccessTicket = "t1" };
            BioCaptureLink parsed = BioCaptureLink.Parse(link.Encode());
            Assert.Equal(link.Endpoint, parsed.Endpoint);
            Assert.Equal(link.BioDataId, parsed.BioDataId);
            Assert.Equal("t1", parsed.AccessTicket);
        }

        /// <summary>
        /// Each input breaks one part of a link: no link form at all, too few segments, a
        /// non-numeric or other value where the other links have 1, no ticket, or an id that is not
        /// a GUID.
        /// </summary>
        [Theory]
        [InlineData("not a link")]
        [InlineData("grantbio://h/https/1")]
        [InlineData("grantbio://h/https/x/5c8afde3-76a3-40e2-97b4-0b3b568fd127/t")]
        [InlineData("grantbio://h/https/2/5c8afde3-76a3-40e2-97b4-0b3b568fd127/t")]
        [InlineData("grantbio://h/https/1/5c8afde3-76a3-40e2-97b4-0b3b568fd127")]
        [InlineData("grantbio://h/https/1/not-a-guid/t")]
        public void MalformedCaptureLinksAreRejected(string link)
        {
            BioCaptureLink parsed;
            Assert.False(BioCaptureLink.TryParse(link, out parsed));
        }
    }
}
