using System;
using System.Runtime.InteropServices;
using System.Text;
using Neurotec.Interop;

namespace Neurotec.Images
{
	public static class NImages
	{
		#region Public static properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NImagesTypeOf, true); } }

		#endregion

		#region Private static methods

		[DllImport("NMedia")]
		private static extern int NImagesTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NImagesGetGrayscaleColorWrapperEx(HNObject hImage, [In] ref NRgb minColor, [In] ref NRgb maxColor, out HNObject hDstImage);

		[DllImport("NMedia")]
		private static extern int NImagesRecolorImage(HNObject hImage, NPixelFormat pixelFormat, HNObject hMinValue, HNObject hMaxValue, out HNObject hDstImage);

		#endregion

		#region Public static methods

		static NImages()
		{
			NTypeMap.Add(NImagesTypeOf, typeof(NImages), new Type[] { typeof(NImage) });
		}

		/// <summary>Obtains OpenFileDialog style complete filter string containing all image file formats that supports read.</summary>
		/// <returns>OpenFileDialog-like filter string.</returns>
		public static string GetOpenFileFilter()
		{
			var sb = new StringBuilder();
			foreach (var imageFormat in NImageFormat.Formats)
			{
				if (imageFormat.CanRead)
				{
					// A separator goes only between entries, so with readable formats "*.bmp" and
					// "*.png" the result is "*.bmp;*.png" with no leading ';'; with no readable
					// format it is empty.
					if (sb.Length != 0)
					{
						sb.Append(';');
					}
					sb.Append(imageFormat.FileFilter);
				}
			}
			return sb.ToString();
		}

		/// <summary>Obtains SaveFileDialog style complete filter string containing all image file formats that supports write.</summary>
		/// <returns>SaveFileDialog-like filter string.</returns>
		public static string GetSaveFileFilter()
		{
			var sb = new StringBuilder();
			foreach (var imageFormat in NImageFormat.Formats)
			{
				if (imageFormat.CanWrite)
				{
					// Same joining rule as the open filter, but over formats that can write.
					if (sb.Length != 0)
					{
						sb.Append(';');
					}
					sb.Append(imageFormat.FileFilter);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Obtains OpenFileDialog style filter string containing all image file formats that supports read and each individual format.
		/// </summary>
		/// <example>
		/// <para>Usage example:</para>
		/// OpenFileDialog dialog = new OpenFileDialog();<br/>
		/// dialog.Filter = NImages.GetOpenFileFilterString(false, true);
		/// </example>
		/// <param name="addAllImage">Whether to include all image files format in filter string.</param>
		/// <param name="addAllFiles">Whether to include * or *.* filter.</param>
		/// <returns>OpenFileDialog-like filter string.</returns>
		public static string GetOpenFileFilterString(bool addAllImage, bool addAllFiles)
		{
			StringBuilder sb = new StringBuilder();
			if (addAllImage)
			{
				// The combined pattern is used both as the label text and as the pattern, e.g.
				// "All Image Files (*.bmp;*.png)|*.bmp;*.png".
				sb.AppendFormat("All Image Files ({0})|{0}", GetOpenFileFilter());
			}
			foreach (var imageFormat in NImageFormat.Formats)
			{
				if (imageFormat.CanRead)
				{
					// Entries are joined with '|', because dialog filters alternate label and
					// pattern; checking Length also covers the case where the all-images entry was
					// added first.
					if (sb.Length != 0)
					{
						sb.Append('|');
					}
					sb.AppendFormat("{0} Files ({1})|{1}", imageFormat.Name, imageFormat.FileFilter);
				}
			}
			if (addAllFiles)
			{
				// This is appended with a leading '|' even when nothing came before, so with
				// addAllImage false and no readable formats the string starts with '|'.
				sb.Append("|All Files (*.*)|*.*");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Obtains SaveFileDialog style filter string containing all image file formats that supports write and each individual format.
		/// </summary>
		/// <example>
		/// <para>Usage example:</para>
		/// SaveFileDialog dialog = new SaveFileDialog();<br/>
		/// dialog.Filter = NImages.GetSaveFileFilterString();
		/// </example>
		/// <returns>SaveFileDialog-like filter string.</returns>
		public static string GetSaveFileFilterString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var imageFormat in NImageFormat.Formats)
			{
				if (imageFormat.CanWrite)
				{
					if (sb.Length != 0)
					{
						sb.Append('|');
					}
					sb.AppendFormat("{0} Files ({1})|{1}", imageFormat.Name, imageFormat.FileFilter);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Wraps the indexed 16-bit grayscale image with a color image,
		/// so that image can be viewed with a color replacement for
		/// each 16-bit value.
		/// </summary>
		/// <param name="image">Image to wrap.</param>
		/// <param name="minColor">Color of the minimum indexed color value in the image.</param>
		/// <param name="maxColor">Color of the maximum indexed color value in the image.</param>
		/// <returns>Wrapped color image.</returns>
		public static NImage GetGrayscaleColorWrapper(NImage image, NRgb minColor, NRgb maxColor)
		{
			// Null is rejected here, before image.SafeHandle is dereferenced.
			if (image == null) throw new ArgumentNullException("image");

			HNObject hImage;
			// The colours are passed by reference only because the native signature takes
			// pointers; they are local copies, so the caller's values are not changed.
			NResult.Check(NImagesGetGrayscaleColorWrapperEx(image.SafeHandle, ref minColor, ref maxColor, out hImage));
			try
			{
				return NObject.FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage?.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Re-distribute the values in 16-bit grayscale image to another pixel format.
		/// </summary>
		/// <param name="image">Grayscale 16-bit image to be redistributed.</param>
		/// <param name="pixelFormat">Pixel format to redistribute the image within.</param>
		/// <param name="minValue">Minimal value that may be found in the image.</param>
		/// <param name="maxValue">Maximal value that may be found in the image.</param>
		public static NImage RecolorImage(NImage image, NPixelFormat pixelFormat, Array minValue, Array maxValue)
		{
			if (image == null) throw new ArgumentNullException("image");

			// Both bounds are converted into native arrays that exist only for the duration of the
			// call and are disposed when the block ends.
			using (var min = NArray.FromArray(minValue))
			using (var max = NArray.FromArray(maxValue))
			{
				HNObject hImage;
				// ToHandle is used for the bounds, so whatever NArray.FromArray returns for a null
				// array is passed through without a null check here.
				NResult.Check(NImagesRecolorImage(image.SafeHandle, pixelFormat, NObject.ToHandle(min), NObject.ToHandle(max), out hImage));
				try
				{
					return NObject.FromHandle<NImage>(hImage);
				}
				catch
				{
					hImage?.Dispose();
					throw;
				}
			}
		}

		#endregion
	}
}
