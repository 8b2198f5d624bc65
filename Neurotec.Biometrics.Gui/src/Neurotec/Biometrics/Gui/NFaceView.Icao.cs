using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Neurotec.Biometrics.Gui
{
	public partial class NFaceView
	{
		/// <summary>
		/// Draws the ICAO pose arrows of one face, with g already turned by the face roll. A roll
		/// warning gets an arc over the face frame from its top centre, turning the way the head
		/// must be tilted back (clockwise for RollLeft) by the roll angle, at least 15 degrees. A yaw
		/// warning gets an arrow across the middle of the frame pointing the way the head must turn
		/// back (right for YawLeft), half the frame wide at 45 degrees of yaw or more, a tenth at 0.
		/// </summary>
		private void PaintIcaoArrows(Graphics g, NIcaoWarnings warnings, Rectangle faceBoundingRect, float roll, float yaw)
		{
			if (!_showIcaoArrows) return;
			bool rollWarning = IsAnySet(warnings, NIcaoWarnings.RollLeft, NIcaoWarnings.RollRight);
			bool yawWarning = IsAnySet(warnings, NIcaoWarnings.YawLeft, NIcaoWarnings.YawRight);
			if (!rollWarning && !yawWarning) return;
			using (Pen pen = new Pen(_icaoArrowsColor, Math.Max(2f, faceBoundingRect.Width / 40f)))
			{
				pen.CustomEndCap = new AdjustableArrowCap(3, 3);
				if (rollWarning)
				{
					float sweep = Math.Max(15f, Math.Abs(roll));
					g.DrawArc(pen, faceBoundingRect, -90, IsSet(warnings, NIcaoWarnings.RollLeft) ? sweep : -sweep);
				}
				if (yawWarning)
				{
					float length = faceBoundingRect.Width / 2f * Math.Max(0.2f, Math.Min(1f, Math.Abs(yaw) / 45f));
					float x = faceBoundingRect.Left + faceBoundingRect.Width / 2f;
					float y = faceBoundingRect.Top + faceBoundingRect.Height / 2f;
					g.DrawLine(pen, x, y, IsSet(warnings, NIcaoWarnings.YawLeft) ? x + length : x - length, y);
				}
			}
		}
	}
}
