using System;
using Neurotec.Images;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Neurotec.Biometrics.Gui
{
	/// <summary>Holds image, its resolution and rotation.</summary>
	public class NViewImage : IDisposable
	{
		/// <summary>
		/// Owned here: disposed when the image is cleared and in Dispose.
		/// </summary>
		private Bitmap _bitmap;
		private Matrix _transform;
		/// <summary>
		/// True when the effective rotation is 90 degrees; width, height and resolutions are then
		/// reported swapped.
		/// </summary>
		private bool _oddQuadrant;
		private bool _rotateFlipImage = true;

		// NOTE: Rotation is checked, not calculated.
		private void UpdateTransform(NImage image)
		{
			// With RotateFlipImage off, no rotation or flip is applied. Minimizing must leave only
			// no rotation or 90 degrees, with flips carrying the rest; anything else throws.
			NImageRotateFlipType rotateFlipType = (RotateFlipImage) ? NImageInfo.MinimizeImageRotateFlipTypeRotation(image.Info.Transform) : NImageRotateFlipType.None;
			NImageRotateFlipType rotateType = NImageInfo.GetImageRotateFlipTypeRotateType(rotateFlipType);
			if (rotateType == NImageRotateFlipType.Rotate90) _oddQuadrant = true;
			else if (rotateType == NImageRotateFlipType.None) _oddQuadrant = false;
			else throw new NotImplementedException("Rotation must have been minimized, and has been not.");
			NImageRotateFlipType flipType = NImageInfo.GetImageRotateFlipTypeFlipType(rotateFlipType);
			// A horizontal flip maps x to width minus x, so with width 640, x 10 becomes 630. A
			// vertical flip does the same with y and height.
			float xx = 1, yx = 0, xy = 0, yy = 1, dx = 0, dy = 0;
			if ((flipType & NImageRotateFlipType.FlipHorizontal) == NImageRotateFlipType.FlipHorizontal)
			{
				xx = -1;
				dx = image.Width;
			}
			else xx = 1;
			if ((flipType & NImageRotateFlipType.FlipVertical) == NImageRotateFlipType.FlipVertical)
			{
				yy = -1;
				dy = image.Height;
			}
			else yy = 1;
			_transform = new Matrix(xx, yx, xy, yy, dx, dy);
			// RotateAt prepends by default, so points are turned about the image centre before the
			// flip applies. For 640 by 480 the centre is 320, 240.
			if (_oddQuadrant) _transform.RotateAt(90, new PointF(((float)image.Width) / 2, ((float)image.Height) / 2));
		}

		/// <summary>Constructs new instance of NViewImage.</summary>
		public NViewImage()
		{
			_transform = new Matrix();
		}

		/// <summary>Gets or sets whether control handles rotation and flip of image.</summary>
		public bool RotateFlipImage
		{
			get { return _rotateFlipImage; }
			set { _rotateFlipImage = value; }
		}

		/// <summary>Gets or sets bitmap that matches underlying NImage.</summary>
		/// <remarks>Bitmap rotation or flip may be odd.</remarks>
		public Bitmap Bitmap
		{
			get { return _bitmap; }
			set { _bitmap = value; }
		}

		/// <summary>Sets underlying NImage.</summary>
		/// <remarks>Setting image also updates transform matrix that is obtained from image info.</remarks>
		public NImage Image
		{
			set
			{
				// Clearing disposes the bitmap; Width and Height then read 0 and the resolutions
				// read 1.
				if (value == null)
				{
					if (_bitmap != null)
					{
						_bitmap.Dispose();
						_bitmap = null;
					}
					return;
				}
				// The transform is rebuilt on every assignment, so a RotateFlipImage change
				// applies from the next image.
				Bitmap = value.WriteTo(_bitmap);
				UpdateTransform(value);
			}
		}

		/// <summary>Gets width of the Bitmap that accounts for rotation.</summary>
		[System.ComponentModel.Browsable(false)]
		public int Width
		{
			get
			{
				if (_bitmap == null) return 0;
				else if (_oddQuadrant) return _bitmap.Height;
				else return _bitmap.Width;
			}
		}
		/// <summary>Gets height of the Bitmap that accounts for rotation.</summary>
		[System.ComponentModel.Browsable(false)]
		public int Height
		{
			get
			{
				if (_bitmap == null) return 0;
				else if (_oddQuadrant) return _bitmap.Width;
				else return _bitmap.Height;
			}
		}

		/// <summary>Gets horizontal resolution of the Bitmap that accounts for rotation.</summary>
		[System.ComponentModel.Browsable(false)]
		public float HorizontalResolution
		{
			get
			{
				if (_bitmap == null) return 1;
				else if (_oddQuadrant) return _bitmap.VerticalResolution;
				else return _bitmap.HorizontalResolution;
			}
		}
		/// <summary>Gets vertical resolution of the Bitmap that accounts for rotation.</summary>
		[System.ComponentModel.Browsable(false)]
		public float VerticalResolution
		{
			get
			{
				if (_bitmap == null) return 1;
				else if (_oddQuadrant) return _bitmap.HorizontalResolution;
				else return _bitmap.VerticalResolution;
			}
		}

		/// <summary>Check whether bitmap is empty.</summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsEmpty
		{
			get { return _bitmap == null; }
		}

		/// <summary>Check whether bitmap is rotated 90 degree.</summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsOddQuadrantRotate
		{
			get { return _oddQuadrant; }
		}

		/// <summary>Gets image transform matrix.</summary>
		public Matrix Transform
		{
			// A copy is returned, so callers can alter or dispose it without touching the stored
			// matrix.
			get { return _transform.Clone(); }
		}

		#region IDisposable Members

		/// <summary>Implements IDisposable interface.</summary>
		public void Dispose()
		{
			if (_bitmap != null) _bitmap.Dispose();
		}

		#endregion
	}
}
