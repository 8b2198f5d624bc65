using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Media;

namespace Neurotec.Images
{
	/// <summary>
	/// NImage to and from System.Drawing bitmaps, the GDI twin of the WPF extensions: the pixel
	/// format is chosen from the image's, the palette is exported, and the pixels are copied
	/// straight into (or out of) the locked bitmap data. GDI keeps 24- and 32-bit colour as BGR(A),
	/// hence the swap-channels flags.
	/// </summary>
	public static class GdiExtensions
	{
		/// <summary>
		/// Writes the image into bitmap when its size and format still fit, otherwise into a new
		/// bitmap; the caller must use the returned one.
		/// </summary>
		public static Bitmap WriteTo(this NImage image, Bitmap bitmap)
		{
			if (image == null) throw new ArgumentNullException("image");
			NPixelFormat pixelFormat = image.PixelFormat;
			PixelFormat format;
			uint flags = 0;
			uint width = image.Width;
			uint height = image.Height;
			if (pixelFormat.PixelType == NPixelType.Undefined)
			{
				throw new NotSupportedException("NImage with undefined pixel type conversion to Bitmap is not supported");
			}
			if (width > int.MaxValue || height > int.MaxValue)
			{
				throw new NotSupportedException("NImage with dimensions greater than Int32.MaxValue conversion to Bitmap is not supported");
			}
			// GDI has no 2-bit indexed format and no grayscale one: 2-bit indices widen to 4 bits,
			// and grayscale becomes 1- or 8-bit indexed with a gray palette.
			bool grayPalette = false;
			if (pixelFormat.IsIndexed)
			{
				switch (pixelFormat.BitsPerIndex)
				{
				case 1:
					pixelFormat = NPixelFormat.Rgb8UIndexed1;
					format = PixelFormat.Format1bppIndexed;
					break;
				case 2:
				case 4:
					pixelFormat = NPixelFormat.Rgb8UIndexed4;
					format = PixelFormat.Format4bppIndexed;
					break;
				default:
					pixelFormat = NPixelFormat.Rgb8UIndexed8;
					format = PixelFormat.Format8bppIndexed;
					break;
				}
			}
			else if (pixelFormat.PixelType == NPixelType.Grayscale && pixelFormat.ExtraChannel == NExtraChannel.None)
			{
				grayPalette = true;
				if (pixelFormat.BitsPerChannel == 1)
				{
					pixelFormat = NPixelFormat.Grayscale1U;
					format = PixelFormat.Format1bppIndexed;
				}
				else
				{
					pixelFormat = NPixelFormat.Grayscale8U;
					format = PixelFormat.Format8bppIndexed;
				}
			}
			else if (pixelFormat.ExtraChannel == NExtraChannel.Alpha)
			{
				pixelFormat = NPixelFormat.RgbA8U;
				format = PixelFormat.Format32bppArgb;
				flags |= NImage.FlagDstSwapChannels;
			}
			else if (pixelFormat.ExtraChannel == NExtraChannel.PAlpha)
			{
				pixelFormat = NPixelFormat.RgbPA8U;
				format = PixelFormat.Format32bppPArgb;
				flags |= NImage.FlagDstSwapChannels;
			}
			else
			{
				pixelFormat = NPixelFormat.Rgb8U;
				format = PixelFormat.Format24bppRgb;
				flags |= NImage.FlagDstSwapChannels;
			}

			if (bitmap == null || bitmap.Width != (int)width || bitmap.Height != (int)height || bitmap.PixelFormat != format)
			{
				bitmap = new Bitmap((int)width, (int)height, format);
			}
			if (!image.ResolutionIsAspectRatio && image.HorzResolution > 0 && image.VertResolution > 0)
			{
				bitmap.SetResolution(image.HorzResolution, image.VertResolution);
			}

			int paletteSize = 0;
			NBuffer palette = pixelFormat.IsIndexed ? image.ExportPalette(pixelFormat, null, null, 0, out paletteSize) : null;
			try
			{
				if (grayPalette || pixelFormat.IsIndexed)
				{
					// A bitmap's palette is a copy: it is filled and then assigned back.
					ColorPalette colors = bitmap.Palette;
					int count = colors.Entries.Length;
					for (int i = 0; i < count; i++)
					{
						if (grayPalette)
						{
							int level = count == 2 ? i * 255 : i;
							colors.Entries[i] = Color.FromArgb(level, level, level);
						}
						else if (i < paletteSize)
						{
							IntPtr entry = palette.Ptr + i * 3;
							colors.Entries[i] = Color.FromArgb(Marshal.ReadByte(entry, 0), Marshal.ReadByte(entry, 1), Marshal.ReadByte(entry, 2));
						}
						else
						{
							colors.Entries[i] = Color.Black;
						}
					}
					bitmap.Palette = colors;
				}

				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, (int)width, (int)height), ImageLockMode.WriteOnly, format);
				try
				{
					using (var buffer = new NBuffer(data.Scan0, (long)data.Stride * (long)(int)height, false))
					{
						image.CopyTo(0, 0, pixelFormat, null, null, palette, paletteSize, width, height, data.Stride, new NBuffer[] { buffer }, 0, 0, width, height, flags);
					}
				}
				finally
				{
					bitmap.UnlockBits(data);
				}
			}
			finally
			{
				if (palette != null) palette.Dispose();
			}
			return bitmap;
		}

		/// <summary>
		/// Reads a bitmap into a new image: 24- and 32-bit colour as RGB(A), indexed bitmaps
		/// through their palette (to grayscale when every entry is gray), any other format after
		/// conversion to 32-bit ARGB.
		/// </summary>
		internal static NImage FromBitmap(Bitmap bitmap)
		{
			if (bitmap == null) throw new ArgumentNullException("bitmap");
			NPixelFormat srcPixelFormat, dstPixelFormat;
			uint flags = 0;
			byte[] palette = null;
			switch (bitmap.PixelFormat)
			{
			case PixelFormat.Format24bppRgb:
				srcPixelFormat = dstPixelFormat = NPixelFormat.Rgb8U;
				flags |= NImage.FlagSrcSwapChannels;
				break;
			case PixelFormat.Format32bppArgb:
				srcPixelFormat = dstPixelFormat = NPixelFormat.RgbA8U;
				flags |= NImage.FlagSrcSwapChannels;
				break;
			case PixelFormat.Format32bppPArgb:
				srcPixelFormat = dstPixelFormat = NPixelFormat.RgbPA8U;
				flags |= NImage.FlagSrcSwapChannels;
				break;
			case PixelFormat.Format1bppIndexed:
			case PixelFormat.Format4bppIndexed:
			case PixelFormat.Format8bppIndexed:
				srcPixelFormat = bitmap.PixelFormat == PixelFormat.Format1bppIndexed ? NPixelFormat.Rgb8UIndexed1
					: bitmap.PixelFormat == PixelFormat.Format4bppIndexed ? NPixelFormat.Rgb8UIndexed4 : NPixelFormat.Rgb8UIndexed8;
				Color[] entries = bitmap.Palette.Entries;
				palette = new byte[entries.Length * 3];
				bool gray = true;
				for (int i = 0; i < entries.Length; i++)
				{
					palette[i * 3] = entries[i].R;
					palette[i * 3 + 1] = entries[i].G;
					palette[i * 3 + 2] = entries[i].B;
					gray &= entries[i].R == entries[i].G && entries[i].G == entries[i].B;
				}
				dstPixelFormat = !gray ? NPixelFormat.Rgb8U
					: bitmap.PixelFormat == PixelFormat.Format1bppIndexed ? NPixelFormat.Grayscale1U : NPixelFormat.Grayscale8U;
				break;
			default:
				using (Bitmap argb = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format32bppArgb))
				{
					return FromBitmap(argb);
				}
			}

			uint width = (uint)bitmap.Width;
			uint height = (uint)bitmap.Height;
			NImage image = NImage.Create(dstPixelFormat, width, height, 0);
			try
			{
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
				try
				{
					using (var buffer = new NBuffer(data.Scan0, (long)data.Stride * (long)bitmap.Height, false))
					using (var paletteBuffer = palette == null ? null : new NBuffer(palette))
					{
						image.CopyFrom(srcPixelFormat, null, null, paletteBuffer, palette == null ? 0 : palette.Length / 3, width, height, data.Stride, new NBuffer[] { buffer }, 0, 0, 0, 0, width, height, flags);
					}
				}
				finally
				{
					bitmap.UnlockBits(data);
				}
				return image;
			}
			catch
			{
				image.Dispose();
				throw;
			}
		}
	}
}
