/*
 * Declares three enums of display options: minutia number placement, quality visual style and
 * shown image. In each enum the first member (DontDisplay or None) has the value zero and is
 * therefore the default.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Neurotec.Biometrics;
using Neurotec.Gui;
using Neurotec.Images;
using Neurotec.Media;
using System.ComponentModel.Design;
using System.Drawing.Design;

#pragma warning disable 1591

namespace Neurotec.Biometrics.Gui
{
	#region Public Enums

	public enum MinutiaNumberDiplayFormat
	{
		DontDisplay,
		CloseToMinutia,
		CloseToFingerprint,
		Both
	}

	#endregion
	
	#region Public Enums

	public enum QualityVisualStyle
	{
		None,
		Text,
		Stars
	}

	#endregion

	#region Public Enums

	public enum ShownImage
	{
		None,
		Original,
		Result
	}

	#endregion

}

#pragma warning restore 1591
