/*
 * Reads a library description from a native callback into an immutable, serializable object.
 * Retrieve allocates unmanaged memory sized to the sequential NLibraryInfoData layout and passes
 * that memory to the callback. It checks the returned code with NResult.Check, turns the
 * fixed-length char buffers into strings and the four ints into a Version, and then frees the
 * memory. The free happens in a finally block, whether or not the call or the conversion throws.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public delegate Int32 NLibraryGetInfo(IntPtr pValue);

	[Serializable]
	public sealed class NLibraryInfo
	{
		private const Int32 TitleMaxLength = 128;
		private const Int32 ProductMaxLength = 128;
		private const Int32 CompanyMaxLength = 64;
		private const Int32 CopyrightMaxLength = 192;
		private const Int32 ActivatedMaxLength = 256;

		/// <summary>
		/// Field order and the SizeConst values fix the unmanaged layout the callback writes into.
		/// CharSet.Auto lets the platform choose the character width.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private class NLibraryInfoData
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = TitleMaxLength)]
			public char[] Title = new char[TitleMaxLength];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = ProductMaxLength)]
			public char[] Product = new char[ProductMaxLength];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = CompanyMaxLength)]
			public char[] Company = new char[CompanyMaxLength];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = CopyrightMaxLength)]
			public char[] Copyright = new char[CopyrightMaxLength];
			public Int32 VersionMajor;
			public Int32 VersionMinor;
			public Int32 VersionBuild;
			public Int32 VersionRevision;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = ActivatedMaxLength)]
			public char[] Activated = new char[ActivatedMaxLength];
		}

		/// <summary>
		/// The string ends at the first NUL; if there is none, the whole array is used. For
		/// example, ['a','b','\0','x'] gives "ab", and an empty array gives an empty string.
		/// </summary>
		public static String GetString(Char[] chars)
		{
			if (chars == null)
			{
				throw new ArgumentNullException("chars");
			}

			Int32 length;
			for (length = 0; length < chars.Length; ++length)
			{
				if (chars[length] == '\0')
				{
					break;
				}
			}

			return new String(chars, 0, length);
		}

		/// <summary>
		/// The buffer size comes from the marshalled layout, so it matches what PtrToStructure
		/// reads back in RetrieveEnd.
		/// </summary>
		private static IntPtr RetrieveStart()
		{
			return Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NLibraryInfoData)));
		}

		/// <summary>
		/// Version throws ArgumentOutOfRangeException if any of the four components is negative.
		/// </summary>
		private static NLibraryInfo RetrieveEnd(IntPtr pValue)
		{
			var nInfoData = new NLibraryInfoData();
			Marshal.PtrToStructure(pValue, nInfoData);
			return new NLibraryInfo(GetString(nInfoData.Title), 
                                    GetString(nInfoData.Product),
                                    GetString(nInfoData.Company),
                                    GetString(nInfoData.Copyright), 
                                    new Version(nInfoData.VersionMajor, nInfoData.VersionMinor, nInfoData.VersionBuild, nInfoData.VersionRevision),
                                    GetString(nInfoData.Activated));
		}

		private static void RetrieveFinish(IntPtr pValue)
		{
			Marshal.FreeHGlobal(pValue);
		}

		public static NLibraryInfo Retrieve(NLibraryGetInfo getInfo)
		{
			var pInfo = RetrieveStart();
			try
			{
				// The result code is checked before conversion, so a failing call throws without
				// reading the buffer, and the finally block still frees it.
				NResult.Check(getInfo(pInfo));
				return RetrieveEnd(pInfo);
			}
			finally
			{
				RetrieveFinish(pInfo);
			}
		}

		private String title;
		private String product;
		private String company;
		private String copyright;
		private Version version;
		private String activated;
		
		private NLibraryInfo(String title, String product, String company, String copyright, Version version, String activated)
		{
			this.title = title;
			this.product = product;
			this.company = company;
			this.copyright = copyright;
			this.version = version;
			this.activated = activated;
		}

		public String Title { get { return title; } }
		public String Product { get { return product; } }
		public String Company { get { return company; } }
		public String Copyright { get { return copyright; } }
		public Version Version { get { return version; } }
		public String Activated { get { return activated; } }
	}
}
