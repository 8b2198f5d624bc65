/*
 * Shows the image of one finger view record in a pannable view, or a white crossed-out placeholder
 * with the decoding error text. Setting Record disposes the previous bitmap, works out the size,
 * decodes the image and passes the size to DataChanged. OnPaint only reads the bitmap, error and
 * size fields.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Neurotec.Gui;

namespace Neurotec.Biometrics.Standards.Gui
{
	public class FIView : NView
	{
		#region Private fields

		private FirFingerView _record = null;
		private int _w;
		private int _h;
		private Bitmap _bitmap = null;
		private System.Exception _imageError = null;
		private System.ComponentModel.IContainer components;

		#endregion

		public FIView()
		{
			this.FeatureColor = Color.Red;
			this.InitializeComponent();
			this.CanPan = true;
		}

		#region Protected methods

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			this.PrepareGraphics(g, new Matrix());
			SmoothingMode oldSmoothing = g.SmoothingMode;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			if (_bitmap != null)
			{
				g.DrawImage(_bitmap, 0, 0, _bitmap.Width, _bitmap.Height);
			}
			else if (_imageError != null)
			{
				// The placeholder fills the reported size and is crossed corner to corner.
				g.FillRectangle(Brushes.White, 0, 0, _w, _h);
				Pen pen = Pens.Red;
				g.DrawLine(pen, 0, 0, _w - 1, _h - 1);
				g.DrawLine(pen, 0, _h - 1, _w - 1, 0);
				DrawText(g, _imageError.ToString(), Font, Brushes.Black, new RectangleF(0, 0, _w, _h));
			}

			g.SmoothingMode = oldSmoothing;

			base.OnPaint(e);
		}

		#endregion

		#region Public properties

		[Category("Appearance")]
		public Color FeatureColor { get; set; }

		public FirFingerView Record
		{
			get
			{
				return _record;
			}
			set
			{
				if (_bitmap != null)
				{
					_bitmap.Dispose();
					_bitmap = null;
				}
				_imageError = null;

				_record = value;

				if (value == null)
				{
					_w = 0;
					_h = 0;
				}
				else
				{
					// For VersionIsoG3Y2019 records the size starts at 0 and is taken from the
					// decoded image; other versions use the header line lengths.
					_w = _record.Version == FIRecord.VersionIsoG3Y2019 ? 0 : _record.HorzLineLength;
					_h = _record.Version == FIRecord.VersionIsoG3Y2019 ? 0 : _record.VertLineLength;

					try
					{
						using (Neurotec.Images.NImage img = _record.ToNImage())
						{
							_bitmap = img.ToBitmap();

							if (_record.Version == FIRecord.VersionIsoG3Y2019)
							{
								_w = (int)img.Width;
								_h = (int)img.Height;
							}
						}
					}
					catch (System.Exception ex)
					{
						// If a VersionIsoG3Y2019 image fails to decode, the size stays 0, so the
						// error placeholder has no area.
						_imageError = ex;
					}
				}

				this.DataChanged(_w, _h);

			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
