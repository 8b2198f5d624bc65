using System;
using System.IO;
using System.Linq;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Biometrics.Ffv;
using Neurotec.Images;
using Neurotec.IO;
using Xunit;

namespace Client.Tests
{
	public class ClientTests
	{
		private static readonly string Folder = Path.Combine(Path.GetTempPath(), "client-test-" + Guid.NewGuid().ToString("N"));

		// The virtual fingerprint scanner gives the one image of the folder NDM_VIRTUAL_DIR names (read when the
		// device plugin is first plugged).
		static ClientTests()
		{
			Directory.CreateDirectory(Folder);
			using (NImage image = CreateImage(7, 3))
			{
				image.Save(Path.Combine(Folder, "finger.png"));
			}
			Environment.SetEnvironmentVariable("NDM_VIRTUAL_DIR", Folder);
		}

		// A 128 x 128 grayscale image of slanted ridges whose slope and spacing depend on a and b.
		private static NImage CreateImage(int a, int b)
		{
			var pixels = new byte[128 * 128];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = (byte)(((i % 128) * a + (i / 128) * b) / 9 % 3 == 0 ? 30 : 220);
			using (var buffer = new NBuffer(pixels))
			{
				return NImage.FromData(NPixelFormat.Grayscale8U, 128, 128, 0, 128, buffer);
			}
		}

		private static string TempFile()
		{
			return Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".db");
		}

		// K1: the client captures each sample of a subject from its device (here the virtual signature scanner and
		// camera, found through the client's device manager; the client starts the camera itself) and tells of each
		// sample and subject done.
		[Fact]
		public void ClientCapturesASubjectFromTheVirtualDevices()
		{
			using (var client = new NBiometricClient())
			using (var subject = new NSubject())
			using (var signature = new NSignature())
			using (var face = (NFace)NFace.NativeType.CreateInstance())
			using (NImage expected = NImage.FromFile(Path.Combine(Folder, "finger.png")))
			{
				int done = 0;
				client.CurrentBiometricCompleted += (s, e) => done++;
				client.CurrentSubjectCompleted += (s, e) => done += 10;
				subject.Signatures.Add(signature);
				subject.Faces.Add(face);
				Assert.Equal(NBiometricStatus.Ok, client.Capture(subject));
				Assert.Equal(12, done);
				Assert.Equal(NBiometricStatus.Ok, signature.Status);
				Assert.Equal(new[] { expected.Width, expected.Height }, new[] { signature.Image.Width, signature.Image.Height });
				Assert.Equal(expected.GetPixel(9, 0), signature.Image.GetPixel(9, 0));
				Assert.Equal(NBiometricStatus.Ok, face.Status);
				Assert.Equal(expected.GetPixel(9, 0), face.Image.GetPixel(9, 0));
			}
		}

		// K1: a database file that cannot be opened is an error and leaves the client without a connection; a subject
		// with no samples has nothing to capture.
		[Fact]
		public void ClientRefusesAnUnopenableDatabaseAndAnEmptySubject()
		{
			using (var client = new NBiometricClient())
			using (var subject = new NSubject())
			{
				Assert.ThrowsAny<IOException>(() => client.SetDatabaseConnectionToSQLite(Folder));
				Assert.Null(client.DatabaseConnection);
				Assert.Equal(NBiometricStatus.ObjectMissing, client.Capture(subject));
			}
		}

		// K2: remote connections, added to a cluster by host and ports or given whole, are listed with their settings.
		[Fact]
		public void RemoteConnectionsAreListedWithTheirSettings()
		{
			using (var client = new NBiometricClient())
			{
				NClusterBiometricConnection cluster = client.RemoteConnections.AddToCluster("127.0.0.1", 25452, 24932);
				var other = new NClusterBiometricConnection(new NClusterAddress("127.0.0.1", 25453, 24933));
				other.Addresses.Add(new NClusterAddress("127.0.0.1", 25454, 24934));
				client.RemoteConnections.Add(other);
				client.RemoteConnections.Add(new NMMAbisConnection("http://127.0.0.1:8080", "user", "secret"));

				Assert.Equal(3, client.RemoteConnections.Count);
				var listed = (NClusterBiometricConnection)client.RemoteConnections[0];
				Assert.Equal(new object[] { "127.0.0.1", 25452, 24932 }, new object[] { listed.Host, listed.Port, listed.AdminPort });
				NClusterAddress address = ((NClusterBiometricConnection)client.RemoteConnections[1]).Addresses.Single();
				Assert.Equal(new object[] { "127.0.0.1", 25454, 24934 }, new object[] { address.Host, address.Port, address.AdminPort });
				Assert.Equal("user", ((NMMAbisConnection)client.RemoteConnections[2]).Username);
				Assert.Same(cluster, listed);
			}
		}

		// K3: a finger enrolled from the virtual scanner verifies against a new scan of the same finger, and the user
		// stays in the database file for the next engine on it.
		[Fact]
		public void NffvEnrollsThenVerifiesTheSameFinger()
		{
			string file = TempFile();
			int id;
			using (var nffv = new Nffv(file))
			{
				NffvStatus status;
				NffvUser user = nffv.Enroll(5000, out status);
				Assert.Equal(NffvStatus.TemplateCreated, status);
				id = user.Id;
				Assert.True(nffv.Verify(user, 5000, out status) >= nffv.MatchingThreshold);
				Assert.Equal(NffvStatus.TemplateCreated, status);
			}
			using (var nffv = new Nffv(file))
			{
				Assert.Equal(new[] { id }, nffv.Users.Select(u => u.Id).ToArray());
				Assert.True(nffv.Users.GetById(id).GetRecord().Minutiae.Count > 0);
			}
		}

		// Nffv: a scan under the quality threshold enrolls no one; an unknown id is an error.
		[Fact]
		public void NffvRefusesPoorScansAndUnknownUsers()
		{
			using (var nffv = new Nffv(TempFile()))
			{
				nffv.QualityThreshold = 255;
				NffvStatus status;
				Assert.Null(nffv.Enroll(5000, out status));
				Assert.Equal(NffvStatus.QualityCheckFailed, status);
				Assert.Empty(nffv.Users);
				Assert.ThrowsAny<ArgumentException>(() => nffv.GetUserById(1));
				Assert.False(nffv.Users.Contains(1));
			}
		}
	}
}
