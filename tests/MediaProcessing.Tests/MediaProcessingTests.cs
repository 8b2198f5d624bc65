using System;
using Neurotec;
using Neurotec.Drawing.Drawing2D;
using Neurotec.Images;
using Neurotec.Images.Processing;
using Neurotec.IO;
using Neurotec.Media;
using Neurotec.Sound;
using Neurotec.Sound.Processing;
using Xunit;

namespace MediaProcessing.Tests
{
	public class MediaProcessingTests
	{
		// An image of the given format and size whose channel values are 17 (i + 1) mod 256 in byte order.
		private static NImage CreateImage(NPixelFormat format, uint width, uint height, int channels)
		{
			var pixels = new byte[width * height * channels];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = (byte)(17 * (i + 1));
			}
			using (var buffer = new NBuffer(pixels))
			{
				return NImage.FromData(format, width, height, 0, width * (uint)channels, buffer);
			}
		}

		// M8: inverting grey and RGB images gives 255 - v for every channel; scaling gives the asked size.
		[Fact]
		public void InvertAndScaleImages()
		{
			using (NImage gray = CreateImage(NPixelFormat.Grayscale8U, 4, 3, 1))
			using (NImage rgb = CreateImage(NPixelFormat.Rgb8U, 4, 3, 3))
			using (NImage grayInverted = Ngip.Invert(gray))
			using (NImage rgbInverted = Nrgbip.Invert(rgb))
			using (NImage scaled = Ngip.Scale(gray, 9, 5, InterpolationMode.Bilinear))
			{
				for (uint y = 0; y < 3; y++)
				{
					for (uint x = 0; x < 4; x++)
					{
						Assert.Equal(((byte[])gray.GetPixel(x, y))[0], 255 - ((byte[])grayInverted.GetPixel(x, y))[0]);
						byte[] v = (byte[])rgb.GetPixel(x, y), inverted = (byte[])rgbInverted.GetPixel(x, y);
						Assert.Equal(new[] { 255 - v[0], 255 - v[1], 255 - v[2] }, new int[] { inverted[0], inverted[1], inverted[2] });
					}
				}
				Assert.Equal(NPixelFormat.Grayscale8U, scaled.PixelFormat);
				Assert.Equal(9u, scaled.Width);
				Assert.Equal(5u, scaled.Height);
			}
		}

		// M8: the inverse FFT of an image's spectrum gives the image back; a zero mask empties the spectrum.
		[Fact]
		public void FftThenInverseGivesTheImageBack()
		{
			using (NImage image = CreateImage(NPixelFormat.Grayscale8U, 8, 6, 1))
			{
				NImage real, imaginary, back;
				Ngip.FFT(image, out real, out imaginary);
				Ngip.IFFT(real, imaginary, out back);
				using (real)
				using (imaginary)
				using (back)
				using (NImage back8 = NImage.FromImage(NPixelFormat.Grayscale8U, 0, back))
				using (NImage zeroMask = NImage.Create(NPixelFormat.Grayscale8U, 8, 6, 0))
				{
					for (uint y = 0; y < 6; y++)
					{
						for (uint x = 0; x < 8; x++)
						{
							Assert.Equal(image.GetPixel(x, y), back8.GetPixel(x, y));
						}
					}
					Ngip.ApplyMaskToSpectrum(real, imaginary, zeroMask);
					using (NImage magnitude = Ngip.CreateMagnitudeFromSpectrum(real, imaginary))
					{
						Assert.Equal(0.0, ((double[])magnitude.GetPixel(0, 0))[0]);
					}
				}
			}
		}

		// Operations on two images refuse images of another size or format.
		[Fact]
		public void MismatchedImagesAreRefused()
		{
			using (NImage a = CreateImage(NPixelFormat.Rgb8U, 4, 3, 3))
			using (NImage smaller = CreateImage(NPixelFormat.Rgb8U, 2, 3, 3))
			using (NImage withAlpha = CreateImage(NPixelFormat.RgbA8U, 4, 3, 4))
			{
				Assert.ThrowsAny<ArgumentException>(() => Nrgbip.AlphaBlend(a, smaller, 0.5));
				Assert.ThrowsAny<ArgumentException>(() => Nrgbip.AlphaBlend(a, withAlpha, 0.5));
				Assert.ThrowsAny<ArgumentException>(() => Ngip.Invert(a));
			}
		}

		// M9: silence has level 0; resampling a tone to twice the rate doubles its length and keeps its level.
		[Fact]
		public void SoundLevelAndResampling()
		{
			var samples = new byte[8000 * 2];
			using (var buffer = new NBuffer(samples))
			using (NSoundBuffer silence = NSoundBuffer.FromData(NSoundFormat.Mono16S, 8000, 8000, buffer))
			{
				Assert.Equal(0.0, NSoundProc.GetSoundLevel(silence));
			}
			for (int i = 0; i < 8000; i++)
			{
				short v = (short)(16384 * Math.Sin(2 * Math.PI * 440 * i / 8000.0));
				samples[2 * i] = (byte)v;
				samples[2 * i + 1] = (byte)(v >> 8);
			}
			using (var buffer = new NBuffer(samples))
			using (NSoundBuffer tone = NSoundBuffer.FromData(NSoundFormat.Mono16S, 8000, 8000, buffer))
			using (NSoundBuffer resampled = NSoundProc.Resample(tone, 16000, NSoundResampleMethod.BestQuality))
			{
				double level = NSoundProc.GetSoundLevel(tone);
				Assert.InRange(level, 0.35, 0.36); // 0.5 / sqrt(2)
				Assert.Equal(16000, resampled.SampleRate);
				Assert.Equal(16000, resampled.Length);
				Assert.Equal(NSoundFormat.Mono16S, resampled.SoundFormat);
				Assert.InRange(NSoundProc.GetSoundLevel(resampled), level - 0.01, level + 0.01);
			}
		}

		// M10: a parsed provider list keeps its order and settings, ToFront and Remove reorder it, and the runtime
		// keeps one list per NNet, falling back to its default list.
		[Fact]
		public void ExecutionProvidersAreParsedAndKeptPerNNet()
		{
			using (NNetExecutionProviderList list = NNetExecutionProviderList.Parse("CUDA:0:Latency, OpenVINO:GPU, CPU"))
			using (NNetExecutionProviderList cpu = NNetExecutionProviderList.Parse("cpu"))
			using (NNetRuntime runtime = new NNetRuntime())
			{
				Assert.Equal(3, list.Count);
				Assert.Equal("CUDA", list[0].Backend);
				Assert.Equal("0", list[0].Device);
				Assert.Equal(NNetPerformanceOptimization.Latency, list[0].PerformanceOptimization);
				Assert.Null(list[2].Device);
				list.ToFront(cpu);
				Assert.Equal(new[] { "CPU", "CUDA", "OpenVINO" }, new[] { list[0].Backend, list[1].Backend, list[2].Backend });
				list.Remove(cpu);
				Assert.Equal(2, list.Count);
				Assert.ThrowsAny<FormatException>(() => NNetExecutionProviderList.Parse("CUDA:0:Fastest"));

				var version = new NVersion(1, 2);
				runtime.ExecutionProviders = cpu;
				runtime.SetExecutionProviders("face", version, list);
				Assert.Equal("CUDA", runtime.GetExecutionProviders("face", version)[0].Backend);
				Assert.Equal("cpu", runtime.GetExecutionProviders("finger", version)[0].Backend);
			}
		}
	}
}
