/*
 * Wraps a native matcher whose details results are NesmMatchDetails, each carrying an overall
 * score plus a list of per-iris entries. As in NEMatcher, every call wraps its templates in
 * call-scoped NBuffer objects, sends their handles to a native entry point and checks the result
 * with NResult.Check. Verify scores one pair of templates. Identification runs IdentifyStart, then
 * IdentifyNext per candidate, then IdentifyEnd, all on the same matcher. Parameters are addressed
 * by a part id plus a parameter id, so settings of the Nem part are reached with PartNem and
 * NEMatcher's parameter ids.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Obsolete("Use NMatcher instead.")]
	public sealed class NesMatcher : NObject
	{
		#region Public constants

		/// <summary>
		/// Part ids for the two-argument GetParameter and SetParameter: PartNone selects this
		/// matcher's own parameters, PartNem the ones identified by NEMatcher's constants.
		/// </summary>
		public const ushort PartNone = 0;
		public const ushort PartNem = 1;

		public const ushort ParameterMatchingThreshold = (ushort)100; //!< matchingThreshold

		#endregion

		[DllImport("NBiometrics")]
		private static extern int NesMatcherTypeOf(out HNObject hValue);
		/// <summary>
		/// Registered with NTypeMap in the static constructor, so native handles of this type map
		/// to NesMatcher instances.
		/// </summary>
		private static FromHandlePlain _fromHandle;

		[DllImport("NBiometrics")]
		private static extern int NesmCreate(out HNObject hMatcher);

		/// <summary>
		/// The IntPtr form is called with IntPtr.Zero to request no details; the out form returns a
		/// newly allocated NesmMatchDetails block.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NesmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, IntPtr ppMatchDetails, out int score);

		[DllImport("NBiometrics")]
		private static extern int NesmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, out IntPtr pMatchDetails, out int score);

		[DllImport("NBiometrics")]
		private static extern int NesmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, IntPtr ppMatchDetails);

		[DllImport("NBiometrics")]
		private static extern int NesmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, out IntPtr pMatchDetails);

		/// <summary>
		/// Refills an existing details block in place, or takes IntPtr.Zero to skip details.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NesmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, IntPtr pMatchDetails, out int score);

		[DllImport("NBiometrics")]
		private static extern int NesmIdentifyEnd(HNObject hMatcher);

		private static HNObject Create()
		{
			HNObject hMatcher;
			NResult.Check(NesmCreate(out hMatcher));
			return hMatcher;
		}

		static NesMatcher()
		{
			_fromHandle = h => { return new NesMatcher(h); };
			NTypeMap.Add(NesMatcherTypeOf, typeof(NesMatcher), _fromHandle);
		}

		#region Public properties

		public static NType NativeType
		{
			get { return GetObject<NType>(NesMatcherTypeOf, true); }
		}

		#endregion

		#region Private constructors

		private NesMatcher(HNObject handle) : base(handle) { }
		#endregion

		#region Public constructors

		/// <summary>
		/// Create runs first, then the private constructor hands the handle to the NObject base.
		/// </summary>
		public NesMatcher() : this(Create()) { }

		#endregion

		#region Public methods

		/// <summary>
		/// The template memory only has to stay valid until the call returns, when both NBuffer
		/// wrappers are disposed.
		/// </summary>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			using (NBuffer buffer1 = new NBuffer(template1, template1Size, false))
			{
				using (NBuffer buffer2 = new NBuffer(template2, template2Size, false))
				{
					int score;
					NResult.Check(NesmVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, IntPtr.Zero, out score));
					return score;
				}
			}
		}

		/// <summary>
		/// The details wrapper owns its native block (ownsData true) and builds its iris collection
		/// from that block at once.
		/// </summary>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NesmMatchDetails matchDetails)
		{
			using (NBuffer buffer1 = new NBuffer(template1, template1Size, false))
			{
				using (NBuffer buffer2 = new NBuffer(template2, template2Size, false))
				{
					IntPtr pMatchDetails;
					int score;
					NResult.Check(NesmVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, out pMatchDetails, out score));
					matchDetails = new NesmMatchDetails(pMatchDetails, true);
					return score;
				}
			}
		}

		public int Verify(byte[] template1, byte[] template2)
		{
			using (NBuffer buffer1 = new NBuffer(template1))
			{
				using (NBuffer buffer2 = new NBuffer(template2))
				{
					int score;
					NResult.Check(NesmVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, IntPtr.Zero, out score));
					return score;
				}
			}
		}

		public int Verify(byte[] template1, byte[] template2, out NesmMatchDetails matchDetails)
		{
			using (NBuffer buffer1 = new NBuffer(template1))
			{
				using (NBuffer buffer2 = new NBuffer(template2))
				{
					IntPtr pMatchDetails;
					int score;
					NResult.Check(NesmVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, out pMatchDetails, out score));
					matchDetails = new NesmMatchDetails(pMatchDetails, true);
					return score;
				}
			}
		}

		public void IdentifyStart(IntPtr template, int templateSize)
		{
			using (NBuffer buffer = new NBuffer(template, templateSize, false))
			{
				NResult.Check(NesmIdentifyStartN(SafeHandle, buffer.SafeHandle, IntPtr.Zero));
			}
		}

		/// <summary>
		/// Keep this details object and pass it to each IdentifyNext call; the native side rewrites
		/// its block for every candidate.
		/// </summary>
		public void IdentifyStart(IntPtr template, int templateSize, out NesmMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template, templateSize, false))
			{
				IntPtr pMatchDetails;
				NResult.Check(NesmIdentifyStartN(SafeHandle, buffer.SafeHandle, out pMatchDetails));
				matchDetails = new NesmMatchDetails(pMatchDetails, true);
			}
		}

		public void IdentifyStart(byte[] template)
		{
			using (NBuffer buffer = new NBuffer(template))
			{
				NResult.Check(NesmIdentifyStartN(SafeHandle, buffer.SafeHandle, IntPtr.Zero));
			}
		}

		public void IdentifyStart(byte[] template, out NesmMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template))
			{
				IntPtr pMatchDetails;
				NResult.Check(NesmIdentifyStartN(SafeHandle, buffer.SafeHandle, out pMatchDetails));
				matchDetails = new NesmMatchDetails(pMatchDetails, true);
			}
		}

		public int IdentifyNext(IntPtr template, int templateSize)
		{
			return IdentifyNext(template, templateSize, (NesmMatchDetails)null);
		}

		/// <summary>
		/// After the native call, Update refreshes the overall score, every iris entry and their
		/// nested NemMatchDetails. The number of entries stays as read at construction; only their
		/// contents are reread. A null details object sends a zero pointer and refreshes nothing.
		/// </summary>
		public int IdentifyNext(IntPtr template, int templateSize, NesmMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template, templateSize, false))
			{
				int score;
				NResult.Check(NesmIdentifyNextN(SafeHandle, buffer.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
				if (matchDetails != null) matchDetails.Update();
				return score;
			}
		}

		public int IdentifyNext(byte[] template)
		{
			return IdentifyNext(template, (NesmMatchDetails)null);
		}

		public int IdentifyNext(byte[] template, NesmMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template))
			{
				int score;
				NResult.Check(NesmIdentifyNextN(SafeHandle, buffer.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
				if (matchDetails != null) matchDetails.Update();
				return score;
			}
		}

		/// <summary>
		/// Ends the identification session opened by IdentifyStart.
		/// </summary>
		public void IdentifyEnd()
		{
			NResult.Check(NesmIdentifyEnd(SafeHandle));
		}

		#endregion

		#region Public parameters

		/// <summary>
		/// Matcher-level parameter, addressed with PartNone.
		/// </summary>
		public int MatchingThreshold
		{
			get { return GetParameter<int>(PartNone, ParameterMatchingThreshold); }
			set { SetParameter(PartNone, ParameterMatchingThreshold, value); }
		}

		/// <summary>
		/// Read from the Nem part using NEMatcher's speed id, stored as an int and cast to NemSpeed
		/// without a check.
		/// </summary>
		public NemSpeed MatchingSpeed
		{
			get { return (NemSpeed)GetParameter<int>(PartNem, NEMatcher.ParameterMatchingSpeed); }
			set { SetParameter(PartNem, NEMatcher.ParameterMatchingSpeed, (int)value); }
		}

		#endregion
	}
}
