using System.Runtime.InteropServices;

namespace Neurotec.Devices
{
	/// <summary>
	/// Marshalling settings of the NDevices imports that Neurotec.Devices.ScannersAndMicrophone.cs declares; the other
	/// files of the assembly use the same defaults (Winapi is cdecl off Windows).
	/// </summary>
	internal static class Settings
	{
		public const CallingConvention LibraryCallingConvention = CallingConvention.Winapi;
		public const CharSet LibraryCharSet = CharSet.Unicode;
	}
}
