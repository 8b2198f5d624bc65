/*
 * Color codes 1 to 12 with no zero member, so the default value names no color.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANColor : int
	{
		Black = 1,
		Brown = 2,
		Gray = 3,
		Blue = 4,
		Green = 5,
		Orange = 6,
		Purple = 7,
		Red = 8,
		Yellow = 9,
		White = 10,
		MultiColored = 11,
		Outlined = 12,
	}
}
