/*
 * Converts an NImage into a WPF WriteableBitmap. First the source pixel format is mapped to a pair
 * of formats: one NPixelFormat to export in, and one matching WPF PixelFormat. Then, for indexed
 * formats, the exported palette is read into WPF colors. A bitmap the caller passes in is reused
 * only when its size, format, palette and DPI all match; otherwise a new one is made. Pixels are
 * then copied straight into the bitmap's locked back buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Neurotec.IO;
using Neurotec.Media;

namespace Neurotec.Images
{
	public static class WpfExtensions
	{
		/// <summary>
		/// Returns either the given bitmap, refilled, or a new one, so callers should keep the
		/// returned reference. Throws NotSupportedException for an undefined pixel type or for
		/// dimensions above Int32.MaxValue, which the int-based WPF constructor cannot take.
		/// </summary>
		public static WriteableBitmap WriteTo(this NImage image, WriteableBitmap bitmap)
		{
			NPixelFormat nPixelFormat = image.PixelFormat;
			PixelFormat pixelFormat;
			uint flags = 0u;
			uint width = image.Width;
			uint height = image.Height;
			if (nPixelFormat.PixelType == NPixelType.Undefined)
			{
				throw new NotSupportedException("NImage with undefined pixel type conversion to Bitmap is not supported");
			}
			if (width > 2147483647u || height > 2147483647u)
			{
				throw new NotSupportedException("NImage with dimensions greater than Int32.MaxValue conversion to WritableBitmap is not supported");
			}
			// Indexed images keep their index depth, and the palette is widened to 8-bit RGB or
			// RGBA. For example, a 4-bit index with an alpha extra channel becomes RgbA8UIndexed4
			// and Indexed4. Any depth other than 1, 2 or 4 falls to 8.
			if (nPixelFormat.IsIndexed)
			{
				switch (nPixelFormat.BitsPerIndex)
				{
				case 1:
					nPixelFormat = ((nPixelFormat.ExtraChannel == NExtraChannel.None) ? NPixelFormat.Rgb8UIndexed1 : NPixelFormat.RgbA8UIndexed1);
					pixelFormat = PixelFormats.Indexed1;
					break;
				case 2:
					nPixelFormat = ((nPixelFormat.ExtraChannel == NExtraChannel.None) ? NPixelFormat.Rgb8UIndexed2 : NPixelFormat.RgbA8UIndexed2);
					pixelFormat = PixelFormats.Indexed2;
					break;
				case 4:
					nPixelFormat = ((nPixelFormat.ExtraChannel == NExtraChannel.None) ? NPixelFormat.Rgb8UIndexed4 : NPixelFormat.RgbA8UIndexed4);
					pixelFormat = PixelFormats.Indexed4;
					break;
				default:
					nPixelFormat = ((nPixelFormat.ExtraChannel == NExtraChannel.None) ? NPixelFormat.Rgb8UIndexed8 : NPixelFormat.RgbA8UIndexed8);
					pixelFormat = PixelFormats.Indexed8;
					break;
				}
			}
			else if (nPixelFormat.PixelType == NPixelType.Grayscale && nPixelFormat.ExtraChannel == NExtraChannel.None)
			{
				switch (nPixelFormat.BitsPerChannel)
				{
				case 1:
					nPixelFormat = NPixelFormat.Grayscale1U;
					pixelFormat = PixelFormats.BlackWhite;
					break;
				case 2:
					nPixelFormat = NPixelFormat.Grayscale2U;
					pixelFormat = PixelFormats.Gray2;
					break;
				case 4:
					nPixelFormat = NPixelFormat.Grayscale4U;
					pixelFormat = PixelFormats.Gray4;
					break;
				case 8:
					nPixelFormat = NPixelFormat.Grayscale8U;
					pixelFormat = PixelFormats.Gray8;
					break;
				case 16:
					nPixelFormat = NPixelFormat.Grayscale16U;
					pixelFormat = PixelFormats.Gray16;
					break;
				// Any depth other than 1, 2, 4, 8 or 16, such as 32, is exported as 32-bit float
				// grayscale.
				default:
					nPixelFormat = NPixelFormat.Grayscale32F;
					pixelFormat = PixelFormats.Gray32Float;
					break;
				}
			}
			else if (nPixelFormat.ExtraChannel == NExtraChannel.Alpha)
			{
				switch (nPixelFormat.BitsPerChannel)
				{
				case 8:
					nPixelFormat = NPixelFormat.RgbA8U;
					pixelFormat = PixelFormats.Bgra32;
					// Flag 0x100 is passed through to CopyTo, and it is set only for the 8-bit
					// colour cases that map to the Bgra32, Pbgra32 and Bgr24 formats.
					flags |= 0x100u;
					break;
				case 16:
					nPixelFormat = NPixelFormat.RgbA16U;
					pixelFormat = PixelFormats.Rgba64;
					break;
				default:
					nPixelFormat = NPixelFormat.RgbA32F;
					pixelFormat = PixelFormats.Rgba128Float;
					break;
				}
			}
			else if (nPixelFormat.ExtraChannel == NExtraChannel.PAlpha)
			{
				switch (nPixelFormat.BitsPerChannel)
				{
				case 8:
					nPixelFormat = NPixelFormat.RgbPA8U;
					pixelFormat = PixelFormats.Pbgra32;
					flags |= 0x100u;
					break;
				case 16:
					nPixelFormat = NPixelFormat.RgbA16U;
					pixelFormat = PixelFormats.Prgba64;
					break;
				default:
					nPixelFormat = NPixelFormat.RgbA32F;
					pixelFormat = PixelFormats.Prgba128Float;
					break;
				}
			}
			else
			{
				switch (nPixelFormat.BitsPerChannel)
				{
				case 8:
					nPixelFormat = NPixelFormat.Rgb8U;
					pixelFormat = PixelFormats.Bgr24;
					flags |= 0x100u;
					break;
				case 16:
					nPixelFormat = NPixelFormat.Rgb16U;
					pixelFormat = PixelFormats.Rgb48;
					break;
				default:
					nPixelFormat = NPixelFormat.RgbA32F;
					pixelFormat = PixelFormats.Prgba128Float;
					break;
				}
			}
			int paletteCount;
			using (NBuffer nBuffer = image.ExportPalette(nPixelFormat, null, null, 0u, out paletteCount))
			{
				bool flag = false;
				Color[] array = null;
				if (nPixelFormat.IsIndexed)
				{
					// The palette buffer holds packed entries, 3 bytes each (R, G, B) without
					// alpha, or 4 bytes (R, G, B, A) with it. A pointer walks the buffer one entry
					// at a time.
					array = new Color[paletteCount];
					IntPtr intPtr = nBuffer.Ptr;
					if (nPixelFormat.ExtraChannel == NExtraChannel.None)
					{
						for (int i = 0; i != paletteCount; i++)
						{
							array[i] = System.Windows.Media.Color.FromRgb(Marshal.ReadByte(intPtr, 0), Marshal.ReadByte(intPtr, 1), Marshal.ReadByte(intPtr, 2));
							intPtr = (IntPtr)(intPtr.ToInt64() + 3);
						}
					}
					else
					{
						for (int j = 0; j != paletteCount; j++)
						{
							// Alpha is read from byte 3 but passed first, because FromArgb takes
							// alpha before red, green and blue.
							array[j] = System.Windows.Media.Color.FromArgb(Marshal.ReadByte(intPtr, 3), Marshal.ReadByte(intPtr, 0), Marshal.ReadByte(intPtr, 1), Marshal.ReadByte(intPtr, 2));
							intPtr = (IntPtr)(intPtr.ToInt64() + 4);
						}
					}
					// A WPF bitmap's palette is fixed when it is created, so any difference in
					// count or in a single colour forces a new bitmap.
					if (bitmap == null || bitmap.Format != pixelFormat || bitmap.Palette.Colors.Count != paletteCount)
					{
						flag = true;
					}
					else
					{
						IList<System.Windows.Media.Color> colors = bitmap.Palette.Colors;
						for (int k = 0; k < paletteCount; k++)
						{
							if (array[k] != colors[k])
							{
								flag = true;
								break;
							}
						}
					}
				}
				// When the resolution is only an aspect ratio, both DPI values are set to 0 and
				// are not taken as real DPI.
				double num = ((!image.ResolutionIsAspectRatio) ? ((double)image.HorzResolution) : 0.0);
				double num2 = ((!image.ResolutionIsAspectRatio) ? ((double)image.VertResolution) : 0.0);
				// Reuse needs an exact match. Any difference in width, height, format, palette or
				// DPI allocates a fresh bitmap, which drops the caller's one.
				if (bitmap == null || bitmap.PixelWidth != image.Width || bitmap.PixelHeight != image.Height || bitmap.Format != pixelFormat || flag || Math.Abs(num - bitmap.DpiX) > double.Epsilon || Math.Abs(num2 - bitmap.DpiY) > double.Epsilon)
				{
					bitmap = new WriteableBitmap((int)image.Width, (int)image.Height, num, num2, pixelFormat, (array == null) ? null : new BitmapPalette(array));
				}
				bitmap.Lock();
				try
				{
					// The buffer wraps the back buffer's memory with no copy. Its size is stride
					// times height, for example 300 × 100 = 30000 bytes. The 64-bit multiply keeps
					// large images from overflowing int.
					using (NBuffer nBuffer2 = new NBuffer(bitmap.BackBuffer, (long)bitmap.BackBufferStride * (long)height, false))
					{
						image.CopyTo(0u, 0u, nPixelFormat, null, null, nBuffer, paletteCount, width, height, bitmap.BackBufferStride, new NBuffer[1] { nBuffer2 }, 0u, 0u, width, height, flags);
					}
					// Marking the whole area dirty makes WPF redraw the new pixels once the bitmap
					// is unlocked.
					bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
				}
				finally
				{
					// Unlock runs in finally, so a failed copy does not leave the bitmap locked.
					bitmap.Unlock();
				}
				return bitmap;
			}
		}

		public static BitmapSource ToBitmapSource(this NImage image)
		{
			// Passing null always builds a new bitmap.
			return image.WriteTo(null);
		}
	}
}
