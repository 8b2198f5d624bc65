using System;
using System.IO;
using System.Linq;
using Neurotec.Biometrics;
using Neurotec.Devices;
using Neurotec.Images;

namespace ConsoleExample
{
	// Given image files: loads the first and prints its size and format; enrolls a subject per file (id = file name)
	// and identifies each file again; lists the virtual devices (from the folder NDM_VIRTUAL_DIR names) and captures
	// one finger from the first fingerprint scanner.
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("Usage: ConsoleExample image-file...");
				return 2;
			}
			using (NImage image = NImage.FromFile(args[0]))
			{
				NImageFormat format = NImageFormat.Select(args[0], FileAccess.Read);
				Console.WriteLine("{0}: {1} x {2}, {3}, {4}", args[0], image.Width, image.Height, format != null ? format.Name : "unknown format", image.PixelFormat);
			}

			using (var engine = new NBiometricEngine())
			{
				foreach (string file in args)
				{
					using (NSubject subject = FromFile(file, Path.GetFileName(file)))
					{
						Console.WriteLine("Enroll {0}: {1}", subject.Id, engine.Enroll(subject));
					}
				}
				foreach (string file in args)
				{
					using (NSubject probe = FromFile(file, null))
					{
						NBiometricStatus status = engine.Identify(probe);
						Console.WriteLine("Identify {0}: {1} {2}", file, status,
							string.Join(", ", probe.MatchingResults.Select(r => r.GetProperty<string>("Id") + " (" + r.GetProperty<int>("Score") + ")")));
					}
				}
			}

			using (var manager = new NDeviceManager())
			{
				manager.Initialize();
				foreach (NDevice device in manager.Devices)
				{
					Console.WriteLine("Device {0}: {1}", device.Id, device.DeviceType);
				}
				NFScanner scanner = manager.Devices.OfType<NFScanner>().FirstOrDefault();
				if (scanner == null)
				{
					Console.WriteLine("No fingerprint scanner (set NDM_VIRTUAL_DIR to a folder of images)");
					return 1;
				}
				using (var finger = (NFinger)NFinger.NativeType.CreateInstance())
				{
					Console.WriteLine("Capture from {0}: {1}", scanner.Id, scanner.Capture(finger));
					using (NImage captured = finger.GetProperty<NImage>("Image"))
					{
						if (captured != null) Console.WriteLine("Captured finger: {0} x {1}", captured.Width, captured.Height);
					}
				}
			}
			return 0;
		}

		// A subject with one finger whose image is read from the file.
		private static NSubject FromFile(string file, string id)
		{
			var subject = new NSubject { Id = id };
			var finger = (NFinger)NFinger.NativeType.CreateInstance();
			using (NImage image = NImage.FromFile(file))
			{
				finger.SetProperty("Image", image);
			}
			subject.Fingers.Add(finger);
			return subject;
		}
	}
}
