/*
 * Implicit values: Best is 0, the default, and Last is 1.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NFaceSelectionMode
	{
		Best,
		Last,
	}
}
