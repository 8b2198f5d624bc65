/*
 * Shows a bitmap with segmentation boundaries drawn over it as closed outlines. Setting Image,
 * SegmentationDetails or any boundary color or width calls the inherited DataChanged; Image also
 * passes its pixel size. OnPaint runs in a fixed order: in design mode it draws only a dashed
 * border. Otherwise it calls PrepareGraphics, draws the image at the origin, then the outer
 * boundary, then the inner one, and finally runs the base paint.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Gui;

namespace Neurotec.Biometrics.Gui
{
	public class NEView : Neurotec.Gui.NView
	{
		private Container _components = null;
		private Bitmap _image = null;
		private NeeSegmentationDetails _segmentationDetails = null;
		private Color _outerBoundaryColor = Color.GreenYellow;
		private Color _innerBoundaryColor = Color.Red;
		private int _innerBoundaryWidth = 2;
		private int _outerBoundaryWidth = 2;


		public NEView()
		{
			InitializeComponent();

			// Double buffering, painting only in WM_PAINT and user painting together let the image
			// and outlines be redrawn without flicker from background erasing.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			CanPan = true;
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_components != null)
				{
					_components.Dispose();
				}
			}

			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			this._components = new Container();
		}


		public Bitmap Image
		{
			get
			{
				return _image;
			}

			set
			{
				_image = value;
				// A null image is stored but the base view is not told, so no size is passed for
				// it.
				if (_image != null)
				{
					DataChanged(_image.Width, _image.Height);
				}
			}
		}

		public NeeSegmentationDetails SegmentationDetails
		{
			get
			{
				return _segmentationDetails;
			}

			set
			{
				_segmentationDetails = value;
				DataChanged();
			}
		}

		public Color OuterBoundaryColor
		{
			get
			{
				return _outerBoundaryColor;
			}

			set
			{
				_outerBoundaryColor = value;
				DataChanged();
			}
		}

		public int OuterBoundaryWidth
		{
			get
			{
				return _outerBoundaryWidth;
			}

			set
			{
				_outerBoundaryWidth = value;
				DataChanged();
			}
		}

		public Color InnerBoundaryColor
		{
			get
			{
				return _innerBoundaryColor;
			}

			set
			{
				_innerBoundaryColor = value;
				DataChanged();
			}
		}

		public int InnerBoundaryWidth
		{
			get
			{
				return _innerBoundaryWidth;
			}

			set
			{
				_innerBoundaryWidth = value;
				DataChanged();
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// In the designer there is no image or segmentation to show, so only a dashed outline
			// of the client area is drawn and painting stops.
			if (DesignMode)
			{
				using (Pen pen = new Pen(Color.Black, 1))
				{
					pen.DashStyle = DashStyle.Dash;
					g.DrawRectangle(pen, 0, 0, ClientSize.Width, ClientSize.Height);
				}
				return;
			}

			// Runs before any drawing so the image and the boundary points, which share image
			// pixel coordinates, get the same graphics setup from the base view.
			PrepareGraphics(g);

			if (_image != null)
			{
				g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
			}

			if (_segmentationDetails != null && _segmentationDetails.OuterBoundaryAvailable)
			{
				using (Pen pen = new Pen(_outerBoundaryColor, _outerBoundaryWidth))
				{
					// DrawLines leaves the polyline open; the following DrawLine joins the last
					// point back to the first to close the outline. An empty point array would
					// fail at index 0.
					g.DrawLines(pen, _segmentationDetails.OuterBoundaryPoints);
					g.DrawLine(pen, _segmentationDetails.OuterBoundaryPoints[0],
					           _segmentationDetails.OuterBoundaryPoints[_segmentationDetails.OuterBoundaryPoints.Length - 1]);
				}

			}

			if (_segmentationDetails != null && _segmentationDetails.InnerBoundaryAvailable)
			{
				using (Pen pen = new Pen(_innerBoundaryColor, _innerBoundaryWidth))
				{
					g.DrawLines(pen, _segmentationDetails.InnerBoundaryPoints);
					g.DrawLine(pen, _segmentationDetails.InnerBoundaryPoints[0],
					           _segmentationDetails.InnerBoundaryPoints[_segmentationDetails.InnerBoundaryPoints.Length - 1]);
				}
			}

			base.OnPaint(pe);
		}
	}
}
