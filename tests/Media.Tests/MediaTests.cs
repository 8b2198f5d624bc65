using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Neurotec;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Media;
using Neurotec.SmartCards;
using Neurotec.Sound;
using Neurotec.Video;
using System.Threading;
using Xunit;

namespace Media.Tests
{
	public class MediaTests
	{
		// A 4 x 3 RGB image: every pixel (x, y) is (10 x, 20 y, 200), pixel (1, 2) is pure red.
		private static NImage CreateRgbImage()
		{
			var pixels = new byte[4 * 3 * 3];
			for (int y = 0; y < 3; y++)
				for (int x = 0; x < 4; x++)
				{
					pixels[(y * 4 + x) * 3] = (byte)(10 * x);
					pixels[(y * 4 + x) * 3 + 1] = (byte)(20 * y);
					pixels[(y * 4 + x) * 3 + 2] = 200;
				}
			pixels[(2 * 4 + 1) * 3] = 255;
			pixels[(2 * 4 + 1) * 3 + 1] = 0;
			pixels[(2 * 4 + 1) * 3 + 2] = 0;
			using (var buffer = new NBuffer(pixels))
			{
				return NImage.FromData(NPixelFormat.Rgb8U, 4, 3, 0, 4 * 3, buffer);
			}
		}

		private static string TempFile(string extension)
		{
			return Path.Combine(Path.GetTempPath(), "media-test-" + Guid.NewGuid().ToString("N") + extension);
		}

		// M1: an RGB image converted to grayscale keeps its size and turns red into its luminance; a clone keeps the
		// pixels of the time it was made; the darkest (0, 0) and brightest (the red pixel) gray values span the colours
		// and the value range given. Camera YCbCr planes (chroma at half size) fill an RGB image; a plane too small for
		// it is refused.
		[Fact]
		public void RgbImageConvertsToGrayscale()
		{
			using (var y = new NBuffer(new byte[] { 76, 76, 76, 150 }))
			using (var cr = new NBuffer(new byte[] { 255 }))
			using (var cb = new NBuffer(new byte[] { 85 }))
			using (NImage fromYCbCr = NImage.Create(NPixelFormat.Rgb8U, 2, 2, 0))
			using (NImage rgb = CreateRgbImage())
			using (NImage gray = NImage.FromImage(NPixelFormat.Grayscale8U, 0, rgb))
			using (NImage clone = (NImage)gray.Clone())
			using (NImage colored = NImages.GetGrayscaleColorWrapper(gray, new NRgb(0, 0, 255), new NRgb(255, 0, 0)))
			using (NImage stretched = NImages.RecolorImage(gray, NPixelFormat.Grayscale8U, new byte[] { 40 }, new byte[] { 76 }))
			{
				Assert.Equal(NPixelFormat.Grayscale8U, gray.PixelFormat);
				Assert.Equal(4u, gray.Width);
				Assert.Equal(3u, gray.Height);
				Assert.Equal(new byte[] { 76 }, gray.GetPixel(1, 2));
				Assert.Equal(new byte[] { 255, 0, 0 }, rgb.GetPixel(1, 2));
				gray.SetPixel(1, 2, new byte[] { 9 });
				Assert.Equal(new byte[] { 76 }, clone.GetPixel(1, 2));
				Assert.Equal(new byte[] { 255, 0, 0 }, colored.GetPixel(1, 2));
				Assert.Equal(new byte[] { 0, 0, 255 }, colored.GetPixel(0, 0));
				Assert.Equal(new byte[] { 255 }, stretched.GetPixel(1, 2));
				Assert.Equal(new byte[] { 0 }, stretched.GetPixel(0, 0));
				Assert.ThrowsAny<ArgumentException>(() => NImages.RecolorImage(rgb, NPixelFormat.Grayscale8U, null, null));
				fromYCbCr.CopyFromYCbCrData(y, 2, 1, cr, 1, 1, cb, 1, 1);
				Assert.Equal(new byte[] { 254, 0, 0 }, fromYCbCr.GetPixel(0, 0));
				Assert.ThrowsAny<ArgumentException>(() => fromYCbCr.CopyFromYCbCrData(cr, 2, 1, cr, 1, 1, cb, 1, 1));
			}
		}

		// M1: a quarter turn clockwise moves the bottom-left area to the top-left; a crop keeps the chosen area. The
		// typed images' indexers read and write one pixel of their format, refusing one outside the image; NRgb prints
		// its channels in the format given.
		[Fact]
		public void RotateAndCropMovePixels()
		{
#pragma warning disable 618 // the typed image classes are obsolete, not gone
			using (var rgb = (NRgbImage)CreateRgbImage())
			using (NImage rotated = rgb.RotateFlip(NImageRotateFlipType.Rotate90))
			using (NImage cropped = rgb.Crop(1, 1, 2, 2))
			using (var gray = (NGrayscaleImage)NImage.Create(NPixelFormat.Grayscale8U, 2, 2, 0))
			using (var mono = (NMonochromeImage)NImage.Create(NPixelFormat.Grayscale1U, 9, 1, 0))
			{
				Assert.Equal(3u, rotated.Width);
				Assert.Equal(4u, rotated.Height);
				Assert.Equal(new byte[] { 255, 0, 0 }, rotated.GetPixel(0, 1));
				Assert.Equal(2u, cropped.Width);
				Assert.Equal(new byte[] { 255, 0, 0 }, cropped.GetPixel(0, 1));
				Assert.Equal("(255, 0, 0)", rgb[1, 2].ToString());
				rgb[0, 0] = new NRgb(1, 2, 3);
				Assert.Equal("(01, 02, 03)", rgb[0, 0].ToString("X2"));
				gray[1, 1] = 200;
				Assert.Equal(200, gray[1, 1]);
				mono[8, 0] = true;
				Assert.True(mono[8, 0]);
				Assert.False(mono[7, 0]);
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => gray[2, 0]);
			}
#pragma warning restore 618
		}

		// M2: each format, chosen by the file name, keeps the size and (grayscale ones as gray) the format; the
		// lossless ones every pixel.
		[Theory]
		[InlineData(".png", true, false)]
		[InlineData(".jpg", false, false)]
		[InlineData(".bmp", true, false)]
		[InlineData(".tif", true, false)]
		[InlineData(".webp", false, false)]
		[InlineData(".jp2", false, false)]
		[InlineData(".ihead", true, true)]
		[InlineData(".wsq", true, true)]
		public void ImageFileRoundTrips(string extension, bool lossless, bool grayscale)
		{
			string fileName = TempFile(extension);
			try
			{
				using (NImage rgb = CreateRgbImage())
				{
					rgb.Save(fileName);
					using (NImage loaded = NImage.FromFile(fileName))
					{
						Assert.Equal(grayscale ? NPixelFormat.Grayscale8U : NPixelFormat.Rgb8U, loaded.PixelFormat);
						Assert.Equal(4u, loaded.Width);
						Assert.Equal(3u, loaded.Height);
						if (lossless) Assert.Equal(grayscale ? new byte[] { 76 } : new byte[] { 255, 0, 0 }, loaded.GetPixel(1, 2));
					}
				}
			}
			finally
			{
				File.Delete(fileName);
			}
		}

		// M2: a format's writer gives the encoded image, and the reader chosen from those bytes reads it once; so does
		// the (older) image file on a saved PNG. A format's info is of its own class.
		[Fact]
		public void FormatWriterAndReaderRoundTrip()
		{
			string fileName = TempFile(".png");
			using (NImage rgb = CreateRgbImage())
			using (NImageWriter writer = NImageFormat.Png.OpenWriter())
			using (NImageInfo info = NImageFormat.WebP.CreateInfo(rgb))
			{
				writer.Write(rgb, null, 0);
				using (NBuffer png = writer.GetBuffer())
				using (NImageReader reader = NImageFormat.SelectReader(png))
				using (NImage read = reader.Read())
				{
					Assert.Equal("PNG", reader.Format.Name);
					Assert.Equal(new byte[] { 255, 0, 0 }, read.GetPixel(1, 2));
					Assert.Null(reader.Read());
				}
				Assert.IsType<WebPInfo>(info);
				try
				{
					rgb.Save(fileName);
#pragma warning disable 618 // NImageFile is obsolete, not gone
					using (NImageFile file = NImageFile.FromFile(fileName))
					using (NImage read = file.ReadImage())
					{
						Assert.Equal("PNG", file.Format.Name);
						Assert.Equal(new byte[] { 255, 0, 0 }, read.GetPixel(1, 2));
						Assert.Null(file.ReadImage());
					}
#pragma warning restore 618
				}
				finally
				{
					File.Delete(fileName);
				}
			}
		}

		// M2: a NIST comment saved to a file reads back with its values and the line count in NIST_COM.
		[Fact]
		public void NistComRoundTrips()
		{
			string fileName = TempFile(".ncm");
			try
			{
				using (var nistCom = new NistCom())
				{
					nistCom.Items.Add("NIST_COM", "0");
					nistCom.Items.Add("PIX_WIDTH", "4");
					nistCom.Items["PPI"] = "500";
					nistCom.Save(fileName);
				}
				using (var loaded = new NistCom(fileName))
				{
					Assert.Equal(3, loaded.Items.Count);
					Assert.Equal("3", loaded.Items["NIST_COM"]);
					Assert.Equal("500", loaded.Items["PPI"]);
				}
			}
			finally
			{
				File.Delete(fileName);
			}
		}

		// M2 errors: a missing file and bytes in no image format are refused.
		[Fact]
		public void LoadingMissingOrUnknownDataFails()
		{
			Assert.ThrowsAny<FileNotFoundException>(() => NImage.FromFile(TempFile(".png")));
#pragma warning disable 618 // NImageFile is obsolete, not gone
			Assert.ThrowsAny<FileNotFoundException>(() => NImageFile.FromFile(TempFile(".png")));
#pragma warning restore 618
			Assert.ThrowsAny<FormatException>(() => NImage.FromMemory(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
		}

		// M3: NImage to System.Drawing.Bitmap (or a bitmap handle) and back keeps the size and the colours.
		[Fact]
		public void ImageConvertsToBitmapAndBack()
		{
			using (NImage rgb = CreateRgbImage())
			using (Bitmap bitmap = rgb.ToBitmap())
			{
				Assert.Equal(4, bitmap.Width);
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bitmap.GetPixel(1, 2).ToArgb());
				Assert.Equal(Color.FromArgb(30, 40, 200).ToArgb(), bitmap.GetPixel(3, 2).ToArgb());
				using (NImage back = NImage.FromBitmap(bitmap))
				using (NImage fromHandle = NImage.FromHBitmap(rgb.ToHBitmap()))
				{
					Assert.Equal(NPixelFormat.Rgb8U, back.PixelFormat);
					Assert.Equal(new byte[] { 30, 40, 200 }, back.GetPixel(3, 2));
					Assert.Equal(new byte[] { 30, 40, 200 }, fromHandle.GetPixel(3, 2));
				}
			}
		}

		// M4: a stereo 16-bit buffer saved as WAV loads back with the same format, rate and samples, and a clone has them
		// too; the same bytes as an audio sample in 16-bit stereo PCM make the same buffer, while MP3 is not decoded.
		[Fact]
		public void SoundBufferWavRoundTrips()
		{
			var samples = new short[] { 0, 1000, -1000, 32767, -32768, 5 };
			var bytes = new byte[samples.Length * 2];
			Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
			using (var format = new NAudioFormat { MediaSubtype = NAudioFormat.Pcm, ChannelCount = 2, SampleRate = 8000, BitsPerChannel = 16 })
			using (NSoundBuffer fromSample = NSoundBuffer.FromAudioSample(format, bytes))
			{
				Assert.Equal(NMediaType.Audio, format.MediaType);
				Assert.Equal(NSoundFormat.Stereo16S, fromSample.SoundFormat);
				Assert.Equal(new short[] { -1000, 32767 }, fromSample.GetSample(1));
				Assert.Contains((uint)NAudioFormat.Float, NSoundBuffer.GetSupportedAudioSubtypes());
				Assert.False(NSoundBuffer.IsAudioSubtypeSupported(NAudioFormat.MP3));
				Assert.Equal("MP3", NAudioFormat.MediaSubtypeToString(NAudioFormat.MP3));
				format.MediaSubtype = NAudioFormat.MP3;
				Assert.False(NSoundBuffer.IsAudioFormatSupported(format));
				Assert.ThrowsAny<NotSupportedException>(() => NSoundBuffer.FromAudioSample(format, bytes));
			}
			using (var data = new NBuffer(bytes))
			using (NSoundBuffer sound = NSoundBuffer.FromData(NSoundFormat.Stereo16S, 8000, 3, data))
			using (NBuffer wav = sound.Save((NObject)null))
			using (NSoundBuffer loaded = NSoundBuffer.FromMemory(wav))
			using (var clone = (NSoundBuffer)sound.Clone())
			{
				Assert.Equal(NSoundFormat.Stereo16S, loaded.SoundFormat);
				Assert.Equal(8000, loaded.SampleRate);
				Assert.Equal(3, loaded.Length);
				Assert.Equal(new short[] { -1000, 32767 }, loaded.GetSample(1));
				Assert.Equal(new short[] { -1000, 32767 }, clone.GetSample(1));
			}
		}

		// A second of 8 kHz mono sound: silent in its first half, a full-scale square wave in its second.
		private static NSoundBuffer CreateHalfLoudSound()
		{
			var samples = new short[8000];
			for (int i = 4000; i < samples.Length; i++) samples[i] = (short)(i % 2 == 0 ? 32767 : -32767);
			var bytes = new byte[samples.Length * 2];
			Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
			using (var data = new NBuffer(bytes))
			{
				return NSoundBuffer.FromData(NSoundFormat.Mono16S, 8000, samples.Length, data);
			}
		}

		// M5: the waveform covers the whole height where the sound is loud and only the middle row where it is silent;
		// the player (no device) pauses at its position and stops at zero.
		[Fact]
		public void WaveformRendersAndPlayerKeepsPosition()
		{
			using (NSoundBuffer sound = CreateHalfLoudSound())
			using (var renderer = new NWaveformRenderer())
			using (NImage image = NImage.Create(NPixelFormat.Grayscale8U, 10, 9, 0))
			using (var player = new NAudioPlayer())
			{
				renderer.SoundBuffer = sound;
				renderer.Render(0, 1, image);
				Assert.Equal(new byte[] { 255 }, image.GetPixel(2, 0));
				Assert.Equal(new byte[] { 0 }, image.GetPixel(2, 4));
				Assert.Equal(new byte[] { 0 }, image.GetPixel(7, 0));
				Assert.Equal(new byte[] { 0 }, image.GetPixel(7, 8));

				player.SoundBuffer = sound;
				player.Play();
				Assert.True(player.IsPlaying);
				player.Pause();
				player.PositionSeconds = 0.5;
				Thread.Sleep(20);
				Assert.False(player.IsPlaying);
				Assert.Equal(0.5, player.PositionSeconds);
				player.Stop();
				Assert.Equal(0.0, player.PositionSeconds);
			}
		}

		// M7: a class byte is built from and read back into its ISO 7816-4 parts; channel 20 does not exist.
		[Fact]
		public void ApduClassEncodesAndDecodes()
		{
			var cls = new ApduClass(false, ApduClassSecureMessaging.HeaderNotProcessed, 5);
			Assert.Equal(0x71, (byte)cls);
			Assert.True(cls.IsInterindustryFurther);
			Assert.False(cls.IsLastOrTheOnly);
			Assert.Equal(5, cls.ChannelNumber);
			Assert.Equal(ApduClassSecureMessaging.HeaderNotProcessed, cls.SecureMessaging);
			Assert.True(ApduInstruction.ReadBinaryBerTlv.IsDataBerTlvEncoded);
			Assert.ThrowsAny<ArgumentException>(() => new ApduClass(true, ApduClassSecureMessaging.None, 20));
		}

		// No window: the codec dialog's owner.
		private sealed class NoWindow : System.Windows.Forms.IWin32Window
		{
			public IntPtr Handle { get { return IntPtr.Zero; } }
		}

		// M6: frames written by the legacy video writer (with the options of a codec dialog that offers no choice) read
		// back in order, by the legacy reader, the media reader and as video samples of a media source made from a
		// file:// URL, also listed as a device of the virtual devices' folder. Other URL schemes, missing files and
		// formats the source does not offer are refused.
		[Fact]
		public void VideoWritesAndReadsFrames()
		{
			string folder = TempFile("");
			string fileName = Path.Combine(folder, "clip.video");
			Directory.CreateDirectory(folder);
			try
			{
				using (NImage first = CreateRgbImage())
				using (NImage second = first.RotateFlip(NImageRotateFlipType.Rotate180))
				{
					Assert.Null(NVideoWriterOptions.TryCreate(new NoWindow()));
					using (var options = new NVideoWriterOptions(new NoWindow()))
					using (var writer = new NVideoWriter(fileName, 4, 3, 25, options))
					{
						writer.WriteFrame(first);
						writer.WriteFrame(second);
					}
					using (var reader = new NVideoReader(fileName))
					using (NImage frame = reader.GetFrame(1))
					{
						Assert.Equal(2, reader.FrameCount);
						Assert.Equal(4u, reader.FrameWidth);
						Assert.Equal(25.0, reader.FrameRate);
						Assert.Equal(new byte[] { 255, 0, 0 }, frame.GetPixel(2, 0));
					}
					using (var reader = new NMediaReader(fileName, NMediaType.Video, false))
					{
						TimeSpan timeStamp, duration;
						reader.Start();
						reader.ReadVideoSample().Dispose();
						using (NImage frame = reader.ReadVideoSample(out timeStamp, out duration))
						{
							Assert.Equal(TimeSpan.FromMilliseconds(40), timeStamp);
							Assert.Equal(new byte[] { 255, 0, 0 }, frame.GetPixel(2, 0));
						}
						Assert.Null(reader.ReadVideoSample());
					}
					Environment.SetEnvironmentVariable("NDM_VIRTUAL_DIR", folder);
					Assert.Equal(fileName, Assert.Single(NMediaSource.EnumDevices(NMediaType.Video)).Id);
					Assert.Empty(NMediaSource.EnumDevices(NMediaType.Audio));
					using (NMediaSource source = NMediaSource.FromUrl(new Uri(fileName)))
					using (var format = (NVideoFormat)source.GetCurrentFormat(NMediaType.Video))
					using (var reader = new NMediaReader(source, NMediaType.Video, false))
					{
						Assert.Equal(NMediaType.Video, format.MediaType);
						Assert.True(NImage.IsVideoFormatSupported(format));
						Assert.Equal(new NURational(25, 1), format.FrameRate);
						Assert.Single(source.GetFormats(NMediaType.Video));
						reader.Start();
						using (NVideoSample sample = reader.ReadVideoSampleData())
						using (NImage frame = sample.ToImage())
						{
							Assert.True(format.IsCompatibleWith(sample.VideoFormat));
							Assert.Equal(4u * 3 * 3, sample.Size);
							Assert.Equal(255, System.Runtime.InteropServices.Marshal.ReadByte(sample.Ptr, (2 * 4 + 1) * 3));
							Assert.Equal(new byte[] { 255, 0, 0 }, frame.GetPixel(1, 2));
						}
						format.Width = 8;
						Assert.ThrowsAny<ArgumentException>(() => source.SetCurrentFormat(NMediaType.Video, format));
					}
					Assert.ThrowsAny<NotSupportedException>(() => new NMediaReader(new Uri("http://127.0.0.1/clip.video"), NMediaType.Video, false));
					Assert.ThrowsAny<FileNotFoundException>(() => NMediaSource.FromFile(Path.Combine(folder, "missing.video")));
				}
				// A BGR3 frame given as bytes becomes an RGB image.
				uint bgr3 = 'B' | 'G' << 8 | 'R' << 16 | (uint)'3' << 24;
				Assert.Contains(bgr3, NImage.GetSupportedVideoSubtypes());
				using (var format = new NVideoFormat { MediaSubtype = (int)bgr3, Width = 1, Height = 1 })
				using (NImage pixel = NImage.FromVideoSample(format, new byte[] { 1, 2, 3 }))
				{
					Assert.Equal(new byte[] { 3, 2, 1 }, pixel.GetPixel(0, 0));
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("NDM_VIRTUAL_DIR", null);
				Directory.Delete(folder, true);
			}
		}

		// M7 over PC/SC: the readers of the resource manager (pcscd, started here when none runs, stopped by its pid)
		// include the virtual reader of vsmartcard-vpcd, and a status change reports its state.
		[Fact]
		public void SmartCardReadersAreListed()
		{
			System.Diagnostics.Process pcscd = null;
			SCardManager manager = null;
			try
			{
				for (int tries = 0; manager == null; tries++)
				{
					try
					{
						manager = new SCardManager(SCardScope.System);
					}
					catch (Win32Exception e) when (e.NativeErrorCode == unchecked((int)0x8010001D) && tries < 50)
					{
						pcscd = pcscd ?? System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pcscd", "--foreground") { UseShellExecute = false });
						Thread.Sleep(100);
					}
				}
				using (manager)
				{
					string reader = Array.Find(manager.ListReaders(), r => r.StartsWith("Virtual PCD"));
					Assert.NotNull(reader);
					var states = new[] { new SCardReaderState(reader) };
					manager.GetStatusChange(states, 0);
					Assert.NotEqual(0, (int)(states[0].EventState & (SCardStates.Empty | SCardStates.Present)));
				}
			}
			finally
			{
				if (pcscd != null)
				{
					System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("kill", pcscd.Id.ToString()) { UseShellExecute = false }).WaitForExit();
					pcscd.WaitForExit();
				}
			}
		}
	}
}
