/*
 * Copies an NImage's pixels into a WPF WriteableBitmap, choosing the nearest WPF pixel format and
 * converting the image to a matching NPixelFormat. WriteTo first picks the pair of formats from
 * the image's indexing, pixel type, extra channel and bit depth. It then exports the palette for
 * indexed formats and decides whether the caller's bitmap can be reused or a new one must be made.
 * Finally it copies the pixels into the locked back buffer. ToBitmapSource passes no bitmap, so it
 * always gets a freshly allocated one.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Neurotec.Media;

namespace Neurotec.Images
{
	public static class NImageExtensions
	{
		/// <summary>
		/// Returns the caller's bitmap only when its size, format, palette and DPI all match;
		/// otherwise it returns a new bitmap and leaves the passed one untouched, so callers must
		/// use the return value.
		/// </summary>
		public static WriteableBitmap WriteTo(this NImage image, WriteableBitmap bitmap)
		{
			NPixelFormat pixelFormat = image.PixelFormat;
			PixelFormat format;
			// Bit 8 is set only in the three 8-bit RGB and RGBA branches and is passed unchanged
			// to CopyTo.
			uint flags = (uint)0;
			uint width = image.Width;
			uint height = image.Height;
			if (pixelFormat.PixelType == NPixelType.Undefined)
			{
				throw new NotSupportedException("NImage with undefined pixel type conversion to Bitmap is not supported");
			}
			// The WriteableBitmap constructor and the casts further down take int, so larger
			// unsigned sizes are rejected here rather than wrapping negative.
			if (width > int.MaxValue || height > int.MaxValue)
			{
				throw new NotSupportedException("NImage with dimensions greater than Int32.MaxValue conversion to WritableBitmap is not supported");
			}
			if (pixelFormat.IsIndexed)
			{
				switch (pixelFormat.BitsPerIndex)
				{
				// Any index depth other than 4, 2 or 1 is widened to 8-bit indexed.
				default:
					pixelFormat = (pixelFormat.ExtraChannel == NExtraChannel.None
						? NPixelFormat.Rgb8UIndexed8
						: NPixelFormat.RgbA8UIndexed8);
					format = PixelFormats.Indexed8;
					break;
				case 4:
					pixelFormat = (pixelFormat.ExtraChannel == NExtraChannel.None
						? NPixelFormat.Rgb8UIndexed4
						: NPixelFormat.RgbA8UIndexed4);
					format = PixelFormats.Indexed4;
					break;
				case 2:
					pixelFormat = (pixelFormat.ExtraChannel == NExtraChannel.None
						? NPixelFormat.Rgb8UIndexed2
						: NPixelFormat.RgbA8UIndexed2);
					format = PixelFormats.Indexed2;
					break;
				case 1:
					pixelFormat = (pixelFormat.ExtraChannel == NExtraChannel.None
						? NPixelFormat.Rgb8UIndexed1
						: NPixelFormat.RgbA8UIndexed1);
					format = PixelFormats.Indexed1;
					break;
				}
			}
			else if (pixelFormat.PixelType == NPixelType.Grayscale
				&& pixelFormat.ExtraChannel == NExtraChannel.None)
			{
				switch (pixelFormat.BitsPerChannel)
				{
				// Any grayscale depth not listed, for example 32 or 12, falls back to 32-bit
				// float.
				default:
					pixelFormat = NPixelFormat.Grayscale32F;
					format = PixelFormats.Gray32Float;
					break;
				case 16:
					pixelFormat = NPixelFormat.Grayscale16U;
					format = PixelFormats.Gray16;
					break;
				case 8:
					pixelFormat = NPixelFormat.Grayscale8U;
					format = PixelFormats.Gray8;
					break;
				case 4:
					pixelFormat = NPixelFormat.Grayscale4U;
					format = PixelFormats.Gray4;
					break;
				case 2:
					pixelFormat = NPixelFormat.Grayscale2U;
					format = PixelFormats.Gray2;
					break;
				case 1:
					pixelFormat = NPixelFormat.Grayscale1U;
					format = PixelFormats.BlackWhite;
					break;
				}
			}
			else if (pixelFormat.ExtraChannel == NExtraChannel.Alpha)
			{
				switch (pixelFormat.BitsPerChannel)
				{
				default:
					pixelFormat = NPixelFormat.RgbA32F;
					format = PixelFormats.Rgba128Float;
					break;
				case 16:
					pixelFormat = NPixelFormat.RgbA16U;
					format = PixelFormats.Rgba64;
					break;
				case 8:
					pixelFormat = NPixelFormat.RgbA8U;
					format = PixelFormats.Bgra32;
					flags |= 1u << 8;
					break;
				}
			}
			else if (pixelFormat.ExtraChannel == NExtraChannel.AssociatedAlpha)
			{
				switch (pixelFormat.BitsPerChannel)
				{
				default:
					pixelFormat = NPixelFormat.RgbA32F;
					format = PixelFormats.Prgba128Float;
					break;
				case 16:
					pixelFormat = NPixelFormat.RgbA16U;
					format = PixelFormats.Prgba64;
					break;
				case 8:
					pixelFormat = NPixelFormat.RgbPA8U;
					format = PixelFormats.Pbgra32;
					flags |= 1u << 8;
					break;
				}
			}
			else
			{
				// Non-grayscale images with no alpha channel; depths other than 16 or 8 share the
				// float RGBA pair used for premultiplied alpha.
				switch (pixelFormat.BitsPerChannel)
				{
				default:
					pixelFormat = NPixelFormat.RgbA32F;
					format = PixelFormats.Prgba128Float;
					break;
				case 16:
					pixelFormat = NPixelFormat.Rgb16U;
					format = PixelFormats.Rgb48;
					break;
				case 8:
					pixelFormat = NPixelFormat.Rgb8U;
					format = PixelFormats.Bgr24;
					flags |= 1u << 8;
					break;
				}
			}
			int paletteSize;
			using (var pNPalette = image.ExportPalette(pixelFormat, null, null, 0, out paletteSize))
			{
				bool paletteDiffers = false;
				Color[] pPalette = null;
				if (pixelFormat.IsIndexed)
				{
					pPalette = new Color[paletteSize];
					var ptr = pNPalette.Ptr;
					if (pixelFormat.ExtraChannel == NExtraChannel.None)
					{
						// Entries are packed RGB, 3 bytes each; with 16 entries the loop reads 48
						// bytes.
						for (int i = 0; i != paletteSize; i++)
						{
							pPalette[i] = Color.FromRgb(
								System.Runtime.InteropServices.Marshal.ReadByte(ptr, 0),
								System.Runtime.InteropServices.Marshal.ReadByte(ptr, 1),
								System.Runtime.InteropServices.Marshal.ReadByte(ptr, 2)
							);
							ptr = new IntPtr(ptr.ToInt64() + 3L);
						}
					}
					else
					{
						// Entries are packed RGBA, 4 bytes each, so alpha is at offset 3 and is
						// read first for FromArgb.
						for (int i = 0; i != paletteSize; i++)
						{
							pPalette[i] = Color.FromArgb(
								System.Runtime.InteropServices.Marshal.ReadByte(ptr, 3),
								System.Runtime.InteropServices.Marshal.ReadByte(ptr, 0),
								System.Runtime.InteropServices.Marshal.ReadByte(ptr, 1),
								System.Runtime.InteropServices.Marshal.ReadByte(ptr, 2)
							);
							ptr = new IntPtr(ptr.ToInt64() + 4L);
						}
					}

					// Short-circuit order matters: Palette is only read once the bitmap exists and
					// already has the same format.
					if ((bitmap == null) ||
							(bitmap.Format != format) ||
							(bitmap.Palette.Colors.Count != paletteSize))
					{
						paletteDiffers = true;
					}
					else
					{
						var colors = bitmap.Palette.Colors;
						for (int i = 0; i < paletteSize; i++)
						{
							if (pPalette[i] != colors[i])
							{
								paletteDiffers = true;
								break;
							}
						}
					}
				}

				// When resolution is only an aspect ratio, DPI is 0; otherwise, for example, a 300
				// horizontal resolution gives dpiX 300.
				double dpiX = image.ResolutionIsAspectRatio ? 0 : image.HorzResolution;
				double dpiY = image.ResolutionIsAspectRatio ? 0 : image.VertResolution;
				if ((bitmap == null) ||
						(bitmap.PixelWidth != image.Width) ||
						(bitmap.PixelHeight != image.Height) ||
						(bitmap.Format != format) ||
						paletteDiffers ||
						(Math.Abs(dpiX - bitmap.DpiX) > double.Epsilon) ||
						(Math.Abs(dpiY - bitmap.DpiY) > double.Epsilon))
				{
					bitmap = new WriteableBitmap((int)image.Width, (int)image.Height, dpiX, dpiY, format, pPalette == null ? null : new BitmapPalette(pPalette));
				}

				bitmap.Lock();
				try
				{
					// Size is computed in long: a stride of 3000 times 2000 rows gives 6,000,000
					// bytes without int overflow.
					using (var buffer = new Neurotec.IO.NBuffer(bitmap.BackBuffer, (long)bitmap.BackBufferStride * (long)(int)height, false))
					{
						image.CopyTo(
							0,
							0,
							pixelFormat,
							null,
							null,
							pNPalette,
							paletteSize,
							width,
							height,
							bitmap.BackBufferStride,
							new Neurotec.IO.NBuffer[] { buffer },
							0,
							0,
							width,
							height,
							flags);
					}
					// Marks the whole bitmap changed so WPF redraws it; this must happen while the
					// bitmap is still locked.
					bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
				}
				finally
				{
					// Unlocking in finally keeps the bitmap usable even if CopyTo throws.
					bitmap.Unlock();
				}
			}
			return bitmap;
		}

		public static BitmapSource ToBitmapSource(this NImage image)
		{
			// Typed null: the GDI twin WriteTo(this NImage, Bitmap) in Neurotec.Media also takes a null.
			return image.WriteTo((WriteableBitmap)null);
		}
	}
}
