using System;

namespace Neurotec.Images
{
	/// <summary>
	/// JPEG 2000 codestream restriction profiles (the Rsiz field of ISO/IEC 15444-1): None lets the
	/// encoder choose freely, Profile0 and Profile1 restrict tiling and code-block sizes.
	/// </summary>
	[Serializable]
	public enum Jpeg2KProfile
	{
		None = 0,
		Profile0 = 1,
		Profile1 = 2
	}
}
