using System;
using System.IO;
using Neurotec;
using Neurotec.FaceVerification;
using Neurotec.Images;
using Neurotec.IO;
using Xunit;

namespace FaceVerification.Tests
{
	// The virtual camera plays the image files of the folder NDM_VIRTUAL_DIR names; each test writes its own.
	public sealed class FaceVerificationTests : IDisposable
	{
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "fv-" + Guid.NewGuid().ToString("N"));

		public FaceVerificationTests()
		{
			Directory.CreateDirectory(Path.Combine(_dir, "camera"));
			Environment.SetEnvironmentVariable("NDM_VIRTUAL_DIR", Path.Combine(_dir, "camera"));
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		// Puts a grey frame with a 32x32 face of vertical or horizontal stripes before the camera.
		private void ShowFace(bool horizontal)
		{
			var pixels = new byte[64 * 64];
			for (int y = 0; y < 64; y++)
			{
				for (int x = 0; x < 64; x++)
				{
					pixels[y * 64 + x] = x < 16 || x >= 48 || y < 16 || y >= 48 ? (byte)128 : (horizontal ? y : x) / 4 % 2 == 0 ? (byte)0 : (byte)255;
				}
			}
			using (var buffer = new NBuffer(pixels))
			using (var image = NImage.FromData(NPixelFormat.Grayscale8U, 64, 64, 0, 64, buffer))
			{
				image.Save(Path.Combine(_dir, "camera", "frame.png"));
			}
		}

		// F1: enroll a user with metadata, verify the same face with a preview of each frame; another face does not match.
		[Fact]
		public void EnrolledUserIsVerifiedWithPreviews()
		{
			ShowFace(false);
			using (var verification = new NFaceVerification(Path.Combine(_dir, "users.db"), "secret"))
			using (var metadata = new NPropertyBag())
			{
				int previews = 0;
				verification.CapturePreview += (sender, e) => previews += e.EventInfo.Image != null && e.EventInfo.BoundingRect.Width == 32 ? 1 : 0;
				metadata.SetProperty("Name", "Ann");
				Assert.Equal(NFaceVerificationStatus.Success, verification.Enroll("ann", 5000, metadata));
				Assert.Equal(NFaceVerificationStatus.Success, verification.Verify("ann", 5000));
				Assert.Equal(2, previews);
				Assert.Equal("Ann", verification.Users.GetById("ann").Metadata.GetProperty<string>("Name"));
				ShowFace(true);
				Assert.Equal(NFaceVerificationStatus.MatchNotFound, verification.Verify("ann", 5000));
			}
		}

		// An open of another database fails while one is open; finalizing the failed object leaves the open one working.
		[Fact]
		public void FailedOpenLeavesTheOpenDatabaseWorking()
		{
			ShowFace(false);
			using (var verification = new NFaceVerification(Path.Combine(_dir, "users.db"), "secret"))
			{
				Assert.Equal(NFaceVerificationStatus.Success, verification.Enroll("ann", 5000, null));
				Assert.ThrowsAny<Exception>(() => new NFaceVerification(Path.Combine(_dir, "other.db"), "secret"));
				GC.Collect();
				GC.WaitForPendingFinalizers();
				Assert.Equal(NFaceVerificationStatus.Success, verification.Verify("ann", 5000));
			}
		}

		[Fact]
		public void UnknownUserAndUserBeyondMaxUserCountAreRefused()
		{
			ShowFace(false);
			using (var verification = new NFaceVerification(Path.Combine(_dir, "users.db"), "secret"))
			{
				Assert.Equal(NFaceVerificationStatus.UserNotFound, verification.Verify("nobody", 5000));
				for (int i = 0; i < NFaceVerification.MaxUserCount; i++)
				{
					Assert.Equal(NFaceVerificationStatus.Success, verification.Enroll("user" + i, 5000, null));
				}
				Assert.ThrowsAny<InvalidOperationException>(() => verification.Enroll("one more", 5000, null));
				Assert.Equal(NFaceVerification.MaxUserCount, verification.Users.Count);
			}
		}
	}
}
