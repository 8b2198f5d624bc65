/*
 * Bit flags for operations, one bit each from 0x1 to 0x80000, so several operations can be
 * requested in one value by OR.
 */
using System;
using System.Collections.Generic;

namespace Neurotec.Biometrics
{
	[Flags]
	public enum NBiometricOperations
	{
		None = 0,
		Capture = 0x00000001,
		Detect = 0x00000002,
		DetectSegments = 0x00000004,
		Segment = 0x00000008,
		AssessQuality = 0x000000010,
		CreateTemplate = 0x00000020,
		Enroll = 0x00000040,
		EnrollWithDuplicateCheck = 0x00000080,
		Update = 0x00000100,
		VerifyOffline = 0x00000200,
		Verify = 0x00000400,
		Identify = 0x00000800,
		Get = 0x00001000,
		Delete = 0x00002000,
		List = 0x00004000,
		Clear = 0x00008000,
		GetCount = 0x00010000,
		ListIds = 0x00020000,
		ListGalleries = 0x00040000,
		CheckForUpdate = 0x00080000,
		/// <summary>
		/// All is -1, every bit set, so it also covers bits above CheckForUpdate that have no named
		/// member.
		/// </summary>
		All = -1,
	}
}
