/*
 * Shows a fingerprint template over its original or processed image and lets the user inspect and
 * edit the template. Subclasses supply their own template type through the abstract Convert*, Set*
 * and underscore-prefixed size and list members. This class does the scaling, painting, hit
 * testing, selection and hover on top of them. OnPaint draws the bitmap, then cores, deltas and
 * minutiae, then an optional spanning tree over mated minutiae built by PrepareTree, then the
 * rectangle selection and the active tool's overlay. Mouse events go first to the active Tool,
 * which reads and writes the view's fields directly; if the tool does not take the press, the view
 * selects or hovers features instead. DataChanged derives one common view resolution and size, and
 * every draw and hit test converts between those view units and the 500-unit template scale.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Neurotec.Gui;
using Font = System.Drawing.Font;

namespace Neurotec.Biometrics.Gui
{
	public abstract class NFingerViewBase : NView
	{
		#region Protected fields

		/// <summary>
		/// Template coordinates are measured at this resolution. Drawing multiplies them by the
		/// view resolution over 500, and hit tests divide screen points by the same ratio. For
		/// example, at a view resolution of 1000, a minutia at template X = 100 is drawn at X =
		/// 200, and a click at screen X = 200 maps back to 100.
		/// </summary>
		protected const int Resolution = 500;
		/// <summary>
		/// Select radii are in template units and feed the hit tests. The core and delta radii are
		/// also doubled to size the drawn square and triangle: 2 * 5 gives a half-size of 10 view
		/// units.
		/// </summary>
		protected const int MinutiaSelectRadius = 3;
		protected const int CoreSelectRadius = 5;
		protected const int DeltaSelectRadius = 5;
		/// <summary>
		/// MinutiaDrawRadius is used as the diameter of a plain minutia circle but as the radius of
		/// a selected one. MinutiaDrawRadius2 is likewise the diameter of the hover ring but the
		/// radius of the selected hover ring.
		/// </summary>
		protected const int MinutiaDrawRadius = 7;
		protected const int MinutiaDrawRadius2 = 13;
		protected const int MinutiaDrawLineLength = 15;
		protected const int CoreDrawLineLength = 20;
		protected const int DeltaDrawLineLength = 20;
		protected const int TreeDrawMinutiaPenWidth = 2;
		protected const int ArrowCapSize = 4;
		protected const int ArrowWidth = 4;
		/// <summary>
		/// The pulse state cycles 0, 1, 2, 0 because it is taken modulo MaximumPulseState. The
		/// timer advances it every PulsingTimeInterval milliseconds, and state 0 draws no ring.
		/// </summary>
		protected const int MaximumPulseState = 3;
		protected const int PulsingTimeInterval = 100;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// activeToolToolTip is handed to ActiveTool.PrepareToolTip when a tool is set. toolTip is
		/// used only by ShowToolTip for ridge-count hints.
		/// </summary>
		protected ToolTip activeToolToolTip;
		private ToolTip toolTip;

		protected ShownImage _shownImage = ShownImage.Original;

		/// <summary>
		/// The common view resolution and size are recomputed by DataChanged from the image, the
		/// result image and the template. With no image loaded they fall back to resolution 1 and
		/// size 0.
		/// </summary>
		protected float _horzResolution;
		protected float _vertResolution;

		protected float _width;
		protected float _height;

		/// <summary>
		/// Holds the subclass's template object. While it is null, features, tree, selection and
		/// hover are all skipped.
		/// </summary>
		protected object _abstractFinger = null;

		protected bool _allowSelection = true;
		/// <summary>
		/// A value of -1 means nothing is selected. At most one of these three indexes is
		/// non-negative, because each public setter clears the other two before storing its own
		/// value.
		/// </summary>
		protected int _selectedMinutiaIndex = -1;
		protected int _selectedCoreIndex = -1;
		protected int _selectedDeltaIndex = -1;

		protected bool _showMinutiae = true;
		protected bool _showSingularPoints = true;

		protected Color _minutiaColor = System.Drawing.Color.Red;
		protected Color _selectedMinutiaColor = System.Drawing.Color.Magenta;
		protected Color _singularPointColor = System.Drawing.Color.Red;
		protected Color _selectedSingularPointColor = System.Drawing.Color.Magenta;
		protected Color _neighborMinutiaColor = System.Drawing.Color.Orange;

		protected bool _allowHover = true;
		/// <summary>
		/// The hover indexes are set only through the SetHovered* methods from OnMouseMove.
		/// ResetSelectionIndexes clears them to -1 without raising hover events.
		/// </summary>
		protected int _hoveredMinutiaIndex = -1;
		protected int _hoveredCoreIndex = -1;
		protected int _hoveredDeltaIndex = -1;

		/// <summary>
		/// Set when ActiveTool.OnMouseDown returns true. Later moves and the release are then
		/// forwarded to the tool instead of updating hover state.
		/// </summary>
		protected bool _toolMouseCaptured;

		protected RectangleSelection _selection;

		/// <summary>
		/// Both the Finger setter and OnPaint lock this object, so swapping the template and
		/// resetting selections cannot interleave with a paint.
		/// </summary>
		protected object LockPaint = new object();

		private NViewImage _image;
		private NViewImage _resultImage;
		/// <summary>
		/// Taken from whichever image ShownImage selects and passed to the base DataChanged
		/// together with the computed size.
		/// </summary>
		private bool _oddQuadrantRotate;

		/// <summary>
		/// Each pair in _tree holds two positions in _matedMinutia, not minutia indexes;
		/// PrepareTreeArray does that mapping. _treeReady must be true for OnPaint to call
		/// DrawTree.
		/// </summary>
		private NIndexPair[] _tree;
		private NIndexPair[] _matedMinutia;
		private bool _treeReady;

		/// <summary>
		/// Set by DrawTreeElements. Index1 is the selected minutia on the side chosen by
		/// MatedMinutiaIndex, and Index2 is its mate on the other side. A change to Index1 raises
		/// SelectedTreeMinutiaIndexChanged.
		/// </summary>
		private int _selectedTreeMinutiaIndex1 = -1;
		private int _selectedTreeMinutiaIndex2 = -1;

		#endregion

		/// <summary>
		/// Key under which the constructor registers the ridge-count tooltip format in the base
		/// string dictionary.
		/// </summary>
		private static readonly string KeyRidgeCountFormat = "NFingerViewBase.RidgeCountFormat";

		/// <summary>
		/// Subclass-neutral copy of a core made by ConvertToCore. X and Y are template coordinates
		/// and Angle is in radians. A RawAngle of -1 means no direction, so no line or arrow is
		/// drawn and the tip cannot be grabbed.
		/// </summary>
		protected class Core
		{
			public ushort X { get; set; }

			public ushort Y { get; set; }

			public double Angle { get; set; }

			public int RawAngle { get; set; }

			public Core(ushort x, ushort y, double angle, int rawAngle)
			{
				X = x;
				Y = y;
				Angle = angle;
				RawAngle = rawAngle;
			}
		}

		/// <summary>
		/// Delta copy made by ConvertToDelta with up to three directions. Each AngleN is in
		/// radians, and a RawAngleN of -1 suppresses that direction's line.
		/// </summary>
		protected class Delta
		{
			public int RawAngle1 { get; set; }

			public int RawAngle2 { get; set; }

			public int RawAngle3 { get; set; }

			public ushort X { get; set; }

			public ushort Y { get; set; }

			public double Angle1 { get; set; }

			public double Angle2 { get; set; }

			public double Angle3 { get; set; }

			public Delta(ushort x, ushort y, double angle1, double angle2, double angle3, int rawAngle1, int rawAngle2, int rawAngle3)
			{
				X = x;
				Y = y;
				Angle1 = angle1;
				Angle2 = angle2;
				Angle3 = angle3;

				RawAngle1 = rawAngle1;
				RawAngle2 = rawAngle2;
				RawAngle3 = rawAngle3;
			}
		}

		/// <summary>
		/// Minutia copy made by ConvertToMinutiae. RawAngle feeds CalculateDegree for the on-screen
		/// degree label, and Bifurcation chooses the two-line marker over the single line. The
		/// parameterless constructor gives the placeholder used in DrawTreeElements before a match
		/// is found.
		/// </summary>
		protected class Minutia
		{
			public byte RawAngle { get; set; }

			public double Angle { get; set; }

			public ushort X { get; set; }

			public ushort Y { get; set; }

			public bool Bifurcation { get; set; }

			public Minutia()
			{
			}

			public Minutia(ushort x, ushort y, double angle, byte rawAngle, bool typeBifurcation)
			{
				X = x;
				Y = y;
				Angle = angle;
				RawAngle = rawAngle;
				Bifurcation = typeBifurcation;
			}
		}

		/// <summary>
		/// One neighbor entry of a minutia. DrawFeatures skips an Index of -1, and RidgeCount is
		/// what ShowToolTip displays.
		/// </summary>
		protected class MinutiaNeighbor
		{
			public int Index { get; set; }

			public byte RidgeCount { get; set; }

			public MinutiaNeighbor(int index, byte ridgeCount)
			{
				Index = index;
				RidgeCount = ridgeCount;
			}
		}

		/// <summary>
		/// Converts object to Core type
		/// </summary>
		/// <param name="o">Core object</param>
		/// <returns>Single Core</returns>
		protected abstract Core ConvertToCore(object o);

		/// <summary>
		/// Converts object to Delta type
		/// </summary>
		/// <param name="o">Delta object</param>
		/// <returns>Single Delta</returns>
		protected abstract Delta ConvertToDelta(object o);

		/// <summary>
		/// Converts object to Minutia type
		/// </summary>
		/// <param name="o">Minutia onject</param>
		/// <returns>Single Minutia</returns>
		protected abstract Minutia ConvertToMinutiae(object o);

		/// <summary>
		/// Converts object to Neighbor Minutia type
		/// </summary>
		/// <param name="o">Neighbor Minutia object object</param>
		/// <returns>Single Neighbor Minutia</returns>
		protected abstract MinutiaNeighbor ConvertMinutiaeNeighbor(object o);

		/// <summary>
		/// Converts object to Minutia Neighbors type
		/// </summary>
		/// <param name="o">Minutia Group object</param>
		/// <returns>Single Minutia Group</returns>
		protected abstract MinutiaNeighbor[] ConvertMinutiaNeighbors(object o);

		/// <summary>
		/// Sets Core to list
		/// </summary>
		/// <param name="index">Index of core</param>
		/// <param name="core">New Core</param>
		protected abstract void SetCore(int index, Core core);

		/// <summary>
		/// Sets Delta to list
		/// </summary>
		/// <param name="index">Index of Delta</param>
		/// <param name="delta">New Delta</param>
		protected abstract void SetDelta(int index, Delta delta);

		/// <summary>
		/// Sets Minutia to list
		/// </summary>
		/// <param name="index">Index of minutia</param>
		/// <param name="minutia">New Minutia</param>
		protected abstract void SetMinutia(int index, Minutia minutia);

		/// <summary>
		/// Template size and resolution as reported by the subclass. DataChanged uses them to raise
		/// the common resolution, and SelectedImageArea uses them to scale the area.
		/// _MinutiaeNeighbours is read in parallel with _Minutiae: entry i holds the neighbors of
		/// minutia i.
		/// </summary>
		protected abstract ushort _Width { get; }

		protected abstract ushort _Height { get; }

		protected abstract ushort _HorzResolution { get; }

		protected abstract ushort _VertResolution { get; }

		protected abstract System.Collections.IList _Minutiae { get; }

		protected abstract System.Collections.IList _Cores { get; }

		protected abstract System.Collections.IList _Deltas { get; }

		protected abstract System.Collections.IList _MinutiaeNeighbours { get; }

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		protected NFingerViewBase()
			: base()
		{
			// Both images are created before anything else, because InitializeComponent-triggered
			// layout and the DataChanged call below read _image and _resultImage without null
			// checks.
			_image = new NViewImage();
			_resultImage = new NViewImage();

			InitializeComponent();

			// Double-buffered user painting makes OnPaint render the whole view, including the 100
			// ms pulse refreshes, into an off-screen buffer before it is shown.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);

			// Runs while _abstractFinger is still null, so the initial size comes only from the
			// empty images: resolution 1 and size 0.
			DataChanged();
			// {0} receives the ridge count and {1} the zero-based position of the hovered minutia
			// in the selected minutia's neighbor list, as passed by ShowToolTip.
			GetStringsDictionary()[KeyRidgeCountFormat] = "Ridge count = {0} (Neighbor #{1})";
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip = new ToolTip(components);
			activeToolToolTip = new ToolTip(components);
			SuspendLayout();
			BackColor = SystemColors.Control;
			ResumeLayout(false);
		}
		#endregion
		#region Public properties

		/// <summary>
		/// Gets or sets Finger's data.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		public object Finger
		{
			get
			{
				return _abstractFinger;
			}
			set
			{
				// The setter has no equality check, so assigning the same object still resets all
				// selections. Indexes are cleared before OnFingerChanged recomputes the size, so
				// no old index is used against the new lists.
				lock (LockPaint)
				{
					_abstractFinger = value;
					ResetSelectionIndexes();
					OnFingerChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether selection of minutiae, cores or deltas is allowed
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowSelection
		{
			get
			{
				return _allowSelection;
			}
			set
			{
				// Turning selection off clears the selection indexes and also the hover indexes,
				// through ResetSelectionIndexes.
				if (_allowSelection == value) return;
				_allowSelection = value;

				if (!value) ResetSelectionIndexes();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether hovering is allowed
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowHover
		{
			get
			{
				return _allowHover;
			}
			set
			{
				if (_allowHover != value)
				{
					_allowHover = value;

					// Disabling hover also clears the selected minutia, core and delta, because
					// the same reset routine is shared.
					if (!value) ResetSelectionIndexes();
				}
			}
		}

		bool _automaticRotateFlipImage = true;
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AutomaticRotateFlipImage
		{
			get
			{
				return this._automaticRotateFlipImage;
			}
			set
			{
				if (value != this._automaticRotateFlipImage)
				{
					this._automaticRotateFlipImage = value;
					// The flag is forwarded to both images. DataChanged is not called here, so a
					// size change caused by the new rotation shows up only on the next data
					// change.
					this._resultImage.RotateFlipImage = value;
					this._image.RotateFlipImage = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets which image is shown.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(ShownImage.Original)]
		public virtual ShownImage ShownImage
		{
			get
			{
				return _shownImage;
			}
			set
			{
				if (_shownImage != value)
				{
					// OnShownImageChanged calls DataChanged, which takes the odd-quadrant rotation
					// flag from the newly shown image.
					_shownImage = value;
					OnShownImageChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether there are drawn minutiae on the fingerprint image
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowMinutiae
		{
			get
			{
				return _showMinutiae;
			}
			set
			{
				if (_showMinutiae != value)
				{
					_showMinutiae = value;

					// Hiding minutiae clears every selection, including cores and deltas, because
					// ResetSelectionIndexes resets them all.
					if (!value) ResetSelectionIndexes();

					OnShowMinutiaeChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether there are drawn singular points on the fingerprint image
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowSingularPoints
		{
			get
			{
				return _showSingularPoints;
			}
			set
			{
				if (_showSingularPoints != value)
				{
					_showSingularPoints = value;

					if (!value) ResetSelectionIndexes();

					OnShowSingularPointsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a color of minutiae.
		/// </summary>
		[Category("Appearance")]
		public Color MinutiaColor
		{
			get
			{
				return _minutiaColor;
			}
			set
			{
				if (_minutiaColor != value)
				{
					_minutiaColor = value;
					OnMinutiaColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a color of the selected minutia.
		/// </summary>
		[Category("Appearance")]
		public Color SelectedMinutiaColor
		{
			get
			{
				return _selectedMinutiaColor;
			}
			set
			{
				if (_selectedMinutiaColor != value)
				{
					_selectedMinutiaColor = value;
					OnSelectedMinutiaColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a color of singular points.
		/// </summary>
		[Category("Appearance")]
		public Color SingularPointColor
		{
			get
			{
				return _singularPointColor;
			}
			set
			{
				if (_singularPointColor != value)
				{
					_singularPointColor = value;
					OnSingularPointColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a color of the selected singular point.
		/// </summary>
		[Category("Appearance")]
		public Color SelectedSingularPointColor
		{
			get
			{
				return _selectedSingularPointColor;
			}
			set
			{
				if (_selectedSingularPointColor != value)
				{
					_selectedSingularPointColor = value;
					OnSelectedSingularPointColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the neighbor minutiae of the selected minutia.
		/// </summary>
		[Category("Appearance")]
		public Color NeighborMinutiaColor
		{
			get
			{
				return _neighborMinutiaColor;
			}
			set
			{
				if (_neighborMinutiaColor != value)
				{
					_neighborMinutiaColor = value;
					OnNeighborMinutiaColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the matched minutia array correspondent with the view template.
		/// </summary>
		[Category("Appearance")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NIndexPair[] MatedMinutiae
		{
			get
			{
				return _matedMinutia;
			}
			set
			{
				// Compared by reference. The tree is marked not ready and pulsing stops, so
				// DrawTree is skipped until PrepareTree runs or Tree is assigned again. _tree
				// still holds positions into the old array.
				if (_matedMinutia != value)
				{
					_matedMinutia = value;

					_treeReady = false;
					StopPulsing();
					OnMatedMinutiaChanged(EventArgs.Empty);
				}
			}
		}

		int _matedMinutiaPairIndex = 0;
		
		/// <summary>
		/// Gets or sets the index of the mated minutiae.
		/// </summary>
		[DefaultValue(typeof(int), "0")]
		[Description("Index of the mated minutia array column.")]
		[Category("Behaviour")]
		public int MatedMinutiaIndex
		{
			get
			{
				return this._matedMinutiaPairIndex;
			}
			set
			{
				if (this._matedMinutiaPairIndex != value)
				{
					// A value of 0 makes the tree use Index1 of each mated pair; any other value
					// uses Index2. The setter only repaints, so a tree built earlier keeps the
					// side it was built with until PrepareTree runs again.
					this._matedMinutiaPairIndex = value;
					this.OnMatedMinutiaIndexChanged(System.EventArgs.Empty);
				}
			}
		}

		private bool _allowPulse = true;

		/// <summary>
		/// Gets or sets whether the pulsing of the selected minutiae in the tree is permited.
		/// </summary>
		[DefaultValue(typeof(bool), "true")]
		[Description("Defines whether selected minutia in tree should pulse.")]
		[Category("Behaviour")]
		public bool AllowTreeMinutiaPulse
		{
			get
			{
				return _allowPulse;
			}
			set
			{
				if (_allowPulse != value)
				{
					// The old timer is disposed and the pulse state and tree selection are reset.
					// The next DrawTreeElements pass therefore reports the selected tree minutia
					// again. The new timer is not started in the designer.
					_allowPulse = value;
					StopPulsing();
					_pulsingTimerState = 0;
					_selectedTreeMinutiaIndex1 = -1;
					_selectedTreeMinutiaIndex2 = -1;
					if (_allowPulse && !DesignMode)
					{
						StartPulsing();
					}
					OnAllowTreeMinutiaPulseChanged(EventArgs.Empty);
				}
			}
		}

		Color _treeMinutiaNumberBlockColor = System.Drawing.Color.Red;
		
		/// <summary>
		/// Gets or sets the color of the block with the tree minutia number.
		/// </summary>
		[DefaultValue(typeof(System.Drawing.Color), "Red")]
		[Description("Tree minutia number block color.")]
		[Category("Appearance")]
		public Color TreeMinutiaNumberBlockColor
		{
			get
			{
				return this._treeMinutiaNumberBlockColor;
			}
			set
			{
				if (this._treeMinutiaNumberBlockColor != value)
				{
					this._treeMinutiaNumberBlockColor = value;
					this.OnTreeMinutiaNumberBlockColorChanged(System.EventArgs.Empty);
				}
			}
		}

		Color _treeMinutiaNumberLineColor = System.Drawing.Color.Red;
		
		/// <summary>
		/// Gets or sets the color of the line between the tree minutia number block and the minutia location
		/// </summary>
		[DefaultValue(typeof(System.Drawing.Color), "Red")]
		[Description("Tree minutia number line color.")]
		[Category("Appearance")]
		public Color TreeMinutiaNumberLineColor
		{
			get
			{
				return this._treeMinutiaNumberLineColor;
			}
			set
			{
				if (this._treeMinutiaNumberLineColor != value)
				{
					this._treeMinutiaNumberLineColor = value;
					this.OnTreeMinutiaNumberLineColorChanged(System.EventArgs.Empty);
				}
			}
		}

		Color _treeMinutiaNumberColor = System.Drawing.Color.Black;
		
		/// <summary>
		/// Gets or sets the color of the tree the tree minutia number.
		/// </summary>
		[DefaultValue(typeof(System.Drawing.Color), "Black")]
		[Description("Tree minutia number color in block.")]
		[Category("Appearance")]
		public Color TreeMinutiaNumberColor
		{
			get
			{
				return this._treeMinutiaNumberColor;
			}
			set
			{
				if (this._treeMinutiaNumberColor != value)
				{
					this._treeMinutiaNumberColor = value;
					this.OnTreeMinutiaNumberColorChanged(System.EventArgs.Empty);
				}
			}
		}

		MinutiaNumberDiplayFormat _treeMinutiaDiplayFormat = MinutiaNumberDiplayFormat.DontDisplay;
		/// <summary>
		/// Gets or sets the minutia number display format.
		/// </summary>
		[Description("Defines the display format for the minutia number.")]
		[Category("Appearance")]
		public MinutiaNumberDiplayFormat TreeMinutiaNumberDiplayFormat
		{
			get
			{
				return _treeMinutiaDiplayFormat;
			}
			set
			{
				if (_treeMinutiaDiplayFormat != value)
				{
					_treeMinutiaDiplayFormat = value;
					OnTreeMinutiaNumberDiplayFormatChanged(EventArgs.Empty);
				}
			}
		}

		Font _treeMinutiaNumberFont = new System.Drawing.Font("Arial", 10f, System.Drawing.FontStyle.Regular);
		private Font _treeMinutiaNumberBoxFont;
		/// <summary>
		/// Gets or sets the font property used to create tree minutia number text.
		/// </summary>
		[Description("Tree minutia number font.")]
		[Category("Appearance")]
		public Font TreeMinutiaNumberFont
		{
			get
			{
				return this._treeMinutiaNumberFont;
			}
			set
			{
				if (this._treeMinutiaNumberFont != value)
				{
					this._treeMinutiaNumberFont = value;
					this.OnTreeMinutiaNumberFontChanged(System.EventArgs.Empty);
				}
			}
		}

		Color _treeColor = System.Drawing.Color.Crimson;
		/// <summary>
		/// Gets or sets the color of the tree to be drawn.
		/// </summary>
		[DefaultValue(typeof(System.Drawing.Color), "Magenta")]
		[Description("The color of the tree.")]
		[Category("Appearance")]
		public Color TreeColor
		{
			get
			{
				return _treeColor;
			}
			set
			{
				if (this._treeColor != value)
				{
					this._treeColor = value;
					OnTreeColorChanged(EventArgs.Empty);
				}
			}
		}

		private double _treeLineWidth = 2d;
		
		/// <summary>
		/// Gets or sets the width of the line in the tree.
		/// </summary>
		[Description("Width of the tree line.")]
		[Category("Appearance")]
		public double TreeWidth
		{
			get
			{
				return _treeLineWidth;
			}
			set
			{
				// Values of zero or below are ignored without error. DrawTreeLines truncates the
				// width to a whole number, so 2.9 draws as 2.
				if (this._treeLineWidth != value && value > 0)
				{
					this._treeLineWidth = value;
					OnTreeWidthChanged(EventArgs.Empty);
				}
			}
		}

		private bool _showTree = true;

		/// <summary>
		/// Gets or sets whether the control is allowed to show the tree and color minutia in the tree.
		/// </summary>
		[DefaultValue(typeof(bool), "true")]
		[Category("Appearance")]
		[Description("Defines whether the control should show the tree.")]
		public bool ShowTree
		{
			get
			{
				return _showTree;
			}
			set
			{
				if (_showTree != value)
				{
					_showTree = value;

					OnShowTreeChanged(EventArgs.Empty);
				}
			}
		}

		private bool _showTreeMinutiaColor = true;
		
		/// <summary>
		/// Gets or sets whether the tree minutae are allowed to be colored.
		/// </summary>
		[DefaultValue(typeof(bool), "true")]
		[Description("Defines whether the control should color the tree minutia.")]
		[Category("Appearance")]
		public bool ShowTreeMinutiaColor
		{
			get
			{
				return _showTreeMinutiaColor;
			}
			set
			{
				if (_showTreeMinutiaColor != value)
				{
					_showTreeMinutiaColor = value;
					OnShowTreeMinutiaColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets mated minutae mask.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NIndexPair[] Tree
		{
			get
			{
				return _tree;
			}
			set
			{
				// _vertexes is dropped so vertex colors are rebuilt on the next paint. The pairs
				// must be positions within the current MatedMinutiae array, because DrawTreeLines
				// indexes that array with them. A null value leaves the tree not ready.
				if (_tree == value) return;

                _treeReady = false;
				_vertexes = null;
				StopPulsing();

				_tree = value;

				if (value != null) _treeReady = true;

				if (_allowPulse && !DesignMode)
				{
					StartPulsing();
				}

				OnTreeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// ColorVertexes picks entries by vertex index modulo the list size. The list is exposed
		/// and mutable, but edits affect only vertexes colored afterwards. An empty list makes that
		/// modulo throw DivideByZeroException.
		/// </summary>
		private readonly List<Color> _treeMinutiaColors = new List<Color> {
			Color.LightSkyBlue,
			Color.LightPink,
			Color.DarkOrange,
			Color.BurlyWood,
			Color.Navy
		};

		/// <summary>
		/// Gets the colors of the minutae in the tree.
		/// </summary>
		[Description("Tree minutia colors.")]
		[Category("Appearance")]
		public List<Color> TreeMinutiaColor
		{
			get
			{
				return _treeMinutiaColors;
			}
		}

		/// <summary>
		/// Gets or sets the index of the selected minutia.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SelectedMinutiaIndex
		{
			get
			{
				return _selectedMinutiaIndex;
			}
			set
			{
				if (_selectedMinutiaIndex != value)
				{
					// Setting -1 is always accepted. Any other value is silently ignored when
					// there is no template, minutiae are hidden or selection is disabled.
					// Otherwise an out-of-range value throws. Core and delta are cleared first,
					// and their changed events fire even if they were already -1.
					if (value != -1)
					{
						if (_abstractFinger == null || !_showMinutiae || !_allowSelection) return;
						if (value < 0 || value >= _Minutiae.Count) throw new ArgumentOutOfRangeException();
					}

					_selectedCoreIndex = -1;
					OnSelectedCoreIndexChanged(EventArgs.Empty);

					_selectedDeltaIndex = -1;
					OnSelectedDeltaIndexChanged(EventArgs.Empty);

					_selectedMinutiaIndex = value;
					OnSelectedMinutiaIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the index of the selected core.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SelectedCoreIndex
		{
			get
			{
				return _selectedCoreIndex;
			}
			set
			{
				if (_selectedCoreIndex != value)
				{
					if (value != -1)
					{
						if (_abstractFinger == null || !_showSingularPoints || !_allowSelection) return;
						if (value < 0 || value >= _Cores.Count) throw new ArgumentOutOfRangeException();
					}

					_selectedDeltaIndex = -1;
					OnSelectedDeltaIndexChanged(EventArgs.Empty);

					_selectedMinutiaIndex = -1;
					OnSelectedMinutiaIndexChanged(EventArgs.Empty);

					_selectedCoreIndex = value;

					OnSelectedCoreIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the index of the selected delta.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SelectedDeltaIndex
		{
			get
			{
				return _selectedDeltaIndex;
			}
			set
			{
				if (_selectedDeltaIndex != value)
				{
					if (value != -1)
					{
						if (_abstractFinger == null || !_showSingularPoints || !_allowSelection) return;
						if (value < 0 || value >= _Deltas.Count) throw new ArgumentOutOfRangeException();
					}

					_selectedCoreIndex = -1;
					OnSelectedCoreIndexChanged(EventArgs.Empty);

					_selectedMinutiaIndex = -1;
					OnSelectedMinutiaIndexChanged(EventArgs.Empty);

					_selectedDeltaIndex = value;
					OnSelectedDeltaIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the index of the hovered minutia.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int HoveredMinutiaIndex
		{
			get
			{
				return _hoveredMinutiaIndex;
			}
		}

		/// <summary>
		/// Gets the index of the hovered core.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int HoveredCoreIndex
		{
			get
			{
				return _hoveredCoreIndex;
			}
		}

		/// <summary>
		/// Gets the index of the hovered delta.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int HoveredDeltaIndex
		{
			get
			{
				return _hoveredDeltaIndex;
			}
		}

		/// <summary>
		/// Gets or sets the active selection.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RectangleSelection Selection
		{
			get
			{
				return _selection;
			}
			set
			{
				_selection = value;
			}
		}

		/// <summary>
		/// Gets whether a (part of) fingerprint is selected by the selector.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsPartOfImageSelected
		{
			get
			{
				// Returns true whenever the selection is offset from the origin or differs from
				// the full view size. For example, a rectangle at (0,0) sized exactly _width by
				// _height counts as not selecting a part.
				if (_selection == null) return false;
				Rectangle rect = _selection.RectangleInner;
				if (rect.Left > 0 || rect.Top > 0) return true;
				if (_width != rect.Width || _height != rect.Height) return true;
				return false;
			}
		}

		/// <summary>
		/// Gets whether any area is selected.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasSelection
		{
			get { return _selection != null; }
		}

		/// <summary>
		/// Gets the selected fingerprint image area.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Rectangle SelectedImageArea
		{
			get
			{
				// The area comes from the selection rectangle if there is one, otherwise from the
				// full image, otherwise from the full template. With none of these it stays an
				// empty rectangle.
				Rectangle rect = new Rectangle();
				if (_selection != null)
				{
					rect = _selection.RectangleInner;
				}
				else
				{
					if (_image != null && !_image.IsEmpty)
					{
						rect.X = 0;
						rect.Y = 0;
						rect.Width = _image.Width;
						rect.Height = _image.Height;
					}
					else if (_abstractFinger != null)
					{
						rect.X = 0;
						rect.Y = 0;
						rect.Width = _Width;
						rect.Height = _Height;
					}
				}
				double horizontalRatio = 1.0;
				double verticalRatio = 1.0;
				if (_abstractFinger != null)
				{
					// Converts from view units to template-resolution pixels. With a template at
					// 500 and a view resolution of 1000 the ratio is 0.5, so a selection 400 wide
					// becomes 200 wide.
					horizontalRatio = (double)_HorzResolution / (double)_horzResolution;
					verticalRatio = (double)_VertResolution / (double)_vertResolution;
				}
				// A zero template resolution would collapse the rectangle, so the ratio falls back
				// to the image's own resolution over the view resolution.
				if (horizontalRatio == 0 || verticalRatio == 0)
				{
					if (_image != null)
					{
						horizontalRatio = (double)_image.HorizontalResolution / (double)_horzResolution;
						verticalRatio = (double)_image.VerticalResolution / (double)_vertResolution;
					}
				}
				rect.X = (int)(((double)rect.X) * horizontalRatio);
				rect.Y = (int)(((double)rect.Y) * verticalRatio);
				rect.Width = (int)(((double)rect.Width) * horizontalRatio);
				rect.Height = (int)(((double)rect.Height) * verticalRatio);
				return rect;
			}
		}

		private Tool _activeTool;
		/// <summary>
		/// Gets or sets active tool.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Tool ActiveTool
		{
			get
			{
				return this._activeTool;
			}
			set
			{
				this._activeTool = value;
				// The new tool gets a chance to configure the shared tool tooltip. Assigning null
				// just clears the tool.
				if (value != null) value.PrepareToolTip(this, activeToolToolTip);
			}
		}

		#endregion
		#region Private methods

		/// <summary>
		/// Set the index of hovered minutia.
		/// </summary>
		private void SetHoveredMinutiaIndex(int value)
		{
			// Raising only on a real change means repaint and tooltip work happen once per hover
			// transition, not on every mouse move.
			if (_hoveredMinutiaIndex == value) return;
			_hoveredMinutiaIndex = value;
			OnHoveredMinutiaIndexChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Set the index of hovered core.
		/// </summary>
		private void SetHoveredCoreIndex(int value)
		{
			if (_hoveredCoreIndex == value) return;
			_hoveredCoreIndex = value;
			OnHoveredCoreIndexChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Set the index of hovered delta.
		/// </summary>
		private void SetHoveredDeltaIndex(int value)
		{
			if (_hoveredDeltaIndex == value) return;
			_hoveredDeltaIndex = value;
			OnHoveredDeltaIndexChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Prepare matched minutiae mask.
		/// </summary>
		private NIndexPair[] PrepareTreeArray(IEnumerable<MinSpanningTree.Edge> edges, NIndexPair[] pairs)
		{
			// Converts spanning-tree edges between minutia indexes into pairs of positions in the
			// mated array. The side compared is chosen by MatedMinutiaPairIndex. If several pairs
			// share an index, the last matching position wins.
			if (edges == null) return null;

			List<NIndexPair> treeIndexList = new List<NIndexPair>();

			foreach (MinSpanningTree.Edge e in edges)
			{
				int indexfrom = -1, indexto = -1;

				for (int j = 0; j < pairs.Length; j++)
				{
					var indexToCheck = _matedMinutiaPairIndex == 0 ? pairs[j].Index1 : pairs[j].Index2;

					if (indexToCheck == e.From) indexfrom = j;
					if (indexToCheck == e.To) indexto = j;

				}
				// An edge is dropped when either endpoint has no pair on the compared side, so the
				// result can have fewer edges than the input.
				if (indexfrom != -1 && indexto != -1)
					treeIndexList.Add(new NIndexPair(indexfrom, indexto));
			}
			return treeIndexList.ToArray();
		}

		private int _pulsingTimerState;
		private System.Windows.Forms.Timer _pulsingTimer;

		/// <summary>
		/// Start minutia pulsing.
		/// </summary>
		private void StartPulsing()
		{
			// Any running timer is disposed first, so only one timer ever ticks. Nothing starts
			// when pulsing is disallowed.
			if (_pulsingTimer != null)
			{
				StopPulsing();
			}
			if (_allowPulse)
			{
				_pulsingTimer = new System.Windows.Forms.Timer { Interval = PulsingTimeInterval };
				_pulsingTimer.Tick += new EventHandler(TimerOnTick);
				_pulsingTimer.Start();
			}
		}

		/// <summary>
		/// Stop minutia pulsing.
		/// </summary>
		private void StopPulsing()
		{
			if (_pulsingTimer == null) return;

			_pulsingTimer.Stop();
			_pulsingTimer.Dispose();
			_pulsingTimer = null;
		}

		/// <summary>
		/// Timer OnTick event.
		/// </summary> 
		private void TimerOnTick(object obj, System.EventArgs e)
		{
			// The pulse state advances only while a minutia is selected and a template is loaded.
			// Refresh still repaints synchronously on every tick.
			if (SelectedMinutiaIndex != -1 && _abstractFinger != null)
			{
				_pulsingTimerState++;
				_pulsingTimerState %= MaximumPulseState;
			}
			Refresh();
		}

		/// <summary>
		/// Cached colored vertexes, sorted by position. They are built lazily in DrawTree and set
		/// to null whenever the tree changes.
		/// </summary>
		private List<TreeVertex> _vertexes;

		/// <summary>
		/// Gives each new vertex a palette color, shifting by one palette entry when it would match
		/// the color of the other endpoint of the same edge. SearchForVertex returns struct copies,
		/// so a vertex already in the list keeps its first color and is never added twice.
		/// </summary>
		private void ColorVertexes(List<TreeVertex> vertexes, int index1, int index2)
		{
			TreeVertex index1TreeVertex = SearchForVertex(vertexes, index1);
			TreeVertex index2TreeVertex = SearchForVertex(vertexes, index2);
			// Both endpoints are new. For example, vertex 0 gets LightSkyBlue (0 % 5). Vertex 5
			// would also map to entry 0, so it takes entry 6 % 5 = 1, LightPink.
			if (index1TreeVertex.Index == -1 && index2TreeVertex.Index == -1)
			{
				index1TreeVertex.Index = index1;
				index1TreeVertex.Color = _treeMinutiaColors[index1 % _treeMinutiaColors.Count];
				index2TreeVertex.Index = index2;
				Color color = _treeMinutiaColors[index2 % _treeMinutiaColors.Count];
				index2TreeVertex.Color = color == index1TreeVertex.Color ? _treeMinutiaColors[(index2 + 1) % _treeMinutiaColors.Count] : color;
				vertexes.Add(index1TreeVertex);
				vertexes.Add(index2TreeVertex);
			}
			// After the first block both copies have real indexes, so this part runs only when
			// exactly one endpoint was already known. Only the unknown endpoint is colored against
			// the known one.
			if (index1TreeVertex.Index == -1 || index2TreeVertex.Index == -1)
			{
				if (index1TreeVertex.Index != -1 || index2TreeVertex.Index != -1)
				{
					if (index1TreeVertex.Index == -1)
					{
						index1TreeVertex.Index = index1;
						Color color = _treeMinutiaColors[index1 % _treeMinutiaColors.Count];
						index1TreeVertex.Color = color == index2TreeVertex.Color ? _treeMinutiaColors[(index1 + 1) % _treeMinutiaColors.Count] : color;
						vertexes.Add(index1TreeVertex);
					}
					if (index2TreeVertex.Index == -1)
					{
						index2TreeVertex.Index = index2;
						Color color = _treeMinutiaColors[index2 % _treeMinutiaColors.Count];
						index2TreeVertex.Color = color == index1TreeVertex.Color ? _treeMinutiaColors[(index2 + 1) % _treeMinutiaColors.Count] : color;
						vertexes.Add(index2TreeVertex);
					}
				}
			}
		}

		/// <summary>
		/// Walks every tree edge in order, so earlier edges fix the colors that later ones must
		/// avoid. The result is sorted by position, which sets the order in which vertex number
		/// boxes are stacked.
		/// </summary>
		private List<TreeVertex> PrepareVertexes()
		{
			List<TreeVertex> vertexes = new List<TreeVertex>();
			for (int i = 0; i < _tree.Length; i++)
			{
				int index1, index2;
				if (_matedMinutiaPairIndex == 0)
				{
					index1 = _tree[i].Index1;
					index2 = _tree[i].Index2;
				}
				else
				{
					index1 = _tree[i].Index1;
					index2 = _tree[i].Index2;
				}
				ColorVertexes(vertexes, index1, index2);
			}
			vertexes.Sort();
			return vertexes;
		}

		/// <summary>
		/// Draws tree.
		/// </summary>
		private void DrawTree(System.Drawing.Graphics g)
		{
			// Lines are drawn before the vertex markers and number boxes, so the markers sit on
			// top.
			if (_vertexes == null)
			{
				_vertexes = PrepareVertexes();
			}
			DrawTreeLines(g);
			DrawTreeElements(g);
		}

		/// <summary>
		/// Draws tree minutia properties elements such as color, text.
		/// </summary>
		private void DrawTreeElements(System.Drawing.Graphics g)
		{
			// Draws tree vertex markers, number labels and boxes, then the hovered and selected
			// tree minutiae with an optional pulse ring. It finds the first vertex whose minutia
			// equals SelectedMinutiaIndex, remembers its mate on the other side, and reports a
			// change through OnSelectedTreeMinutiaIndexChanged.
			System.Collections.IList mins = _Minutiae;
			NIndexPair[] matedMinutiae = _matedMinutia;
			// Only the horizontal ratio is used, for both X and Y positions of tree elements.
			float scaleRatio = _horzResolution / Resolution;
			float height = 5;
			int index = -1;
			Minutia selectedMinutia = new Minutia();
			TreeVertex selectedVertex = new TreeVertex();
			int hovered = -1;
			Minutia hoveredMinutia = new Minutia();
			TreeVertex hoveredVertex = new TreeVertex();
			hoveredVertex.Color = selectedVertex.Color = Color.Black;
			int length = 0;
			float boxHeight = 0f;
			float boxWidth = 0f;
			float leftBoxMin = 0f;
			float rightBoxMin = 0f;
			float leftBoxNum = 0f;
			float rightBoxNum = 0f;
			float outerBox = _Height;
			float innerBox = _Width;
			bool ignoreDrawingVertexNum = false;
			float center, rightCorner, left;
			//precalculate box width and height 
			if (_treeMinutiaDiplayFormat == MinutiaNumberDiplayFormat.CloseToFingerprint || _treeMinutiaDiplayFormat == MinutiaNumberDiplayFormat.Both)
			{
				// Half the vertexes, rounded up, go in each side column. For example, 8 vertexes
				// at template height 480 give 4 boxes per side, each (480 - 5 * 5) / 4 = 113.75
				// high before the cap below.
				length = System.Convert.ToInt32(Math.Ceiling(((float)_vertexes.Count / 2)));
				boxHeight = ((float)outerBox - (float)height * ((float)length + (float)1)) / (float)length;
				// If a 5-unit gap leaves no room, the gap drops to 1. If that still fails, numbers
				// are not drawn at all.
				if (boxHeight <= 0)
				{
					height = 1;
					boxHeight = ((float)outerBox - (float)height * ((float)length + (float)1)) / (float)length;
				}
				if (boxHeight <= 0)
				{
					ignoreDrawingVertexNum = true;
				}
				// Box height is capped at 30 and the column is centered. Continuing the example:
				// stack = 30 * 4 + 5 * 5 = 145, so both columns start at (480 - 145) / 2 = 167.5.
				if (boxHeight > 30)
				{
					boxHeight = 30;
					float boxStack = (float)boxHeight * (float)length + ((float)length + 1) * height;
					leftBoxMin = rightBoxMin = (outerBox - boxStack) / 2;
				}
				boxWidth = (float)(1.7 * boxHeight);
				if (_treeMinutiaNumberBoxFont != null) _treeMinutiaNumberBoxFont.Dispose();
				// The previous box font is disposed before a new one, sized in pixels to the box
				// height, replaces it. This happens on every paint in these formats.
				_treeMinutiaNumberBoxFont = new Font(_treeMinutiaNumberFont.FontFamily, ((float)boxHeight), _treeMinutiaNumberFont.Style, System.Drawing.GraphicsUnit.Pixel);
			}

			//box positions for the vertex numbers
			left = height;
			// Right boxes are placed one gap in from the right edge, and the center line decides
			// each minutia's preferred side.
			rightCorner = (float)innerBox - left - boxWidth;
			center = ((float)innerBox / 2);
			//draw minutia location with color
			foreach (TreeVertex treeVertex in _vertexes)
			{
				Minutia currentMinutia;
				bool hover;
				if (_matedMinutiaPairIndex == 0)
				{
					currentMinutia = ConvertToMinutiae(mins[matedMinutiae[treeVertex.Index].Index1]);
					// Only the first vertex matching the selected minutia is taken. Its partner on
					// the other side of the pair is stored for the event.
					if (index == -1 && matedMinutiae[treeVertex.Index].Index1 == SelectedMinutiaIndex)
					{
						index = matedMinutiae[treeVertex.Index].Index1;
						_selectedTreeMinutiaIndex2 = matedMinutiae[treeVertex.Index].Index2;
						selectedVertex = treeVertex;
						selectedMinutia = currentMinutia;
					}
					hover = matedMinutiae[treeVertex.Index].Index1 == _hoveredMinutiaIndex;
					if (hover)
					{
						hoveredMinutia = currentMinutia;
						hoveredVertex = treeVertex;
						hovered = _hoveredMinutiaIndex;
					}
				}
				else
				{
					currentMinutia = ConvertToMinutiae(mins[matedMinutiae[treeVertex.Index].Index2]);
					if (index == -1 && matedMinutiae[treeVertex.Index].Index2 == SelectedMinutiaIndex)
					{
						index = matedMinutiae[treeVertex.Index].Index2;
						_selectedTreeMinutiaIndex2 = matedMinutiae[treeVertex.Index].Index1;
						selectedVertex = treeVertex;
						selectedMinutia = currentMinutia;
					}
					hover = matedMinutiae[treeVertex.Index].Index2 == _hoveredMinutiaIndex;
					if (hover)
					{
						hoveredMinutia = currentMinutia;
						hoveredVertex = treeVertex;
						hovered = _hoveredMinutiaIndex;
					}
				}

				float minX = (float)(currentMinutia.X * scaleRatio);
				float minY = (float)(currentMinutia.Y * scaleRatio);
				// The hovered vertex is skipped here and drawn later with a hover ring. With tree
				// coloring off, markers are left as DrawFeatures drew them.
				if (_showTreeMinutiaColor && !hover)
				{
					using (Pen tPen = new System.Drawing.Pen(treeVertex.Color, TreeDrawMinutiaPenWidth))
					{
						DrawMinutia((currentMinutia), tPen, g, false);
					}
				}
				if (!_treeMinutiaDiplayFormat.Equals(MinutiaNumberDiplayFormat.DontDisplay) && !ignoreDrawingVertexNum)
				{
					if (_treeMinutiaDiplayFormat == MinutiaNumberDiplayFormat.CloseToMinutia || _treeMinutiaDiplayFormat == MinutiaNumberDiplayFormat.Both)
					{
						DrawVertexNumber(g, treeVertex, minX + 2, minY + 2);
					}
					if (_treeMinutiaDiplayFormat == MinutiaNumberDiplayFormat.CloseToFingerprint || _treeMinutiaDiplayFormat == MinutiaNumberDiplayFormat.Both)
					{
						int currentBox;
						// A minutia left of center goes to the left column unless that column
						// already holds its share of boxes, in which case it goes to the right
						// column, and the reverse for minutiae right of center.
						if (minX < center)
						{
							if (leftBoxNum >= length)
							{
								rightBoxMin = rightBoxMin + height;
								currentBox = 2;
							}
							else
							{
								leftBoxMin = leftBoxMin + height;
								currentBox = 1;
							}
						}
						else
						{
							if (rightBoxNum >= length)
							{
								leftBoxMin = leftBoxMin + height;
								currentBox = 1;
							}
							else
							{
								rightBoxMin = rightBoxMin + height;
								currentBox = 2;
							}
						}
						using (Brush bBrush = new System.Drawing.SolidBrush(_treeMinutiaNumberBlockColor))
						{
							using (Pen pPen = new System.Drawing.Pen(_treeMinutiaNumberLineColor, 1f))
							{
								System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
								strFormat.Alignment = StringAlignment.Center;
								strFormat.LineAlignment = StringAlignment.Center;
								if (currentBox == 1)
								{
									DrawBoxedNumberWithLine(g, bBrush, pPen, leftBoxMin, left, boxHeight, boxWidth, minX, minY);
									DrawVertexNumber(g, treeVertex, left, leftBoxMin, boxHeight, boxWidth, strFormat);
									leftBoxMin = leftBoxMin + boxHeight;
									leftBoxNum++;
								}
								else
								{
									DrawBoxedNumberWithLine(g, bBrush, pPen, rightBoxMin, rightCorner, boxHeight, boxWidth, minX, minY);
									DrawVertexNumber(g, treeVertex, rightCorner, rightBoxMin, boxHeight, boxWidth, strFormat);
									rightBoxMin = rightBoxMin + boxHeight;
									rightBoxNum++;
								}
							}
						}
					}
				}
			}
			// The hovered tree minutia is redrawn with a hover ring: in its vertex color at width
			// 2, or in the selected-minutia color at width 1 when tree coloring is off.
			if (hovered != -1)
			{
				Color penColor;
				float hoverPenWidth;
				if (!_showTreeMinutiaColor)
				{
					penColor = SelectedMinutiaColor;
					hoverPenWidth = 1f;
				}
				else
				{
					penColor = hoveredVertex.Color;
					hoverPenWidth = 2f;
				}
				using (Pen pen = new System.Drawing.Pen(penColor, hoverPenWidth))
				{
					DrawMinutia((hoveredMinutia), pen, g, true);
				} 
			}
			// The selected tree minutia is redrawn unless it is also hovered, because the hover
			// drawing already covers it. The pulse ring is added when pulsing is allowed.
			if (index != -1)
			{
				Color penColor;
				float selectedPenWidth;
				if (!_showTreeMinutiaColor)
				{
					penColor = SelectedMinutiaColor;
					selectedPenWidth = 1f;
				}
				else
				{
					penColor = selectedVertex.Color;
					selectedPenWidth = 2f;
				}
				if (index != hovered)
				{
					using (Pen pen = new System.Drawing.Pen(penColor, TreeDrawMinutiaPenWidth))
					{
						DrawMinutia((selectedMinutia), pen, g, false);
					}
				}
				if (_allowPulse)
				{
					using (Pen sPen = new System.Drawing.Pen(penColor, selectedPenWidth))
					{
						float minX = (float)(selectedMinutia.X * scaleRatio);
						float minY = (float)(selectedMinutia.Y * scaleRatio);
						DrawPulseMinutia(g, sPen, minX, minY);
					}
				}
			}
			// The event fires only when the selected tree minutia changes. If no vertex matched,
			// the mate index is cleared to -1 before being passed along.
			if (index != _selectedTreeMinutiaIndex1)
			{
				_selectedTreeMinutiaIndex1 = index;
				if (index == -1)
				{
					_selectedTreeMinutiaIndex2 = -1;
				}
				TreeMinutiaEventArgs e = new TreeMinutiaEventArgs(_selectedTreeMinutiaIndex2);
				OnSelectedTreeMinutiaIndexChanged(e);
			}
		}

		/// <summary>
		/// Draws tree minutia line between two mated minutae.
		/// </summary>
		private void DrawTreeLines(System.Drawing.Graphics g)
		{
			// Draws one straight line per tree edge between the two minutiae named by the pair
			// positions, on the side chosen by MatedMinutiaPairIndex.
			System.Collections.IList mins = _Minutiae;
			NIndexPair[] matedMinutiae = _matedMinutia;
            using (Pen pen = new System.Drawing.Pen(_treeColor, (float)((int)_treeLineWidth)))
			{
				float scaleRatio = _horzResolution / Resolution;
				foreach (NIndexPair pair in _tree)
				{
                    Minutia first;
                    Minutia second;
                    if (_matedMinutiaPairIndex == 0)
                    {
                        first = ConvertToMinutiae(mins[matedMinutiae[pair.Index1].Index1]);
                        second = ConvertToMinutiae(mins[matedMinutiae[pair.Index2].Index1]);
                    }
                    else
                    {
                        first = ConvertToMinutiae(mins[matedMinutiae[pair.Index1].Index2]);
                        second = ConvertToMinutiae(mins[matedMinutiae[pair.Index2].Index2]);
                    }

					float firstMinX = (float)(first.X * scaleRatio);
					float firstMinY = (float)(first.Y * scaleRatio);
					float secondMinX = (float)(second.X * scaleRatio);
					float secondMinY = (float)(second.Y * scaleRatio);
					g.DrawLine(pen, firstMinX, firstMinY, secondMinX, secondMinY);
				}
			}
		}

		/// <summary>
		/// Draw Background bitmap.
		/// </summary>
		private void DrawBitmap(Graphics g)
		{
			// ShownImage.None or any other value leaves the background empty.
			NViewImage image;
			switch (_shownImage)
			{
				case ShownImage.Original: image = _image; break;
				case ShownImage.Result: image = _resultImage; break;
				default: image = null; break;
			}

			if (image != null && !image.IsEmpty)
			{
				float imageVRes = image.Bitmap.VerticalResolution;
				float imageHRes = image.Bitmap.HorizontalResolution;
				// Bitmap resolutions below 99 are replaced by 500. The bitmap is then stretched by
				// view resolution over bitmap resolution, so a 400-pixel image at 500 in a 1000
				// view is drawn 800 wide.
				if (imageVRes < 99) imageVRes = Resolution;
				if (imageHRes < 99) imageHRes = Resolution;
				g.DrawImage(image.Bitmap, 0, 0, image.Bitmap.Width * _horzResolution / imageHRes,
					image.Bitmap.Height * _vertResolution / imageVRes);
			}
		}

		/// <summary>
		/// Calculate distance between minutiae.
		/// </summary>
		/// <param name="first">First minutia</param>
		/// <param name="second">Secund minutia</param>
		/// <returns>Distance from first minutia to second point.</returns>
		private static int Distance(Minutia first, Minutia second)
		{
			// Returns the squared distance rounded to an integer: (0,0) to (3,4) gives 25. That is
			// enough for ordering spanning-tree edges.
			return (int)(Math.Round(Math.Pow((first.X - second.X), 2) + Math.Pow((first.Y - second.Y), 2)));
		}

		/// <summary>
		/// Search for vertex in vertex structure list
		/// </summary>
		/// <param name="list">List of vertixes</param>
		/// <param name="index">Vertix index</param>
		/// <returns>Tree vertex</returns>
		private static TreeVertex SearchForVertex(IEnumerable<TreeVertex> list, int index)
		{
			// Returns a copy of the first vertex with that index, or a new vertex with Index -1
			// when it is absent or the list is null. Callers modify the copy, never the stored
			// item.
			TreeVertex minutia = new TreeVertex();
			minutia.Index = -1;
			if (list != null)
			{
				foreach (TreeVertex t in list)
				{
					if (t.Index == index)
					{
						minutia = t;
						break;
					}
				}
			}
			return minutia;
		}

		/// <summary>
		/// Spanning tree calculation class
		/// </summary>
		private static class MinSpanningTree
		{
			/// <summary>
			/// Edge structure
			/// </summary>
			public struct Edge : IEquatable<Edge>, IComparable<Edge>
			{
				/// <summary>
				/// Number of first point.
				/// </summary>
				public int From { get; private set; }

				/// <summary>
				/// Number of second point.
				/// </summary>
				public int To { get; private set; }

				/// <summary>
				/// Distance from first point to second point.
				/// </summary>
				public double Weight { get; private set; }

				/// <summary>
				/// Constructor for default values
				/// </summary>
				public Edge(int from, int to, double weight)
					: this()
				{
					From = from;
					To = to;
					Weight = weight;
				}

				/// <summary>
				/// Edges are ordered by weight only, so List.Sort in Calculate puts the shortest
				/// edges first.
				/// </summary>
				public int CompareTo(Edge other)
				{
					return Weight.CompareTo(other.Weight);
				}

				/// <summary>
				/// Check is specified minutia point is contained in this edge.
				/// </summary>
				/// <param name="vertex">Minutia point</param>
				/// <returns>Returns true if contains</returns>
				public bool Contains(int vertex)
				{
					return From == vertex || To == vertex;
				}

				/// <summary>
				/// Object to other compare
				/// </summary>
				/// <param name="other">Another object of this type</param>
				/// <returns>Returns true if equal</returns>
				public bool Equals(Edge other)
				{
					// Equality ignores direction: Edge(1,2) equals Edge(2,1). The XOR hash is
					// symmetric to match.
					return Contains(other.From) && Contains(other.To);
				}

				public override bool Equals(object obj)
				{
					if (!(obj is Edge)) return false;
					return Equals((Edge)obj);
				}

				public override int GetHashCode()
				{
                    return From.GetHashCode() ^ To.GetHashCode();
				}

				/// <summary>
				/// Checks whether object is equals with another object.
				/// </summary>
				/// <param name="left">Left edge</param>
				/// <param name="right">Right edge</param>
				/// <returns>Returns true if equal</returns>
				public static bool operator ==(Edge left, Edge right)
				{
					return left.Equals(right);
				}

				/// <summary>
				/// Checks whether object is not equals with another object.
				/// </summary>
				/// <param name="left">Left edge</param>
				/// <param name="right">Right edge</param>
				/// <returns>Returns true if not equal</returns>
				public static bool operator !=(Edge left, Edge right)
				{
					return !left.Equals(right);
				}

				public override string ToString()
				{
					return String.Format("Edge({0},{1},{2})", From, To, Weight);
				}
			}

			/// <summary>
			/// Spanning tree calculation
			/// </summary>
			/// <returns>Edge collection</returns>
			public static IEnumerable<Edge> Calculate(List<Edge> edges)
			{
				// A single edge is returned as-is. Because this is an iterator, nothing below runs
				// until the caller enumerates the result.
				if (edges.Count == 1)
				{
					yield return edges[0];
				}
				else
				{
					// The largest and smallest vertex numbers over all endpoints size the visited
					// bitset and choose the starting vertex.
					int edgesMax = 0;
					foreach (Edge edge in edges)
						if (Math.Max(edge.From, edge.To) > edgesMax)
							edgesMax = Math.Max(edge.From, edge.To);

					int edgesMin = edgesMax;
					foreach (Edge edge in edges)
						if (Math.Min(edge.From, edge.To) < edgesMin)
							edgesMin = Math.Min(edge.From, edge.To);

					int count = (1 + edgesMax);

					// Sorts the caller's list in place at enumeration time, so each scan below
					// meets the shortest edges first.
					edges.Sort();

					// Grows the tree from the smallest vertex. Each pass yields the first, and
					// therefore shortest, edge with exactly one visited endpoint and marks both
					// endpoints visited. An empty edge list yields nothing.
					System.Collections.BitArray vnew = new System.Collections.BitArray(count);
					vnew[edgesMin] = true;
					// There is one pass per possible vertex number. Passes that find no crossing
					// edge yield nothing, so unused numbers cost only a scan.
					for (int i = 0; i < count; i++)
					{
						foreach (Edge edge in edges)
						{
							if (vnew[edge.From] ^ vnew[edge.To])
							{
								yield return edge;
								vnew[edge.From] = vnew[edge.To] = true;
								break;
							}
						}
					}
				}
			}
		}

        #endregion
        #region Protected methods

        /// <summary>
        /// Maps a raw angle to degrees. For example, raw 64 gives (92160... rather (2 * 64 * 360 +
        /// 256) / 512 = 90.5, and raw 128 gives 180.5.
        /// </summary>
        protected virtual double CalculateDegree(int rawAngle)
        {
            return (2 * rawAngle * 360 + 256) / 512.0;
        }

		/// <summary>
		/// Draws a Core
		/// </summary>
		/// <param name="core">Core's data</param>
		/// <param name="pen">Color of pen to use</param>
		/// <param name="g">Graphics</param>
		/// <param name="isHovered">Check whether core is hovered</param>
		protected virtual void DrawCore(Core core, Pen pen, Graphics g, bool isHovered)
		{
			// Draws a square around the core, a larger one when hovered, and a direction line when
			// the core has a valid angle.
			float coreCenterX = core.X * _horzResolution / Resolution;
			float coreCenterY = core.Y * _vertResolution / Resolution;
			
			// The half-size is 2 * 5 = 10, giving a 20-unit square. The hover square uses 3 * 5 =
			// 15, giving 30 units.
			int radius = (int)Math.Round((double)(2 * CoreSelectRadius));
			int diameter = 2 * radius;
			g.DrawRectangle(pen, coreCenterX - radius, coreCenterY - radius, diameter, diameter);
			if (isHovered)
			{
				radius = (int)Math.Round((double)(3 * CoreSelectRadius));
				diameter = 2 * radius;
				g.DrawRectangle(pen, coreCenterX - radius, coreCenterY - radius, diameter, diameter);
			}

			// With ClockWise set, angles are negated before drawing. The same negation is used in
			// the angle hit tests, so drawn arrows and grab points agree.
			double angle = ClockWise ? -core.Angle : core.Angle;
			if (core.RawAngle != -1 && !double.IsNaN(angle))
			{
				float x = (float) (CoreDrawLineLength * Math.Cos(angle));
				float y = (float) (CoreDrawLineLength * Math.Sin(angle));
				g.DrawLine(pen, coreCenterX, coreCenterY, coreCenterX + x, coreCenterY + y);
			}
		}

		/// <summary>
		/// Draws Delta
		/// </summary>
		/// <param name="delta">Delta's data</param>
		/// <param name="pen">Color which should be sued to draw</param>
		/// <param name="g">Graphics</param>
		/// <param name="isHovered">Check whether this delta is hovered</param>
		protected virtual void DrawDelta(Delta delta, Pen pen, Graphics g, bool isHovered)
		{
			float deltaCenterX = delta.X * _horzResolution / Resolution;
			float deltaCenterY = delta.Y * _vertResolution / Resolution;

			int outerRadius = (int)Math.Round((double)(2 * DeltaSelectRadius));
			// Worked example: outer radius 10 gives inner = round(10 * sqrt(3) / 2) = 9 and half =
			// 5. The vertices are then (cx, cy - 10), (cx - 9, cy + 5) and (cx + 9, cy + 5).
			int innerRadius = (int)Math.Round(outerRadius * Math.Sqrt(3) / 2);
			int halfOuterRadius = outerRadius / 2;
			int deltaCenterIntX = (int)Math.Round(deltaCenterX);
			int deltaCenterIntY = (int)Math.Round(deltaCenterY);
			Point pt1 = new Point(deltaCenterIntX, deltaCenterIntY - outerRadius);
			Point pt2 = new Point(deltaCenterIntX - innerRadius, deltaCenterIntY + halfOuterRadius);
			Point pt3 = new Point(deltaCenterIntX + innerRadius, deltaCenterIntY + halfOuterRadius);
			// The closing point is followed by pt2 again, so the first edge is stroked twice and
			// the polyline closes the triangle.
			g.DrawLines(pen, new Point[] { pt1, pt2, pt3, pt1, pt2 });
			if (isHovered)
			{
				// The hover triangle uses outer radius 18, giving inner 16 and half 9.
				outerRadius = (int)Math.Round((double)(2 * DeltaSelectRadius + 8));
				innerRadius = (int)Math.Round(outerRadius * Math.Sqrt(3) / 2);
				halfOuterRadius = outerRadius / 2;
				pt1 = new Point(deltaCenterIntX, deltaCenterIntY - outerRadius);
				pt2 = new Point(deltaCenterIntX - innerRadius, deltaCenterIntY + halfOuterRadius);
				pt3 = new Point(deltaCenterIntX + innerRadius, deltaCenterIntY + halfOuterRadius);
				g.DrawLines(pen, new Point[] { pt1, pt2, pt3, pt1, pt2 });
			}

			// Each of the three delta directions is drawn independently and skipped when its raw
			// angle is -1 or its radian value is NaN.
			double angle = ClockWise ? -delta.Angle1 : delta.Angle1;
			if (delta.RawAngle1 != -1 && !double.IsNaN(angle))
			{
				float x = (float)(DeltaDrawLineLength * Math.Cos(angle));
				float y = (float)(DeltaDrawLineLength * Math.Sin(angle));
				g.DrawLine(pen, deltaCenterX, deltaCenterY, deltaCenterX + x, deltaCenterY + y);
			}

			angle = ClockWise ? -delta.Angle2 : delta.Angle2;
			if (delta.RawAngle2 != -1 && !double.IsNaN(angle))
			{
				float x = (float)(DeltaDrawLineLength * Math.Cos(angle));
				float y = (float)(DeltaDrawLineLength * Math.Sin(angle));
				g.DrawLine(pen, deltaCenterX, deltaCenterY, deltaCenterX + x, deltaCenterY + y);
			}

			angle = ClockWise ? -delta.Angle3 : delta.Angle3;
			if (delta.RawAngle3 != -1 && !double.IsNaN(angle))
			{
				float x = (float)(DeltaDrawLineLength * Math.Cos(angle));
				float y = (float)(DeltaDrawLineLength * Math.Sin(angle));
				g.DrawLine(pen, deltaCenterX, deltaCenterY, deltaCenterX + x, deltaCenterY + y);
			}
		}

		/// <summary>
		/// Draw minutia.
		/// </summary>
		/// <param name="minutia">Minutia's data</param>
		/// <param name="pen">Color to draw</param>
		/// <param name="g">Graphics</param>
		/// <param name="isHovered">Check whether minutia is hovered</param>
		protected virtual void DrawMinutia(Minutia minutia, Pen pen, Graphics g, bool isHovered)
		{
			// Draws a small circle centered on the minutia, a hover ring when hovered, and one
			// direction line for an ending or two lines for a bifurcation, each 15 units long.
			float minCenterX = minutia.X * _horzResolution / Resolution;
			float minCenterY = minutia.Y * _vertResolution / Resolution;
			// Offsetting by 3.5 with a 7-unit width centers the circle on the minutia.
			g.DrawEllipse(pen, minCenterX - MinutiaSelectRadius - 0.5f, minCenterY - MinutiaSelectRadius - 0.5f,
				MinutiaDrawRadius, MinutiaDrawRadius);
			if (isHovered)
			{
				g.DrawEllipse(pen, minCenterX - MinutiaDrawRadius2 / 2f, minCenterY - MinutiaDrawRadius2 / 2f,
					MinutiaDrawRadius2, MinutiaDrawRadius2);
			}

			double angle = ClockWise ? -minutia.Angle : minutia.Angle;
			float lineX, lineY;
			// The two bifurcation lines sit the same fixed angle either side of the minutia
			// direction.
			if (minutia.Bifurcation)
			{
				lineX = (float)(MinutiaDrawLineLength * Math.Cos(angle - 0.26179938779914943));
				lineY = (float)(MinutiaDrawLineLength * Math.Sin(angle - 0.26179938779914943));
				g.DrawLine(pen, minCenterX, minCenterY, minCenterX + lineX, minCenterY + lineY);

				lineX = (float)(MinutiaDrawLineLength * Math.Cos(angle + 0.26179938779914943));
				lineY = (float)(MinutiaDrawLineLength * Math.Sin(angle + 0.26179938779914943));
				g.DrawLine(pen, minCenterX, minCenterY, minCenterX + lineX, minCenterY + lineY);
			}
			else
			{
				lineX = (float)(MinutiaDrawLineLength * Math.Cos(angle));
				lineY = (float)(MinutiaDrawLineLength * Math.Sin(angle));
				g.DrawLine(pen, minCenterX, minCenterY, minCenterX + lineX, minCenterY + lineY);
			}
		}
		
		/// <summary>
		/// Draw selected minutia.
		/// </summary>
		/// <param name="minutia">Minutia's data</param>
		/// <param name="pen">Color to draw</param>
		/// <param name="g">Graphics</param>
		/// <param name="isSelected">Check whether is selected</param>
		/// <param name="isHovered">Check whether is hovered</param>
		protected virtual void DrawMinutia(Minutia minutia, Pen pen, Graphics g, bool isSelected, bool isHovered)
		{
			// The bitwise & evaluates both operands. Any minutia not drawn as selected falls
			// through to the plain drawing.
			if (SelectedMinutiaIndex != -1 & isSelected)
			{
				using (Pen spen = new Pen(pen.Color, 4))
				{
					float minCenterX = minutia.X * _horzResolution / Resolution;
					float minCenterY = minutia.Y * _vertResolution / Resolution;
					g.DrawEllipse(spen, minCenterX - MinutiaDrawRadius, minCenterY - MinutiaDrawRadius,
						2 * MinutiaDrawRadius, 2 * MinutiaDrawRadius);
					if (isHovered)
					{
						g.DrawEllipse(spen, minCenterX - MinutiaDrawRadius2, minCenterY - MinutiaDrawRadius2,
							2 * MinutiaDrawRadius2, 2 * MinutiaDrawRadius2);
					}

					double minutiaAngle = ClockWise ? -minutia.Angle : minutia.Angle;
					float lineX = (float)(MinutiaDrawLineLength * 2 * Math.Cos(minutiaAngle));
					float lineY = (float)(MinutiaDrawLineLength * 2 * Math.Sin(minutiaAngle));
					// A 4-width pen with a custom arrow cap draws a 30-unit arrow. Its tip is the
					// point CheckMinutiaAngleSelected tests when the user grabs it to turn the
					// minutia.
					AdjustableArrowCap arrow = new AdjustableArrowCap(ArrowCapSize, ArrowWidth, true);
					spen.EndCap = LineCap.Custom;
					spen.CustomEndCap = arrow;
					g.DrawLine(spen, minCenterX, minCenterY, minCenterX + lineX, minCenterY + lineY);

					// While a PointerTool is dragging an angle, the current degree value is
					// written next to the arrow tip.
					PointerTool pointerTool = ActiveTool as PointerTool;
					if (pointerTool != null && pointerTool.AngleSelectionStarted)
					{
						double minutiaDegreeAngle = CalculateDegree(minutia.RawAngle);
						double cosAngle = Math.Cos(minutiaAngle);
						double sinAngle = Math.Sin(minutiaAngle);
						double minutiaLabelXOffset = lineX + 4 * cosAngle;
						double minutiaLabelYOffset = lineY + ArrowCapSize;
						// In the quadrant where the label would cover the arrow, it is pushed a
						// further 20 units along the direction. Which quadrant applies depends on
						// ClockWise.
						if (!ClockWise)
						{
							if (minutiaDegreeAngle >= 90 && minutiaDegreeAngle <= 180)
							{
								minutiaLabelXOffset += 20 * cosAngle;
								minutiaLabelYOffset -= 20 * sinAngle;
							}
						}
						else
						{
							if (minutiaDegreeAngle >= 180 && minutiaDegreeAngle <= 270)
							{
								minutiaLabelXOffset += 20 * cosAngle;
								minutiaLabelYOffset += 20 * sinAngle;
							}
						}
						using (Brush brush = new System.Drawing.SolidBrush(spen.Color))
						{
							DrawText(g, String.Format("{0:##}", minutiaDegreeAngle), Font, brush,
								new System.Drawing.Point((int)(minCenterX + minutiaLabelXOffset), (int)(minCenterY + minutiaLabelYOffset)));
						}
					}
				}
			}
			else
			{
				DrawMinutia(minutia, pen, g, isHovered);
			}
		}

		/// <summary>
		/// Draw selected core.
		/// </summary>
		/// <param name="core">Core's data</param>
		/// <param name="pen">Colro to draw</param>
		/// <param name="g">Graphics</param>
		/// <param name="isSelected">Whether is selected</param>
		/// <param name="isHovered">Whether is hovered</param>
		protected virtual void DrawCore(Core core, Pen pen, Graphics g, bool isSelected, bool isHovered)
		{
			// Unlike the minutia version, the square is drawn with the caller's pen. Only the
			// arrow uses the 4-width pen.
			if (SelectedCoreIndex != -1 & isSelected)
			{
				using (Pen spen = new Pen(pen.Color, 4))
				{
					float coreCenterX = core.X * _horzResolution / Resolution;
					float coreCenterY = core.Y * _vertResolution / Resolution;

					int radius = (int)Math.Round((double)(2 * CoreSelectRadius));
					int diameter = 2 * radius;
					g.DrawRectangle(pen, coreCenterX - radius, coreCenterY - radius, diameter, diameter);
					if (isHovered)
					{
						radius = (int)Math.Round((double)(3 * CoreSelectRadius));
						diameter = 2 * radius;
						g.DrawRectangle(pen, coreCenterX - radius, coreCenterY - radius, diameter, diameter);
					}

					double angle = ClockWise ? -core.Angle : core.Angle;
					if (core.RawAngle != -1 && !double.IsNaN(angle))
					{
						// The core arrow tip is at 40 px, and CheckCoreAngleSelected tests the
						// same tip.
						float arrowStartX = (float)(CoreDrawLineLength * 2 * Math.Cos(angle));
						float arrowStartY = (float)(CoreDrawLineLength * 2 * Math.Sin(angle));
						AdjustableArrowCap arrow = new AdjustableArrowCap(ArrowCapSize, ArrowWidth, true);
						spen.EndCap = LineCap.Custom;
						spen.CustomEndCap = arrow;
						g.DrawLine(spen, coreCenterX, coreCenterY, coreCenterX + arrowStartX, coreCenterY + arrowStartY);
						PointerTool pointerTool = ActiveTool as PointerTool;
						if (pointerTool != null && pointerTool.AngleSelectionStarted)
						{
							double coreDegreeAngle = CalculateDegree(core.RawAngle);
							double cosAngle = Math.Cos(angle);
							double sinAngle = Math.Sin(angle);
							// For counter-clockwise display the sine is negated before it is used
							// in the label offsets.
							if (!ClockWise) sinAngle *= -1;
							double coreLabelXOffset = arrowStartX + 4 * cosAngle;
							double coreLabelYOffset = arrowStartY + ArrowCapSize;
							if (!ClockWise)
							{
								if (coreDegreeAngle >= 90 && coreDegreeAngle <= 180)
								{
									coreLabelXOffset += 20 * cosAngle;
									coreLabelYOffset -= 20 * sinAngle;
								}
							}
							else
							{
								if (coreDegreeAngle >= 180 && coreDegreeAngle <= 270)
								{
									coreLabelXOffset += 20 * cosAngle;
									coreLabelYOffset += 20 * sinAngle;
								}
							}

							using (Brush brush = new System.Drawing.SolidBrush(spen.Color))
							{
								DrawText(g, String.Format("{0:##}", coreDegreeAngle), Font, brush,
									new System.Drawing.Point((int)(coreCenterX + coreLabelXOffset), (int)(coreCenterY + coreLabelYOffset)));
							}
						}
					}
				}
			}
			else
			{
				DrawCore(core, pen, g, isHovered);
			}
		}

		/// <summary>
		/// Draws individual's fingerprint elements on image.
		/// </summary>
		protected virtual void DrawFeatures(Graphics g)
		{
			// Drawing order puts selected items on top: unselected cores, deltas and minutiae
			// first, then the selected minutia's neighbors, then the selected minutia, core and
			// delta.
			if (_abstractFinger == null) return;

			System.Collections.IList singularpoints = _Cores;
			System.Collections.IList deltas = _Deltas;
			if (_showSingularPoints)
			{
				if (singularpoints != null)
				{
					int coreCount = singularpoints.Count;
					using (Pen sPen = new Pen(_singularPointColor, 2))
					{
						for (int i = 0; i < coreCount; i++)
						{
							// The selected core is skipped here and drawn last in the selected
							// color.
							if (i != SelectedCoreIndex)
							{
								DrawCore(ConvertToCore(singularpoints[i]), sPen, g, false, i == _hoveredCoreIndex);
							}
						}
					}
				}

				if (deltas != null)
				{
					int deltaCount = deltas.Count;
					using (Pen sPen = new Pen(_singularPointColor, 2))
					{
						for (int i = 0; i < deltaCount; i++)
						{
							if (i != _selectedDeltaIndex)
							{
								DrawDelta(ConvertToDelta(deltas[i]), sPen, g, i == _hoveredDeltaIndex);
							}
						}
					}
				}
			}

			if (_showMinutiae)
			{
				System.Collections.IList minutia = _Minutiae;
				System.Collections.IList minutiaNeighbours = _MinutiaeNeighbours;

				if (minutia != null)
				{
					int minutiaCount = minutia.Count;
					using (Pen mPen = new Pen(_minutiaColor, 1))
					{
						for (int i = 0; i < minutiaCount; i++)
						{
							if (SelectedMinutiaIndex != i)
							{
								DrawMinutia(ConvertToMinutiae(minutia[i]), mPen, g, i == _hoveredMinutiaIndex);
							}
						}
					}
				}

				// The bounds check guards against an index left over from a previous template
				// whose lists were longer.
				if (SelectedMinutiaIndex != -1 && minutia != null && (SelectedMinutiaIndex < minutia.Count))
				{
					Minutia minutiaEntity = ConvertToMinutiae(minutia[SelectedMinutiaIndex]);

					if (minutiaNeighbours != null)
					{		
						using (Pen nPen = new Pen(_neighborMinutiaColor, 1))
						{
							MinutiaNeighbor[] neighborsEntity = ConvertMinutiaNeighbors(minutiaNeighbours[SelectedMinutiaIndex]);
							// Neighbors are redrawn over their normal markers in the neighbor
							// color. An entry with Index -1 has no neighbor and is skipped.
							foreach (var ne in neighborsEntity)
							{
								if (ne.Index != -1)
								{
									Minutia m = ConvertToMinutiae(minutia[ne.Index]);
									DrawMinutia(m, nPen, g, ne.Index == _hoveredMinutiaIndex);
								}
							}
						}
					}

					using (Pen sPen = new Pen(_selectedMinutiaColor, 1))
					{
						DrawMinutia(minutiaEntity, sPen, g, true, SelectedMinutiaIndex == _hoveredMinutiaIndex);
					}
				}
			}

			// Selected singular points are drawn after the minutiae so their markers stay visible.
			if (_showSingularPoints)
			{
				if (SelectedCoreIndex != -1 && singularpoints != null && (SelectedCoreIndex < singularpoints.Count))
				{	
					using (Pen sPen = new Pen(_selectedSingularPointColor, 2))
					{
						DrawCore(ConvertToCore(singularpoints[SelectedCoreIndex]), sPen, g, true, SelectedCoreIndex == _hoveredCoreIndex);
					}
				}

				if (_selectedDeltaIndex != -1 && deltas != null && (_selectedDeltaIndex < deltas.Count))
				{
					using (Pen sPen = new Pen(_selectedSingularPointColor, 2))
					{
						DrawDelta(ConvertToDelta(deltas[_selectedDeltaIndex]), sPen, g, _selectedDeltaIndex == _hoveredDeltaIndex);
					}
				}
			}
		}

		/// <summary>
		/// Draw pulse minutia.
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="sPen">Color to draw</param>
		/// <param name="x">X</param>
		/// <param name="y">Y</param>
		protected virtual void DrawPulseMinutia(Graphics g, Pen sPen, float x, float y)
		{
			// The ring diameter is state * 7: 7 at state 1, 14 at state 2, and nothing at state 0.
			// No ring is drawn while the timer is stopped.
			if (_allowPulse && _pulsingTimer != null)
			{
				if (_pulsingTimerState > 0)
				{
					g.DrawEllipse(sPen, x - _pulsingTimerState * MinutiaDrawRadius / 2f,
						y - _pulsingTimerState * MinutiaDrawRadius / 2f,
						_pulsingTimerState * MinutiaDrawRadius, _pulsingTimerState * MinutiaDrawRadius);
				}
			}
		}

		/// <summary>
		/// Draws tree minutia number.
		/// </summary>
		protected virtual void DrawVertexNumber(Graphics g, TreeVertex vertex, float x, float y)
		{
			// Prints the vertex position in culture-invariant digits at the given point, in the
			// configured number font.
			using (Brush brush = new SolidBrush(_treeMinutiaNumberColor))
			{
				DrawText(g, vertex.Index.ToString(System.Globalization.CultureInfo.InvariantCulture),
					_treeMinutiaNumberFont, brush,
					x, y);
			}
		}

		/// <summary>
		/// Draws minutia number, centring it in boxed.
		/// </summary>
		protected virtual void DrawVertexNumber(Graphics g, TreeVertex vertex, float x, float y, float height, float width, System.Drawing.StringFormat format)
		{
			using (Brush brush = new SolidBrush(_treeMinutiaNumberColor))
			{
				// Falls back to the configured font when no box font has been created yet.
				DrawText(g, vertex.Index.ToString(System.Globalization.CultureInfo.InvariantCulture),
					_treeMinutiaNumberBoxFont ?? _treeMinutiaNumberFont, brush,
					new System.Drawing.RectangleF(x, y, width, height), format);
			}
		}

		/// <summary>
		/// Draws boxed text with minutia number and line, which leads to minutia.
		/// </summary>
		protected virtual void DrawBoxedNumberWithLine(System.Drawing.Graphics g, Brush bBrush, System.Drawing.Pen pPen, float top,
			float left, float height, float width, float minX, float minY)
		{

			// The connector starts at mid-height on the box's left edge when the minutia lies left
			// of the box, otherwise on its right edge.
			g.FillRectangle(bBrush, left, top, width, height);
			float xBoxedOffset = minX < left ? left : left + width;
			g.DrawLine(pPen, xBoxedOffset, top + height / 2, minX, minY);

		}

		/// <summary>
		/// Resets indexes of hovered and selected objects to -1.
		/// </summary>
		protected virtual void ResetSelectionIndexes()
		{
			// All three selection-changed events fire even when an index was already -1. The hover
			// indexes are cleared silently.
			_selectedMinutiaIndex = -1;
			OnSelectedMinutiaIndexChanged(EventArgs.Empty);

			_hoveredMinutiaIndex = -1;

			_selectedCoreIndex = -1;
			OnSelectedCoreIndexChanged(EventArgs.Empty);
			_hoveredCoreIndex = -1;

			_selectedDeltaIndex = -1;
			OnSelectedDeltaIndexChanged(EventArgs.Empty);
			_hoveredDeltaIndex = -1;
		}

		/// <summary>
		/// Checks whether mouse position is over some minutia and shows tool tip, that shows Ridge count for this minutia.
		/// </summary>
		protected virtual void ShowToolTip()
		{
			// The tooltip is rebuilt on every hover change and shown only when both a selected and
			// a hovered minutia exist. The shown number is the hovered minutia's zero-based
			// position in the selected minutia's neighbor list.
			int selected = SelectedMinutiaIndex, hovered = HoveredMinutiaIndex;
			toolTip.RemoveAll();

			if (selected < 0 || hovered < 0) return;

			System.Collections.IList list = _MinutiaeNeighbours;

			int i = 0;
			// Reads the neighbor list of the selected minutia. A hovered minutia that is not a
			// neighbor leaves the tooltip empty.
			foreach (MinutiaNeighbor m in ConvertMinutiaNeighbors(list[selected]))
			{
				if (m.Index == hovered)
				{
					toolTip.SetToolTip(this, GetString(KeyRidgeCountFormat, m.RidgeCount, i));
					break;
				}
				i++;
			}

		}

		/// <summary>
		/// Selects minutia, core or delta, either on the Minutia list or on the Template.
		/// </summary>
		/// <param name="pt">Point on the screen, where mouse left cient button clicked</param>
		/// <returns>Returns true if some feature is selected, otherwise false</returns>
		protected virtual bool SelectFeature(Point pt)
		{
			// Minutiae are tried before cores and cores before deltas. Each assignment goes
			// through the public setter, so a miss on one kind clears it and a hit on another
			// clears the rest.
			if (_allowSelection)
			{
				if (_showMinutiae)
				{
					SelectedMinutiaIndex = GetMinutiaAtScreenPoint(pt.X, pt.Y);
					if (SelectedMinutiaIndex != -1) return true;
				}

				if (_showSingularPoints)
				{
					SelectedCoreIndex = GetCoreAtScreenPoint(pt.X, pt.Y);
					if (SelectedCoreIndex != -1) return true;
					SelectedDeltaIndex = GetDeltaAtScreenPoint(pt.X, pt.Y);
					if (SelectedDeltaIndex != -1) return true;
				}
			}

			return false;
		}

		#endregion

		/// <summary>
		/// Checks whether the screen point is on the arrow tip of the minutia with the given index.
		/// </summary>
		internal bool CheckMinutiaAngleSelected(int index, int x, int y)
		{
			// Tests whether the point is within the grab radius of the selected minutia's 30-unit
			// arrow tip. The sum deltaX + 30cos(angle) equals the tip's X minus the point's X in
			// template units.
			if (index >= 0)
			{
				System.Collections.IList mins = _Minutiae;
				float angX = x * Resolution / _horzResolution;
				float angY = y * Resolution / _vertResolution;
				// At view resolution 500 this is (8000 / 500)² = 256, a grab radius of 16 template
				// units around the tip.
				float rad2 = 8000f / _horzResolution * (8000f / _vertResolution);
				Minutia m = ConvertToMinutiae(mins[index]);
				float deltaX = m.X - angX;
				float deltaY = m.Y - angY;
				double angle = ClockWise ? -m.Angle : m.Angle;
				float tipX = deltaX + (float)(MinutiaDrawLineLength * 2 * Math.Cos(angle));
				float tipY = deltaY + (float)(MinutiaDrawLineLength * 2 * Math.Sin(angle));
				if (tipX * tipX + tipY * tipY <= rad2)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks whether the screen point is on the arrow tip of the core with the given index.
		/// </summary>
		internal bool CheckCoreAngleSelected(int index, int x, int y)
		{
			// Same test for a core's arrow tip, 40 template units out. A core without a valid
			// angle has no tip to grab.
			if (index >= 0)
			{
				System.Collections.IList cores = _Cores;
				float angX = x * Resolution / _horzResolution;
				float angY = y * Resolution / _vertResolution;
				float rad2 = 8000f / _horzResolution * (8000f / _vertResolution);
				Core core = ConvertToCore(cores[index]);
				float deltaX = core.X - angX;
				float deltaY = core.Y - angY;
				double angle = ClockWise ? -core.Angle : core.Angle;
				if (core.RawAngle != -1 && !double.IsNaN(angle))
				{
					float tipX = deltaX + (float)(CoreDrawLineLength * 2 * Math.Cos(angle));
					float tipY = deltaY + (float)(CoreDrawLineLength * 2 * Math.Sin(angle));
					if (tipX * tipX + tipY * tipY <= rad2)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Contains the tool's base properties and methods.
		/// </summary>
		public abstract class Tool
		{
			/// <summary>
			/// Gets or sets custom cursor.
			/// </summary>
			public Cursor Cursor { get; set; }

			/// <summary>
			/// When set, the view forwards every mouse move to the tool even without a captured
			/// press.
			/// </summary>
			internal bool CaptureMouse { get; set; }

			internal bool ToolPaintsSegments { get; set; }

			/// <summary>
			/// Adds events when tool is mouse down.
			/// </summary>
			/// <returns>If event is handled return true, otherwise false.</returns>
			public virtual bool OnMouseDown(Object sender, MouseEventArgs e)
			{
				// A true result captures the mouse for this tool until release and stops the view
				// from selecting features or starting a pan.
				return false;
			}

			/// <summary>
			/// Adds events when mouse is moving on the field.
			/// </summary>
			public virtual void OnMouseMove(Object sender, MouseEventArgs e)
			{
			}

			/// <summary>
			/// Adds events when mouse is upped.
			/// </summary>
			public virtual void OnMouseUp(Object sender, MouseEventArgs e)
			{
			}

			/// <summary>
			/// Draws events such as lines etc.
			/// </summary>
			public virtual void OnPaint(Object sender, PaintEventArgs e)
			{
			}

			/// <summary>
			/// Clear properties.
			/// </summary>
			public virtual void Clear()
			{
			}

			/// <summary>
			/// Prepares ToolTip.
			/// </summary>
			public virtual void PrepareToolTip(NView owner, ToolTip toolTip)
			{
			}
		}

		#region Tools

		/// <summary>
		/// Allows operations with features and changes theirs properties.
		/// </summary>
		public class PointerTool : Tool
		{
			#region Private fields

			/// <summary>
			/// The handle and mode are set on mouse down and then drive the rectangle resize or
			/// move during the drag.
			/// </summary>
			private int _resizedObjectHandle;
			private SelectionMode _selectionMode;

			/// <summary>
			/// Index of the minutia or core whose arrow tip was grabbed, or -1. A non-negative
			/// value switches drags from moving to turning.
			/// </summary>
			private int _selectedMinutiaArrowIndex = -1;
			private int _selectedCoreArrowIndex = -1;
			/// <summary>
			/// Last pointer position used to compute the incremental move of the rectangle
			/// selection. It is set only when a move starts.
			/// </summary>
			private Point _lastPoint = new Point(0, 0);

			#endregion

			#region Protected fields

			protected enum SelectionMode
			{
				None,
				Move,
				Size,
			}

			/// <summary>
			/// Offset from the press point to the feature, in template units. It keeps the feature
			/// under the same spot of the pointer while dragging.
			/// </summary>
			protected int DistanceFromCenterX { get; set; }
			protected int DistanceFromCenterY { get; set; }

			#endregion

			#region Public properties

			public bool AllowTurn { get; set; }

			public bool AllowMovement { get; set; }

			#endregion

			#region Protected elements

			/// <summary>
			/// Read by the view's selected-minutia and selected-core drawing to decide whether to
			/// show the degree label.
			/// </summary>
			protected internal bool AngleSelectionStarted { get; protected set; }
			
			#endregion

			#region Private methods

			/// <summary>
			/// Sets the angle to atan2 of the vector from the feature to the pointer in template
			/// units, negated for ClockWise. A pointer directly right of the feature gives 0, and
			/// one directly below gives π/2, since Y grows downward.
			/// </summary>
			static Minutia CalculateAngleChange(NFingerViewBase fview, Minutia minutia, MouseEventArgs e)
			{
				minutia.Angle = Math.Atan2(e.Y * Resolution / fview._vertResolution - minutia.Y,
					e.X * Resolution / fview._horzResolution - minutia.X);

				if (fview.ClockWise) minutia.Angle *= -1;

				return minutia;
			}

			static Core CalculateAngleChange(NFingerViewBase fview, Core core, MouseEventArgs e)
			{
				core.Angle = Math.Atan2(e.Y * Resolution / fview._vertResolution - core.Y,
					e.X * Resolution / fview._horzResolution - core.X);

				if (fview.ClockWise) core.Angle *= -1;

				return core;
			}
			#endregion

			#region Public methods

			public PointerTool()
				: base()
			{
				this.AngleSelectionStarted = false;
				this.AllowMovement = true;
				this.AllowTurn = true;
			}

			/// <summary>
			/// A press on the rectangle selection wins first: a handle starts a resize and the
			/// interior starts a move. A miss (-1) falls through to feature handling.
			/// </summary>
			public override bool OnMouseDown(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;
				_selectionMode = SelectionMode.None;
				if (fview._selection != null)
				{
					int handle = fview._selection.HitTest(e.Location);
					fview._selection.Selected = false;
					if (handle > 0)
					{
						_selectionMode = SelectionMode.Size;
						_resizedObjectHandle = handle;
						fview._selection.Selected = true;
					}
					if ((handle == 0) && (_selectionMode == SelectionMode.None))
					{
						_lastPoint = e.Location;
						_selectionMode = SelectionMode.Move;
						fview._selection.Selected = true;
						Cursor = Cursors.SizeAll;
					}
					// Any hit on the rectangle handles the press, so features under the selection
					// cannot be picked while it is hit.
					if (handle >= 0)
					{
						fview.Invalidate();
						return true;
					}
				}

				if (fview.Finger != null)
				{
					SelectFeature(fview, e.Location);

					// A grabbed arrow tip turns the feature immediately to face the pointer. Later
					// moves and the release keep turning it.
					if (AllowTurn && (_selectedMinutiaArrowIndex != -1 || _selectedCoreArrowIndex != -1))
					{
						AngleSelectionStarted = true;
						if (_selectedMinutiaArrowIndex != -1)
						{
							fview.SetMinutia
							(
								_selectedMinutiaArrowIndex,
								CalculateAngleChange(fview, fview.ConvertToMinutiae(fview._Minutiae[_selectedMinutiaArrowIndex]), e)
							);
							fview.Invalidate();
							return true;
						}
						else
						{
							fview.SetCore
							(
								_selectedCoreArrowIndex,
								CalculateAngleChange(fview, fview.ConvertToCore(fview._Cores[_selectedCoreArrowIndex]), e)
							);
							fview.Invalidate();
							return true;

						}
					}
					else
					{
						// For an ordinary selection the pointer-to-feature offset is recorded. A
						// press on empty space returns false, letting the view pan.
						if (AllowMovement)
						{
							bool result = true;
							if (fview.SelectedMinutiaIndex != -1)
							{
								Point temp = fview.ScreenPointToTemplatePosition(e.X, e.Y);
								Minutia minutiaEntity = fview.ConvertToMinutiae(fview._Minutiae[fview.SelectedMinutiaIndex]);
								DistanceFromCenterX = minutiaEntity.X - temp.X;
								DistanceFromCenterY = minutiaEntity.Y - temp.Y;
							}
							else if (fview.SelectedCoreIndex != -1)
							{
								Point temp = fview.ScreenPointToTemplatePosition(e.X, e.Y);
								Core coreEntity = fview.ConvertToCore(fview._Cores[fview.SelectedCoreIndex]);
								DistanceFromCenterX = coreEntity.X - temp.X;
								DistanceFromCenterY = coreEntity.Y - temp.Y;
							}
							else if (fview.SelectedDeltaIndex != -1)
							{
								Point temp = fview.ScreenPointToTemplatePosition(e.X, e.Y);
								Delta deltaEntity = fview.ConvertToDelta(fview._Deltas[fview.SelectedDeltaIndex]);
								DistanceFromCenterX = deltaEntity.X - temp.X;
								DistanceFromCenterY = deltaEntity.Y - temp.Y;
							}
							else result = false;

							if (result)
							{
								fview.Invalidate();
								return true;
							}
						}
					}
				}
				fview.Invalidate();
				return false;
			}

			public override void OnMouseMove(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;
				Point pt = new Point(e.X, e.Y);

				if (e.Button == MouseButtons.Left)
				{
					// Features are turned or moved only while no selected rectangle is being
					// dragged.
					if (fview._selection == null || !fview._selection.Selected)
					{
						if ((AllowTurn && AngleSelectionStarted) && (_selectedMinutiaArrowIndex != -1 || _selectedCoreArrowIndex != -1))
						{
							if (_selectedMinutiaArrowIndex != -1)
							{
								fview.SetMinutia
								(
									_selectedMinutiaArrowIndex,
									CalculateAngleChange(fview, fview.ConvertToMinutiae(fview._Minutiae[_selectedMinutiaArrowIndex]), e)
								);
								fview.Invalidate();
							}
							else
							{
								fview.SetCore
								(
									_selectedCoreArrowIndex,
									CalculateAngleChange(fview, fview.ConvertToCore(fview._Cores[_selectedCoreArrowIndex]), e)
								);
								fview.Invalidate();
							}
						}
						else
						{
							if (AllowMovement)
							{
								int index = fview.SelectedMinutiaIndex;
								if (index != -1)
								{
									Point p = fview.ScreenPointToTemplatePosition(e.X, e.Y);
									Minutia m = fview.ConvertToMinutiae(fview._Minutiae[index]);
									// A negative sum wraps under the ushort cast to a large value,
									// which the width and height tests then reject, so a drag past
									// the top or left edge leaves the feature where it was.
									m.X = (ushort)(p.X + DistanceFromCenterX);
									m.Y = (ushort)(p.Y + DistanceFromCenterY);
									if (m.X >= 0 && m.X < fview._Width && m.Y >= 0 && m.Y < fview._Height)
									{
										fview.SetMinutia(index, m);
									}
									fview.Invalidate();
								}
								index = fview.SelectedCoreIndex;
								if (index != -1)
								{
									Point p = fview.ScreenPointToTemplatePosition(e.X, e.Y);
									Core m = fview.ConvertToCore(fview._Cores[index]);
									m.X = (ushort)(p.X + DistanceFromCenterX);
									m.Y = (ushort)(p.Y + DistanceFromCenterY);
									if (m.X >= 0 && m.X < fview._Width && m.Y >= 0 && m.Y < fview._Height)
									{
										fview.SetCore(index, m);
									}
									fview.Invalidate();
								}
								index = fview.SelectedDeltaIndex;
								if (index != -1)
								{
									Point p = fview.ScreenPointToTemplatePosition(e.X, e.Y);
									Delta m = fview.ConvertToDelta(fview._Deltas[index]);
									m.X = (ushort)(p.X + DistanceFromCenterX);
									m.Y = (ushort)(p.Y + DistanceFromCenterY);
									if (m.X >= 0 && m.X < fview._Width && m.Y >= 0 && m.Y < fview._Height)
									{
										fview.SetDelta(index, m);
									}
									fview.Invalidate();
								}
							}
						}
					}
				}

				// With no button pressed, only the cursor is updated to reflect the handle or
				// interior under the pointer.
				if (e.Button == MouseButtons.None)
				{
					Cursor cursor = null;
					if (fview._selection != null)
					{
						int handle = fview._selection.HitTest(pt);
						if (handle > 0)
						{
							cursor = fview._selection.GetHandleCursor(handle);
						}
						if (handle == 0)
						{
							cursor = Cursors.SizeAll;
						}
					}
					if (cursor == null)
					{
						cursor = Cursors.Default;
					}
					Cursor = cursor;
					return;
				}

				if (e.Button != MouseButtons.Left) return;

				// The rectangle moves by the change since the last event. Handle resizing instead
				// follows the absolute pointer position.
				int dx = e.X - _lastPoint.X;
				int dy = e.Y - _lastPoint.Y;
				_lastPoint.X = e.X;
				_lastPoint.Y = e.Y;

				switch (_selectionMode)
				{
					case SelectionMode.Move:
						if (fview._selection != null)
						{
							fview._selection.Move(dx, dy);
						}
						Cursor = Cursors.SizeAll;
						fview.Invalidate();
						break;
					case SelectionMode.Size:
						if (fview._selection != null)
						{
							fview._selection.MoveHandleTo(pt, _resizedObjectHandle);
							fview.Invalidate();
						}
						break;
				}
			}

			public override void OnMouseUp(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;

				if (e.Button != MouseButtons.Left) return;

				// The release applies one last angle update and then ends the turn, so the next
				// press starts a new hit test.
				if ((AllowTurn && AngleSelectionStarted) && (_selectedMinutiaArrowIndex != -1 || _selectedCoreArrowIndex != -1))
				{
					if (_selectedMinutiaArrowIndex != -1)
					{
						fview.SetMinutia
						(
							_selectedMinutiaArrowIndex,
							CalculateAngleChange(fview, fview.ConvertToMinutiae(fview._Minutiae[_selectedMinutiaArrowIndex]), e)
						);
					}
					else
					{
						fview.SetCore
						(
							_selectedCoreArrowIndex,
							CalculateAngleChange(fview, fview.ConvertToCore(fview._Cores[_selectedCoreArrowIndex]), e)
						);
					}

					_selectedCoreArrowIndex = -1;
					_selectedMinutiaArrowIndex = -1;
					AngleSelectionStarted = false;
				}
			}

			#endregion

			#region Protected methods

			/// <summary>
			/// Tests the selected minutia's arrow tip first, then the selected core's. Only then
			/// does it re-run point selection. Grabbing a tip never changes which feature is
			/// selected.
			/// </summary>
			protected virtual bool SelectFeature(NFingerViewBase fview, Point pt)
			{
				if (fview.Finger != null)
				{
					_selectedCoreArrowIndex = -1;
					_selectedMinutiaArrowIndex = -1;

					if (fview.CheckMinutiaAngleSelected(fview.SelectedMinutiaIndex, pt.X, pt.Y))
					{
						_selectedMinutiaArrowIndex = fview.SelectedMinutiaIndex;
						return true;
					}
					else if (fview.CheckCoreAngleSelected(fview.SelectedCoreIndex, pt.X, pt.Y))
					{
						_selectedCoreArrowIndex = fview.SelectedCoreIndex;
						return true;
					}
					else
					{
						fview.SelectedMinutiaIndex = fview.GetMinutiaAtScreenPoint(pt.X, pt.Y);
						if (fview.SelectedMinutiaIndex != -1) return true;

						fview.SelectedCoreIndex = fview.GetCoreAtScreenPoint(pt.X, pt.Y);
						if (fview.SelectedCoreIndex != -1) return true;

						fview.SelectedDeltaIndex = fview.GetDeltaAtScreenPoint(pt.X, pt.Y);
						if (fview.SelectedDeltaIndex != -1) return true;
					}
				}

				return false;
			}

			#endregion
		}

		/// <summary>
		/// Allows to select a rectangle on a fingerprint image.
		/// </summary>
		public class RectangleSelectionTool : Tool
		{
			#region Public methods

			/// <summary>
			/// Creates a new instance.
			/// </summary>
			public RectangleSelectionTool()
				: base()
			{
				// Uses whatever cursor is current when the tool is created.
				Cursor = Cursor.Current;
			}

			#endregion
			#region Protected methods

			protected void AddNewObject(NFingerViewBase fview, RectangleSelection o)
			{
				o.Selected = true;
				fview._selection = o;
				fview.Invalidate();
			}

			#endregion
			#region Public methods

			public override bool OnMouseDown(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;
				// Every press replaces any existing selection with a 1×1 rectangle at the press
				// point, marked selected.
				AddNewObject(fview, new RectangleSelection(e.X, e.Y, 1, 1));
				return true;
			}

			public override void OnMouseMove(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;
				if (e.Button != MouseButtons.Left) return;

				if (fview._selection != null)
				{
					// Handle 5 is the bottom-right corner, so the press point stays fixed as the
					// opposite corner. The width can go negative until release.
					fview._selection.MoveHandleTo(e.Location, 5);
					fview.Invalidate();
				}
			}

			public override void OnMouseUp(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;
				if (fview._selection != null)
				{
					fview._selection.Normalize();

					Rectangle rect = fview._selection.RectangleInner;
					// The release normalizes negative sizes. An unmoved 1×1 click or a zero-width
					// or zero-height rectangle is discarded, leaving no selection.
					if ((rect.Width == 1 && rect.Height == 1) || rect.Height == 0 || rect.Width == 0)
					{
						fview._selection = null;
					}
				}
				fview.Invalidate();
			}

			#endregion
		}
	
		/// <summary>
		/// Allows to add a feature.
		/// </summary>
		public class AddFeaturesTool : Tool
		{

			#region Nested Type: FeatureAddCompletedEventArgs

			/// <summary>
			/// Carries the press and release points in the view's transformed coordinates.
			/// </summary>
			public class FeatureAddCompletedEventArgs : EventArgs
			{
				public Point Start = Point.Empty;
				public Point End = Point.Empty;

				#region Constructors

				public FeatureAddCompletedEventArgs(Point start, Point end)
					: base()
				{
					Start = start;
					End = end;
				}

				#endregion
			}

			#endregion

			#region Private Fields

			Point _start = Point.Empty;
			Point _end = Point.Empty;
			bool _dragging;
			/// <summary>
			/// When false, only the start dot is painted during the drag, with no direction arrow.
			/// </summary>
			readonly bool _supportsRotate;

			#endregion

			#region Public Events

			public event EventHandler FeatureAddCompleted;

			#endregion

			#region Public Constructor

			/// <summary>
			/// This constructor leaves Cursor null, so the view keeps its own cursor while this
			/// tool is active.
			/// </summary>
			public AddFeaturesTool()
				: base()
			{
				_supportsRotate = true;
			}

			public AddFeaturesTool(bool supportsRotate)
				: base()
			{
				Cursor = Cursors.Cross;
				_supportsRotate = supportsRotate;
			}

			#endregion

			#region Public Methods

			public override bool OnMouseDown(Object sender, MouseEventArgs e)
			{
				// Without a template the press is not taken, so the view may pan instead.
				if (((NFingerViewBase)sender).Finger == null) return false;

				_start = new Point(e.X, e.Y);
				_end = _start;
				_dragging = true;
				return true;
			}

			public override void OnMouseMove(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;

				if (_dragging)
				{
					_end = new Point(e.X, e.Y);
					fview.Invalidate();
				}
			}

			public override void OnMouseUp(Object sender, MouseEventArgs e)
			{
				NFingerViewBase fview = (NFingerViewBase)sender;
				if (_dragging)
				{
					_end = new Point(e.X, e.Y);
					FeatureAddCompletedEventArgs args = new FeatureAddCompletedEventArgs(_start, _end);

					// The event is raised on release with both points. Any feature creation is
					// left to the handler.
					OnFeatureAddCompleted(args);

					fview.Invalidate();
					_dragging = false;
				}
			}

			/// <summary>
			/// Paints a dot at the start point and, when rotation is supported, a fixed-length
			/// 30-unit arrow from the start toward the current end point.
			/// </summary>
			public override void OnPaint(Object sender, PaintEventArgs e)
			{
				if (!_dragging) return;

				Color color = Color.Red;

				Graphics g = e.Graphics;
				using (Pen p = new Pen(color, TreeDrawMinutiaPenWidth))
				{
					if (_start != Point.Empty)
					{
						Brush brush = Brushes.Red;
						g.FillEllipse(brush, _start.X - 2, _start.Y - 2, 4, 4);

						if (_supportsRotate && _end != Point.Empty)
						{
							p.EndCap = LineCap.ArrowAnchor;

							// For start (100,100) and end (130,140), m = 50, so the arrow ends at
							// (100 - 30 * -30/50, 100 - 30 * -40/50) = (118,124). While the points
							// coincide, m = 0 and the arrow has zero length.
							double deltaX = _start.X - _end.X;
							double deltaY = _start.Y - _end.Y;

							double m = Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));

							double x2 = 0;
							double y2 = 0;
							if (m != 0)
							{
								x2 = 30 * deltaX / m;
								y2 = 30 * deltaY / m;
							}

							AdjustableArrowCap arrow = new AdjustableArrowCap(7, 7, true);
							p.EndCap = LineCap.Custom;
							p.CustomEndCap = arrow;
							g.DrawLine(p, _start.X, _start.Y, (int)(_start.X - x2), (int)(_start.Y - y2));
						}
					}
				}
			}

			#endregion

			#region Protected Methods

			protected void OnFeatureAddCompleted(EventArgs e)
			{
				if (FeatureAddCompleted != null)
					FeatureAddCompleted(this, e);
			}

			#endregion
		}



		#endregion

		/// <summary>
		/// Index is a position in the mated-minutiae array, not a minutia index. CompareTo orders
		/// vertexes by that position.
		/// </summary>
		protected struct TreeVertex : IComparable
		{
			public int Index;
			public Color Color;

			public TreeVertex(int index, Color color)
			{
				Index = index;
				Color = color;
			}

			public int CompareTo(object obj)
			{
				TreeVertex vertex = (TreeVertex)obj;
				return Index.CompareTo(vertex.Index);
			}
		}
	
		#region Properties

		/// <summary>
		/// When true, every drawn angle is negated and angle edits store the negated pointer angle,
		/// so the display and stored angles follow the opposite rotation sense.
		/// </summary>
		[DefaultValue(false)]
		protected bool ClockWise { get; set; }

		/// <summary>
		/// Gets the original image.
		/// </summary>
		protected NViewImage NViewImage
		{
			get { return _image; }
		}

		/// <summary>
		/// Gets the result image.
		/// </summary>
		protected NViewImage NViewResultImage
		{
			get { return _resultImage; }
		}

		/// <summary>
		/// Sets the original image, drawn under the features when ShownImage is Original.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Neurotec.Images.NImage Image
		{
			// Assigning an image recomputes the shared resolution and size immediately. The
			// original and result images feed the same calculation.
			set
			{
				_image.Image = value;
				DataChanged();
			}
		}

		/// <summary>
		/// Sets the result (processed) image, drawn under the features when ShownImage is Result.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Neurotec.Images.NImage ResultImage
		{
			set
			{
				_resultImage.Image = value;
				DataChanged();
			}
		}

		/// <summary>
		/// Occurs when Finger is changed.
		/// </summary>
		public event EventHandler FingerChanged;
		/// <summary>
		/// Occurs when ShownImage is changed.
		/// </summary>
		public event EventHandler ShownImageChanged;
		/// <summary>
		/// Occurs when ShowMinutiae is changed.
		/// </summary>
		public event EventHandler ShowMinutiaeChanged;
		/// <summary>
		/// Occurs when ShowSingularPoints is changed.
		/// </summary>
		public event EventHandler ShowSingularPointsChanged;
		/// <summary>
		/// Occurs when MinutiaColor is changed.
		/// </summary>
		public event EventHandler MinutiaColorChanged;
		/// <summary>
		/// Occurs when SelectedMinutiaColor is changed.
		/// </summary>
		public event EventHandler SelectedMinutiaColorChanged;
		/// <summary>
		/// Occurs when SingularPointColor is changed.
		/// </summary>
		public event EventHandler SingularPointColorChanged;
		/// <summary>
		/// Occurs when SelectedSingularPointColor is changed.
		/// </summary>
		public event EventHandler SelectedSingularPointColorChanged;
		/// <summary>
		/// Occurs when NeighborMinutiaColor is changed.
		/// </summary>
		public event EventHandler NeighborMinutiaColorChanged;
		/// <summary>
		/// Occurs when SelectedMinutiaIndex is changed.
		/// </summary>
		public event EventHandler SelectedMinutiaIndexChanged;
		/// <summary>
		/// Occurs when SelectedCoreIndex is changed.
		/// </summary>
		public event EventHandler SelectedCoreIndexChanged;
		/// <summary>
		/// Occurs when SelectedDeltaIndex is changed.
		/// </summary>
		public event EventHandler SelectedDeltaIndexChanged;
		/// <summary>
		/// Occurs when HoveredMinutiaIndex is changed.
		/// </summary>
		public event EventHandler HoveredMinutiaIndexChanged;
		/// <summary>
		/// Occurs when HoveredCoreIndex is changed.
		/// </summary>
		public event EventHandler HoveredCoreIndexChanged;
		/// <summary>
		/// Occurs when HoveredDeltaIndex is changed.
		/// </summary>
		public event EventHandler HoveredDeltaIndexChanged;
		/// <summary>
		/// Occurs when SelectedTreeMinutiaIndex is changed.
		/// </summary>
		public event EventHandler SelectedTreeMinutiaIndexChanged;
		/// <summary>
		/// Occurs when the tree is redrawn.
		/// </summary>
		public event EventHandler TreeChanged;
		/// <summary>
		/// Occurs when MatedMinutia is changed.
		/// </summary>
		public event EventHandler MatedMinutiaChanged;
		/// <summary>
		/// Occurs when TreeMinutiaPulse is changed.
		/// </summary>
		public event EventHandler AllowTreeMinutiaPulseChanged;
		/// <summary>
		/// Occurs when TreeMinutiaNumberBlockColor is changed.
		/// </summary>
		public event EventHandler TreeMinutiaNumberBlockColorChanged;
		/// <summary>
		/// Occurs when TreeMinutiaNumberLineColor is changed.
		/// </summary>
		public event EventHandler TreeMinutiaNumberLineColorChanged;
		/// <summary>
		/// Occurs when TreeMinutiaNumberColor is changed.
		/// </summary>
		public event EventHandler TreeMinutiaNumberColorChanged;
		/// <summary>
		/// Occurs when TreeMinutiaNumberDiplayFormat is changed.
		/// </summary>
		public event EventHandler TreeMinutiaNumberDiplayFormatChanged;
		/// <summary>
		/// Occurs when TreeMinutiaNumberFont is changed.
		/// </summary>
		public event EventHandler TreeMinutiaNumberFontChanged;
		/// <summary>
		/// Occurs when TreeColor is changed.
		/// </summary>
		public event EventHandler TreeColorChanged;
		/// <summary>
		/// Occurs when TreeWidth is changed.
		/// </summary>
		public event EventHandler TreeWidthChanged;
		/// <summary>
		/// Occurs when ShowTree is changed.
		/// </summary>
		public event EventHandler ShowTreeChanged;
		/// <summary>
		/// Occurs when ShowTreeMinutiaColor is changed.
		/// </summary>
		public event EventHandler ShowTreeMinutiaColorChanged;
		/// <summary>
		/// Occurs when MatedMinutiaIndex is changed.
		/// </summary>
		public event EventHandler MatedMinutiaIndexChanged;

		#endregion
		#region Protected methods

		/// <summary>
		/// The components, pulse timer and box font are released only on explicit disposal. The two
		/// images are disposed after the base class on either path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				StopPulsing();
				if (_treeMinutiaNumberBoxFont != null)
				{
					_treeMinutiaNumberBoxFont.Dispose();
					_treeMinutiaNumberBoxFont = null;
				}
			}
			base.Dispose(disposing);
			if (_image != null)
			{
				_image.Dispose();
				_image = null;
			}
			if (_resultImage != null)
			{
				_resultImage.Dispose();
				_resultImage = null;
			}
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Prepares tree.
		/// </summary>
		public void PrepareTree()
		{
			// Builds a complete graph over the mated minutiae on the chosen side, weighted by
			// squared distance, and takes its spanning tree. For example, 4 pairs give 4 * 3 / 2 =
			// 6 candidate edges and a tree of at most 3 edges.
			if (_matedMinutia == null || _abstractFinger == null) return;

			_treeReady = false;
			_vertexes = null;
			StopPulsing();
			System.Collections.IList mins = _Minutiae;
			NIndexPair[] matedMinutiae = _matedMinutia;

			List<MinSpanningTree.Edge> edges = new List<MinSpanningTree.Edge>();
			for (int i = 0; i < matedMinutiae.Length; i++)
			{
				int fromIndex = _matedMinutiaPairIndex == 0 ? matedMinutiae[i].Index1 : matedMinutiae[i].Index2;
				for (int j = i + 1; j < matedMinutiae.Length; j++)
				{
					int toIndex = _matedMinutiaPairIndex == 0 ? matedMinutiae[j].Index1 : matedMinutiae[j].Index2;
					edges.Add(new MinSpanningTree.Edge(fromIndex, toIndex, Distance(ConvertToMinutiae(mins[fromIndex]), ConvertToMinutiae(mins[toIndex]))));
				}
			}
			// Enumeration of the lazy spanning-tree iterator happens inside PrepareTreeArray,
			// which also converts minutia indexes into pair positions.
			_tree = PrepareTreeArray(MinSpanningTree.Calculate(edges), matedMinutiae);
			_treeReady = true;

			if (_allowPulse && !DesignMode) 
			{
				StartPulsing();
			}

			OnTreeChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Converts screen point to template position. Returned point is scaled for 500 dpi template resolution.
		/// </summary>
		public Point ScreenPointToTemplatePosition(int x, int y)
		{
			// At view resolution 1000, screen point (200, 80) maps to template position (100, 40).
			// The values are truncated toward zero.
			return new Point((int)(x * Resolution / _horzResolution), (int)(y * Resolution / _vertResolution));
		}

		/// <summary>
		/// Returns the index of the minutia or -1 if there is no minutia at this point.
		/// </summary>
		public int GetMinutiaAtScreenPoint(int x, int y)
		{
			float angX = x * Resolution / _horzResolution;
			float angY = y * Resolution / _vertResolution;
			// Only the minutia radius grows with Zoom. At resolution 500 and zoom 1, rad2 = 9, so
			// a click within 3 template units selects. The first minutia in list order wins.
			float selectRadius = (MinutiaSelectRadius * Resolution) * Zoom;
			float rad2 = selectRadius / _horzResolution * (selectRadius / _vertResolution);

			System.Collections.IList mins = _Minutiae;

			int count = mins.Count;
			for (int i = 0; i != count; i++)
			{
				Minutia m = ConvertToMinutiae(mins[i]);
				float deltaX = m.X - angX;
				float deltaY = m.Y - angY;
				if ((deltaX * deltaX + deltaY * deltaY) <= rad2)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the index of the core or -1 if there is no core at this point.
		/// </summary>
		public int GetCoreAtScreenPoint(int x, int y)
		{
			float angX = x * Resolution / _horzResolution;
			float angY = y * Resolution / _vertResolution;
			// Core and delta radii ignore zoom: at resolution 500, rad2 = 25, a radius of 5
			// template units.
			float singularPointSelectRadius = CoreSelectRadius * Resolution;
			float rad2 = singularPointSelectRadius / _horzResolution * (singularPointSelectRadius / _vertResolution);

			System.Collections.IList singularPoints = _Cores;

			int count = singularPoints.Count;
			for (int i = 0; i != count; i++)
			{
				Core sp = ConvertToCore(singularPoints[i]);

				float deltaX = sp.X - angX;
				float deltaY = sp.Y - angY;
				if ((deltaX * deltaX + deltaY * deltaY) <= rad2)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the index of the delta or -1 if there is no delta at this point.
		/// </summary>
		public int GetDeltaAtScreenPoint(int x, int y)
		{
			float angX = x * Resolution / _horzResolution;
			float angY = y * Resolution / _vertResolution;
			float singularPointSelectRadius = DeltaSelectRadius * Resolution;
			float rad2 = singularPointSelectRadius / _horzResolution * (singularPointSelectRadius / _vertResolution);

			System.Collections.IList deltas = _Deltas;

			int count = deltas.Count;
			for (int i = 0; i != count; i++)
			{
				Delta sp = ConvertToDelta(deltas[i]);

				float deltaX = sp.X - angX;
				float deltaY = sp.Y - angY;
				if ((deltaX * deltaX + deltaY * deltaY) <= rad2)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Remove selection.
		/// </summary>
		public void ClearSelectedArea()
		{
			Selection = null;
		}

		#endregion
		#region NView overrides

		/// <summary>
		/// Draws image.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Painting runs under the same lock as the Finger setter. The base paint is called
			// after the lock is released.
			lock (LockPaint)
			{
				Graphics g = pe.Graphics;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

				if (DesignMode)
				{
					using (Pen redPen = new Pen(Color.Black, 1.0f))
					{
						redPen.DashStyle = DashStyle.Dash;
						g.DrawRectangle(redPen, 0, 0, Width, Height);
					}
				}
				else
				{
					// The graphics transform is taken from the image being shown, so features line
					// up with that image's rotation and flip.
					if (ShownImage == ShownImage.Result)
					{
						PrepareGraphics(g, NViewResultImage.Transform);
					}
					else
					{
						PrepareGraphics(g, NViewImage.Transform);
					}

					DrawBitmap(g);
					DrawFeatures(g);

					// The tree is drawn only once it is ready and its inputs are present. After
					// MatedMinutiae changes it stays hidden until PrepareTree or the Tree setter
					// runs.
					if (!DesignMode && ShowTree && _treeReady && _matedMinutia != null && _tree != null && _abstractFinger != null)
					{
						DrawTree(g);
					}

					if (_selection != null)
					{
						_selection.Draw(g, this);
						_selection.DrawTrackers(g, this);
					}
					if (ActiveTool != null)
					{
						ActiveTool.OnPaint(this, pe);
					}
				}
			}
			base.OnPaint(pe);
		}

		/// <summary>
		/// Selects features if tool is not set (this tool is allowed to select features).
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				// Panning is off unless nothing below takes the press. The point is converted to
				// image coordinates before any tool or hit test sees it.
				CanPan = false;
				_toolMouseCaptured = false;
				Point pt = TransformPoint(e.X, e.Y);
				if (ActiveTool != null && ActiveTool.OnMouseDown(this, new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta)))
				{
					_toolMouseCaptured = true;
					return;
				}
				else
				{
					if (_abstractFinger != null && _allowSelection)
					{
						// A feature hit consumes the press. A miss enables panning for this drag.
						if ((SelectFeature(pt))) return;
					}
					CanPan = true;
				}
			}
			finally
			{
				// The base handler always runs, even after a tool or selection returns early, so
				// its own press handling is not skipped.
				base.OnMouseDown(e);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// While the base view is panning, tools and hover updates are skipped.
			if (!IsPanning)
			{
				Point pt = TransformPoint(e.X, e.Y);

				if (_toolMouseCaptured || (ActiveTool != null && ActiveTool.CaptureMouse))
				{
					if (ActiveTool != null) ActiveTool.OnMouseMove(this, new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta));
				}
				else
				{
					if (_abstractFinger != null && _allowHover)
					{
						SetHoveredMinutiaIndex(GetMinutiaAtScreenPoint(pt.X, pt.Y));
						SetHoveredCoreIndex(GetCoreAtScreenPoint(pt.X, pt.Y));
						SetHoveredDeltaIndex(GetDeltaAtScreenPoint(pt.X, pt.Y));
					}
				}
			}

			base.OnMouseMove(e);

			if (_toolMouseCaptured || (ActiveTool != null && ActiveTool.CaptureMouse))
			{
				// A tool cursor is applied only while the tool owns the mouse and only when it is
				// not the default cursor.
				if (ActiveTool != null && ActiveTool.Cursor != null && ActiveTool.Cursor != null && ActiveTool.Cursor != Cursors.Default)
				{
					Cursor = ActiveTool.Cursor;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Only a press the tool captured gets a release. Panning is switched off after the
			// base handler runs.
			if (_toolMouseCaptured)
			{
				if (ActiveTool != null)
				{
					Point pt = TransformPoint(e.X, e.Y);
					ActiveTool.OnMouseUp(this, new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta));
				}
				_toolMouseCaptured = false;
			}
			base.OnMouseUp(e);
			CanPan = false; // Removes "shaking image" when releasing mouse button
		}

		/// <summary>
		/// Picks the largest resolution among the image, result image and template as the common
		/// view resolution, and scales the other sizes up to it. For example, a 400-wide image at
		/// 500 plus an 800-wide result at 1000 give resolution 1000 and width 800.
		/// </summary>
		protected override void DataChanged()
		{
			switch (ShownImage)
			{
				case ShownImage.Original:
					_oddQuadrantRotate = _image.IsOddQuadrantRotate;
					break;
				case ShownImage.Result:
					_oddQuadrantRotate = _resultImage.IsOddQuadrantRotate;
					break;
				case ShownImage.None:
					_oddQuadrantRotate = false;
					break;
				default:
					throw new NotImplementedException("Unknown shown image: " + ShownImage);
			}

			// Image resolutions below 99 are treated as 500, the same rule DrawBitmap applies when
			// drawing.
			if (!_image.IsEmpty)
			{
				_horzResolution = _image.HorizontalResolution;
				_vertResolution = _image.VerticalResolution;

				if (_horzResolution < 99) _horzResolution = Resolution;
				if (_vertResolution < 99) _vertResolution = Resolution;

				_width = _image.Width;
				_height = _image.Height;
			}
			else
			{
				_horzResolution = 1f;
				_vertResolution = 1f;
				_width = 0f;
				_height = 0f;
			}

			// Raising the resolution first rescales the width already found. The result image's
			// size is then converted to the new resolution and kept if it is larger.
			if (!_resultImage.IsEmpty)
			{
				if (_horzResolution < _resultImage.HorizontalResolution)
				{
					_width = _width * _resultImage.HorizontalResolution / _horzResolution;
					_horzResolution = _resultImage.HorizontalResolution;
				}

				if (_vertResolution < _resultImage.VerticalResolution)
				{
					_height = _height * _resultImage.VerticalResolution / _vertResolution;
					_vertResolution = _resultImage.VerticalResolution;
				}

				float resultWidth = _resultImage.Width * _horzResolution / _resultImage.HorizontalResolution;
				float resultHeight = _resultImage.Height * _vertResolution / _resultImage.VerticalResolution;

				if (_width < resultWidth) _width = resultWidth;
				if (_height < resultHeight) _height = resultHeight;
			}

			// The template size takes part the same way. A 500-resolution template 300 wide in a
			// 1000 view needs 600 view units.
			if (_abstractFinger != null)
			{
				if (_horzResolution < _HorzResolution)
				{
					_width = _width * _HorzResolution / _horzResolution;
					_horzResolution = _HorzResolution;
				}

				if (_vertResolution < _VertResolution)
				{
					_height = _height * _VertResolution / _vertResolution;
					_vertResolution = _VertResolution;
				}

				float fpWidth = _Width * _horzResolution / _HorzResolution;
				float fpHeight = _Height * _vertResolution / _VertResolution;

				if (_width < fpWidth) _width = fpWidth;
				if (_height < fpHeight) _height = fpHeight;
			}

			// Sizes are rounded up to whole pixels before being handed to the base view.
			DataChanged((int)Math.Ceiling(_width), (int)Math.Ceiling(_height), _oddQuadrantRotate);
		}

		#endregion

		/// <summary>
		/// Called when Finger is changed.
		/// </summary>
		public virtual void OnFingerChanged(EventArgs e)
		{
			// Template and display-setting changes go through DataChanged so the base view
			// re-sizes and repaints. Tree and selection changes below only invalidate.
			DataChanged();
			if (FingerChanged != null) FingerChanged(this, e);
		}

		/// <summary>
		/// Called when ShownImage is changed.
		/// </summary>
		public virtual void OnShownImageChanged(EventArgs e)
		{
			DataChanged();
			if (ShownImageChanged != null) ShownImageChanged(this, e);
		}

		/// <summary>
		/// Called when ShowMinutiae is changed.
		/// </summary>
		public virtual void OnShowMinutiaeChanged(EventArgs e)
		{
			DataChanged();
			if (ShowMinutiaeChanged != null) ShowMinutiaeChanged(this, e);
		}

		/// <summary>
		/// Called when ShowSingularPoints is changed.
		/// </summary>
		public virtual void OnShowSingularPointsChanged(EventArgs e)
		{
			DataChanged();
			if (ShowSingularPointsChanged != null) ShowSingularPointsChanged(this, e);
		}

		/// <summary>
		/// Called when MinutiaColor is changed.
		/// </summary>
		public virtual void OnMinutiaColorChanged(EventArgs e)
		{
			DataChanged();
			if (MinutiaColorChanged != null) MinutiaColorChanged(this, e);
		}

		/// <summary>
		/// Called when SelectedMinutiaColor is changed.
		/// </summary>
		public virtual void OnSelectedMinutiaColorChanged(EventArgs e)
		{
			DataChanged();
			if (SelectedMinutiaColorChanged != null) SelectedMinutiaColorChanged(this, e);
		}

		/// <summary>
		/// Called when SingularPointColor is changed.
		/// </summary>
		public virtual void OnSingularPointColorChanged(EventArgs e)
		{
			DataChanged();
			if (SingularPointColorChanged != null) SingularPointColorChanged(this, e);
		}

		/// <summary>
		/// Called when SelectedSingularPointColor is changed.
		/// </summary>
		public virtual void OnSelectedSingularPointColorChanged(EventArgs e)
		{
			DataChanged();
			if (SelectedSingularPointColorChanged != null) SelectedSingularPointColorChanged(this, e);
		}

		/// <summary>
		/// Called when NeighborMinutiaColor is changed.
		/// </summary>
		public virtual void OnNeighborMinutiaColorChanged(EventArgs e)
		{
			DataChanged();
			if (NeighborMinutiaColorChanged != null) NeighborMinutiaColorChanged(this, e);
		}

		/// <summary>
		/// Called when HoveredMinutiaIndex is changed.
		/// </summary>
		public virtual void OnHoveredMinutiaIndexChanged(EventArgs e)
		{
			// Each hover change repaints and refreshes the ridge-count tooltip, including changes
			// of hovered core or delta.
			Invalidate();
			ShowToolTip();
			if (HoveredMinutiaIndexChanged != null) HoveredMinutiaIndexChanged(this, e);
		}

		/// <summary>
		/// Called when HoveredCoreIndex is changed.
		/// </summary>
		public virtual void OnHoveredCoreIndexChanged(EventArgs e)
		{
			Invalidate();
			ShowToolTip();
			if (HoveredCoreIndexChanged != null) HoveredCoreIndexChanged(this, e);
		}

		/// <summary>
		/// Called when HoveredDeltaIndex is changed.
		/// </summary>
		public virtual void OnHoveredDeltaIndexChanged(EventArgs e)
		{
			Invalidate();
			ShowToolTip();
			if (HoveredDeltaIndexChanged != null) HoveredDeltaIndexChanged(this, e);
		}

		public virtual void OnSelectedTreeMinutiaIndexChanged(TreeMinutiaEventArgs e)
		{
			Invalidate();
			if (SelectedTreeMinutiaIndexChanged != null) SelectedTreeMinutiaIndexChanged(this, e);
		}

		/// <summary>
		/// Called when MatedMinutia is changed.
		/// </summary>
		public virtual void OnMatedMinutiaChanged(EventArgs e)
		{
			Invalidate();
			if (MatedMinutiaChanged != null) MatedMinutiaChanged(this, e);
		}

		/// <summary>
		/// Called when MatedMinutiaIndex is changed.
		/// </summary> 
		public virtual void OnMatedMinutiaIndexChanged(EventArgs e)
		{
			Invalidate();
			if (MatedMinutiaIndexChanged != null)
				MatedMinutiaIndexChanged(this, e);
		}

		/// <summary>
		/// Called when Tree is changed.
		/// </summary>
		public virtual void OnTreeChanged(EventArgs e)
		{
			Invalidate();
			if (TreeChanged != null) TreeChanged(this, e);
		}

		/// <summary>
		/// Called when TreeMinutiaPulse is changed.
		/// </summary>
		public virtual void OnAllowTreeMinutiaPulseChanged(EventArgs e)
		{
			Invalidate();
			if (AllowTreeMinutiaPulseChanged != null) AllowTreeMinutiaPulseChanged(this, e);
		}

		/// <summary>
		/// Called when TreeMinutiaNumberBlockColor is changed.
		/// </summary>
		public virtual void OnTreeMinutiaNumberBlockColorChanged(EventArgs e)
		{
			Invalidate();
			if (TreeMinutiaNumberBlockColorChanged != null)
				TreeMinutiaNumberBlockColorChanged(this, e);
		}

		/// <summary>
		/// Called when TreeMinutiaNumberLineColor is changed.
		/// </summary>
		public virtual void OnTreeMinutiaNumberLineColorChanged(EventArgs e)
		{
			Invalidate();
			if (TreeMinutiaNumberLineColorChanged != null)
				TreeMinutiaNumberLineColorChanged(this, e);
		}

		/// <summary>
		/// Called when TreeMinutiaNumberColor is changed.
		/// </summary>
		public virtual void OnTreeMinutiaNumberColorChanged(EventArgs e)
		{
			Invalidate();
			if (TreeMinutiaNumberColorChanged != null)
				TreeMinutiaNumberColorChanged(this, e);
		}

		/// <summary>
		/// Called when TreeMinutiaNumberDiplayFormat is changed.
		/// </summary>
		public virtual void OnTreeMinutiaNumberDiplayFormatChanged(EventArgs e)
		{
			Invalidate();
			if (TreeMinutiaNumberDiplayFormatChanged != null)
				TreeMinutiaNumberDiplayFormatChanged(this, e);
		}

		/// <summary>
		/// Called when TreeMinutiaNumberFont is changed.
		/// </summary>
		public virtual void OnTreeMinutiaNumberFontChanged(EventArgs e)
		{
			Invalidate();
			if (TreeMinutiaNumberFontChanged != null)
				TreeMinutiaNumberFontChanged(this, e);
		}

		/// <summary>
		/// Called when TreeColor is changed.
		/// </summary>
		public virtual void OnTreeColorChanged(EventArgs e)
		{
			Invalidate();
			if (TreeColorChanged != null) TreeColorChanged(this, e);
		}

		/// <summary>
		/// Called when TreeWidth is changed.
		/// </summary>
		public virtual void OnTreeWidthChanged(EventArgs e)
		{
			Invalidate();
			if (TreeWidthChanged != null) TreeWidthChanged(this, e);
		}

		/// <summary>
		/// Called when ShowTree is changed.
		/// </summary>
		public virtual void OnShowTreeChanged(EventArgs e)
		{
			Invalidate();
			if (ShowTreeChanged != null) ShowTreeChanged(this, e);
		}

		/// <summary>
		/// Called when ShowTreeMinutiaColor is changed.
		/// </summary>
		public virtual void OnShowTreeMinutiaColorChanged(EventArgs e)
		{
			Invalidate();
			if (ShowTreeMinutiaColorChanged != null) ShowTreeMinutiaColorChanged(this, e);
		}

		/// <summary>
		/// Called when SelectedMinutiaIndex is changed.
		/// </summary>
		public virtual void OnSelectedMinutiaIndexChanged(EventArgs e)
		{
			Invalidate();
			if (SelectedMinutiaIndexChanged != null) SelectedMinutiaIndexChanged(this, e);
		}

		/// <summary>
		/// Called when SelectedCoreIndex is changed.
		/// </summary>
		public virtual void OnSelectedCoreIndexChanged(EventArgs e)
		{
			Invalidate();
			if (SelectedCoreIndexChanged != null) SelectedCoreIndexChanged(this, e);
		}

		/// <summary>
		/// Called when SelectedDeltaIndex is changed.
		/// </summary>
		public virtual void OnSelectedDeltaIndexChanged(EventArgs e)
		{
			Invalidate();
			if (SelectedDeltaIndexChanged != null) SelectedDeltaIndexChanged(this, e);
		}


		/// <summary>
		/// Undoes the scroll, then the centering, then the shown image's transform, giving a point
		/// in the same coordinates OnPaint draws features in. Invert is applied to the matrix
		/// objects returned by those calls.
		/// </summary>
		protected Point TransformPoint(int x, int y)
		{
			Point[] pts = new Point[] { new Point(x, y) };

			Matrix scrollTransform = GetScrollTransformation();
			scrollTransform.Invert();
			scrollTransform.TransformPoints(pts);

			Matrix centerTransform = GetCenterTransformation();
			centerTransform.Invert();
			centerTransform.TransformPoints(pts);

			Matrix imageTransform;
			if (ShownImage == ShownImage.Original)
			{
				imageTransform = NViewImage.Transform;
			}
			else if (ShownImage == ShownImage.Result)
			{
				imageTransform = NViewResultImage.Transform;
			}
			else
			{
				imageTransform = new Matrix();
			}
			imageTransform.Invert();
			imageTransform.TransformPoints(pts);

			return pts[0];
		}

		/// <summary>
		/// Defines the rectangle selection for the finger view controls.
		/// </summary>
		public class RectangleSelection
		{
			/// <summary>
			/// Gets or sets the rectangle.
			/// </summary>
			public Rectangle RectangleInner { get; set; }

			/// <summary>
			/// Gets a count of handles.
			/// </summary>
			public int HandleCount { get { return 8; } }

			/// <summary>
			/// Gets or sets a value indicating whether rectangle is selected.
			/// </summary>
			public bool Selected { get; set; }

			/// <summary>
			/// Gets or sets a color of rectangle.
			/// </summary>
			public Color Color { get; set; }

			/// <summary>
			/// Gets or sets a pen width.
			/// </summary>
			public int PenWidth { get; set; }

			/// <summary>
			/// Creates a new instance.
			/// </summary>
			public RectangleSelection() : this(0, 0, 1, 1)
			{
			}

			/// <summary>
			/// Creates a new instance.
			/// </summary>
			/// <param name="x">X</param>
			/// <param name="y">Y</param>
			/// <param name="width">Width</param>
			/// <param name="height">Height</param>
			public RectangleSelection(int x, int y, int width, int height)
			{
				// New selections draw as a red 1-pixel outline.
				PenWidth = 1;
				Color = Color.Red;
				SetRectangle(x, y, width, height);
			}

			/// <summary>
			/// Creates a new instance.
			/// </summary>
			/// <param name="rectangle">Rectangle</param>
			public RectangleSelection(Rectangle rectangle)
				: this(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height)
			{
			}

			/// <summary>
			/// Draws rectangle.
			/// </summary>
			/// <param name="g">Graphics</param>
			/// <param name="fview">Fingerprint View, that owns a selection</param>
			public void Draw(Graphics g, NFingerViewBase fview)
			{
				using (Pen pen = new Pen(Color, PenWidth))
				{
					// Draws a normalized copy, so a rectangle with negative width or height
					// mid-drag still draws correctly.
					Rectangle rect = GetNormalizedRectangle(RectangleInner);
					g.DrawRectangle(pen, rect);
				}
			}

			/// <summary>
			/// Get point for selected handle number.
			/// </summary>
			public Point GetHandle(int handleNumber)
			{
				int x;
				int y;

				// Handles are numbered clockwise from the top-left: 1 to 3 along the top, 4 on the
				// right middle, 5 to 7 along the bottom from the right, and 8 on the left middle.
				// Any other number gives the top-left.
				int midX = RectangleInner.X + (RectangleInner.Width / 2);
				int midY = RectangleInner.Y + (RectangleInner.Height / 2);

				x = RectangleInner.X;
				y = RectangleInner.Y;
				switch (handleNumber)
				{
					case 1:
						x = RectangleInner.X;
						y = RectangleInner.Y;
						break;
					case 2:
						x = midX;
						y = RectangleInner.Y;
						break;
					case 3:
						x = RectangleInner.Right;
						y = RectangleInner.Y;
						break;
					case 4:
						x = RectangleInner.Right;
						y = midY;
						break;
					case 5:
						x = RectangleInner.Right;
						y = RectangleInner.Bottom;
						break;
					case 6:
						x = midX;
						y = RectangleInner.Bottom;
						break;
					case 7:
						x = RectangleInner.X;
						y = RectangleInner.Bottom;
						break;
					case 8:
						x = RectangleInner.X;
						y = midY;
						break;
				}
				return new Point(x, y);
			}

			/// <summary>
			/// Returns the handle number at the point, 0 if the point is inside the rectangle, otherwise -1.
			/// </summary>
			public int HitTest(Point point)
			{
				// Handles are tested only while the rectangle is selected, and in handle order. An
				// unselected rectangle reports just inside (0) or outside (-1).
				if (Selected)
				{
					for (int i = 1; i <= HandleCount; i++)
					{
						if (GetHandleRectangle(i).Contains(point)) return i;
					}
				}

				if (PointInObject(point)) return 0;

				return -1;
			}

			/// <summary>
			/// Gets the cursor for the selected handle number.
			/// </summary>
			public Cursor GetHandleCursor(int handleNumber)
			{
				// Corner handles get diagonal resize cursors and edge-middle handles get straight
				// ones. Unknown numbers get the default cursor.
				switch (handleNumber)
				{
					case 1:
						return Cursors.SizeNWSE;
					case 2:
						return Cursors.SizeNS;
					case 3:
						return Cursors.SizeNESW;
					case 4:
						return Cursors.SizeWE;
					case 5:
						return Cursors.SizeNWSE;
					case 6:
						return Cursors.SizeNS;
					case 7:
						return Cursors.SizeNESW;
					case 8:
						return Cursors.SizeWE;
					default:
						return Cursors.Default;
				}
			}

			/// <summary>
			/// Draws the handles of a selected rectangle.
			/// </summary>
			/// <param name="g">Graphics</param>
			/// <param name="fview">Fingerprint View, that owns a selection</param>
			public void DrawTrackers(Graphics g, NFingerViewBase fview)
			{
				if (!Selected) return;

				using (SolidBrush brush = new SolidBrush(Color))
				{
					for (int i = 1; i <= HandleCount; i++)
					{
						Rectangle handleRect = GetHandleRectangle(i);
						g.FillRectangle(brush, handleRect);
					}
				}
			}

			/// <summary>
			/// Get rectangle for selected handle number.
			/// </summary>
			public Rectangle GetHandleRectangle(int handleNumber)
			{
				Point point = GetHandle(handleNumber);
				// Each handle is a 7×7 square centered on its point, from 3 pixels before to 3
				// after.
				return new Rectangle(point.X - 3, point.Y - 3, 7, 7);
			}

			/// <summary>
			/// Move indicated handle to point.
			/// </summary>
			public void MoveHandleTo(Point point, int handleNumber)
			{
				// Moves only the edges the handle controls. Dragging past the opposite edge leaves
				// a negative size until Normalize runs.
				int left = RectangleInner.Left;
				int top = RectangleInner.Top;
				int right = RectangleInner.Right;
				int bottom = RectangleInner.Bottom;
				switch (handleNumber)
				{
					case 1:
						left = point.X;
						top = point.Y;
						break;
					case 2:
						top = point.Y;
						break;
					case 3:
						right = point.X;
						top = point.Y;
						break;
					case 4:
						right = point.X;
						break;
					case 5:
						right = point.X;
						bottom = point.Y;
						break;
					case 6:
						bottom = point.Y;
						break;
					case 7:
						left = point.X;
						bottom = point.Y;
						break;
					case 8:
						left = point.X;
						break;
				}
				this.SetRectangle(left, top, right - left, bottom - top);
			}

			/// <summary>
			/// Do points of this rectanlge crossing with rectangle param
			/// </summary>
			/// <param name="rectangle">Given rectangle to check.</param>
			/// <returns>True if crossing, false otherwise</returns>
			public bool IntersectsWith(Rectangle rectangle)
			{
				return RectangleInner.IntersectsWith(rectangle);
			}

			/// <summary>
			/// Moves rectangle a distance described by the deltaX and deltaY.
			/// </summary>
			public void Move(int deltaX, int deltaY)
			{
				// Rectangle is a value type, so it is copied, shifted and stored back through the
				// property.
				Rectangle rect = RectangleInner;
				rect.X += deltaX;
				rect.Y += deltaY;
				RectangleInner = rect;
			}

			/// <summary>
			/// Normalizies a RectangleInner with negatives 
			/// </summary>
			public void Normalize()
			{
				RectangleInner = GetNormalizedRectangle(RectangleInner);
			}

			/// <summary>
			/// Returns true if the hit point is within the selectable bounds of the object.
			/// </summary>
			protected bool PointInObject(Point point)
			{
				return RectangleInner.Contains(point);
			}

			/// <summary>
			/// Sets the rectangle.
			/// </summary>
			protected void SetRectangle(int x, int y, int width, int height)
			{
				SetRectangle(new Rectangle(x, y, width, height));
			}

			/// <summary>
			/// Sets the rectangle.
			/// </summary>
			protected void SetRectangle(Rectangle rectangle)
			{
				RectangleInner = rectangle;
			}

			/// <summary>
			/// Gets fixed rectangle.
			/// </summary>
			public static Rectangle GetNormalizedRectangle(int x1, int y1, int x2, int y2)
			{
				// Swaps coordinates so the first corner is the smaller. For example, (50,40) to
				// (10,10) becomes X 10, Y 10, width 40, height 30.
				if (x2 < x1)
				{
					int tmp = x2;
					x2 = x1;
					x1 = tmp;
				}
				if (y2 < y1)
				{
					int tmp = y2;
					y2 = y1;
					y1 = tmp;
				}
				return new Rectangle(x1, y1, x2 - x1, y2 - y1);
			}

			/// <summary>
			/// Gets fixed rectangle.
			/// </summary>
			public static Rectangle GetNormalizedRectangle(Point p1, Point p2)
			{
				return GetNormalizedRectangle(p1.X, p1.Y, p2.X, p2.Y);
			}

			/// <summary>
			/// Gets fixed rectangle.
			/// </summary>
			public static Rectangle GetNormalizedRectangle(Rectangle r)
			{
				return GetNormalizedRectangle(r.X, r.Y, r.X + r.Width, r.Y + r.Height);
			}
		}
	}
}
