/*
 * Displays a face image in a Windows Forms control and draws overlays for each detected face
 * object: a rotated bounding polygon or a face oval, a token image rectangle, feature points,
 * confidence and quality numbers, attribute text, liveness prompts with a yaw strip, and ICAO
 * arrows. Setting Face attaches handlers to the face and its Objects collection. Image changes go
 * through OnImageChanged, which moves the work to the UI thread and reports the new size to
 * DataChanged. Each tracked object's PropertyChanged posts an Invalidate. OnPaint takes a snapshot
 * of the objects and, for each one, starts from a base transform and layers roll, mirror and token
 * transforms on top of it.
 */
using Neurotec.Collections.ObjectModel;
using Neurotec.Gui;
using Neurotec.Images;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Neurotec.Biometrics.Gui
{
	public partial class NFaceView : NView
	{
		#region Public constructors

		/// <summary>
		/// The image wrapper is created before anything else because AutomaticRotateFlipImage, Face
		/// and Dispose all dereference _image. The English strings are written after base
		/// construction, once the strings dictionary exists.
		/// </summary>
		public NFaceView()
		{
			_image = new NViewImage();

			InitializeComponent();

			// OnPaint redraws the whole bitmap and every overlay each time. Double buffering with
			// user painting only in WM_PAINT keeps those full redraws from flickering.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);

			this.CanPan = true;

			InitializeStrings();
		}

		#endregion

		#region Public methods

		#region Protected methods

		/// <summary>
		/// Handlers are detached first, while _face still refers to the face, because
		/// UnsubscribeFromFaceEvents does nothing once _face is null. The image wrapper is disposed
		/// whether or not disposing is true. The designer container is disposed only on an explicit
		/// dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			UnsubscribeFromFaceEvents();

			_face = null;
			if (_image != null)
			{
				_image.Dispose();
				_image = null;
			}
			if (disposing && (_components != null))
			{
				_components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#endregion

		#region Private fields

		/// <summary>
		/// Container created in InitializeComponent; it is disposed only when Dispose runs with
		/// disposing set to true.
		/// </summary>
		private System.ComponentModel.Container _components;
		/// <summary>
		/// Holds the bitmap currently drawn. The view owns it and disposes it in Dispose; its Width
		/// and Height drive every size calculation in OnPaint.
		/// </summary>
		private NViewImage _image;

		#endregion

		#region Protected fields

		/// <summary>
		/// Face whose objects are painted. While it is non-null, this view's handlers are attached
		/// to its PropertyChanged and Objects.CollectionChanged events.
		/// </summary>
		protected NFace _face;
		/// <summary>
		/// Labels matched to face objects by index. Entry i is drawn for the i-th object in the
		/// paint snapshot; surplus entries are never drawn.
		/// </summary>
		protected string[] _faceIds;

		protected bool _showFaceOval;
		protected bool _showEyesConfidence;
		protected bool _showNoseConfidence;
		protected bool _showMouthConfidence;
		protected bool _showGenderConfidence;
		protected bool _showExpressionConfidence;
		protected bool _showPropertiesConfidence;

		/// <summary>
		/// When true, OnPaint flips the whole drawing about the vertical axis and adds local
		/// reflections for the text and glyphs.
		/// </summary>
		protected bool _mirrorHorizontally;

		protected bool _rotateFaceRectangle = true;
		protected bool _showFaceRectangle = true;
		protected bool _showFaceConfidence = true;
		protected bool _showFaceQuality = true;
		protected bool _showEyes = true;
		protected bool _showNose = true;
		protected bool _showMouth = true;
		protected bool _showGender = true;
		protected bool _showAge = true;
		protected bool _showBaseFeaturePoints = true;
		protected bool _showExpression = true;
		protected bool _showProperties = true;

		#endregion


		#region Private methods

		/// <summary>
		/// Creates the container that Dispose later releases.
		/// </summary>
		private void InitializeComponent()
		{
			this._components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Fills the English defaults. Entries with a {0} placeholder, such as the score, age and
		/// percent formats, are filled later with a number when the text is built.
		/// </summary>
		private void InitializeStrings()
		{
			Dictionary<string, string> strings = GetStringsDictionary();
			strings[KeySeparator] = ",";
			strings[KeyPercentFormat] = "({0}%)";
			strings[KeyPleaseBlink] = "Please blink";
			strings[KeyTurnFaceOnTarget] = "Turn face on target";
			strings[KeyTurnFaceToCenter] = "Turn face to the center";
			strings[KeyTurnFaceLeft] = "Turn face left";
			strings[KeyTurnFaceRight] = "Turn face right";
			strings[KeyTurnFaceUp] = "Turn face up";
			strings[KeyTurnFaceDown] = "Turn face down";
			strings[KeyKeepStill] = "Please keep still";
			strings[KeyTurnFaceSideToSide] = "Turn face from side to side";
			strings[KeyScoreFormat] = "Score: {0}";
			strings[KeyBlink] = "Blink";
			strings[KeyEyesOpen] = "Eyes open";
			strings[KeyTurnHere] = "Turn here";
			strings[KeyMoveCloser] = "Move closer";
			strings[KeyMoveBack] = "Move back";
			strings[KeyAgeFormat] = "Age: {0}";
			strings[KeyGlasses] = "Glasses";
			strings[KeyMouthOpen] = "Mouth Open";
			strings[KeyDarkGlasses] = "Dark Glasses";
			strings[KeyBeard] = "Beard";
			strings[KeyMustache] = "Mustache";
			strings[KeyHeadCovered] = "Head covered";
			strings[KeyAnger] = "Anger";
			strings[KeyContempt] = "Contempt";
			strings[KeyNeutral] = "Neutral";
			strings[KeyDisgust] = "Disgust";
			strings[KeyFear] = "Fear";
			strings[KeyHappiness] = "Happiness";
			strings[KeySadness] = "Sadness";
			strings[KeySuprise] = "Surprise";
			strings[KeyGenderUnspecified] = "Unspecified";
			strings[KeyGenderMale] = "Male";
			strings[KeyGenderFemale] = "Female";
			strings[KeyGenderUnknown] = "Unknown";
		}

		#region Properties changed event handlers

		#endregion

		#region Key strings constants

		/// <summary>
		/// Dictionary keys for the display strings. InitializeStrings writes each key and OnPaint
		/// and GetAttributesString read them through GetString.
		/// </summary>
		private static readonly string KeyPleaseBlink = "NFaceView.PleaseBlink";
		private static readonly string KeyTurnFaceOnTarget = "NFaceView.TurnFaceOnTarget";
		private static readonly string KeyTurnFaceToCenter = "NFaceView.TurnFaceToCenter";
		private static readonly string KeyTurnFaceLeft = "NFaceView.TurnFaceLeft";
		private static readonly string KeyTurnFaceRight = "NFaceView.TurnFaceRight";
		private static readonly string KeyTurnFaceUp = "NFaceView.TurnFaceUp";
		private static readonly string KeyTurnFaceDown = "NFaceView.TurnFaceDown";
		private static readonly string KeyKeepStill = "NFaceView.KeepStill";
		private static readonly string KeyTurnFaceSideToSide = "NFaceView.TurnFaceSideToSide";
		private static readonly string KeySeparator = "NFaceView.Separator";
		private static readonly string KeyScoreFormat = "NFaceView.ScoreFormat";
		private static readonly string KeyBlink = "NFaceView.Blink";
		private static readonly string KeyEyesOpen = "NFaceView.EyesOpen";
		private static readonly string KeyTurnHere = "NFaceView.TurnHere";
		private static readonly string KeyMoveCloser = "NFaceView.MoveCloser";
		private static readonly string KeyMoveBack = "NFaceView.MoveBack";
		private static readonly string KeyAgeFormat = "NFaceView.AgeFormat";
		private static readonly string KeyPercentFormat = "NFaceView.PercentFormat";
		private static readonly string KeyGlasses = "NFaceView.Glasses";
		private static readonly string KeyMouthOpen = "NFaceView.MouthOpen";
		private static readonly string KeyDarkGlasses = "NFaceView.DarkGlasses";
		private static readonly string KeyBeard = "NFaceView.Beard";
		private static readonly string KeyMustache = "NFaceView.Mustache";
		private static readonly string KeyHeadCovered = "NFaceView.HeadCovered";
		private static readonly string KeyAnger = "NFaceView.Anger";
		private static readonly string KeyContempt = "NFaceView.Contempt";
		private static readonly string KeyNeutral = "NFaceView.Neutral";
		private static readonly string KeyDisgust = "NFaceView.Disgust";
		private static readonly string KeyFear = "NFaceView.Fear";
		private static readonly string KeyHappiness = "NFaceView.Happiness";
		private static readonly string KeySadness = "NFaceView.Sadness";
		private static readonly string KeySuprise = "NFaceView.Surprise";
		private static readonly string KeyGenderUnspecified = "NFaceView.Gender.Unspecified";
		private static readonly string KeyGenderMale = "NFaceView.Gender.Male";
		private static readonly string KeyGenderFemale = "NFaceView.Gender.Female";
		private static readonly string KeyGenderUnknown = "NFaceView.Gender.Unknown";

		#endregion

		#region ICAO

		/// <summary>
		/// Returns true only when every bit of flag is present in warnings. A flag with no bits set
		/// always passes.
		/// </summary>
		private bool IsSet(NIcaoWarnings warnings, NIcaoWarnings flag)
		{
			return (warnings & flag) == flag;
		}

		/// <summary>
		/// Returns true if at least one flag has all of its bits set. A null array and an empty
		/// array both give false.
		/// </summary>
		private bool IsAnySet(NIcaoWarnings warnings, params NIcaoWarnings[] flags)
		{
			if (flags == null) return false;
			return flags.Any(f => (warnings & f) == f);
		}

		#endregion

		#region Attributes collection handlers

		/// <summary>
		/// Backing value for AutomaticRotateFlipImage. The setter passes it on to _image only when
		/// it changes.
		/// </summary>
		private bool _automaticRotateFlipImage = true;
		/// <summary>
		/// Objects whose PropertyChanged currently has OnAttributePropertyChanged attached. This
		/// list is what lets a reset detach every one of them.
		/// </summary>
		private List<NLAttributes> _attributes = new List<NLAttributes>();

		/// <summary>
		/// Runs on the UI thread, either directly from SubscribeToFaceEvents or posted from
		/// FaceObjectsCollectionChanged. Adding the same item twice gives two list entries and two
		/// handler subscriptions.
		/// </summary>
		private void OnAttributesAdded(NLAttributes[] items)
		{
			foreach (NLAttributes item in items)
			{
				_attributes.Add(item);
				item.PropertyChanged += OnAttributePropertyChanged;
			}
			Invalidate();
		}

		/// <summary>
		/// Each item is detached and then removed; List.Remove drops only its first matching entry.
		/// A single Invalidate follows the whole batch.
		/// </summary>
		private void OnAttributesRemoved(NLAttributes[] items)
		{
			foreach (NLAttributes item in items)
			{
				item.PropertyChanged -= OnAttributePropertyChanged;
				_attributes.Remove(item);
			}
			Invalidate();
		}

		/// <summary>
		/// A copy is passed because OnAttributesRemoved removes items from _attributes, and
		/// removing from the list it was enumerating would throw.
		/// </summary>
		private void OnAttributesReset()
		{
			OnAttributesRemoved(_attributes.ToArray());
		}

		/// <summary>
		/// May be raised on any thread, so Invalidate is posted to the UI thread. BeginInvoke needs
		/// a live window handle, which is why it is skipped before the handle exists or after
		/// disposal.
		/// </summary>
		private void OnAttributePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(Invalidate));
			}
		}

		/// <summary>
		/// Detaches the face-level handlers and, through OnAttributesReset, every per-object
		/// handler. Does nothing when no face is set.
		/// </summary>
		private void UnsubscribeFromFaceEvents()
		{
			if (_face != null)
			{
				_face.Objects.CollectionChanged -= FaceObjectsCollectionChanged;
				_face.PropertyChanged -= OnFacePropertyChanged;
				OnAttributesReset();
			}
		}

		/// <summary>
		/// After the face-level handlers are attached, the objects already in the collection go
		/// through OnAttributesAdded, so they are tracked the same way as objects added later.
		/// </summary>
		private void SubscribeToFaceEvents()
		{
			if (_face != null)
			{
				_face.PropertyChanged += OnFacePropertyChanged;
				_face.Objects.CollectionChanged += FaceObjectsCollectionChanged;
				OnAttributesAdded(_face.Objects.ToArray());
			}
		}
		/// <summary>
		/// Takes ownership of img, so the caller must not use it after the call. Off the UI thread
		/// with a live handle, the call is reposted and the reposted call disposes the image.
		/// Without a handle the image is disposed at once. On the UI thread it is assigned, the new
		/// size is reported, and the image is disposed.
		/// </summary>
		protected void OnImageChanged(NImage img)
		{
			if (InvokeRequired)
			{
				if (!IsDisposed && IsHandleCreated)
				{
					BeginInvoke(new Action<NImage>(OnImageChanged), img);
				}
				else if (img != null)
				{
					img.Dispose();
				}
				return;
			}

			_image.Image = img;
			if (img != null)
			{
				DataChanged(_image.Width, _image.Height, _image.IsOddQuadrantRotate);
			}
			else
			{
				// A null image is reported as a 1×1 surface, so the view keeps a non-zero size to
				// work with.
				DataChanged(1, 1);
			}
			if (img != null) img.Dispose();
		}

		/// <summary>
		/// Only the "Image" property matters here. GetImage(false) returns a new image object,
		/// which OnImageChanged then disposes; that method also handles calls from other threads.
		/// </summary>
		protected void OnFacePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				if (e.PropertyName == "Image")
				{
					OnImageChanged(_face.GetImage(false));
				}
			}
		}

		#endregion

		#region Objects collection changed event

		/// <summary>
		/// Only Add and Reset are acted on. For Add, the new items are cast to an array on the
		/// event's own thread, so the posted call works on the set as it was when the event fired.
		/// </summary>
		private void FaceObjectsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
				{
					BeginInvoke(new Action<NLAttributes[]>(OnAttributesAdded), e.NewItems.Cast<NLAttributes>().ToArray());
				}
				else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
				{
					BeginInvoke(new MethodInvoker(OnAttributesReset));
				}
			}
		}

		#endregion

		#endregion

		#region Public properties

		/// <summary>
		/// The order matters. Clear resets the labels, the old face is detached while _face still
		/// points to it, and the image is dropped. Then the new face is stored, its image size is
		/// reported (or 1×1 when it has no face or image), and it is subscribed. Unlike
		/// OnImageChanged, this path does not dispose the face's Image.
		/// </summary>
		public NFace Face
		{
			get
			{
				return _face;
			}
			set
			{
				Clear();
				UnsubscribeFromFaceEvents();
				_image.Image = null;
				_face = value;
				if (_face != null && _face.Image != null)
				{
					_image.Image = _face.Image;
					DataChanged(_image.Width, _image.Height, _image.IsOddQuadrantRotate);
				}
				else
				{
					DataChanged(1, 1);
				}
				SubscribeToFaceEvents();
			}
		}

		/// <summary>
		/// Also switches whether NViewImage rotates and flips the bitmap on its own. Setting the
		/// current value again does nothing.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AutomaticRotateFlipImage
		{
			get
			{
				return _automaticRotateFlipImage;
			}
			set
			{
				if (value != _automaticRotateFlipImage)
				{
					_automaticRotateFlipImage = value;
					_image.RotateFlipImage = value;
				}
			}
		}

		/// <summary>
		/// Assigning a new array redraws at once; changing its elements in place does not.
		/// </summary>
		[Browsable(false)]
		[Description("Arbitrary strings that would be displayed near face.")]
		public string[] FaceIds
		{
			get
			{
				return _faceIds;
			}
			set
			{
				_faceIds = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Unlike the Show* flags, which take effect on the next repaint, this setter calls
		/// DataChanged right away.
		/// </summary>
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

		/// <summary>
		/// When true and the face oval is off, each face's polygon and text are rotated by the
		/// object's Roll around the centre of its bounding box.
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
		/// When true, OnPaint masks everything outside a centred oval. It skips roll rotation, the
		/// bounding polygon and the token rectangle, and draws liveness text in black instead of
		/// LivenessItemsColor.
		/// </summary>
		[DefaultValue(false)]
		public bool ShowFaceOval
		{
			get
			{
				return _showFaceOval;
			}
			set
			{
				_showFaceOval = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowFaceRectangle
		{
			get
			{
				return _showFaceRectangle;
			}
			set
			{
				_showFaceRectangle = value;
			}
		}

		/// <summary>
		/// The detection confidence is drawn under the box's left corner, and only when it is
		/// between 1 and 100 and the object has no liveness action.
		/// </summary>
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
		/// Quality is drawn under the box's right corner, right-aligned, with the same 1 to 100 and
		/// no-liveness conditions as the confidence.
		/// </summary>
		[DefaultValue(true)]
		public bool ShowFaceQuality
		{
			get
			{
				return _showFaceQuality;
			}
			set
			{
				_showFaceQuality = value;
			}
		}

		/// <summary>
		/// Takes effect only while ShowEyes is on, because the eye confidence text is drawn inside
		/// that block.
		/// </summary>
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

		/// <summary>
		/// Takes effect only while ShowNose is on and the nose tip's confidence is between 1 and
		/// 100.
		/// </summary>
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

		/// <summary>
		/// Takes effect only while ShowMouth is on and the mouth centre's confidence is between 1
		/// and 100.
		/// </summary>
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

		/// <summary>
		/// Appends the gender confidence in the percent format straight after the gender word, e.g.
		/// "Male(90%)".
		/// </summary>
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
		public bool ShowAge
		{
			get
			{
				return _showAge;
			}
			set
			{
				_showAge = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowExpression
		{
			get
			{
				return _showExpression;
			}
			set
			{
				_showExpression = value;
			}
		}

		/// <summary>
		/// Appends the smile value a second time in the percent format after the plain number.
		/// </summary>
		[DefaultValue(false)]
		public bool ShowExpressionConfidence
		{
			get
			{
				return _showExpressionConfidence;
			}
			set
			{
				_showExpressionConfidence = value;
			}
		}

		[DefaultValue(true)]
		public bool ShowProperties
		{
			get
			{
				return _showProperties;
			}
			set
			{
				_showProperties = value;
			}
		}

		/// <summary>
		/// Adds the percent form of each property's value after its label.
		/// </summary>
		[DefaultValue(false)]
		public bool ShowPropertiesConfidence
		{
			get
			{
				return _showPropertiesConfidence;
			}
			set
			{
				_showPropertiesConfidence = value;
			}
		}

		/// <summary>
		/// Base feature points are drawn for every point whose confidence is above zero; there is
		/// no upper bound here, unlike the 1 to 100 check used for the eyes, nose and mouth.
		/// </summary>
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

		/// <summary>
		/// Read on every paint; the setter does not trigger a redraw.
		/// </summary>
		[DefaultValue(false)]
		public bool MirrorHorizontally
		{
			get
			{
				return _mirrorHorizontally;
			}
			set
			{
				_mirrorHorizontally = value;
			}
		}

		/// <summary>
		/// Any negative value means the pen width is derived from FaceRectangleWidthMultiplier.
		/// Zero or more is used as a fixed pen width whatever the face size.
		/// </summary>
		[DefaultValue(-1)]
		[Obsolete("FaceRectangleWidthMultiplier should be used as it scales with image resolution.")]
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
		/// A negative value means eye, nose and mouth dots are sized from
		/// FeaturePointSizeMultiplier; zero or more is a fixed diameter.
		/// </summary>
		[DefaultValue(-1)]
		[Obsolete("FeaturePointSizeMultiplier should be used as it scales with image resolution.")]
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

		/// <summary>
		/// A negative value means base point dots are sized from BaseFeaturePointSizeMultiplier;
		/// zero or more is a fixed diameter.
		/// </summary>
		[DefaultValue(-1)]
		[Obsolete("BaseFeaturePointSizeMultiplier should be used as it scales with image resolution.")]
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

		/// <summary>
		/// Pen width equals the multiplier times the box width divided by 100. A 200-pixel-wide box
		/// with multiplier 1 gives a 2-pixel line, and the same width is used for the token
		/// rectangle.
		/// </summary>
		[DefaultValue(1)]
		public float FaceRectangleWidthMultiplier
		{
			get
			{
				return _faceRectangleWidthMultiplier;
			}
			set
			{
				_faceRectangleWidthMultiplier = value;
				DataChanged();
			}
		}

		/// <summary>
		/// Dot diameter equals the multiplier times the box width divided by 25. A 200-pixel box
		/// with multiplier 1 gives 8-pixel dots centred on each point.
		/// </summary>
		[DefaultValue(1)]
		public float FeaturePointSizeMultiplier
		{
			get
			{
				return _featurePointSizeMultiplier;
			}
			set
			{
				_featurePointSizeMultiplier = value;
			}
		}

		/// <summary>
		/// Same formula as FeaturePointSizeMultiplier (box width / 25 times the multiplier),
		/// applied to the base feature points.
		/// </summary>
		[DefaultValue(1)]
		public float BaseFeaturePointSizeMultiplier
		{
			get
			{
				return _baseFeaturePointSizeMultiplier;
			}
			set
			{
				_baseFeaturePointSizeMultiplier = value;
			}
		}

		/// <summary>
		/// Colours the liveness prompt when no oval is shown, and always colours the yaw strip,
		/// arrow, target and its label.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Yellow")]
		public Color LivenessItemsColor
		{
			get
			{
				return _livenessItemColor;
			}
			set
			{
				_livenessItemColor = value;
			}
		}

		/// <summary>
		/// Stored in _icaoArrowsColor, whose default is red.
		/// </summary>
		[Category("Appearance")]
		public Color IcaoArrowsColor
		{
			get
			{
				return _icaoArrowsColor;
			}
			set
			{
				_icaoArrowsColor = value;
			}
		}

		public bool ShowIcaoArrows
		{
			get
			{
				return _showIcaoArrows;
			}
			set
			{
				_showIcaoArrows = value;
			}
		}

		/// <summary>
		/// The token rectangle is drawn only when the face oval is off and ZoomToFit is false.
		/// </summary>
		public bool ShowTokenImageRectangle
		{
			get
			{
				return _showTokenImageRectangle;
			}
			set
			{
				_showTokenImageRectangle = value;
			}
		}

		[Category("Appearance")]
		public Color TokenImageRectangleColor
		{
			get
			{
				return _tokenImageColor;
			}
			set
			{
				_tokenImageColor = value;
			}
		}

		#endregion

		#region Protected properties

		/// <summary>
		/// Gives derived views access to the same image wrapper OnPaint uses for sizes and drawing.
		/// </summary>
		protected NViewImage NViewImage
		{
			get
			{
				return _image;
			}
		}

		#endregion

		#region Private properties

		/// <summary>
		/// Pixel sizes below are in image coordinates. The oval width of 12 is multiplied by the
		/// resolution-based OvalMultiplier, and the 1.2 percentage scales the oval's width and
		/// height together.
		/// </summary>
		protected Color _statusItemColor = Color.GreenYellow;
		protected Color _livenessItemColor = Color.Yellow;
		protected Color _livenessItemFaceOvalColor = Color.Black;
		protected int _faceRectangleWidth = -1;
		protected int _featurePointSize = -1;
		protected int _baseFeaturePointSize = -1;
		protected float _faceRectangleWidthMultiplier = 1;
		protected float _featurePointSizeMultiplier = 1;
		protected float _baseFeaturePointSizeMultiplier = 1;
		protected int _faceOvalWidth = 12;
		protected float _faceOvalSizePercentage = 1.2f;
		protected Color _faceRectangleColor = Color.Green;
		protected Color _faceOvalActiveColor = Color.Green;
		protected Color _faceOvalInactiveColor = Color.Gray;
		protected Color _icaoArrowsColor = Color.Red;
		protected bool _showIcaoArrows = true;
		protected bool _showTokenImageRectangle = true;
		protected Color _tokenImageColor = Color.White;

		#endregion

		#region Private methods

		/// <summary>
		/// Fits a glyph path into a strip and places it horizontally by angle. The path is changed
		/// in place and its new top-centre is returned as a text anchor. Angle 0 centres it, +35
		/// centres it on the right edge and -35 on the left. For example, a 156-pixel play area at
		/// 17.5 gives offset = -39 + half the glyph width, which puts the glyph's centre three
		/// quarters of the way across. Angles beyond ±35 fall outside the strip.
		/// </summary>
		private static PointF PreparePath(GraphicsPath gp, float angle, RectangleF playArea, bool invert)
		{
			const float maxLivenessAngle = 35f;

			// A 2-pixel inset keeps the glyph inside the strip's outline. Strips shorter than 5
			// pixels get no inset, so their height does not shrink to zero or below.
			int border = playArea.Height < 5 ? 0 : 2;
			playArea.X += border;
			playArea.Y += border;
			playArea.Height -= border * 2;
			playArea.Width -= border * 2;
			RectangleF pathBounds = gp.GetBounds();

			float scale = playArea.Height / pathBounds.Height;

			float top = playArea.Y;

			float width = pathBounds.Width * scale / 2;
			float offset = (-angle) / maxLivenessAngle * playArea.Width / 2 + width;
			float left = playArea.X + playArea.Width / 2 - offset;

			Matrix m;
			// The mirror is translate-then-scale in prepend order, so x becomes width - x. This
			// flips the glyph within its own bounds, which relies on the created paths starting at
			// the origin.
			if (invert)
			{
				m = new Matrix();
				m.Translate(pathBounds.Width, 0);
				m.Scale(-1, 1);
				gp.Transform(m);
			}

			m = new Matrix();
			m.Translate(left, top);
			m.Scale(scale, scale);
			gp.Transform(m);

			pathBounds = gp.GetBounds();
			return new PointF(pathBounds.X + pathBounds.Width / 2, pathBounds.Top);
		}

		/// <summary>
		/// Builds a fixed arrow outline and shifts it so its bounds start at (0,0), as the invert
		/// step in PreparePath requires.
		/// </summary>
		private static GraphicsPath CreateArrowPath()
		{
			GraphicsPath gp = new GraphicsPath();

			gp.AddBeziers(new PointF[]
						{
						new PointF(32.380939577103127f, 1022.1240990587335f),
						new PointF(31.942188369069261f, 1015.7183173618048f),
						new PointF(29.75800057852253f, 1008.0593186729077f),
						new PointF(34.975680282706228f,1002.9847327775689f),
						new PointF(63.53032679205969f, 959.92006746682245f),
						new PointF(92.084972901413151f, 916.85543970007358f),
						new PointF(120.63961901076661f, 873.79077781032094f),
						new PointF(90.970215050588059f, 829.0450135793962f),
						new PointF(61.30083109041772f, 784.29911284147268f),
						new PointF(31.631450881218601f, 739.55329520955116f),
						new PointF(32.417404048687485f, 735.10021737891735f),
						new PointF(30.920928786216074f, 728.35795671937082f),
						new PointF(33.056774074212817f, 725.25880017471668f),
						new PointF(40.037212191564365f, 725.44795785049999f),
						new PointF(47.596572607870099f, 722.95824664292379f),
						new PointF(53.58774586491712f, 727.7252448289518f),
						new PointF(145.07151893879542f, 773.61583592069683f),
						new PointF(236.87685075416512f, 818.88022640451235f),
						new PointF(327.96426250770587f, 865.5492799193683f),
						new PointF(337.43477607363861f, 881.90145591123563f),
						new PointF(317.96639557957946f, 887.43364566006101f),
						new PointF(306.82509764080956f, 892.94894290063167f),
						new PointF(220.62056512287068f, 936.55757006101919f),
						new PointF(134.10540832576638f, 979.54798971879379f),
						new PointF(47.717132897094088f, 1022.7907712499522f),
						new PointF(42.608566093081403f, 1022.6599302648958f),
						new PointF(37.414433107587324f, 1023.1935289791907f),
						new PointF(32.380939577103127f, 1022.1240990587335f)
						});

			RectangleF bounds = gp.GetBounds();
			Matrix m = new Matrix();
			m.Translate(-bounds.X, -bounds.Y);
			gp.Transform(m);

			return gp;
		}

		/// <summary>
		/// Four concentric circles centred at (40,40) with diameters 80, 60, 40 and 20. With the
		/// path's default alternate fill mode, FillPath paints alternating rings.
		/// </summary>
		private static GraphicsPath CreateTargetPath()
		{
			GraphicsPath gp = new GraphicsPath();
			gp.AddArc(new Rectangle(0, 0, 80, 80), 0, 360);
			gp.AddArc(new Rectangle(10, 10, 60, 60), 0, 360);
			gp.AddArc(new Rectangle(20, 20, 40, 40), 0, 360);
			gp.AddArc(new Rectangle(30, 30, 20, 20), 0, 360);
			gp.CloseAllFigures();

			return gp;
		}

		/// <summary>
		/// The closed outline is squeezed to 80% width first and then moved to the origin, so the
		/// translation uses the scaled bounds.
		/// </summary>
		private static GraphicsPath CreateBlinkPath()
		{
			GraphicsPath gp = new GraphicsPath();
			gp.AddBeziers(new PointF[] 
						{
						new PointF(435.85712050f,829.28986930f),
						new PointF(435.85712050f,826.14135740f),
						new PointF(435.85712050f,822.99282000f),
						new PointF(435.85712050f,819.84424680f),
						new PointF(431.52817200f,819.40490725f),
						new PointF(427.21240350f,818.65844775f),
						new PointF(422.85712050f,818.61224365f),
						new PointF(420.07382200f,823.27918815f),
						new PointF(419.55590775f,829.21362305f),
						new PointF(415.81521600f,833.29577635f),
						new PointF(411.88195800f,832.96625365f),
						new PointF(402.56017900f,832.29831315f),
						new PointF(403.59167480f,826.82745360f),
						new PointF(404.49409480f,822.06964110f),
						new PointF(407.38290410f,817.62304690f),
						new PointF(407.23492430f,812.74025275f),
						new PointF(403.97397460f,810.47655490f),
						new PointF(400.43816380f,808.64923100f),
						new PointF(397.01144410f,806.65399170f),
						new PointF(393.40481570f,810.75045775f),
						new PointF(390.50370790f,815.74658200f),
						new PointF(385.74505620f,818.59104920f),
						new PointF(381.53085330f,816.45819090f),
						new PointF(371.30273440f,811.69366460f),
						new PointF(377.16058350f,806.33105470f),
						new PointF(379.68246460f,802.38916020f),
						new PointF(387.71096800f,797.51409910f),
						new PointF(381.91397100f,792.84185790f),
						new PointF(379.33557130f,788.89086910f),
						new PointF(373.92251590f,785.09906005f),
						new PointF(374.27124020f,780.28924560f),
						new PointF(378.67828370f,776.95345310f),
						new PointF(384.55645750f,773.59247590f),
						new PointF(390.26416020f,775.09227750f),
						new PointF(397.24489590f,778.82049560f),
						new PointF(401.76434330f,785.81842040f),
						new PointF(408.41040040f,790.09014890f),
						new PointF(424.88653560f,801.96215820f),
						new PointF(447.55373570f,803.93536375f),
						new PointF(466.25183110f,796.46735575f),
						new PointF(476.00332640f,792.64773560f),
						new PointF(483.52140430f,785.18170170f),
						new PointF(491.17645260f,778.33111570f),
						new PointF(495.00097653f,774.23974610f),
						new PointF(501.21079253f,773.5451813f),
						new PointF(505.75692753f,776.89245605f),
						new PointF(510.64456180f,778.33776855f),
						new PointF(513.78143310f,782.54913330f),
						new PointF(508.97683720f,786.32592775f),
						new PointF(506.39682010f,789.81001280f),
						new PointF(503.57275390f,793.10168460f),
						new PointF(500.83072280f,796.45703125f),
						new PointF(504.57116700f,801.05475620f),
						new PointF(508.90555480f,805.26136780f),
						new PointF(511.85712050f,810.42572975f),
						new PointF(508.73324585f,813.98583985f),
						new PointF(502.37734985f,823.35015865f),
						new PointF(498.04956060f,816.79534910f),
						new PointF(494.57913210f,813.95977780f),
						new PointF(492.73280335f,806.66375730f),
						new PointF(487.41679385f,807.78356930f),
						new PointF(482.55764770f,810.13085940f),
						new PointF(475.96484375f,813.63494875f),
						new PointF(480.85492900f,819.58651730f),
						new PointF(482.75280000f,823.71136475f),
						new PointF(486.27352900f,830.95940400f),
						new PointF(479.19952400f,832.07131200f),
						new PointF(475.23059100f,833.59216300f),
						new PointF(469.68496700f,836.70709230f),
						new PointF(468.77703900f,830.32196050f),
						new PointF(466.13580300f,826.89056400f),
						new PointF(466.61264040f,818.27642800f),
						new PointF(461.63577270f,818.56934360f),
						new PointF(458.07067870f,819.02154540f),
						new PointF(454.49874880f,819.41693120f),
						new PointF(450.92970280f,819.83581543f),
						new PointF(450.73883060f,825.93992615f),
						new PointF(450.54796600f,832.04389955f),
						new PointF(450.35711670f,838.14788815f),
						new PointF(445.52380370f,838.34374240f),
						new PointF(440.69045410f,838.53955080f),
						new PointF(435.85710144f,838.73550415f),
						new PointF(435.85710144f,835.58703610f),
						new PointF(435.85710144f,832.43840030f),
						new PointF(435.85712050f,829.28986930f)
						});
			gp.CloseFigure();

			Matrix m = new Matrix();
			m.Scale(0.8f, 1);
			gp.Transform(m);

			var rect = gp.GetBounds();
			m = new Matrix();
			m.Translate(-rect.X, -rect.Y);
			gp.Transform(m);
			return gp;
		}

		/// <summary>
		/// Unlike the arrow and blink paths, this outline is neither closed nor shifted to the
		/// origin, so its coordinates stay as listed.
		/// </summary>
		private static GraphicsPath CreateRollPath()
		{
			GraphicsPath gp = new GraphicsPath();

			gp.AddBeziers(new PointF[] 
						{
						new PointF(10.807924973964691f,297.74807858467102f),
						new PointF(-1.9961604326963426f,301.04043841362f),
						new PointF(2.150801196694374f,290.46633732318878f),
						new PointF(5.1596057415008554f,282.04101806879043f),
						new PointF(24.867045879363985f,210.22815668582916f),
						new PointF(72.5587294101715f,147.46938455104828f),
						new PointF(134.07262432575226f,106.02947449684143f),
						new PointF(189.06533885002136f,68.051170110702508f),
						new PointF(254.76814019680023f,46.937429308891221f),
						new PointF(321.27410483360291f,42.63934153318405f),
						new PointF(329.47974276542664f,41.379604339599609f),
						new PointF(354.27533507347107f,43.399524897336959f),
						new PointF(333.72507214546204f,36.617609858512878f),
						new PointF(322.02947652339935f,27.764204144477844f),
						new PointF(295.58550107479095f,30.343753546476364f),
						new PointF(296.72085821628571f,11.700609862804413f),
						new PointF(293.92860353589058f,1.0029310583323205f),
						new PointF(299.82906901836395f,3.0737994229793549f),
						new PointF(306.87800335884094f,6.9928446412086487f),
						new PointF(340.67083900976181f,21.458107233047485f),
						new PointF(375.07219445705414f,34.58183717727661f),
						new PointF(408.64421379566193f,49.497905969619751f),
						new PointF(373.61610394716263f,68.486879587173462f),
						new PointF(338.44045686721802f,87.363418638706207f),
						new PointF(302.62392687797546f,104.79237237572668f),
						new PointF(300.78589498996735f,99.961284807324371f),
						new PointF(297.04732447862625f,86.64941406250f),
						new PointF(305.94701611995694f,84.826037406921387f),
						new PointF(320.23172426223755f,76.786869049072266f),
						new PointF(334.94036585092538f,69.548038482666016f),
						new PointF(349.16189783811565f,61.393724977970178f),
						new PointF(300.03748178482056f,61.211863636970520f),
						new PointF(250.76437270641327f,69.760544300079346f),
						new PointF(205.45815992355347f,89.095810532569885f),
						new PointF(118.62500554323196f,124.76619803905487f),
						new PointF(45.964725017547607f,199.44515931606293f),
						new PointF(22.6994150429964f,291.57094645500183f),
						new PointF(22.720316285245435f,299.77645516395569f),
						new PointF(16.532750730401353f,297.71274288138798f),
						new PointF(10.807924973964691f,297.74807858467102f)
						});

			return gp;
		}

		/// <summary>
		/// Two closed figures in one path; FillPath fills both with one brush.
		/// </summary>
		private static GraphicsPath CreateYawPath()
		{
			GraphicsPath gp = new GraphicsPath();

			gp.AddBeziers(new PointF[]
						{
							new PointF(21.301227521266359f,102.58996613725169f),
							new PointF(14.622369285808387f,95.615887200325418f),
							new PointF(7.4074345174833858f,89.024557883152136f),
							new PointF(1.5606069979101839f,81.330587032253706f),
							new PointF(9.9877053944511319f,70.784691576697361f),
							new PointF(20.062028865350818f,61.604874068631332f),
							new PointF(29.521354844167438f,51.977802118806727f),
							new PointF(33.853493192568573f,48.686305643273688f),
							new PointF(38.189631540969708f,41.749137748341936f),
							new PointF(42.898643135154232f,40.930206125972552f),
							new PointF(44.095109688853526f,47.981003383800974f),
							new PointF(43.360461630678835f,55.215786042160682f),
							new PointF(43.560607674676142f,62.349120079985012f),
							new PointF(64.688089310016715f,62.483604390785435f),
							new PointF(85.814032877982596f,59.302937429958463f),
							new PointF(106.21233839109081f,53.901245053298889f),
							new PointF(117.5672723704818f,50.728374143601651f),
							new PointF(128.99898285456299f,45.835296862886151f),
							new PointF(136.63497882775435f,36.482284506888062f),
							new PointF(142.60094780215082f,30.79295262248499f),
							new PointF(139.58475949507789f,44.753765427205928f),
							new PointF(140.21844490630982f,48.287646653687197f),
							new PointF(139.86457518394487f,57.069189674134029f),
							new PointF(140.84169858343847f,67.118592776566083f),
							new PointF(134.07908586081596f,73.940346407971673f),
							new PointF(126.02983476305929f,83.922774498973463f),
							new PointF(113.96639626082879f,89.281305226553058f),
							new PointF(101.86608151776013f,92.546905635686775f),
							new PointF(82.908955573875438f,98.14205267051157f),
							new PointF(63.198905732141286f,100.23304405265764f),
							new PointF(43.560607674675484f,101.72327654966925f),
							new PointF(43.369243987860108f,108.41393230839811f),
							new PointF(44.07906460000916f,115.20783816163006f),
							new PointF(42.890810511679499f,121.80994479861551f),
							new PointF(38.017994057354282f,120.72082992148328f),
							new PointF(33.567039802106714f,113.68743848394789f),
							new PointF(29.065516548454387f,110.26207772646066f),
							new PointF(26.459893592358429f,107.7225166555093f),
							new PointF(23.872945711691879f,105.16384112074852f),
							new PointF(21.301227521266359f,102.58996613725169f)
						});
			gp.CloseFigure();

			gp.AddBeziers(new PointF[]
						{
							new PointF(120.50489100078467f,34.770122836825608f),
							new PointF(109.71222973212951f,26.91016750727217f),
							new PointF(96.501347180909306f,23.566114025332623f),
							new PointF(83.560611731152411f,21.207320805789529f),
							new PointF(83.560611731152411f,14.178889735898784f),
							new PointF(83.560611731152411f,7.1504586660080391f),
							new PointF(83.560611731152411f,0.12203126834142919f),
							new PointF(98.729545012853245f,2.0571253326848636f),
							new PointF(114.00011806959523f,6.2121434134457557f),
							new PointF(126.90043704520238f,14.635636416659675f),
							new PointF(132.95728364683926f,18.253909812670964f),
							new PointF(134.56738339029249f,27.246714137747409f),
							new PointF(130.32935431828055f,32.776645891170938f),
							new PointF(127.70526345385332f,36.66939450498311f),
							new PointF(124.24262636178521f,38.902897114384978f),
							new PointF(120.50489100078467f,34.770122836825608f)
						});
			gp.CloseFigure();
			return gp;
		}

		/// <summary>
		/// Two closed figures in one path; like the roll path, it is not shifted to the origin.
		/// </summary>
		private static GraphicsPath CreateMovePath()
		{
			GraphicsPath gp = new GraphicsPath();

			gp.AddBeziers(new PointF[]
						{
							new PointF(90.985557891824835f,105.74810599543874f),
							new PointF(90.893306645573785f,100.83144353802986f),
							new PointF(90.801054398942639f,95.914781080621f),
							new PointF(90.708824154712921f,90.998113623212142f),
							new PointF(60.542157826656603f,90.824648948411705f),
							new PointF(30.375492417511583f,90.651184273611267f),
							new PointF(0.20882477841595704f,90.477719598810715f),
							new PointF(0.20882477841595704f,70.491306005801412f),
							new PointF(0.20882477841595704f,50.504892412792053f),
							new PointF(0.20882477841595704f,30.51847881978266f),
							new PointF(30.375492417511583f,30.345014145099538f),
							new PointF(60.542157826646639f,30.171549470298041f),
							new PointF(90.708824154712921f,29.998084795497689f),
							new PointF(91.042157203392362f,20.116363827618183f),
							new PointF(91.375495306530672f,10.234616242245997f),
							new PointF(91.70882344420593f,0.35287128495384956f),
							new PointF(121.86203756547355f,20.1602944851453f),
							new PointF(152.35889486857765f,39.459496082470528f),
							new PointF(182.06470773603536f,59.936169901439716f),
							new PointF(180.18379840349828f,64.456894400642608f),
							new PointF(170.51742475557227f,68.31766484913782f),
							new PointF(165.37398189974024f,72.5007780783255f),
							new PointF(140.85373960948515f,88.589165343623305f),
							new PointF(116.44287158176582f,104.85864722137406f),
							new PointF(91.634660890958263f,120.49811255467057f),
							new PointF(91.073950347118433f,115.61177872740077f),
							new PointF(91.151706499319154f,110.65990010355131f),
							new PointF(90.985557891824835f,105.74810599543874f)
						});
			gp.CloseFigure();

			gp.AddBeziers(new PointF[]
						{
							new PointF(136.97202290731556f,88.998111581861133f),
							new PointF(150.74577213641293f,79.766033028143442f),
							new PointF(165.06837364994857f,71.254457711359772f),
							new PointF(178.13792392836606f,61.028954475883877f),
							new PointF(176.51483052409626f,55.954561346155179f),
							new PointF(166.77605366286817f,52.673274665326271f),
							new PointF(161.80060925978325f,48.407500194785218f),
							new PointF(138.8014806036917f,33.357215949002882f),
							new PointF(115.89926765246633f,18.146481739802446f),
							new PointF(92.642771347681793f,3.4981111589536897f),
							new PointF(91.898254063031056f,12.802028182564446f),
							new PointF(92.319249583089696f,22.166337620168285f),
							new PointF(92.208824154712921f,31.498112164236887f),
							new PointF(62.208824154712921f,31.498112164236887f),
							new PointF(32.208824154712921f,31.498112164236887f),
							new PointF(2.2088249715483426f,31.498112164236887f),
							new PointF(2.2088249715483426f,50.831444641521181f),
							new PointF(2.2088249715483426f,70.164777118805475f),
							new PointF(2.2088249715483426f,89.498111167559376f),
							new PointF(32.208824154712921f,89.498111167559376f),
							new PointF(62.208824154712921f,89.498111167559376f),
							new PointF(92.208824154712921f,89.498111167559376f),
							new PointF(92.434261664171817f,98.768615427120122f),
							new PointF(91.588164970738499f,108.17653912224582f),
							new PointF(93.060319062119576f,117.33144270704091f),
							new PointF(107.78682273501099f,108.02825429369029f),
							new PointF(122.34974802260624f,98.464377646849185f),
							new PointF(136.97202290731556f,88.998111581861133f)
						});
			gp.CloseFigure();
			return gp;
		}
		/// <summary>
		/// Four closed figures in one path, left at their listed coordinates.
		/// </summary>
		private static GraphicsPath CreatePitchPath()
		{
			GraphicsPath gp = new GraphicsPath();

			gp.AddBeziers(new PointF[]
						{
							new PointF(92.637500056508825f,45.644318562508419f),
							new PointF(89.836365278475703f,45.747573910194799f),
							new PointF(87.035225466407808f,45.850825777926637f),
							new PointF(84.234090688375049f,45.954080125612103f),
							new PointF(83.056659506330014f,72.994569560820005f),
							new PointF(80.288414377394853f,100.28025081500184f),
							new PointF(72.154978812603743f,126.19936026990006f),
							new PointF(69.050745811424829f,134.22218162886418f),
							new PointF(64.076874652309477f,141.46747839552508f),
							new PointF(57.957293645152437f,147.49045971353904f),
							new PointF(50.720401485458743f,151.30929638742455f),
							new PointF(42.23734705623666f,149.18558008012497f),
							new PointF(34.413093588593089f,149.68044638073845f),
							new PointF(29.901902956086232f,150.65881142677266f),
							new PointF(27.710167197562644f,146.69832700818209f),
							new PointF(32.26263353447918f,144.30159641281219f),
							new PointF(41.581340176645821f,132.57564823140802f),
							new PointF(43.743941804797244f,117.19691579134558f),
							new PointF(46.654507404537513f,102.94613082444757930f),
							new PointF(49.900550072386445f,84.13287991769229f),
							new PointF(51.284375770931332f,65.033220192317512f),
							new PointF(51.439995060772683f,45.954080125612103f),
							new PointF(46.134967388149504f,45.087566833636419f),
							new PointF(37.815333989931416f,47.048887783553909f),
							new PointF(34.472929651511558f,43.696502639653715f),
							new PointF(36.944977701554262f,37.05666447035309f),
							new PointF(42.555046046659917f,32.192592506015823f),
							new PointF(46.290160243131663f,26.262502638493187f),
							new PointF(53.091377135092102f,17.236637230857361f),
							new PointF(59.679325179709231f,8.00143958080653f),
							new PointF(67.442289806838313f,-0.24157051476488095f),
							new PointF(78.954750172569772f,12.299236382423553f),
							new PointF(88.481516099039056f,26.479470493121861f),
							new PointF(98.733548450916877f,40.012633845195873f),
							new PointF(103.571048599503f,46.093395407753793f),
							new PointF(97.110286788911679f,45.350615722655022f),
							new PointF(92.637500056508825f,45.644318562508419f)
						});
			gp.CloseFigure();

			gp.AddBeziers(new PointF[]
						{
							new PointF(51.237595404637276f,22.859690362061784f),
							new PointF(45.841119665047953f,30.014341131879644f),
							new PointF(40.444652824742948f,37.168995022552679f),
							new PointF(35.048182817253945f,44.323650285761627f),
							new PointF(40.922054469658756f,44.323650285761627f),
							new PointF(46.795920029851579f,44.323650285761627f),
							new PointF(52.669792124064009f,44.323650285761627f),
							new PointF(52.835979805145476f,72.341928477658213f),
							new PointF(49.880497323622893f,100.50851583638477f),
							new PointF(42.74851139244399f,127.63154332893363f),
							new PointF(40.336310655496192f,135.53069453475184f),
							new PointF(36.864839309219916f,143.66488929194019f),
							new PointF(30.12388176014332f,148.83096077237028f),
							new PointF(38.422769655610997f,148.13146800528101f),
							new PointF(47.108788501463153f,149.27909821245331f),
							new PointF(55.112761885944797f,146.76825965041155f),
							new PointF(65.590255931764617f,140.51646157622236f),
							new PointF(69.424410050793353f,128.0070009596515f),
							new PointF(73.061264137151906f,117.10324196075323f),
							new PointF(80.091428947372965f,93.498565063753252f),
							new PointF(81.739043740129255f,68.772883038031944f),
							new PointF(83.283392308897502f,44.323650285761627f),
							new PointF(88.790929762387499f,44.323650285761627f),
							new PointF(94.298465557200784f,44.323650285761627f),
							new PointF(99.805992043573307f,44.323650285761627f),
							new PointF(89.013083037004955f,30.01433075051602f),
							new PointF(78.220110479586447f,15.705064566307435f),
							new PointF(67.427187713071784f,1.395749373068883f),
							new PointF(62.030679298051611f,8.550412839934312f),
							new PointF(56.634099692947704f,15.705025344443129f),
							new PointF(51.237595404637276f,22.859690362061784f)
						});
			gp.CloseFigure();

			gp.AddBeziers(new PointF[]
						{
							new PointF(28.48745297001053f,138.88467188519482f),
							new PointF(23.575699096711082f,146.76073187967207f),
							new PointF(12.707761375857525f,140.93629905560993f),
							new PointF(11.232665453287972f,133.36272486070618f),
							new PointF(4.9850797462224576f,120.51547767588409f),
							new PointF(2.5468592679327077f,106.16258907078185f),
							new PointF(1.005713651296694f,92.099679985695718f),
							new PointF(3.5952825605807244f,86.096214152336946f),
							new PointF(13.006677132363531f,89.17853446956976f),
							new PointF(17.898810762633827f,90.085538507437713f),
							new PointF(20.901598212740935f,95.651682297645432f),
							new PointF(19.573599168741915f,102.64763795159447f),
							new PointF(22.067122452060672f,108.59295144367691f),
							new PointF(24.037722222289135f,116.96290450297041f),
							new PointF(27.288109884609948f,124.97652133365311f),
							new PointF(31.131274710816473f,132.62781677513286f),
							new PointF(31.566459677446389f,135.04599992289148f),
							new PointF(29.852112039093761f,137.10207492979858f),
							new PointF(28.48745297001053f,138.88467188519482f)
						});
			gp.CloseFigure();

			gp.AddBeziers(new PointF[]
						{
							new PointF(27.198982179837739f,128.45596444772769f),
							new PointF(21.051782982615887f,117.37428534526654f),
							new PointF(20.030363433115089f,104.4929628280855f),
							new PointF(17.04448997200876f,92.444203746417873f),
							new PointF(13.378432054620944f,89.056334905160313f),
							new PointF(6.4484577390830473f,90.325659227861953f),
							new PointF(2.1922270455752273f,91.275966644346428f),
							new PointF(4.2946757277802779f,106.93357441833716f),
							new PointF(7.0325836830827293f,123.16708772803961f),
							new PointF(15.099490031188558f,137.0316953801714f),
							new PointF(18.840247836051022f,144.12428067624432f),
							new PointF(31.05806710397693f,139.62807878285629f),
							new PointF(29.035872035800893f,132.20931918928034f),
							new PointF(28.545292157404995f,130.90089586543246f),
							new PointF(27.831945386488238f,129.69624231062349f),
							new PointF(27.198982179837739f,128.45596444772769f)
						});
			gp.CloseFigure();
			return gp;
		}

		/// <summary>
		/// Accepts 1 to 100 only, so 0 and every value from 101 to 255 count as no valid
		/// confidence.
		/// </summary>
		protected static bool IsConfidenceOk(byte confidence)
		{
			return (confidence > 0 && confidence <= 100);
		}

		/// <summary>
		/// Same 1 to 100 window as IsConfidenceOk, applied to quality.
		/// </summary>
		protected static bool IsQualityOk(byte quality)
		{
			return (quality > 0 && quality <= 100);
		}

		/// <summary>
		/// Called first in the Face setter. Resetting FaceIds also invalidates; derived views can
		/// extend this to clear their own state.
		/// </summary>
		protected virtual void Clear()
		{
			FaceIds = null;
		}

		/// <summary>
		/// Prepends a reflection about the vertical line through the centre of rect and returns the
		/// same matrix, now modified. Because the operations prepend, the reflection applies to
		/// drawing coordinates before the existing transform. With X = 100 and Width = 50 the
		/// centre is 125, so x = 110 maps to 140.
		/// </summary>
		private Matrix MirrorAtCenter(Matrix m, Rectangle rect)
		{
			float xCenter = rect.X + rect.Width / 2f;
			float yCenter = rect.Y + rect.Height / 2f;

			m.Translate(xCenter, yCenter);
			m.Scale(-1, 1);
			m.Translate(-xCenter, -yCenter);

			return m;
		}

		/// <summary>
		/// The point form of MirrorAtCenter: x' = 2·centre − x, and y is unchanged. With centre
		/// 125, (110, 30) becomes (140, 30).
		/// </summary>
		private PointF MirrorPoint(PointF point, Rectangle rect)
		{
			float xCenter = rect.X + rect.Width / 2f;
			float x = (2 * xCenter) - point.X;
			float y = point.Y;

			return new PointF(x, y);
		}

		/// <summary>
		/// Nullable backing fields let an unset FontSize read as 0 and an unset OvalMultiplier read
		/// as 1.
		/// </summary>
		private struct ResolutionParams
		{
			private float? _fontSize;
			private float? _ovalMultiplier;

			public float FontSize
			{
				get
				{
					return _fontSize.GetValueOrDefault();
				}
				set
				{
					_fontSize = value;
				}
			}

			public float OvalMultiplier
			{
				get
				{
					return _ovalMultiplier.GetValueOrDefault(1);
				}
				set
				{
					_ovalMultiplier = value;
				}
			}
		}

		/// <summary>
		/// Picks sizes from round(1080 / image height), rounding halves to even. For 1080 rows: 1
		/// gives font 45 and oval 1. For 720 rows: 1.5 rounds to 2, giving font 20 and oval 1. For
		/// 360 rows: 3 gives font 9 and oval 0.7. For 160 rows: 6.75 rounds to 7, giving font 4 and
		/// oval 0.4. For 100 rows: 10.8 gives 11, so the default case applies with font 4 and oval
		/// 0.2. Heights above 2160 round to 0 and get font 45.
		/// </summary>
		private ResolutionParams CalculateResolutionParameters()
		{
			const float defaultOvalMultiplier = 1f;
			const float height1080OvalMultiplier = .7f;
			const float height720OvalMultiplier = .4f;
			const float height480OvalMultiplier = .2f;

			const float defaultFontSize = 45f;
			const float height1080FontSize = 20f;
			const float height720FontSize = 9f;
			const float height480FontSize = 4f;

			ResolutionParams result = new ResolutionParams();

			double divider = Math.Round(1080f / _image.Height);
			switch ((int)divider)
			{
				case 0:
				case 1:
					result.FontSize = defaultFontSize;
					break;
				case 2:
					result.FontSize = height1080FontSize;
					break;
				case 3:
				case 4:
				case 5:
					result.OvalMultiplier = height1080OvalMultiplier;
					result.FontSize = height720FontSize;
					break;
				case 6:
				case 7:
				case 8:
					result.OvalMultiplier = height720OvalMultiplier;
					result.FontSize = height480FontSize;
					break;
				default:
					result.OvalMultiplier = height480OvalMultiplier;
					result.FontSize = height480FontSize;
					break;
			}

			return result;
		}

		/// <summary>
		/// Whitens everything outside a centred ellipse with alpha 242, using a clip that excludes
		/// the ellipse. It then resets the clip and outlines the image and the ellipse. For a
		/// 640×480 image the ellipse is 320 by 411 pixels at (160,35). The active colour is used
		/// only when the action equals KeepStill or Blink exactly, not when they are combined with
		/// other flags.
		/// </summary>
		private void PaintFaceOval(Graphics g, NLivenessAction action, float multiplier)
		{
			if (_showFaceOval)
			{
				using (Pen activeFaceOvalBrush = new Pen(_faceOvalActiveColor, multiplier * _faceOvalWidth)
				{
					Alignment = PenAlignment.Outset
				})
				using (Pen inactiveFaceOvalBrush = new Pen(_faceOvalInactiveColor, multiplier * _faceOvalWidth)
				{
					Alignment = PenAlignment.Outset
				})
				{
					Rectangle imageRectangle = new Rectangle(0, 0, _image.Width, _image.Height);
					// The clip limits the fill to the image; excluding the ellipse region leaves
					// the face area unwhitened.
					g.SetClip(imageRectangle);
					int smallerEdge = Math.Min(_image.Width, _image.Height);
					int ovalWidth = (int)(smallerEdge / 1.8 * _faceOvalSizePercentage);
					int ovalHeight = (int)(smallerEdge / 1.4 * _faceOvalSizePercentage);
					Rectangle faceOvalRectangle = new Rectangle(_image.Width / 2 - ovalWidth / 2, _image.Height / 2 - ovalHeight / 2, ovalWidth, ovalHeight);
					GraphicsPath inner = new GraphicsPath();
					inner.AddEllipse(faceOvalRectangle);
					Region reg = new Region(inner);
					g.ExcludeClip(reg);
					g.FillRectangle(new SolidBrush(Color.FromArgb(242, 255, 255, 255)), 0, 0, _image.Width, _image.Height);
					g.ResetClip();
					g.DrawRectangle(new Pen(SystemColors.Control), imageRectangle);
					// The outline width is 12 times the multiplier, with outset alignment so the
					// stroke grows outward from the ellipse edge.
					bool isActiveOval = (action == NLivenessAction.KeepStill || action == NLivenessAction.Blink);
					g.DrawEllipse(isActiveOval ? activeFaceOvalBrush : inactiveFaceOvalBrush, faceOvalRectangle);
				}
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Draws the bitmap first and then the overlays for each object in a snapshot of the
		/// collection. Each object starts from transformMatrix, so one face's roll or mirror never
		/// carries into the next except where noted. base.OnPaint runs last, after all overlays.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			// In the designer only a dashed outline is drawn, because no face or image exists
			// there.
			if (DesignMode)
			{
				using (Pen penBlack = new Pen(Color.Black, 1.0f))
				{
					penBlack.DashStyle = DashStyle.Dash;
					g.DrawRectangle(penBlack, 0, 0, Width, Height);
				}
				return;
			}
			if (_mirrorHorizontally)
			{
				// The flip is applied before the early return, so later drawing inherits it; the
				// translation uses the bitmap width so the flipped image stays in view.
				g.TranslateTransform(!_image.IsEmpty ? _image.Bitmap.Width : 0, 0);
				g.ScaleTransform(-1, 1);
			}
			if (_face == null || _image.IsEmpty) return;

			g.SmoothingMode = SmoothingMode.AntiAlias;
			// The base transform is captured after PrepareGraphics so each face can start over
			// from it by cloning it.
			PrepareGraphics(g, _image.Transform);
			var transformMatrix = g.Transform;
			g.DrawImage(_image.Bitmap, 0, 0, _image.Bitmap.Width, _image.Bitmap.Height);

			var resolutionParameters = CalculateResolutionParameters();
			// A BadObject status draws the oval once with no action, which selects the inactive
			// colour, before any per-face overlays.
			if (_face.Status == NBiometricStatus.BadObject)
			{
				PaintFaceOval(g, NLivenessAction.None, resolutionParameters.OvalMultiplier);
			}

			// Working on an array keeps painting stable if the collection changes on another
			// thread during the loop.
			NLAttributes[] faceObjects = _face.Objects.ToArray();
			for (int index = 0; index < faceObjects.Length; index++)
			{
				NLAttributes attribute = faceObjects[index];
				const int divideStatusFontBy = 10;

				// Status font size grows with box width: the box width over the measured width of
				// 35 asterisks at size 10, times 10. A 210-pixel box against a 210-pixel
				// measurement gives size 10. Results below 1 are clamped to 1.
				float widthPercent =
					attribute.BoundingRect.Width / (float)
					TextRenderer.MeasureText(new string('*', 35),
						new Font(Font.FontFamily, 10)).Width * divideStatusFontBy;
				if (widthPercent < 1) widthPercent = 1;
				float faceRectangleWidth;
				if (_faceRectangleWidth < 0)
				{
					faceRectangleWidth = _faceRectangleWidthMultiplier * attribute.BoundingRect.Width / 100f;
				}
				else
				{
					faceRectangleWidth = _faceRectangleWidth;
				}

				float featurePointSize;
				if (_featurePointSize < 0)
				{
					featurePointSize = _featurePointSizeMultiplier * attribute.BoundingRect.Width / 25f;
				}
				else
				{
					featurePointSize = _featurePointSize;
				}

				float baseFeaturePointSize;
				if (_baseFeaturePointSize < 0)
				{
					baseFeaturePointSize = _baseFeaturePointSizeMultiplier * attribute.BoundingRect.Width / 25f;
				}
				else
				{
					baseFeaturePointSize = _baseFeaturePointSize;
				}

				using (Pen facePen = new Pen(_faceRectangleColor, faceRectangleWidth))
				using (SolidBrush faceBrush = new SolidBrush(_faceRectangleColor))
				using (Font statusViewFont = new Font(Font.FontFamily, widthPercent))
				{
					// A copy of the base transform, so rotating rollMatrix does not affect the
					// graphics until it is assigned back, and no earlier face's transform carries over.
					Matrix rollMatrix = transformMatrix.Clone();
					// Roll rotation applies only without the oval and only when
					// RotateFaceRectangle is on. It pivots on the box centre, computed as (2X + W)
					// / 2.
					if (!_showFaceOval && this.RotateFaceRectangle)
					{
						rollMatrix.RotateAt(attribute.Roll,
							new PointF(((attribute.BoundingRect.X * 2) + attribute.BoundingRect.Width) / 2,
								((attribute.BoundingRect.Y * 2) + attribute.BoundingRect.Height) / 2));
					}
					g.Transform = rollMatrix;

					Rectangle faceBoundingRect = ToSystemRectangle(attribute.BoundingRect);
					// Faces with an empty box are skipped. This happens after the roll transform
					// is applied, so g.Transform still holds this face's rotation until the next
					// face starts again from the base transform.
					if (faceBoundingRect.IsEmpty) continue;

					PaintFaceOval(g, attribute.LivenessAction, resolutionParameters.OvalMultiplier);

					// The polygon is the box plus a fifth point at mid-height that shows yaw. With
					// negative yaw the point sits outside the right edge, e.g. width 200 and yaw
					// -45 puts it at Right + 40. Otherwise it sits outside the left edge, e.g. yaw
					// 22.5 puts it at Left - 20. At yaw 0 it lies on the left edge, so the shape
					// looks like a plain rectangle.
					if (!_showFaceOval && _showFaceRectangle)
					{
						var p = new List<Point>(new Point[]
						{
							new Point(faceBoundingRect.Left, faceBoundingRect.Top),
							new Point(faceBoundingRect.Right, faceBoundingRect.Top),
							new Point(faceBoundingRect.Right, faceBoundingRect.Bottom),
							new Point(faceBoundingRect.Left, faceBoundingRect.Bottom)
						});
						if (attribute.Yaw < 0)
						{
							p.Insert(2, new Point((int)(faceBoundingRect.Right - (faceBoundingRect.Width / 5.0 * attribute.Yaw / 45.0)),
								faceBoundingRect.Top + faceBoundingRect.Height / 2));
						}
						else
						{
							p.Add(new Point((int)(faceBoundingRect.Left - (faceBoundingRect.Width / 5.0 * attribute.Yaw / 45.0)),
								faceBoundingRect.Top + faceBoundingRect.Height / 2));
						}
						g.DrawPolygon(facePen, p.ToArray());
					}

					if (!_showFaceOval && _showTokenImageRectangle && !ZoomToFit)
					{
						Rectangle tokenImageRect = ToSystemRectangle(attribute.TokenImageRect);
						if (!tokenImageRect.IsEmpty)
						{
							// The token rectangle uses the base transform rather than rollMatrix.
							// Graphics.Transform returns a copy, so rotating tokenImageRectMatrix
							// affects drawing only once it is assigned back. The dash pattern is 6
							// on and 10 off, and rollMatrix is restored afterwards.
							g.Transform = transformMatrix;
							var tokenImageRectMatrix = g.Transform;
							tokenImageRectMatrix.RotateAt(attribute.Roll, new Point(tokenImageRect.Left + tokenImageRect.Width / 2, tokenImageRect.Top + tokenImageRect.Height / 2));
							if (_mirrorHorizontally)
							{
								tokenImageRectMatrix = MirrorAtCenter(tokenImageRectMatrix, tokenImageRect);
							}
							g.Transform = tokenImageRectMatrix;
							using (var tokenImageRectanglePen = new Pen(TokenImageRectangleColor, faceRectangleWidth)
							{
								DashPattern = new float[] { 6, 10 }
							})
							{
								g.DrawRectangle(tokenImageRectanglePen, tokenImageRect);
							}
							g.Transform = rollMatrix;
						}
					}

					// A reflection about the box centre is applied on a clone for the text drawn
					// next, so rollMatrix itself stays unreflected at this point.
					if (_mirrorHorizontally)
					{
						g.Transform = MirrorAtCenter(rollMatrix.Clone(), faceBoundingRect);
					}

					NLivenessAction liveness = attribute.LivenessAction;

					// Confidence and quality are hidden whenever a liveness action is present,
					// leaving room for the liveness prompt.
					if (_showFaceConfidence && IsConfidenceOk(attribute.DetectionConfidence) &&
						liveness == NLivenessAction.None)
					{
						SizeF confidenceSize = pe.Graphics.MeasureString(attribute.DetectionConfidence.ToString(),
							statusViewFont);
						DrawText(g, attribute.DetectionConfidence.ToString(), statusViewFont, faceBrush, faceBoundingRect.X,
							faceBoundingRect.Bottom + confidenceSize.Height / 3);
					}

					if (_showFaceQuality && IsQualityOk(attribute.Quality) && liveness == NLivenessAction.None)
					{
						SizeF confidenceSize = pe.Graphics.MeasureString(attribute.Quality.ToString(), statusViewFont);
						DrawText(g, attribute.Quality.ToString(), statusViewFont, faceBrush,
							faceBoundingRect.Right - confidenceSize.Width, faceBoundingRect.Bottom + confidenceSize.Height / 3);
					}
					// Each flag is tested for all of its bits, so a combined action can set
					// several of these at once.
					bool keepRotatingYaw = CheckFlag(liveness, NLivenessAction.KeepRotatingYaw);
					bool blink = CheckFlag(liveness, NLivenessAction.Blink);
					bool staticObject = CheckFlag(liveness, NLivenessAction.KeepStill);
					bool horizontalTurn = CheckFlag(liveness, NLivenessAction.RotateYaw);
					bool lookAtCenter = CheckFlag(liveness, NLivenessAction.TurnToCenter);
					bool lookLeft = CheckFlag(liveness, NLivenessAction.TurnLeft);
					bool lookRight = CheckFlag(liveness, NLivenessAction.TurnRight);
					bool lookUp = CheckFlag(liveness, NLivenessAction.TurnUp);
					bool lookDown = CheckFlag(liveness, NLivenessAction.TurnDown);
					bool moveCloser = CheckFlag(liveness, NLivenessAction.MoveCloser);
					bool moveBack = CheckFlag(liveness, NLivenessAction.MoveBack);

					// True when any action that has a prompt is present; it decides whether the
					// score is appended.
					bool showScore = keepRotatingYaw || blink || staticObject || horizontalTurn || lookAtCenter || lookLeft ||
									 lookRight || lookUp || lookDown || moveCloser || moveBack;

					if (liveness != NLivenessAction.None)
					{
						var livenessScore = attribute.LivenessScore;
						string livenessText = string.Empty;
						// Only one prompt is chosen, by the priority of this chain: blink comes
						// before keep-rotating, keep-still, side-to-side, the four turns, move
						// closer and move back.
						if (blink)
							livenessText = GetString(KeyPleaseBlink);
						else if (keepRotatingYaw)
							livenessText = GetString(KeyTurnFaceOnTarget);
						else if (staticObject)
							livenessText = GetString(KeyKeepStill);
						else if (horizontalTurn)
							livenessText = GetString(KeyTurnFaceSideToSide);
						else if (lookAtCenter)
							livenessText = GetString(KeyTurnFaceToCenter);
						else if (lookLeft)
							livenessText = GetString(KeyTurnFaceLeft);
						else if (lookRight)
							livenessText = GetString(KeyTurnFaceRight);
						else if (lookUp)
							livenessText = GetString(KeyTurnFaceUp);
						else if (lookDown)
							livenessText = GetString(KeyTurnFaceDown);
						else if (moveCloser)
							livenessText = GetString(KeyMoveCloser);
						else if (moveBack)
							livenessText = GetString(KeyMoveBack);

						// A score above 100 is left out. Otherwise the separator, a space and the
						// score text follow the prompt.
						if (showScore && livenessScore <= 100)
							livenessText += GetString(KeySeparator) + " " + GetString(KeyScoreFormat, livenessScore);

						// The prompt ignores roll and is centred at the top of the image, using
						// the resolution-based font size. When mirroring, the graphics are flipped
						// about the image width first. The text is black over the oval's white
						// mask and LivenessItemsColor otherwise.
						g.Transform = transformMatrix;
						if (_mirrorHorizontally)
						{
							g.TranslateTransform(_image.Width, 0);
							g.ScaleTransform(-1, 1);
						}
						using (Font resolutionFont = new Font(Font.FontFamily, resolutionParameters.FontSize))
						{
							using (SolidBrush livenessFontBrush = new SolidBrush(_showFaceOval ? _livenessItemFaceOvalColor : _livenessItemColor))
							{
								SizeF livenessSize = g.MeasureString(livenessText, resolutionFont);
								float xCoord = _image.Width / 2 - livenessSize.Width / 2;
								DrawText(g, livenessText, resolutionFont, livenessFontBrush, xCoord, 0);
							}
						}
					}

					// Attribute text is wrapped to the box width. Its measured height places the
					// block so that its bottom edge meets the top of the box.
					if (_showGender || _showProperties || _showExpression || _showAge)
					{
						StringFormat attributeFormat = new StringFormat { Alignment = StringAlignment.Near };
						string text = GetAttributesString(attribute);
						SizeF size = g.MeasureString(text, statusViewFont, faceBoundingRect.Width, attributeFormat);
						RectangleF attributeRectangle = new RectangleF(faceBoundingRect.X, faceBoundingRect.Y - size.Height, size.Width,
							size.Height);
						DrawText(g, text, statusViewFont, faceBrush, attributeRectangle, attributeFormat);
					}

					// A label is drawn only for objects whose index has an entry. It uses far
					// alignment with x = Left + text width + 4 and y = Bottom − text height − 4.
					if (_faceIds != null && index < _faceIds.Length)
					{
						SizeF size2 = g.MeasureString(_faceIds[index], statusViewFont);
						StringFormat rightBottomFormat = new StringFormat { Alignment = StringAlignment.Far };
						DrawText(g, _faceIds[index], statusViewFont, faceBrush, faceBoundingRect.Left + size2.Width + 4f,
							faceBoundingRect.Bottom - size2.Height - 4f, rightBottomFormat);
					}

					// Restoring rollMatrix drops the text reflection before the ICAO arrows and
					// feature points are drawn.
					g.Transform = rollMatrix;
					PaintIcaoArrows(g, attribute.IcaoWarnings, faceBoundingRect, attribute.Roll, attribute.Yaw);

					float featurePointOffset = featurePointSize / 2f;
					// The line joining the eyes needs both eye centres to have a valid confidence.
					// Each valid eye also gets a dot of diameter featurePointSize centred on it.
					if (_showEyes)
					{
						if (IsConfidenceOk(attribute.LeftEyeCenter.Confidence) ||
							IsConfidenceOk(attribute.RightEyeCenter.Confidence))
						{
							if (IsConfidenceOk(attribute.LeftEyeCenter.Confidence))
							{
								if (IsConfidenceOk(attribute.RightEyeCenter.Confidence))
								{
									g.DrawLine(facePen, attribute.LeftEyeCenter.X, attribute.LeftEyeCenter.Y,
										attribute.RightEyeCenter.X, attribute.RightEyeCenter.Y);
								}
							}

							if (IsConfidenceOk(attribute.LeftEyeCenter.Confidence))
							{
								g.FillEllipse(faceBrush, attribute.LeftEyeCenter.X - featurePointOffset,
									attribute.LeftEyeCenter.Y - featurePointOffset, featurePointSize, featurePointSize);
							}
							if (IsConfidenceOk(attribute.RightEyeCenter.Confidence))
							{
								g.FillEllipse(faceBrush, attribute.RightEyeCenter.X - featurePointOffset,
									attribute.RightEyeCenter.Y - featurePointOffset, featurePointSize, featurePointSize);
							}

							if (_mirrorHorizontally)
							{
								g.Transform = rollMatrix = MirrorAtCenter(g.Transform, faceBoundingRect);
							}
							// Each confidence number is drawn just below its dot, one pixel past
							// the dot's radius, using invariant culture.
							if (_showEyesConfidence)
							{
								if (IsConfidenceOk(attribute.LeftEyeCenter.Confidence))
								{
									DrawText(g, attribute.LeftEyeCenter.Confidence
										.ToString(CultureInfo.InvariantCulture), statusViewFont, faceBrush, attribute.LeftEyeCenter.X,
										attribute.LeftEyeCenter.Y + featurePointOffset + 1);
								}
								if (IsConfidenceOk(attribute.RightEyeCenter.Confidence))
								{
									DrawText(g, attribute.RightEyeCenter.Confidence
										.ToString(CultureInfo.InvariantCulture), statusViewFont, faceBrush, attribute.RightEyeCenter.X,
										attribute.RightEyeCenter.Y + featurePointOffset + 1);
								}
							}
						}
					}

					// Nose and mouth dots use the same diameter and centring as the eye dots.
					g.Transform = rollMatrix;
					if (_showNose)
					{
						if (IsConfidenceOk(attribute.NoseTip.Confidence))
						{
							g.FillEllipse(faceBrush, attribute.NoseTip.X - featurePointOffset, attribute.NoseTip.Y - featurePointOffset,
								featurePointSize, featurePointSize);
							if (_showNoseConfidence)
							{
								DrawText(g, attribute.NoseTip.Confidence.ToString(CultureInfo.InvariantCulture), statusViewFont, faceBrush,
									attribute.NoseTip.X, attribute.NoseTip.Y + featurePointOffset + 1);
							}
						}
					}

					if (_showMouth)
					{
						if (IsConfidenceOk(attribute.MouthCenter.Confidence))
						{
							g.FillEllipse(faceBrush, attribute.MouthCenter.X - featurePointOffset,
								attribute.MouthCenter.Y - featurePointOffset, featurePointSize, featurePointSize);

							if (_showMouthConfidence)
							{
								DrawText(g, attribute.MouthCenter.Confidence.ToString(CultureInfo.InvariantCulture),
									statusViewFont, faceBrush,
									attribute.MouthCenter.X, attribute.MouthCenter.Y + featurePointOffset + 1);
							}
						}
					}

					if (_showBaseFeaturePoints)
					{
						// The offset is recomputed so base points are centred using their own
						// diameter instead of the eye, nose and mouth size.
						featurePointOffset = baseFeaturePointSize / 2f;
						NLFeaturePoint[] featurePoints = attribute.FeaturePoints.ToArray();
						foreach (NLFeaturePoint point in featurePoints)
						{
							if (point.Confidence > 0)
							{
								g.FillEllipse(faceBrush, point.X - featurePointOffset, point.Y - featurePointOffset,
									baseFeaturePointSize, baseFeaturePointSize);
							}
						}
					}
					// The yaw strip is a quarter of the image wide and one eighth of that tall,
					// centred horizontally and placed three strip heights above the bottom. For
					// 640×480 it is 160×20 at x 240 to 400, top 420, with a 2.5-pixel outline. The
					// whole drawing is first reflected about the image centre.
					if (liveness != NLivenessAction.None)
					{
						float currentYaw = attribute.Yaw;
						float liveTargetYaw = attribute.LivenessTargetYaw;
						float width = NViewImage.Width / 4f;
						float height = width / 8f;
						float top = NViewImage.Height - height * 3;
						Rectangle imageRectangle = new Rectangle(0, 0, NViewImage.Width, NViewImage.Height);
						g.Transform = MirrorAtCenter(g.Transform, imageRectangle);
						using (SolidBrush gBrush = new SolidBrush(LivenessItemsColor))
						{
							using (Pen pen = new Pen(gBrush, height / 8))
							{
								using (Font faceInfoFont = new Font(Font.FontFamily, resolutionParameters.FontSize))
								{
									RectangleF rect = new RectangleF(width * 1.5f, top, width, height);
									// The label reads "Blink" when the blink flag is set and "Turn
									// here" otherwise.
									string statusString = GetString(blink ? KeyBlink : KeyTurnHere);
									SizeF statusSize = g.MeasureString(statusString, faceInfoFont);
									float leftText = 0;
									float topText = 0;
									// The strip is drawn only for the KeepRotatingYaw action. The
									// arrow points from current yaw toward target yaw and is
									// flipped when the target is below the current value.
									if (keepRotatingYaw)
									{
										PointF arrowCoord = new PointF();
										g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
										if (!blink)
										{
											GraphicsPath gp = CreateArrowPath();
											// The arrow sits at the current yaw and is flipped
											// when the target is lower. The target sits at the
											// target yaw, and its top-centre becomes the label
											// anchor.
											PreparePath(gp, currentYaw, rect, (liveTargetYaw < currentYaw));
											g.FillPath(gBrush, gp);
											gp = CreateTargetPath();
											arrowCoord = PreparePath(gp, liveTargetYaw, rect, false);
											g.FillPath(gBrush, gp);
										}
										else
										{
											GraphicsPath gp = CreateBlinkPath();
											arrowCoord = PreparePath(gp, currentYaw, rect, (liveTargetYaw < currentYaw));
											g.FillPath(gBrush, gp);
										}
										// When mirroring is on, the label is placed at the anchor
										// as it is. Otherwise the reflection from the start of the
										// strip is applied a second time, cancelling it, and the
										// anchor is reflected with MirrorPoint, so the label is
										// not drawn reversed and still lands above the glyph.
										if (_mirrorHorizontally)
										{
											leftText = arrowCoord.X - statusSize.Width / 2;
											topText = arrowCoord.Y - statusSize.Height;
										}
										else
										{
											g.Transform = MirrorAtCenter(g.Transform, imageRectangle);
											PointF transformed = MirrorPoint(arrowCoord, imageRectangle);
											leftText = transformed.X - statusSize.Width / 2;
											topText = transformed.Y - statusSize.Height;
										}
										DrawText(g, statusString, faceInfoFont, gBrush, new PointF(leftText, topText));
									}
								}
							}
						}
					}
				}
			}
			base.OnPaint(pe);
		}

		/// <summary>
		/// Copies the fields of the library rectangle into a System.Drawing rectangle one by one.
		/// </summary>
		protected Rectangle ToSystemRectangle(Drawing.Rectangle rect)
		{
			return new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
		}

		/// <summary>
		/// True only when every bit of flag is set in enumSet; a flag with no bits set always
		/// passes.
		/// </summary>
		private bool CheckFlag(NLivenessAction enumSet, NLivenessAction flag)
		{
			return ((enumSet & flag) == flag);
		}

		/// <summary>
		/// Maps the known gender values to display strings. Any other value falls back to the
		/// enum's own ToString.
		/// </summary>
		protected string GetGenderString(NGender value)
		{
			switch (value)
			{
				case NGender.Unspecified:
					return GetString(KeyGenderUnspecified);
				case NGender.Male:
					return GetString(KeyGenderMale);
				case NGender.Female:
					return GetString(KeyGenderFemale);
				case NGender.Unknown:
					return GetString(KeyGenderUnknown);
				default:
					return value.ToString();
			}
		}

		/// <summary>
		/// Joins the enabled items in a fixed order: gender, age, the smile value, then the
		/// properties from glasses to head covering. Each item after the first is preceded by the
		/// separator and a space. With gender and property confidences on, the result could look
		/// like "Male(90%), ", then the age text, ", Glasses(70%)". Derived views can override this
		/// method.
		/// </summary>
		protected virtual string GetAttributesString(NLAttributes attributes)
		{
			StringBuilder builder = new StringBuilder();
			string percentFormat = GetString(KeyPercentFormat);
			string separator = GetString(KeySeparator) + " ";

			if (_showGender || _showExpression || _showProperties || _showAge)
			{
				byte value = attributes.GenderConfidence;
				// Gender is shown only when its confidence is between 1 and 100; otherwise no
				// gender word appears.
				if (_showGender && IsConfidenceOk(value))
				{
					builder.Append(GetGenderString(attributes.Gender));
					if (_showGenderConfidence)
					{
						builder.AppendFormat(percentFormat, value);
					}
				}

				value = attributes.GetAttributeValue(NBiometricAttributeId.Age);
				// Age is shown for any value below 254, including 0; the values 254 and 255 are
				// left out.
				if (_showAge && value < 254)
				{
					if (builder.Length > 0) builder.Append(separator);
					builder.Append(GetString(KeyAgeFormat, value));
				}

				// The smile value is appended as a bare number; the percent form adds the same
				// value again.
				value = attributes.GetAttributeValue(NBiometricAttributeId.Smile);
				if (_showExpression && IsConfidenceOk(value))
				{
					if (builder.Length > 0) builder.Append(separator);
					builder.Append(value.ToString());
					if (_showExpressionConfidence)
					{
						builder.AppendFormat(percentFormat, value);
					}
				}

				// Each property needs a value between 1 and 100 to appear; properties outside that
				// range are left out without a gap or extra separator.
				if (_showProperties)
				{
					value = attributes.GetAttributeValue(NBiometricAttributeId.Glasses);
					if (IsConfidenceOk(value))
					{
						if (builder.Length > 0) builder.Append(separator);
						builder.Append(GetString(KeyGlasses));
						if (_showPropertiesConfidence) builder.AppendFormat(percentFormat, value);
					}

					value = attributes.GetAttributeValue(NBiometricAttributeId.MouthOpen);
					if (IsConfidenceOk(value))
					{
						if (builder.Length > 0) builder.Append(separator);
						builder.Append(GetString(KeyMouthOpen));
						if (_showPropertiesConfidence) builder.AppendFormat(percentFormat, value);
					}

					value = attributes.GetAttributeValue(NBiometricAttributeId.EyesOpen);
					if (IsConfidenceOk(value))
					{
						if (builder.Length > 0) builder.Append(separator);
						builder.Append(GetString(KeyEyesOpen));
						if (_showPropertiesConfidence) builder.AppendFormat(percentFormat, value);
					}

					value = attributes.GetAttributeValue(NBiometricAttributeId.DarkGlasses);
					if (IsConfidenceOk(value))
					{
						if (builder.Length > 0) builder.Append(separator);
						builder.Append(GetString(KeyDarkGlasses));
						if (_showPropertiesConfidence) builder.AppendFormat(percentFormat, value);
					}

					value = attributes.GetAttributeValue(NBiometricAttributeId.Beard);
					if (IsConfidenceOk(value))
					{
						if (builder.Length > 0) builder.Append(separator);
						builder.Append(GetString(KeyBeard));
						if (_showPropertiesConfidence) builder.AppendFormat(percentFormat, value);
					}

					value = attributes.GetAttributeValue(NBiometricAttributeId.Mustache);
					if (IsConfidenceOk(value))
					{
						if (builder.Length > 0) builder.Append(separator);
						builder.Append(GetString(KeyMustache));
						if (_showPropertiesConfidence) builder.AppendFormat(percentFormat, value);
					}

					value = attributes.GetAttributeValue(NBiometricAttributeId.HeadCovering);
					if (IsConfidenceOk(value))
					{
						if (builder.Length > 0) builder.Append(separator);
						builder.Append(GetString(KeyHeadCovered));
						if (_showPropertiesConfidence) builder.AppendFormat(percentFormat, value);
					}
				}
			}

			return builder.ToString();
		}
		#endregion
	}
}
