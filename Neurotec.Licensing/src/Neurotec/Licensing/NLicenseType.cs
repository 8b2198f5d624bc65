/*
 * Licensing models, numbered from zero: single computer, concurrent, or signed.
 */
using System;

namespace Neurotec.Licensing
{
	[Serializable]
	public enum NLicenseType
	{
		SingleComputer = 0,
		Concurrent = 1,
		Signed = 2,
	};
}
