/*
 * Capture flag bits; Manual and Stream combine with OR, and None clears both.
 */
using System;
using Neurotec.Collections;

namespace Neurotec.Biometrics
{
	[Flags]
	public enum NBiometricCaptureOptions
	{
		None = 0,
		Manual = 1,
		Stream = 2,
	}
}
