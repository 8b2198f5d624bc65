/*
 * Shows an iris's image in a WinForms view and draws each attributes object's inner and outer
 * boundary as a closed outline on top of it. Setting Iris detaches from the previous iris, loads
 * the new image into an NViewImage, reports the rotation-aware size through DataChanged, then
 * subscribes to the iris's property and object-collection changes. Handlers that react to those
 * notifications queue their work on the control's thread with BeginInvoke, but only while the
 * handle exists and the control is not disposed. _attributes records every object whose
 * boundary-point collections carry the repaint handler, so they can all be detached later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using Neurotec.Gui;
using Neurotec.Images;

namespace Neurotec.Biometrics.Gui
{
	/// <summary>
	/// <para />Control for displaying iris templates.
	/// </summary>
	public class NIrisView : NView
	{
		#region Private fields

		private Container _components;
		/// <summary>
		/// Owned by this control: it holds the rendered bitmap and the transform, and is disposed
		/// in Dispose.
		/// </summary>
		private NViewImage _image;

		/// <summary>N-object for display.</summary>
		protected NIris _iris;

		private bool _automaticRotateFlipImage = true;

		/// <summary>
		/// The objects currently hooked to OnIrisBoundaryPointsCollectionChanged; OnAttributesReset
		/// uses this list to detach every one of them.
		/// </summary>
		private List<NEAttributes> _attributes = new List<NEAttributes>();

		/// <summary>Color of outer boundary.</summary>
		protected Color _outerBoundaryColor = Color.GreenYellow;
		
		/// <summary>Color of inner boundary.</summary>
		protected Color _innerBoundaryColor = Color.Red;
		
		/// <summary>Width of the inner boundary line.</summary>
		protected int _innerBoundaryWidth = 2;
		
		/// <summary>Width of the outer boundary line.</summary>
		protected int _outerBoundaryWidth = 2;

		#endregion

		#region Constructors and disposer

		/// <summary>Initializes a new instance of the NIrisView class.</summary>
		public NIrisView()
		{
			_image = new NViewImage();
			InitializeComponent();
			// Double buffering with all painting in WM_PAINT and UserPaint lets OnPaint draw the
			// whole surface without flicker.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			CanPan = true;
		}

		/// <summary>
		/// <para />Releases the resources used by the NIrisView.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c>  to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// This must run before _iris is cleared, because UnsubscribeFromIrisEvents does
			// nothing when _iris is null and the old iris would keep its handlers pointing at this
			// control.
			UnsubscribeFromIrisEvents();
			_iris = null;
			if (_image != null)
			{
				_image.Dispose();
				_image = null;
			}
			if (disposing)
			{
				if (_components != null) _components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private methods

		private void InitializeComponent()
		{
			_components = new Container();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// <para />Gets or sets the NIris for display.
		/// </summary>
		public NIris Iris
		{
			get { return _iris; }
			set
			{
				// Runs against the old iris before _iris is replaced; it removes the handlers and
				// empties _attributes.
				UnsubscribeFromIrisEvents();
				_iris = value;
				if (_iris != null && _iris.Image != null)
				{
					_image.Image = _iris.Image;
					// The size already accounts for rotation, so a 640x480 bitmap turned 90
					// degrees is reported as 480x640.
					DataChanged(_image.Width, _image.Height, _image.IsOddQuadrantRotate);
				}
				else
				{
					_image.Image = null;
					// Without an image a 1x1 size is reported instead of zero.
					DataChanged(1, 1);
				}
				// Subscribing also registers the iris's existing objects, so boundaries that were
				// present before the assignment are tracked and drawn.
				SubscribeToIrisEvents();
			}
		}

		/// <summary>Get or sets whether the control handles rotation and flip of image.</summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AutomaticRotateFlipImage
		{
			get { return _automaticRotateFlipImage; }
			set
			{
				if (value != _automaticRotateFlipImage)
				{
					_automaticRotateFlipImage = value;
					// NViewImage reads this flag only in UpdateTransform, so the change shows when
					// the next image is set.
					_image.RotateFlipImage = value;
				}
			}
		}

		/// <summary>Gets or sets the color of outer boundary.</summary>
		public Color OuterBoundaryColor
		{
			get { return _outerBoundaryColor; }
			set
			{
				_outerBoundaryColor = value;
				DataChanged();
			}
		}

		/// <summary>Gets or sets the width of outer boundary.</summary>
		public int OuterBoundaryWidth
		{
			get { return _outerBoundaryWidth; }
			set
			{
				_outerBoundaryWidth = value;
				DataChanged();
			}
		}

		/// <summary>Gets or sets the color of inner boundary.</summary>
		public Color InnerBoundaryColor
		{
			get { return _innerBoundaryColor; }
			set
			{
				_innerBoundaryColor = value;
				DataChanged();
			}
		}

		/// <summary>Gets or sets the width of inner boundary.</summary>
		public int InnerBoundaryWidth
		{
			get { return _innerBoundaryWidth; }
			set
			{
				_innerBoundaryWidth = value;
				DataChanged();
			}
		}

		/// <summary>
		/// <para />Gets the NViewImage object.
		/// </summary>
		protected NViewImage NViewImage
		{
			get { return _image; }
		}

		#endregion
		#region Private event handlers

		private void OnImageChanged(NImage img)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				// The lambda ignores its parameter x and uses the captured img. Both the
				// assignment and the size update run on the control's thread.
				BeginInvoke(new Action<NImage>(x =>
					{
						_image.Image = img;
						if (img != null)
						{
							DataChanged(_image.Width, _image.Height, _image.IsOddQuadrantRotate);
							return;
						}
						DataChanged(1, 1);
						return;
					}), new object[] { img });
			}
		}

		private void OnIrisPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!IsDisposed && e.PropertyName == "Image")
			{
				// Both branches of the conditional give _iris.Image, so null is passed through
				// unchanged.
				OnImageChanged(_iris.Image != null ? _iris.Image : null);
			}
		}

		private void OnAttributesAdded(NEAttributes[] attributes)
		{
			foreach (NEAttributes attributesObj in attributes)
			{
				_attributes.Add(attributesObj);
				// Both boundary collections share one handler, because any change to them only
				// needs a repaint.
				attributesObj.InnerBoundaryPoints.CollectionChanged += OnIrisBoundaryPointsCollectionChanged;
				attributesObj.OuterBoundaryPoints.CollectionChanged += OnIrisBoundaryPointsCollectionChanged;
			}
			Invalidate();
		}

		private void OnAttributesRemoved(NEAttributes[] attributes)
		{
			foreach (NEAttributes attributesObj in attributes)
			{
				_attributes.Remove(attributesObj);
				attributesObj.InnerBoundaryPoints.CollectionChanged -= OnIrisBoundaryPointsCollectionChanged;
				attributesObj.OuterBoundaryPoints.CollectionChanged -= OnIrisBoundaryPointsCollectionChanged;
			}
			Invalidate();
		}

		private void OnAttributesReset()
		{
			// ToArray takes a snapshot, because OnAttributesRemoved removes items from _attributes
			// and iterating the live list would throw.
			OnAttributesRemoved(_attributes.ToArray());
		}

		private void IrisObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				// Add and Remove pass the changed items as an array built at notification time.
				// Replace, Move and any other action fall through every branch and are ignored.
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					// ReSharper disable PossibleNullReferenceException
					BeginInvoke(new Action<NEAttributes[]>(OnAttributesAdded), new object[] { e.NewItems.OfType<NEAttributes>().ToArray() });
					// ReSharper restore PossibleNullReferenceException
				}
				else if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					// ReSharper disable PossibleNullReferenceException
					BeginInvoke(new Action<NEAttributes[]>(OnAttributesRemoved), new object[] { e.OldItems.OfType<NEAttributes>().ToArray() });
					// ReSharper restore PossibleNullReferenceException
				}
				else if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					BeginInvoke(new MethodInvoker(OnAttributesReset));
				}
			}
		}

		private void SubscribeToIrisEvents()
		{
			if (_iris != null)
			{
				_iris.PropertyChanged += OnIrisPropertyChanged;
				_iris.Objects.CollectionChanged += IrisObjectsCollectionChanged;
				// Unlike the collection handler, this adds the current objects at once on the
				// calling thread rather than through BeginInvoke.
				OnAttributesAdded(_iris.Objects.ToArray());
			}
		}

		private void UnsubscribeFromIrisEvents()
		{
			if (_iris != null)
			{
				_iris.PropertyChanged -= OnIrisPropertyChanged;
				_iris.Objects.CollectionChanged -= IrisObjectsCollectionChanged;
				// Detaches the boundary handlers from every tracked object, so none of them can
				// call back into this control.
				OnAttributesReset();
			}
		}

		private void OnIrisBoundaryPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				// The repaint is queued on the control's thread instead of being run directly from
				// the notification.
				BeginInvoke(new MethodInvoker(Invalidate));
			}
		}
		#endregion

		#region Base class overrides

		/// <summary>Raises the Paint event.</summary> 
		protected override void OnPaint(PaintEventArgs pe)
		{
			if (_iris != null)
			{
				Graphics g = pe.Graphics;
				g.SmoothingMode = SmoothingMode.AntiAlias;

				// At design time only a dashed frame is drawn. The image and the boundaries are
				// skipped.
				if (DesignMode)
				{
					using (Pen pen = new Pen(Color.Black, 1))
					{
						pen.DashStyle = DashStyle.Dash;
						g.DrawRectangle(pen, 0, 0, ClientSize.Width, ClientSize.Height);
					}
					return;
				}

				// The bitmap is drawn at its own pixel size, and the transform applied here maps
				// it into view coordinates.
				PrepareGraphics(g, _image.Transform);
				if (!_image.IsEmpty) g.DrawImage(_image.Bitmap, 0, 0, _image.Bitmap.Width, _image.Bitmap.Height);

				// Drawing reads _iris.Objects, not _attributes, so it shows the iris's current
				// objects even if a queued add or remove has not run yet.
				foreach (NEAttributes attributesObj in _iris.Objects.ToArray())
				{
					if (attributesObj.IsOuterBoundaryAvailable)
						using (Pen outerPen = new Pen(_outerBoundaryColor, _outerBoundaryWidth))
						{
							// DrawLines joins only neighbouring points, so the following DrawLine
							// closes the outline. For A, B, C, D it draws A-B, B-C and C-D, then
							// D-A.
							Point[] nativeObjectPoints = ToSystemPoints(attributesObj.OuterBoundaryPoints.ToArray());
							g.DrawLines(outerPen, nativeObjectPoints);
							g.DrawLine(outerPen, nativeObjectPoints[0], nativeObjectPoints[nativeObjectPoints.Length - 1]);
						}

					if (attributesObj.IsInnerBoundaryAvailable)
						using (Pen innerPen = new Pen(_innerBoundaryColor, _innerBoundaryWidth))
						{
							Point[] nativeObjectPoints = ToSystemPoints(attributesObj.InnerBoundaryPoints.ToArray());
							g.DrawLines(innerPen, nativeObjectPoints);
							g.DrawLine(innerPen, nativeObjectPoints[0], nativeObjectPoints[nativeObjectPoints.Length - 1]);
						}
				}
			}
			// must be final call
			base.OnPaint(pe);
		}

		#endregion

		#region Methods

		/// <summary>
		/// <para />Converts <see cref="Neurotec.Drawing.Point"/> array to <see cref="System.Drawing.Point"/> array.
		/// </summary>
		/// <param name="points"><see cref="Neurotec.Drawing.Point"/> array to convert.</param>
		/// <returns><see cref="System.Drawing.Point"/> array.</returns>
		protected Point[] ToSystemPoints(Neurotec.Drawing.Point[] points)
		{
			// Each point is copied by its X and Y values. An empty input gives an empty array.
			List<Point> convertedPoints = new List<Point>();
			foreach (Neurotec.Drawing.Point point in points)
			{
				convertedPoints.Add(new Point(point.X, point.Y));
			}
			return convertedPoints.ToArray();
		}
		#endregion
	}
}
