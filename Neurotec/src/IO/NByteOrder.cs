using System;
#if N_CPP
#endif

namespace Neurotec.IO
{
	[Serializable]
	public enum NByteOrder
	{
		LittleEndian = 0,
		BigEndian = 1
	}
}
