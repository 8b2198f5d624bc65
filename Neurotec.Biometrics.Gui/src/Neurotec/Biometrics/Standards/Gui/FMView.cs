using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Neurotec.Biometrics.Gui;

namespace Neurotec.Biometrics.Standards.Gui
{
	/// <summary>
	/// Shows the minutiae, cores and deltas of one finger view of an ISO/ANSI finger minutiae
	/// record. Coordinates are record pixels, drawn one to one; angles are in 256 units of a full
	/// turn, counterclockwise. PaintFMView paints the features onto another view's graphics.
	/// </summary>
	public class FMView : NFingerViewBase
	{
		private FmrFingerView _template;

		public FMView()
		{
			ClockWise = true;
		}

		/// <summary>Gets or sets the color that fills the record's area under the features.</summary>
		public Color FeatureAreaColor { get; set; }

		public FmrFingerView Template
		{
			get { return _template; }
			set
			{
				lock (LockPaint) _template = value;
				Finger = value;
			}
		}

		/// <summary>Gets the width of the record's area in pixels.</summary>
		public float ViewWidth
		{
			get { return _width; }
		}

		/// <summary>Gets the height of the record's area in pixels.</summary>
		public float ViewHeight
		{
			get { return _height; }
		}

		/// <summary>Paints the feature area and the features with e's graphics as already transformed.</summary>
		public void PaintFMView(PaintEventArgs e)
		{
			using (Brush brush = new SolidBrush(FeatureAreaColor))
			{
				e.Graphics.FillRectangle(brush, 0, 0, _width, _height);
			}
			lock (LockPaint) DrawFeatures(e.Graphics);
		}

		private FMRecord Record
		{
			get { return (FMRecord)_template.Owner; }
		}

		protected override ushort _Width { get { return Record.SizeX; } }
		protected override ushort _Height { get { return Record.SizeY; } }
		protected override ushort _HorzResolution { get { return Resolution; } }
		protected override ushort _VertResolution { get { return Resolution; } }
		protected override IList _Minutiae { get { return _template.Minutiae; } }
		protected override IList _Cores { get { return _template.Cores; } }
		protected override IList _Deltas { get { return _template.Deltas; } }
		protected override IList _MinutiaeNeighbours { get { return null; } }

		private static double ToRadians(int rawAngle)
		{
			return rawAngle < 0 ? double.NaN : rawAngle * Math.PI / 128;
		}

		protected override Core ConvertToCore(object o)
		{
			FmrCore c = (FmrCore)o;
			return new Core(c.X, c.Y, ToRadians(c.Angle), c.Angle);
		}

		protected override Delta ConvertToDelta(object o)
		{
			FmrDelta d = (FmrDelta)o;
			return new Delta(d.X, d.Y, ToRadians(d.Angle1), ToRadians(d.Angle2), ToRadians(d.Angle3), d.Angle1, d.Angle2, d.Angle3);
		}

		protected override Minutia ConvertToMinutiae(object o)
		{
			FmrMinutia m = (FmrMinutia)o;
			return new Minutia(m.X, m.Y, ToRadians(m.Angle), m.Angle, m.Type == BdifFPMinutiaType.Bifurcation);
		}

		protected override MinutiaNeighbor ConvertMinutiaeNeighbor(object o)
		{
			throw new NotSupportedException();
		}

		protected override MinutiaNeighbor[] ConvertMinutiaNeighbors(object o)
		{
			return new MinutiaNeighbor[0];
		}

		protected override void SetCore(int index, Core core)
		{
			_template.Cores[index] = new FmrCore(core.X, core.Y, core.RawAngle);
		}

		protected override void SetDelta(int index, Delta delta)
		{
			_template.Deltas[index] = new FmrDelta(delta.X, delta.Y, delta.RawAngle1, delta.RawAngle2, delta.RawAngle3);
		}

		protected override void SetMinutia(int index, Minutia minutia)
		{
			FmrMinutia m = _template.Minutiae[index];
			_template.Minutiae[index] = new FmrMinutia(minutia.X, minutia.Y, m.Type, minutia.RawAngle, m.Quality);
		}
	}
}
