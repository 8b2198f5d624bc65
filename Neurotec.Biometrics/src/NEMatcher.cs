/*
 * Wraps a native matcher handle that compares templates held as raw memory or byte arrays. Each
 * call wraps its templates in NBuffer objects that live only for that call, passes their handles
 * to a native entry point and runs the result code through NResult.Check. Verify scores one pair
 * of templates. Identification is a session: IdentifyStart with the probe, then IdentifyNext once
 * per candidate, then IdentifyEnd. Overloads with an out NemMatchDetails wrap a newly allocated
 * native details block as owned, and IdentifyNext can refill such an object in place. Matching
 * settings are numbered parameters read and written through the NObject base.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Obsolete("Use NMatcher instead.")]
	public sealed class NEMatcher : NObject
	{
		#region Public constants

		/// <summary>
		/// Parameter ids passed to GetParameter and SetParameter by the properties at the end of
		/// the class; NesMatcher reuses ParameterMatchingSpeed under its own part id.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 10000;
		public const ushort ParameterMatchingSpeed = 10001;
		public const ushort ParameterMaximalRotation = 10002;

		#endregion

		[DllImport("NBiometrics")]
		private static extern int NEMatcherTypeOf(out HNObject hValue);
		/// <summary>
		/// Factory stored once by the static constructor and registered with NTypeMap, so a native
		/// handle of this type can be turned into an NEMatcher.
		/// </summary>
		private static FromHandlePlain _fromHandle;

		[DllImport("NBiometrics")]
		private static extern int NemCreate(out HNObject hMatcher);

		/// <summary>
		/// Paired overloads: the IntPtr form is called with IntPtr.Zero to ask for no details,
		/// while the out form receives a pointer to a newly allocated details block that the caller
		/// wraps.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NemVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, IntPtr ppMatchDetails, out int score);

		[DllImport("NBiometrics")]
		private static extern int NemVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, out IntPtr pMatchDetails, out int score);

		[DllImport("NBiometrics")]
		private static extern int NemIdentifyStartN(HNObject hMatcher, HNObject hTemplate, IntPtr ppMatchDetails);

		[DllImport("NBiometrics")]
		private static extern int NemIdentifyStartN(HNObject hMatcher, HNObject hTemplate, out IntPtr pMatchDetails);

		/// <summary>
		/// Takes the pointer of an existing details block, or zero, and the native side writes the
		/// details for the current candidate into it.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NemIdentifyNextN(HNObject hMatcher, HNObject hTemplate, IntPtr pMatchDetails, out int score);

		[DllImport("NBiometrics")]
		private static extern int NemIdentifyEnd(HNObject hMatcher);

		/// <summary>
		/// Runs inside this(Create()) before the base constructor, so the native result is checked
		/// before any wrapper object exists.
		/// </summary>
		private static HNObject Create()
		{
			HNObject hMatcher;
			NResult.Check(NemCreate(out hMatcher));
			return hMatcher;
		}

		static NEMatcher()
		{
			_fromHandle = h => { return new NEMatcher(h); };
			NTypeMap.Add(NEMatcherTypeOf, typeof(NEMatcher), _fromHandle);
		}

		#region Public properties

		public static NType NativeType
		{
			get { return GetObject<NType>(NEMatcherTypeOf, true); }
		}

		#endregion

		#region Private constructors

		private NEMatcher(HNObject handle)
			: base(handle)
		{
		}
		#endregion

		#region Public constructors

		public NEMatcher()
			: this(Create())
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Both NBuffer wrappers are disposed when the method returns, so the template memory only
		/// has to stay valid for the duration of the call.
		/// </summary>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			using (NBuffer buffer1 = new NBuffer(template1, template1Size, false))
			{
				using (NBuffer buffer2 = new NBuffer(template2, template2Size, false))
				{
					int score;
					NResult.Check(NemVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, IntPtr.Zero, out score));
					return score;
				}
			}
		}

		/// <summary>
		/// The details are built with ownsData true, marking the native block as belonging to this
		/// wrapper, whose FreeData calls NemMatchDetailsFree.
		/// </summary>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NemMatchDetails matchDetails)
		{
			using (NBuffer buffer1 = new NBuffer(template1, template1Size, false))
			{
				using (NBuffer buffer2 = new NBuffer(template2, template2Size, false))
				{
					IntPtr pMatchDetails;
					int score;
					NResult.Check(NemVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, out pMatchDetails, out score));
					matchDetails = new NemMatchDetails(pMatchDetails, true);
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
					NResult.Check(NemVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, IntPtr.Zero, out score));
					return score;
				}
			}
		}

		public int Verify(byte[] template1, byte[] template2, out NemMatchDetails matchDetails)
		{
			using (NBuffer buffer1 = new NBuffer(template1))
			{
				using (NBuffer buffer2 = new NBuffer(template2))
				{
					IntPtr pMatchDetails;
					int score;
					NResult.Check(NemVerifyN(SafeHandle, buffer1.SafeHandle, buffer2.SafeHandle, out pMatchDetails, out score));
					matchDetails = new NemMatchDetails(pMatchDetails, true);
					return score;
				}
			}
		}

		public void IdentifyStart(IntPtr template, int templateSize)
		{
			using (NBuffer buffer = new NBuffer(template, templateSize, false))
			{
				NResult.Check(NemIdentifyStartN(SafeHandle, buffer.SafeHandle, IntPtr.Zero));
			}
		}

		/// <summary>
		/// Keep the details object created here and pass it to each IdentifyNext call, which
		/// refills its native block instead of allocating a new one.
		/// </summary>
		public void IdentifyStart(IntPtr template, int templateSize, out NemMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template, templateSize, false))
			{
				IntPtr pMatchDetails;
				NResult.Check(NemIdentifyStartN(SafeHandle, buffer.SafeHandle, out pMatchDetails));
				matchDetails = new NemMatchDetails(pMatchDetails, true);
			}
		}

		public void IdentifyStart(byte[] template)
		{
			using (NBuffer buffer = new NBuffer(template))
			{
				NResult.Check(NemIdentifyStartN(SafeHandle, buffer.SafeHandle, IntPtr.Zero));
			}
		}

		public void IdentifyStart(byte[] template, out NemMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template))
			{
				IntPtr pMatchDetails;
				NResult.Check(NemIdentifyStartN(SafeHandle, buffer.SafeHandle, out pMatchDetails));
				matchDetails = new NemMatchDetails(pMatchDetails, true);
			}
		}

		public int IdentifyNext(IntPtr template, int templateSize)
		{
			// Delegates with a null details object, so a zero pointer is sent and no refresh takes
			// place.
			return IdentifyNext(template, templateSize, (NemMatchDetails)null);
		}

		/// <summary>
		/// Native code writes into the block at PData. Update then copies the block back into the
		/// managed mirror; without it, Score would still show the previous candidate. A null
		/// details object sends IntPtr.Zero and skips the refresh.
		/// </summary>
		public int IdentifyNext(IntPtr template, int templateSize, NemMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template, templateSize, false))
			{
				int score;
				NResult.Check(NemIdentifyNextN(SafeHandle, buffer.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
				if (matchDetails != null) matchDetails.Update();
				return score;
			}
		}

		public int IdentifyNext(byte[] template)
		{
			return IdentifyNext(template, (NemMatchDetails)null);
		}

		public int IdentifyNext(byte[] template, NemMatchDetails matchDetails)
		{
			using (NBuffer buffer = new NBuffer(template))
			{
				int score;
				NResult.Check(NemIdentifyNextN(SafeHandle, buffer.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
				if (matchDetails != null) matchDetails.Update();
				return score;
			}
		}

		/// <summary>
		/// Closes the session opened by IdentifyStart.
		/// </summary>
		public void IdentifyEnd()
		{
			NResult.Check(NemIdentifyEnd(SafeHandle));
		}

		#endregion

		#region Public parameters

		public int MatchingThreshold
		{
			get { return GetParameter<int>(ParameterMatchingThreshold); }
			set { SetParameter(ParameterMatchingThreshold, value); }
		}

		/// <summary>
		/// Stored natively as an int; the getter casts it to NemSpeed without checking that it is a
		/// defined member.
		/// </summary>
		public NemSpeed MatchingSpeed
		{
			get { return (NemSpeed)GetParameter<int>(ParameterMatchingSpeed); }
			set { SetParameter(ParameterMatchingSpeed, (int)value); }
		}

		/// <summary>
		/// Read and written as a byte, so only 0 to 255 can be expressed.
		/// </summary>
		public byte MaximalRotation
		{
			get { return GetParameter<byte>(ParameterMaximalRotation); }
			set { SetParameter(ParameterMaximalRotation, value); }
		}

		#endregion
	}
}
