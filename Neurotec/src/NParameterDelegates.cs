/*
 * Declares delegate shapes for getting or setting a parameter by numeric id through a raw pointer,
 * plus an internal stream kind enumeration.
 */
namespace Neurotec
{
	using System;

	#region Native delegate types
	public delegate int NGetParameter(IntPtr handle, uint parameterId, IntPtr pValue);

	public delegate int NSetParameter(IntPtr handle, uint parameterId, IntPtr pValue);

	/// <summary>
	/// Same shape as above, with a part id choosing the target first.
	/// </summary>
	public delegate int NGetParameterWithPart(IntPtr handle, ushort partId, uint parameterId,
		IntPtr pValue);

	public delegate int NSetParameterWithPart(IntPtr handle, ushort partId, uint parameterId,
		IntPtr pValue);
	#endregion

	internal enum NStreamType : int
	{
		Null = 0x0,
		File = 0x1,
		Memory = 0x2,
		Custom = 0x100
	};
}
