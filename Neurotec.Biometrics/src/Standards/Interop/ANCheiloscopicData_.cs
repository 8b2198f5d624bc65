/*
 * Moves cheiloscopic data between the managed ANCheiloscopicData and its native struct. Integer
 * sizes and enum codes are copied directly, and the eight descriptive strings travel as native
 * string handles. Create wraps each string, calls the native constructor, and disposes the
 * wrappers after the call returns. ToStruct copies the struct back into a managed value, and
 * Dispose passes it to the native dispose function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANCheiloscopicData_
	{
		/// <summary>
		/// The four integer dimensions are copied as they are in both directions. This wrapper
		/// checks no ranges, so any rejection comes from the native create call through
		/// NResult.Check.
		/// </summary>
		public int lpWidth;
		public int lpHeight;
		public int philtrumWidth;
		public int philtrumHeight;
		/// <summary>
		/// Enum fields are marshaled as their underlying integer values, so the managed enum
		/// members must keep the same numbers as the native ones.
		/// </summary>
		public ANCheiloscopicCharacterizationCode upperLpCharacterization;
		public ANCheiloscopicCharacterizationCode lowerLpCharacterization;
		public ANLPContactLine lpContactLine;
		/// <summary>
		/// Each string handle follows the enum it describes. This sequence defines the memory
		/// offsets and must match the native declaration exactly.
		/// </summary>
		public IntPtr hLpCharacterizationDescription;
		public ANLipPathology lipPathologies;
		public IntPtr hLipPathologiesDescription;
		public ANLPSurface lpSurface;
		public IntPtr hLpSurfaceDescription;
		public ANLPMedium lpMedium;
		public IntPtr hLpMediumDescription;
		/// <summary>
		/// The last four descriptions have no code field paired with them.
		/// </summary>
		public IntPtr hFacialHairDescription;
		public IntPtr hLipPositionDescription;
		public IntPtr hLpAdditionalDescription;
		public IntPtr hLpComparisonDescription;

		[DllImport("NBiometrics")]
		private static extern int ANCheiloscopicDataCreateN(
			int lpWidth,
			int lpHeight,
			int philtrumWidth,
			int philtrumHeight,
			ANCheiloscopicCharacterizationCode upperLpCharacterization,
			ANCheiloscopicCharacterizationCode lowerLpCharacterization,
			ANLPContactLine lpContactLine,
			[In] HNString hLpCharacterizationDescription,
			ANLipPathology lipPathologies,
			[In] HNString hLipPathologiesDescription,
			ANLPSurface lpSurface,
			[In] HNString hLpSurfaceDescription,
			ANLPMedium lpMedium,
			[In] HNString hLpMediumDescription,
			[In] HNString hFacialHairDescription,
			[In] HNString hLipPositionDescription,
			[In] HNString hLpAdditionalDescription,
			[In] HNString hLpComparisonDescription,
			[Out] out ANCheiloscopicData_ theValue);

		[DllImport("NBiometrics")]
		private static extern int ANCheiloscopicDataDispose(
			[In] ref ANCheiloscopicData_ value);

		public static ANCheiloscopicData ToStruct(ref ANCheiloscopicData_ value)
		{
			// The constructor arguments follow the field order. Swapping two string arguments
			// would still compile but would silently exchange the texts.
			return new ANCheiloscopicData(
				value.lpWidth,
				value.lpHeight,
				value.philtrumWidth,
				value.philtrumHeight,
				value.upperLpCharacterization,
				value.lowerLpCharacterization,
				value.lpContactLine,
				new HNString(value.hLpCharacterizationDescription, false).ToString(),
				value.lipPathologies,
				new HNString(value.hLipPathologiesDescription, false).ToString(),
				value.lpSurface,
				new HNString(value.hLpSurfaceDescription, false).ToString(),
				value.lpMedium,
				new HNString(value.hLpMediumDescription, false).ToString(),
				new HNString(value.hFacialHairDescription, false).ToString(),
				new HNString(value.hLipPositionDescription, false).ToString(),
				new HNString(value.hLpAdditionalDescription, false).ToString(),
				new HNString(value.hLpComparisonDescription, false).ToString());
		}

		public static void Create(ANCheiloscopicData value, out ANCheiloscopicData_ v)
		{
			// The eight wrappers are created in field order and disposed in reverse order when the
			// block exits, which happens only after the native call has returned.
			using (NStringWrapper m_LpCharacterizationDescription = new NStringWrapper(value.LpCharacterizationDescription))
			using (NStringWrapper m_LipPathologiesDescription = new NStringWrapper(value.LipPathologiesDescription))
			using (NStringWrapper m_LpSurfaceDescription = new NStringWrapper(value.LpSurfaceDescription))
			using (NStringWrapper m_LpMediumDescription = new NStringWrapper(value.LpMediumDescription))
			using (NStringWrapper m_FacialHairDescription = new NStringWrapper(value.FacialHairDescription))
			using (NStringWrapper m_LipPositionDescription = new NStringWrapper(value.LipPositionDescription))
			using (NStringWrapper m_LpAdditionalDescription = new NStringWrapper(value.LpAdditionalDescription))
			using (NStringWrapper m_LpComparisonDescription = new NStringWrapper(value.LpComparisonDescription))
			{
				// Plain values and wrapped strings are interleaved exactly in the native parameter
				// order. Many arguments share a type, so a misordered edit can still compile; this
				// line and the DllImport declaration must be changed together.
				NResult.Check(ANCheiloscopicDataCreateN(value.LpWidth, value.LpHeight, value.PhiltrumWidth, value.PhiltrumHeight, value.UpperLpCharacterization, value.LowerLpCharacterization, value.LpContactLine, m_LpCharacterizationDescription, value.LipPathologies, m_LipPathologiesDescription, value.LpSurface, m_LpSurfaceDescription, value.LpMedium, m_LpMediumDescription, m_FacialHairDescription, m_LipPositionDescription, m_LpAdditionalDescription, m_LpComparisonDescription, out v));
			}
		}

		public static void Dispose(ref ANCheiloscopicData_ value)
		{
			NResult.Check(ANCheiloscopicDataDispose(ref value));
		}
	}
}
