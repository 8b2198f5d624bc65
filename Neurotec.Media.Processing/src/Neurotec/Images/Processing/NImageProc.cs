/*
 * Keeps an obsolete image-processing entry point that forwards to the media-processing library:
 * the module property hands back the module from NMediaProc, and library info comes from passing
 * the native NMediaProcGetInfo export to NLibraryInfo.Retrieve.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Media.Processing;

namespace Neurotec.Images.Processing
{

	/// <summary>
	/// Image processing module.
	/// </summary>
	public static class NImageProc
	{
		#region Properties

		/// <summary>
		/// Gets information about library's native module.
		/// </summary>
		[Obsolete("Use Neurotec.Media.NMediaProc.NativeModule instead.")]
		public static NModule NativeModule
		{
			get
			{
				return NMediaProc.NativeModule;
			}
		}
		#endregion

		#region Functions
		/// <summary>
		/// Retrieves information about library.
		/// </summary>
		[Obsolete("Use Neurotec.Media.NMediaProc.NativeModule instead.")]
		public static NLibraryInfo GetInfo()
		{
			// The cast wraps the extern method in an NLibraryGetInfo delegate, which Retrieve
			// calls.
			return NLibraryInfo.Retrieve((NLibraryGetInfo)NMediaProcGetInfo);
		}
		#endregion

		#region Neurotec.Images.Processing.NImageProc functions
		#region PInvoke declarations

		/// <summary>
		/// Binds to the NMediaProcGetInfo export of the native NMediaProc library.
		/// </summary>
		[DllImport("NMediaProc", EntryPoint = "NMediaProcGetInfo", CharSet = CharSet.Auto)]
		static extern int NMediaProcGetInfo(IntPtr value);
		#endregion
		#endregion
	}
}
