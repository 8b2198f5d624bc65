using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Neurotec.Gui
{
	/// <summary>
	/// Base of the views: a canvas of a data size (set through DataChanged) that is drawn zoomed,
	/// centred when smaller than the control and scrolled, and panned with the left mouse button
	/// while CanPan is set. Subclasses paint in data coordinates after PrepareGraphics.
	/// </summary>
	public class NView : ScrollableControl
	{
		#region Private fields

		private int _dataWidth;
		private int _dataHeight;
		private bool _oddQuadrantRotate;
		private float _zoom = 1;
		private bool _zoomToFit;
		private bool _canPan;
		private bool _isPanning;
		private Point _panStart;
		private Point _panScroll;
		private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

		#endregion

		public NView()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			AutoScroll = true;
		}

		#region Public properties

		/// <summary>Gets or sets the zoom; while ZoomToFit is set it reads the fitting zoom.</summary>
		public float Zoom
		{
			get
			{
				if (!_zoomToFit || _dataWidth <= 0 || _dataHeight <= 0) return _zoom;
				Size client = ClientSize;
				return Math.Max(Math.Min((float)client.Width / _dataWidth, (float)client.Height / _dataHeight), float.Epsilon);
			}
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value");
				_zoom = value;
				UpdateScrollSize();
			}
		}

		/// <summary>Gets or sets whether the data is zoomed to fill the control.</summary>
		public bool ZoomToFit
		{
			get { return _zoomToFit; }
			set
			{
				_zoomToFit = value;
				UpdateScrollSize();
			}
		}

		/// <summary>Gets or sets whether a left button drag pans the view.</summary>
		public bool CanPan
		{
			get { return _canPan; }
			set
			{
				_canPan = value;
				if (!value) _isPanning = false;
			}
		}

		/// <summary>Gets whether a pan is in progress.</summary>
		public bool IsPanning
		{
			get { return _isPanning; }
		}

		#endregion

		#region Protected methods

		/// <summary>Called when what is shown changes but its size does not.</summary>
		protected virtual void DataChanged()
		{
			UpdateScrollSize();
		}

		protected void DataChanged(int width, int height)
		{
			DataChanged(width, height, false);
		}

		/// <summary>
		/// Sets the data size. With oddQuadrantRotate the data is drawn turned by 90 degrees about
		/// the centre of an unturned height by width box, and is moved back to the origin.
		/// </summary>
		protected void DataChanged(int width, int height, bool oddQuadrantRotate)
		{
			_dataWidth = width;
			_dataHeight = height;
			_oddQuadrantRotate = oddQuadrantRotate;
			UpdateScrollSize();
		}

		/// <summary>Gets the transformation of the current scroll position.</summary>
		protected Matrix GetScrollTransformation()
		{
			Point position = AutoScrollPosition;
			Matrix matrix = new Matrix();
			matrix.Translate(position.X, position.Y);
			return matrix;
		}

		/// <summary>Gets the transformation that zooms the data and centres it in the control.</summary>
		protected Matrix GetCenterTransformation()
		{
			float zoom = Zoom;
			Size client = ClientSize;
			Matrix matrix = new Matrix();
			matrix.Translate(Math.Max(0, (client.Width - _dataWidth * zoom) / 2), Math.Max(0, (client.Height - _dataHeight * zoom) / 2));
			matrix.Scale(zoom, zoom);
			if (_oddQuadrantRotate) matrix.Translate((_dataWidth - _dataHeight) / 2f, (_dataHeight - _dataWidth) / 2f);
			return matrix;
		}

		protected void PrepareGraphics(Graphics g)
		{
			PrepareGraphics(g, new Matrix());
		}

		/// <summary>
		/// Makes g draw in data coordinates: transform (for example an image rotation) first, then
		/// zoom and centring, then scrolling, inside any transform g already has.
		/// </summary>
		protected void PrepareGraphics(Graphics g, Matrix transform)
		{
			g.MultiplyTransform(GetScrollTransformation());
			g.MultiplyTransform(GetCenterTransformation());
			g.MultiplyTransform(transform);
		}

		protected void DrawText(Graphics g, string text, Font font, Brush brush, PointF point)
		{
			g.DrawString(text, font, brush, point);
		}

		protected void DrawText(Graphics g, string text, Font font, Brush brush, float x, float y)
		{
			g.DrawString(text, font, brush, x, y);
		}

		protected void DrawText(Graphics g, string text, Font font, Brush brush, float x, float y, StringFormat format)
		{
			g.DrawString(text, font, brush, x, y, format);
		}

		protected void DrawText(Graphics g, string text, Font font, Brush brush, RectangleF layoutRectangle)
		{
			g.DrawString(text, font, brush, layoutRectangle);
		}

		protected void DrawText(Graphics g, string text, Font font, Brush brush, RectangleF layoutRectangle, StringFormat format)
		{
			g.DrawString(text, font, brush, layoutRectangle, format);
		}

		/// <summary>Gets the view's strings by key; callers replace them to translate the view.</summary>
		protected Dictionary<string, string> GetStringsDictionary()
		{
			return _strings;
		}

		/// <summary>Gets the string of key formatted with args; an unknown key gives the key itself.</summary>
		protected string GetString(string key, params object[] args)
		{
			string value;
			if (!_strings.TryGetValue(key, out value)) value = key;
			return args == null || args.Length == 0 ? value : string.Format(CultureInfo.CurrentCulture, value, args);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_canPan && e.Button == MouseButtons.Left)
			{
				_isPanning = true;
				_panStart = e.Location;
				_panScroll = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_isPanning)
			{
				AutoScrollPosition = new Point(_panScroll.X - (e.X - _panStart.X), _panScroll.Y - (e.Y - _panStart.Y));
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_isPanning = false;
			base.OnMouseUp(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (_zoomToFit) UpdateScrollSize();
		}

		#endregion

		#region Private methods

		private void UpdateScrollSize()
		{
			float zoom = Zoom;
			AutoScrollMinSize = _zoomToFit ? Size.Empty : new Size((int)Math.Ceiling(_dataWidth * zoom), (int)Math.Ceiling(_dataHeight * zoom));
			Invalidate();
		}

		#endregion
	}
}
