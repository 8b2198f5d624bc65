using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.DeviceManager;
using Neurotec.Devices;
using Neurotec.Devices.Virtual;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Plugins;
using Neurotec.Sound;
using Xunit;
using NDeviceManager = Neurotec.Devices.NDeviceManager;

namespace Devices.Tests
{
	public class DevicesTests
	{
		private static readonly string Folder = Path.Combine(Path.GetTempPath(), "devices-test-" + Guid.NewGuid().ToString("N"));
		private static readonly string ImageFile = Path.Combine(Folder, "sample.png");
		private static readonly string OtherImageFile = Path.Combine(Folder, "other", "other.png");

		// The virtual devices come from the folder NDM_VIRTUAL_DIR names, read when the plugin is plugged (first Initialize).
		static DevicesTests()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "other"));
			using (NImage image = CreateImage(0))
			{
				image.Save(ImageFile);
			}
			using (NImage image = CreateImage(100))
			{
				image.Save(OtherImageFile);
			}
			var bytes = new byte[800 * 2];
			for (int i = 0; i < bytes.Length; i += 2) bytes[i + 1] = (byte)i;
			using (var data = new NBuffer(bytes))
			using (NSoundBuffer sound = NSoundBuffer.FromData(NSoundFormat.Mono16S, 8000, 800, data))
			using (NBuffer wav = sound.Save((NObject)null))
			{
				File.WriteAllBytes(Path.Combine(Folder, "voice.wav"), wav.ToArray());
			}
			Environment.SetEnvironmentVariable("NDM_VIRTUAL_DIR", Folder);
		}

		// A 4 x 3 grayscale image whose pixel (x, y) is offset + 10 x + 40 y.
		private static NImage CreateImage(int offset)
		{
			var pixels = new byte[12];
			for (int i = 0; i < 12; i++) pixels[i] = (byte)(offset + 10 * (i % 4) + 40 * (i / 4));
			using (var buffer = new NBuffer(pixels))
			{
				return NImage.FromData(NPixelFormat.Grayscale8U, 4, 3, 0, 4, buffer);
			}
		}

		private static void AssertSameImage(NImage expected, NImage actual)
		{
			Assert.NotNull(actual);
			Assert.Equal(expected.Width, actual.Width);
			Assert.Equal(expected.Height, actual.Height);
			for (uint y = 0; y < expected.Height; y++)
				for (uint x = 0; x < expected.Width; x++)
					Assert.Equal(expected.GetPixel(x, y), actual.GetPixel(x, y));
		}

		private static NDeviceManager CreateManager()
		{
			var manager = new NDeviceManager();
			manager.Initialize();
			return manager;
		}

		// D1: the manager lists the virtual devices of the NdmVirtual plugin, and a device connected through the
		// plugin comes and goes with collection events raised from the stand-in's thread, which ends with the last
		// manager (a program that handles device events exits).
		[Fact]
		public void ManagerListsVirtualDevicesAndConnectsThroughPlugin()
		{
			var threads = new List<Thread>();
			using (NDeviceManager manager = CreateManager())
			{
				Assert.True(manager.IsInitialized);
				Assert.IsType<NCamera>(manager.Devices["NdmVirtual.Camera"]);
				Assert.IsType<NFingerScanner>(manager.Devices["NdmVirtual.FingerScanner"]);
				Assert.IsType<NIrisScanner>(manager.Devices["NdmVirtual.IrisScanner"]);
				Assert.IsType<NSignatureScanner>(manager.Devices["NdmVirtual.SignatureScanner"]);
				Assert.Equal(NDeviceType.Microphone | NDeviceType.CaptureDevice, manager.Devices["NdmVirtual.Microphone"].DeviceType);
				NPlugin plugin = NDeviceManager.PluginManager.Plugins.Single(p => p.Module != null && p.Module.PluginName == "NdmVirtual");
				Assert.Equal(NdmVirtual.NativeModule.Title, plugin.Module.Title);
				Assert.Equal(new[] { "DeviceType", "FileName" }, NDeviceManager.GetConnectToDeviceParameters(plugin).Select(p => p.Name));

				var events = new List<NotifyCollectionChangedAction>();
				var changed = new AutoResetEvent(false);
				manager.Devices.CollectionChanged += (s, e) => { events.Add(e.Action); threads.Add(Thread.CurrentThread); changed.Set(); };
				NDevice device;
				using (var parameters = new NPropertyBag())
				{
					parameters.SetProperty("DeviceType", "FingerScanner");
					parameters.SetProperty("FileName", OtherImageFile);
					device = manager.ConnectToDevice(plugin, parameters);
				}
				Assert.True(changed.WaitOne(5000));
				Assert.Equal("NdmVirtual", device.Plugin.Module.PluginName);
				Assert.True(manager.Devices.Contains(device.Id));
				manager.DisconnectFromDevice(device);
				Assert.True(changed.WaitOne(5000));
				Assert.False(manager.Devices.Contains(device.Id));
				Assert.False(device.IsAvailable);
				Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, events.ToArray());
				Assert.DoesNotContain(Thread.CurrentThread, threads);
			}
			Assert.True(SpinWait.SpinUntil(() => !threads[0].IsAlive, 5000));
		}

		// D2: a capturing camera gives the file's image, the microphone the WAV file's sound.
		[Fact]
		public void CameraAndMicrophoneCaptureTheirFiles()
		{
			using (NDeviceManager manager = CreateManager())
			using (NImage expected = NImage.FromFile(ImageFile))
			{
				var camera = (NCamera)manager.Devices["NdmVirtual.Camera"];
				var capturingChanged = new ManualResetEventSlim();
				camera.IsCapturingChanged += (s, e) => capturingChanged.Set();
				camera.StartCapturing();
				try
				{
					Assert.True(capturingChanged.Wait(5000));
					using (NImage frame = camera.GetFrame())
					{
						AssertSameImage(expected, frame);
					}
				}
				finally
				{
					camera.StopCapturing();
				}
				var microphone = (NMicrophone)manager.Devices["NdmVirtual.Microphone"];
				microphone.StartCapturing();
				using (NSoundBuffer sound = microphone.GetSoundSample())
				{
					Assert.Equal(800, sound.Length);
					Assert.Equal(8000, sound.SampleRate);
				}
				microphone.StopCapturing();
			}
		}

		// D3: the fingerprint scanner captures its file's image into an NFinger, raising CapturePreview; a palm scanner
		// connected through the plugin is one of palms.
		[Fact]
		public void FingerScannerCapturesIntoFinger()
		{
			using (NDeviceManager manager = CreateManager())
			using (NImage expected = NImage.FromFile(ImageFile))
			using (var finger = (NFinger)NFinger.NativeType.CreateInstance())
			{
				var scanner = (NFScanner)manager.Devices["NdmVirtual.FingerScanner"];
				Assert.Equal(NBiometricType.Finger, scanner.BiometricType);
				bool previewed = false;
				scanner.CapturePreview += (s, e) => previewed = e.Biometric != null;
				Assert.Equal(NBiometricStatus.Ok, scanner.Capture(finger));
				Assert.True(previewed);
				Assert.Equal(NBiometricStatus.Ok, finger.Status);
				AssertSameImage(expected, finger.GetProperty<NImage>("Image"));
				// an iris scanner takes no finger
				Assert.ThrowsAny<ArgumentException>(() => ((NIrisScanner)manager.Devices["NdmVirtual.IrisScanner"]).Capture(finger));
				var palmScanner = (NPalmScanner)manager.ConnectToDevice("NdmVirtual", "DeviceType=PalmScanner;FileName=" + OtherImageFile);
				Assert.Equal(NBiometricType.Palm, palmScanner.BiometricType);
				manager.DisconnectFromDevice(palmScanner);
			}
		}

		// D4: a camera fed by NVirtualCameraSource gives back the image pushed into it.
		[Fact]
		public void VirtualCameraSourceReturnsPushedImage()
		{
			using (NDeviceManager manager = CreateManager())
			using (NVirtualCameraSource source = NVirtualCameraSource.Connect(manager))
			using (NImage pushed = NImage.FromFile(OtherImageFile))
			{
				NCamera camera = source.Camera;
				Assert.True(manager.Devices.Contains(camera.Id));
				camera.StartCapturing();
				Assert.Equal(0, source.PushSample(pushed, TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(40)));
				TimeSpan timeStamp, duration;
				using (NImage frame = camera.GetFrame(out timeStamp, out duration))
				{
					AssertSameImage(pushed, frame);
				}
				Assert.Equal(TimeSpan.FromSeconds(1), timeStamp);
				Assert.Equal(TimeSpan.FromMilliseconds(40), duration);
				camera.StopCapturing();
			}
		}

		// D5: a legacy fingerprint scanner reports FingerPlaced and ImageScanned with the file's image.
		[Fact]
		public void LegacyScannerRaisesImageScanned()
		{
			using (var scannerMan = new FPScannerMan(null, (SynchronizationContext)null))
			using (NImage expected = NImage.FromFile(ImageFile))
			{
				FPScanner scanner = scannerMan.Scanners["NdmVirtual.FingerScanner"];
				Assert.IsType<NFingerScanner>(scanner.Device);
				Assert.Same(scanner, scannerMan.GetScannerFromDevice(scanner.Device));
				var scanned = new ManualResetEventSlim();
				bool placed = false, same = false;
				scanner.FingerPlaced += (s, e) => placed = true;
				scanner.ImageScanned += (s, e) =>
				{
					same = e.Image.Width == expected.Width && e.Image.GetPixel(3, 2).GetValue(0).Equals(expected.GetPixel(3, 2).GetValue(0));
					scanned.Set();
				};
				scanner.StartCapturingForOneImage();
				Assert.True(scanned.Wait(5000));
				Assert.True(placed);
				Assert.True(same);
				scanner.StopCapturing();
			}
		}

		// Capturing from a device that was disconnected fails.
		[Fact]
		public void DisconnectedDeviceRefusesCapture()
		{
			using (NDeviceManager manager = CreateManager())
			{
				var camera = (NCamera)manager.ConnectToDevice("NdmVirtual", "DeviceType=Camera;FileName=" + OtherImageFile);
				manager.DisconnectFromDevice(camera);
				Assert.ThrowsAny<InvalidOperationException>(() => camera.StartCapturing());
				Assert.ThrowsAny<InvalidOperationException>(() => camera.GetFrame());
			}
		}
	}
}
