using System;
using System.IO;
using System.Linq;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Images;
using Neurotec.IO;
using Xunit;

namespace Client.Tests
{
	public class SQLiteTests
	{
		// A finger subject whose image is 128 x 128 slanted ridges of slope and spacing a, b.
		private static NSubject Subject(string id, int a, int b)
		{
			var pixels = new byte[128 * 128];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = (byte)(((i % 128) * a + (i / 128) * b) / 9 % 3 == 0 ? 30 : 220);
			var subject = new NSubject { Id = id };
			var finger = (NFinger)NFinger.NativeType.CreateInstance();
			using (var buffer = new NBuffer(pixels))
			using (NImage image = NImage.FromData(NPixelFormat.Grayscale8U, 128, 128, 0, 128, buffer))
			{
				finger.SetProperty("Image", image);
			}
			subject.Fingers.Add(finger);
			return subject;
		}

		// K1: two subjects enrolled through a client on an SQLite file are there for a client on the same file through
		// ODBC (Debian's SQLite ODBC driver), which identifies the first from the same image and enrolls a third; a new
		// client on the file sees all three; an id the file does not hold is not verified.
		[Fact]
		public void EnrolledSubjectsSurviveInTheSQLiteFile()
		{
			string file = Path.Combine(Path.GetTempPath(), "client-sqlite-" + Guid.NewGuid().ToString("N") + ".db");
			using (var client = new NBiometricClient())
			using (NSubject a = Subject("a", 7, 3), b = Subject("b", 2, 9))
			{
				client.SetDatabaseConnectionToSQLite(file);
				Assert.Equal(NBiometricStatus.Ok, client.Enroll(a));
				Assert.Equal(NBiometricStatus.Ok, client.Enroll(b));
			}
			using (var client = new NBiometricClient())
			using (NSubject probe = Subject(null, 7, 3), d = Subject("d", 5, 4))
			{
				client.DatabaseConnection = new NOdbcBiometricConnection { ConnectionString = "Driver=SQLite3;Database=" + file, TableName = "Subjects", SubjectIdColumn = "Id" };
				Assert.Equal(NBiometricStatus.Ok, client.Identify(probe));
				Assert.Equal("a", probe.MatchingResults.First().GetProperty<string>("Id"));
				Assert.Equal(NBiometricStatus.Ok, client.Enroll(d));
			}
			using (var client = new NBiometricClient())
			using (NSubject probe = Subject(null, 7, 3), unknown = Subject("c", 7, 3))
			{
				client.SetDatabaseConnectionToSQLite(file);
				Assert.Equal(new[] { "a", "b", "d" }, client.ListIds());
				Assert.Equal(NBiometricStatus.Ok, client.Identify(probe));
				Assert.Equal("a", probe.MatchingResults.First().GetProperty<string>("Id"));
				Assert.Equal(NBiometricStatus.IdNotFound, client.Verify(unknown));
			}
		}
	}
}
