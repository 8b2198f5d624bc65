/*
 * A WinForms view that draws a bitmap and overlays face detection results on it: a face outline,
 * optional labels for confidence, gender and face id, markers for eyes, nose and mouth, and base
 * feature points. Setting Image clears the detection details and face ids, so DetectionDetails and
 * FaceIds have to be assigned after Image for a given picture. The property setters only store
 * values, and some of them also call the inherited DataChanged. OnPaint reads every field again on
 * each paint. A generated resource class at the end creates its ResourceManager on first use.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace Neurotec.Biometrics.Gui
{
	public class NLView : Neurotec.Gui.NView
	{
		#region Private fields

		/// <summary>
		/// Created in InitializeComponent and disposed in Dispose when disposing is true.
		/// </summary>
		private System.ComponentModel.Container _components;
		private Bitmap _image;
		private NleDetectionDetails[] _detectionDetails;
		/// <summary>
		/// Matched to _detectionDetails by index. Entries past the end of either array are not
		/// drawn.
		/// </summary>
		private string[] _faceIds;
		/// <summary>
		/// These four flags start out false through the default field value, which agrees with
		/// their DefaultValue(false) attributes.
		/// </summary>
		private bool _showEyesConfidence;
		private bool _showNoseConfidence;
		private bool _showMouthConfidence;
		private bool _showGenderConfidence;

		private Color _faceRectangleColor = Color.Green;
		private int _faceRectangleWidth = 2;
		private bool _rotateFaceRectangle = true;
		private bool _showFaceConfidence = true;
		private bool _showEyes = true;
		private bool _showNose = true;
		private bool _showMouth = true;
		private bool _showGender = true;
		private bool _showBaseFeaturePoints = true;

		/// <summary>
		/// Diameter in pixels. Half of it, using integer division, is the offset to the top-left of
		/// the ellipse. For example 4 gives r=2, but 5 also gives r=2, so odd sizes sit one pixel
		/// off center.
		/// </summary>
		private int _featurePointSize = 4;
		private int _baseFeaturePointSize = 2;

		#endregion

		#region Public constructor

		public NLView()
		{
			InitializeComponent();

			// Double buffering, together with painting only in WM_PAINT and UserPaint, means
			// OnPaint draws the whole control, which cuts flicker.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);

			CanPan = true;
		}

		#endregion

		#region Public methods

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

		#endregion

		#region Private methods

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._components = new System.ComponentModel.Container();
		}
		#endregion

		#endregion

		#region Public properties

		public Bitmap Image
		{
			get
			{
				return _image;
			}
			set
			{
				// The old overlays are dropped so they are never drawn over a new image. The
				// details for the new image must be set after this.
				_faceIds = null;
				_detectionDetails = null;
				_image = value;
				if (_image != null)
				{
					// Reports the image size to the base view, since the image is later drawn at
					// the origin at its own pixel size.
					DataChanged(_image.Width, _image.Height);
				}
				else
				{
					// With no image the base view gets a nominal 1 by 1 size rather than zero.
					DataChanged(1, 1);
				}
			}
		}

		[Browsable(false)]
		[Description("Detection details for multiple faces.")]
		public NleDetectionDetails[] DetectionDetails
		{
			get
			{
				return _detectionDetails;
			}
			set
			{
				_detectionDetails = value;
				DataChanged();
			}
		}

		[Browsable(false)]
		[Description("Arbitrary strings that would be displayed near face.")]
		public string[] FaceIds
		{
			get
			{
				return _faceIds;
			}
			// Only stores the array. Unlike DetectionDetails, it does not call DataChanged.
			set
			{
				_faceIds = value;
			}
		}

		[DefaultValue(typeof(Color), "Green")]
		public Color FaceRectangleColor
		{
			get
			{
				return _faceRectangleColor;
			}
			set
			{
				_faceRectangleColor = value;
				DataChanged();
			}
		}

		[DefaultValue(2)]
		public int FaceRectangleWidth
		{
			get
			{
				return _faceRectangleWidth;
			}
			set
			{
				_faceRectangleWidth = value;
				DataChanged();
			}
		}

		/// <summary>
		/// Protected and virtual, so a subclass can override it to draw the face outline without
		/// the roll rotation.
		/// </summary>
		[DefaultValue(true)]
		protected virtual bool RotateFaceRectangle
		{
			get
			{
				return _rotateFaceRectangle;
			}
			set
			{
				_rotateFaceRectangle = value;
			}
		}

		/// <summary>
		/// Use <see cref="ShowFaceConfidence"/> instead.
		/// </summary>
		[DefaultValue(true)]
		[Obsolete("Use ShowFaceConfidence instead.")]
		public bool DrawFaceConfidence
		{
			get
			{
				return _showFaceConfidence;
			}
			// Writes the same field as ShowFaceConfidence, but this obsolete setter also calls
			// DataChanged and the newer one does not.
			set
			{
				_showFaceConfidence = value;
				DataChanged();
			}
		}

		[DefaultValue(true)]
		public bool ShowFaceConfidence
		{
			get
			{
				return _showFaceConfidence;
			}
			set
			{
				_showFaceConfidence = value;
			}
		}

		/// <summary>
		/// Use <see cref="ShowEyesConfidence"/> instead.
		/// </summary>
		[DefaultValue(false)]
		[Obsolete("Use ShowEyesConfidence instead.")]
		public bool DrawConfidenceForEyes
		{
			get
			{
				return _showEyesConfidence;
			}
			set
			{
				_showEyesConfidence = value;
				DataChanged();
			}
		}

		[DefaultValue(false)]
		public bool ShowEyesConfidence
		{
			get
			{
				return _showEyesConfidence;
			}
			set
			{
				_showEyesConfidence = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowEyes
		{
			get
			{
				return _showEyes;
			}
			set
			{
				_showEyes = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowNose
		{
			get
			{
				return _showNose;
			}
			set
			{
				_showNose = value;
			}
		}

		[DefaultValue(false)]
		public bool ShowNoseConfidence
		{
			get
			{
				return _showNoseConfidence;
			}
			set
			{
				_showNoseConfidence = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowMouth
		{
			get
			{
				return _showMouth;
			}
			set
			{
				_showMouth = value;
			}
		}

		[DefaultValue(false)]
		public bool ShowMouthConfidence
		{
			get
			{
				return _showMouthConfidence;
			}
			set
			{
				_showMouthConfidence = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowGender
		{
			get
			{
				return _showGender;
			}
			set
			{
				_showGender = value;
			}
		}

		[DefaultValue(false)]
		public bool ShowGenderConfidence
		{
			get
			{
				return _showGenderConfidence;
			}
			set
			{
				_showGenderConfidence = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowBaseFeaturePoints
		{
			get
			{
				return _showBaseFeaturePoints;
			}
			set
			{
				_showBaseFeaturePoints = value;
			}
		}

		[DefaultValue(4)]
		public int FeaturePointSize
		{
			get
			{
				return _featurePointSize;
			}
			set
			{
				_featurePointSize = value;
			}
		}

		[DefaultValue(2)]
		public int BaseFeaturePointSize
		{
			get
			{
				return _baseFeaturePointSize;
			}
			set
			{
				_baseFeaturePointSize = value;
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// In design mode only a dashed outline of the control is drawn. Otherwise the graphics are
		/// prepared by the base, the image is drawn, and then each detection's overlays follow in
		/// array order.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			if (DesignMode)
			{
				using (Pen p = new Pen(Color.Black, 1))
				{
					p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
	            	g.DrawRectangle(p, 0, 0, Width, Height);
				}
				return;
			}
			PrepareGraphics(g);
			if (_image != null)
			{
				g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
			}
			if (_detectionDetails != null)
			{

				// One pen, two brushes and a size-10 font in the control's font family are shared
				// by all faces and disposed after the loop.
				using (Pen p = new Pen(_faceRectangleColor, _faceRectangleWidth))
				using (SolidBrush b = new SolidBrush(_faceRectangleColor))
				using (Font font = new Font(Font.FontFamily, 10))
				using (SolidBrush textBrush = new SolidBrush(_faceRectangleColor))
				{
					for (int i = 0; i < _detectionDetails.Length; i++)
					{
						NleDetectionDetails detail = _detectionDetails[i];
						if (detail.FaceAvailable)
						{
							// Saves the current transform and works on a clone, so the roll
							// rotation affects only the face outline and its labels. It is
							// restored afterwards.
							System.Drawing.Drawing2D.Matrix tr = g.Transform;
							System.Drawing.Drawing2D.Matrix m = tr.Clone();
							if (RotateFaceRectangle)
							{
								// Rotates by the roll angle around the rectangle center.
								// (X*2+W)/2f equals X+W/2 without integer truncation, so X=10,
								// W=31 gives 25.5.
								m.RotateAt(detail.Face.Rotation.Roll, new PointF((detail.Face.Rectangle.X * 2 + detail.Face.Rectangle.Width) / 2f, (detail.Face.Rectangle.Y * 2 + detail.Face.Rectangle.Height) / 2f));
							}
							g.Transform = m;
							Rectangle rect = detail.Face.Rectangle;
							// The corners are listed clockwise from the top-left. A fifth vertex
							// is added next to show yaw.
							List<Point> points = new List<Point>(new Point[] { new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom), new Point(rect.Left, rect.Bottom) });
							// The extra vertex sits at mid-height and bulges outward on one side.
							// Width/5 uses integer division first. For W=100 and Yaw=-45, the
							// inserted point is Right-20*(-45)/45 = Right+20, placed between the
							// right-hand corners.
							if (detail.Face.Rotation.Yaw < 0)
							{
								points.Insert(2, new Point(rect.Right - rect.Width / 5 * detail.Face.Rotation.Yaw / 45, rect.Top + rect.Height / 2));
							}
							else
							{
								// For Yaw=45 and W=100 the appended vertex is Left-20, after
								// bottom-left, so the polygon bulges left. For Yaw=0 it lies on
								// the left edge and the outline stays a plain rectangle.
								points.Add(new Point(rect.Left - rect.Width / 5 * detail.Face.Rotation.Yaw / 45, rect.Top + rect.Height / 2));
							}
							g.DrawPolygon(p, points.ToArray());
							if (_showFaceConfidence)
							{
								 // Written with two decimals, 4 pixels below the rectangle. This
								 // uses the current culture, while the feature-point confidences
								 // below use the invariant culture.
								 g.DrawString(detail.Face.Confidence.ToString("0.00"), font, textBrush, detail.Face.Rectangle.X, detail.Face.Rectangle.Y + detail.Face.Rectangle.Height + 4);
							}
							// A gender confidence of zero hides the label. The measured text
							// height places the label just above the rectangle.
							if (_showGender && detail.GenderConfidence > 0)
							{
								StringFormat fmt = new StringFormat();
								fmt.Alignment = StringAlignment.Near;
								string genderString = detail.Gender.ToString();
								if (_showGenderConfidence)
								{
									genderString += string.Format(", Confidence: {0}", detail.GenderConfidence);
								}
								SizeF sz = g.MeasureString(genderString, font);
								g.DrawString(genderString, font, textBrush, detail.Face.Rectangle.X, detail.Face.Rectangle.Y - sz.Height, fmt);
							}
							// The id is drawn only when an entry exists at this detection's index,
							// anchored 4 pixels right of and below the rectangle's bottom-right
							// corner.
							if ((_faceIds != null) && (i < _faceIds.Length))
							{
								StringFormat fmt = new StringFormat();
								fmt.Alignment = StringAlignment.Far;
								g.DrawString(_faceIds[i], font, textBrush, detail.Face.Rectangle.X + detail.Face.Rectangle.Width + 4, detail.Face.Rectangle.Y + detail.Face.Rectangle.Height + 4, fmt);
							}
							// Restoring the transform means the feature points below are drawn in
							// unrotated image coordinates.
							g.Transform = tr;
						}
						// Feature points are drawn even when FaceAvailable is false, because this
						// part is outside the face block.
						int r = _featurePointSize / 2;
						// A confidence above zero marks a point as present. The line between the
						// eyes needs both eyes, and each dot needs only its own eye.
						if (_showEyes && ((detail.LeftEyeCenter.Confidence > 0) || (detail.RightEyeCenter.Confidence > 0)))
						{
							if ((detail.LeftEyeCenter.Confidence > 0) && (detail.RightEyeCenter.Confidence > 0))
							{
								g.DrawLine(p, detail.LeftEyeCenter.X, detail.LeftEyeCenter.Y, detail.RightEyeCenter.X, detail.RightEyeCenter.Y);
							}
							if (detail.LeftEyeCenter.Confidence > 0)
							{
								g.FillEllipse(b, detail.LeftEyeCenter.X - r, detail.LeftEyeCenter.Y - r, _featurePointSize, _featurePointSize);
							}
							if (detail.RightEyeCenter.Confidence > 0)
							{
								g.FillEllipse(b, detail.RightEyeCenter.X - r, detail.RightEyeCenter.Y - r, _featurePointSize, _featurePointSize);
							}
							if (_showEyesConfidence)
							{
								if (detail.LeftEyeCenter.Confidence > 0)
								{
									// The label starts one pixel below the dot, using r as the
									// offset from the center.
									g.DrawString(detail.LeftEyeCenter.Confidence.ToString(CultureInfo.InvariantCulture), font, textBrush, detail.LeftEyeCenter.X, detail.LeftEyeCenter.Y + r + 1);
								}
								if (detail.RightEyeCenter.Confidence > 0)
								{
									g.DrawString(detail.RightEyeCenter.Confidence.ToString(CultureInfo.InvariantCulture), font, textBrush, detail.RightEyeCenter.X, detail.RightEyeCenter.Y + r + 1);
								}
							}
						}
						if (_showNose && (detail.NoseTip.Confidence > 0))
						{
							g.FillEllipse(b, detail.NoseTip.X - r, detail.NoseTip.Y - r, _featurePointSize, _featurePointSize);
							if (_showNoseConfidence)
							{
								g.DrawString(detail.NoseTip.Confidence.ToString(CultureInfo.InvariantCulture), font, textBrush, detail.NoseTip.X, detail.NoseTip.Y + r + 1);
							}
						}
						if (_showMouth && (detail.MouthCenter.Confidence > 0))
						{
							g.FillEllipse(b, detail.MouthCenter.X - r, detail.MouthCenter.Y - r, _featurePointSize, _featurePointSize);
							if (_showMouthConfidence)
							{
								g.DrawString(detail.MouthCenter.Confidence.ToString(CultureInfo.InvariantCulture), font, textBrush, detail.MouthCenter.X, detail.MouthCenter.Y + r + 1);
							}
						}
						if (_showBaseFeaturePoints)
						{
							// Overwrites r with the base point radius. It is recomputed from
							// _featurePointSize at the start of the next detection.
							r = _baseFeaturePointSize / 2;
							foreach (NLFeaturePoint point in detail.Points)
							{
								// Points with zero confidence are skipped, like the named
								// features.
								if (point.Confidence > 0)
								{
									g.FillEllipse(b, point.X - r, point.Y - r, _baseFeaturePointSize, _baseFeaturePointSize);
								}
							}
						}
					}
				}
			}
			// The base paint runs after the overlays have been drawn.
			base.OnPaint(pe);
		}

		#endregion
	}
	namespace Properties
	{
		// This class was auto-generated by the StronglyTypedResourceBuilder
		// class via a tool like ResGen or Visual Studio.
		// To add or remove a member, edit your .ResX file then rerun ResGen
		// with the /str option, or rebuild your VS project.
		/// <summary>
		///   A strongly-typed resource class, for looking up localized strings, etc.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
		internal class Resources
		{

			/// <summary>
			/// Starts out null and is filled on first access to ResourceManager.
			/// </summary>
			private static global::System.Resources.ResourceManager resourceMan;

			/// <summary>
			/// While this is null, lookups fall back to the current thread's UI culture.
			/// </summary>
			private static global::System.Globalization.CultureInfo resourceCulture;

			[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
			internal Resources()
			{
			}

			/// <summary>
			///   Returns the cached ResourceManager instance used by this class.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			internal static global::System.Resources.ResourceManager ResourceManager
			{
				get
				{
					if ((object.ReferenceEquals(resourceMan, null)))
					{
						// Uses the fixed resource base name and this class's assembly, then caches
						// the instance for later calls.
						global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Neurotec.Biometrics.Gui.Properties.Resources", typeof(Resources).Assembly);
						resourceMan = temp;
					}
					return resourceMan;
				}
			}

			/// <summary>
			///   Overrides the current thread's CurrentUICulture property for all
			///   resource lookups using this strongly typed resource class.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			internal static global::System.Globalization.CultureInfo Culture
			{
				get
				{
					return resourceCulture;
				}
				// Setting this applies to every lookup made through this class.
				set
				{
					resourceCulture = value;
				}
			}
		}
	}
}
