/*
 * Eye position codes where Both (0x03) equals Right (0x01) OR Left (0x02).
 */
using System;
using Neurotec.Collections;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NEPosition : int
	{
		Unknown = 0,
		Right = 0x01,
		Left = 0x02,
		Both = 0x03,
	}
}
