/*
 * Shows the image of one face record with its 2D feature points marked as small filled circles in
 * FeatureColor. Setting Record disposes the old bitmap, takes the size from the record's Width and
 * Height, decodes the image and reports the size via DataChanged. OnPaint then draws the bitmap,
 * or a crossed-out placeholder with the decoding error, and draws the points on top.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Neurotec.Gui;

namespace Neurotec.Biometrics.Standards.Gui
{
	public class FCView: NView
	{
		private FcrFaceImage _record = null;
		private int _w;
		private int _h;
		private Bitmap _bitmap = null;
		private System.Exception _imageError = null;
		private System.ComponentModel.IContainer components;

		public FCView()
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
				g.FillRectangle(Brushes.White, 0, 0, _w, _h);
				Pen pen = Pens.Red;
				g.DrawLine(pen, 0, 0, _w - 1, _h - 1);
				g.DrawLine(pen, 0, _h - 1, _w - 1, 0);
				DrawText(g, _imageError.ToString(), Font, Brushes.Black, new RectangleF(0, 0, _w, _h));
			}

			if (_record != null)
			{
				using (Brush brush = new SolidBrush(this.FeatureColor))
				{
					foreach (BdifFaceFeaturePoint featurePoint in _record.FeaturePoints)
					{
						// Only Point2D feature points are drawn, each as a 5 px circle centred on
						// its X and Y; other point types are skipped.
						if (featurePoint.Type == BdifFaceFeaturePointType.Point2D)
						{
							float x = (float)featurePoint.X;
							float y = (float)featurePoint.Y;
							g.FillEllipse(brush, x - 2.5F, y - 2.5F, 5F, 5F);
						}
					}
				}
			}

			g.SmoothingMode = oldSmoothing;

			base.OnPaint(e);
		}

		#endregion

		#region Public properties

		[Category("Appearance")]
		public Color FeatureColor { get; set; }

		public FcrFaceImage Record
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
					// A missing Width or Height counts as 0. The size is never taken from the
					// decoded image, so a failed decode is shown in the area the record declares.
					_w = _record.Width ?? 0;
					_h = _record.Height ?? 0;

					try
					{
						using (Neurotec.Images.NImage img = _record.ToNImage())
						{
							_bitmap = img.ToBitmap();
						}
					}
					catch (System.Exception ex)
					{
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
