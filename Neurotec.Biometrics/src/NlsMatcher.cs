using System;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// The <see cref="NlsMatcher"/> allows verification or identification of the local 
	/// and shape fingerprint features.
	///	<para>
	///	The NLsMatcher class does not process images. This class only analyzes 
	///	and compares the minutia coordinates and angles.
	/// </para>
	/// </summary>
	[Obsolete("Use NMatcher instead.")]
	public sealed class NlsMatcher : NObject
	{
		#region Public constants

		/// <summary>
		/// Part id for parameters that belong to this matcher itself.
		/// </summary>
		public const ushort PartNone = 0;

		/// <summary>
		/// Part id for parameters of the NLM component inside this matcher. MatchingSpeed uses it.
		/// </summary>
		public const ushort PartNlm = 1;

		/// <summary>
		/// Parameter id read and written under PartNone. The same number under another part refers
		/// to a different parameter.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 100;

		#endregion

		#region Public static functions

		[DllImport("NBiometrics")]
		private static extern int NlsMatcherTypeOf(out HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int NlsmCreate(out HNObject hMatcher);
		[DllImport("NBiometrics")]
		private static extern int NlsmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, IntPtr ppMatchDetails, out double score);
		[DllImport("NBiometrics")]
		private static extern int NlsmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, out IntPtr pMatchDetails, out double score);
		[DllImport("NBiometrics")]
		private static extern int NlsmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, IntPtr ppMatchDetails);
		[DllImport("NBiometrics")]
		private static extern int NlsmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, out IntPtr pMatchDetails);
		[DllImport("NBiometrics")]
		private static extern int NlsmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, IntPtr pMatchDetails, out double score);
		[DllImport("NBiometrics")]
		private static extern int NlsmIdentifyEnd(HNObject hMatcher);

		/// <summary>
		/// Throws through NResult.Check before any NlsmMatcher exists, so no instance is built
		/// around a handle that failed to create.
		/// </summary>
		private static HNObject Create()
		{
			HNObject hMatcher;
			NResult.Check(NlsmCreate(out hMatcher));
			return hMatcher;
		}

		#endregion

		#region Private static constructor

		static NlsMatcher()
		{
			// Registers the type so native handles of this type are wrapped as NlsmMatcher.
			NTypeMap.Add(NlsMatcherTypeOf, typeof(NlsMatcher), h => new NlsMatcher(h));
		}
		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NlsMatcherTypeOf);
			}
		}
		#endregion

		#region Private constructors

		private NlsMatcher(HNObject handle)
			: base(handle)
		{
		}
		#endregion

		#region Public constructors

		/// <summary>
		/// Creates a new instance of the <see cref="NlsMatcher"/> class.
		/// </summary>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public NlsMatcher()
			: this(Create())
		{
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Compares template1 to template2.
		/// Numeric match score is returned depending on their similarity.
		/// </summary>
		/// <param name="template1">Pointer to the first Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="template1Size">First template length.</param>
		/// <param name="template2">Pointer to the second Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="template2Size">Second template length.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			// Caller memory is wrapped without being owned, so it must stay valid until the native
			// call returns.
			using (NBuffer hTemplate1 = new NBuffer(template1, template1Size, false))
			using (NBuffer hTemplate2 = new NBuffer(template2, template2Size, false))
			{
				double score;
				// IntPtr.Zero asks the engine for no match details. Only the score comes back.
				NResult.Check(NlsmVerifyN(SafeHandle, hTemplate1.SafeHandle, hTemplate2.SafeHandle, IntPtr.Zero, out score));
				return score;
			}
		}
		/// <summary>
		/// Compares template1 to template2.
		/// Numeric match score is returned depending on their similarity.
		/// </summary>
		/// <param name="template1">Pointer to the first Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="template1Size">First template length.</param>
		/// <param name="template2">Pointer to the second Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="template2Size">Second template length.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NlsmMatchDetails matchDetails)
		{
			using (NBuffer hTemplate1 = new NBuffer(template1, template1Size, false))
			using (NBuffer hTemplate2 = new NBuffer(template2, template2Size, false))
			{
				IntPtr pMatchDetails;
				double score;
				// If Check throws here, matchDetails is never assigned and no wrapper exists.
				NResult.Check(NlsmVerifyN(SafeHandle, hTemplate1.SafeHandle, hTemplate2.SafeHandle, out pMatchDetails, out score));
				// The wrapper owns the native details from here on. The caller should dispose it
				// so NlsmMatchDetailsFree runs promptly.
				matchDetails = new NlsmMatchDetails(pMatchDetails, true);
				return score;
			}
		}
		/// <summary>
		/// Compares template1 to template2.
		/// Numeric match score is returned depending on their similarity.
		/// </summary>
		/// <param name="template1">NBuffer of the first Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="template2">NBuffer of the second Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double Verify(byte[] template1, byte[] template2)
		{
			using (NBuffer hTemplate1 = new NBuffer(template1))
			using (NBuffer hTemplate2 = new NBuffer(template2))
			{
				double score;
				// Same as the pointer form, but the byte arrays are wrapped for the length of one
				// call.
				NResult.Check(NlsmVerifyN(SafeHandle, hTemplate1.SafeHandle, hTemplate2.SafeHandle, IntPtr.Zero, out score));
				return score;
			}
		}
		/// <summary>
		/// Compares template1 to template2.
		/// Numeric match score is returned depending on their similarity.
		/// </summary>
		/// <param name="template1">NBuffer of the first Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="template2">NBuffer of the second Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double Verify(byte[] template1, byte[] template2, out NlsmMatchDetails matchDetails)
		{
			using (NBuffer hTemplate1 = new NBuffer(template1))
			using (NBuffer hTemplate2 = new NBuffer(template2))
			{
				IntPtr pMatchDetails;
				double score;
				NResult.Check(NlsmVerifyN(SafeHandle, hTemplate1.SafeHandle, hTemplate2.SafeHandle, out pMatchDetails, out score));
				// Ownership of the native details passes to the returned object.
				matchDetails = new NlsmMatchDetails(pMatchDetails, true);
				return score;
			}
		}
		/// <summary>
		/// <para>Prepares the matcher for the list identification.</para>
		/// <para>This function prepares the NLsMatcher for the finger identification 
		/// procedure. After Using this function, the IdentifyNext function can be called to process the fingers in the list.
		/// </para>
		///	<para><b>NOTE:</b>
		/// <para>Only one list can be processed at a time. The processing of another 
		/// list should start only after the processing of the current list has 
		/// finished with the call to IdentifyEnd.</para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">A pointer to the query Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="templateSize">Size of the query template buffer.</param>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void IdentifyStart(IntPtr template, int templateSize)
		{
			using (NBuffer hTemplate = new NBuffer(template, templateSize, false))
			{
				// A search started without details. Later IdentifyNext calls should pass null
				// details.
				NResult.Check(NlsmIdentifyStartN(SafeHandle, hTemplate.SafeHandle, IntPtr.Zero));
			}
		}
		/// <summary>
		/// <para>Prepares the matcher for the list identification.</para>
		/// <para>This function prepares the NLsMatcher for the finger identification 
		/// procedure. After Using this function, the IdentifyNext function can be called to process the fingers in the list.
		/// </para>
		///	<para><b>NOTE:</b>
		/// <para>Only one list can be processed at a time. The processing of another 
		/// list should start only after the processing of the current list has 
		/// finished with the call to IdentifyEnd.</para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">A pointer to the query Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="templateSize">Size of the query template buffer.</param>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void IdentifyStart(IntPtr template, int templateSize, out NlsmMatchDetails matchDetails)
		{
			using (NBuffer hTemplate = new NBuffer(template, templateSize, false))
			{
				IntPtr pMatchDetails;
				// The details block returned here is the one to pass to each IdentifyNext of this
				// search.
				NResult.Check(NlsmIdentifyStartN(SafeHandle, hTemplate.SafeHandle, out pMatchDetails));
				// Owned by the caller's wrapper. It must stay undisposed while IdentifyNext still
				// writes into its PData.
				matchDetails = new NlsmMatchDetails(pMatchDetails, true);
			}
		}
		/// <summary>
		/// <para>Prepares the matcher for the list identification.</para>
		/// <para>This function prepares the NLsMatcher for the finger identification 
		/// procedure. 
		/// After Using this function, the IdentifyNext function can be called to process the fingers in the list.
		/// </para>
		///	<para><b>NOTE:</b>
		/// <para>Only one list can be processed at a time. The processing of another 
		/// list should start only after the processing of the current list has 
		/// finished with the call to IdentifyEnd.</para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">A <see cref="Byte"/> array containing query Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void IdentifyStart(byte[] template)
		{
			using (NBuffer hTemplate = new NBuffer(template))
			{
				// Details are not requested, so IdentifyNext should be called with null details.
				NResult.Check(NlsmIdentifyStartN(SafeHandle, hTemplate.SafeHandle, IntPtr.Zero));
			}
		}
		/// <summary>
		/// <para>Prepares the matcher for the list identification.</para>
		/// <para>This function prepares the NLsMatcher for the finger identification 
		/// procedure. 
		/// After Using this function, the IdentifyNext function can be called to process the fingers in the list.
		/// </para>
		///	<para><b>NOTE:</b>
		/// <para>Only one list can be processed at a time. The processing of another 
		/// list should start only after the processing of the current list has 
		/// finished with the call to IdentifyEnd.</para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">A <see cref="Byte"/> array containing query Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void IdentifyStart(byte[] template, out NlsmMatchDetails matchDetails)
		{
			using (NBuffer hTemplate = new NBuffer(template))
			{
				IntPtr pMatchDetails;
				NResult.Check(NlsmIdentifyStartN(SafeHandle, hTemplate.SafeHandle, out pMatchDetails));
				// Keep this object and pass it to IdentifyNext. Disposing it frees the memory the
				// engine fills.
				matchDetails = new NlsmMatchDetails(pMatchDetails, true);
			}
		}
		/// <summary>
		///	<para>Identifies the next fingerprint in the list until a match is found.</para>
		///	<para>This function iterates through the list of templates that belong 
		///	to a person. Before calling this function, the IdentifyStart function has 
		///	to be called successfully.
		/// </para>
		/// <para>This function proceeds to find a single template match, and does not 
		/// iterate through the whole list of templates. See the example in the 
		/// IdentifyStart section for more information.</para>
		///	<para><b>NOTE:</b>
		///	<para>It is recommended to check for matches even after the IdentifyNext 
		/// function has already 
		/// returned the score valued over the matching threshold. This is needed, 
		/// because the missing match could be found later in the list.
		/// </para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">A pointer to the user Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="templateSize">Size of the user template buffer.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double IdentifyNext(IntPtr template, int templateSize)
		{
			// Passing null sends IntPtr.Zero to the engine, so no details are updated.
			return IdentifyNext(template, templateSize, null);
		}
		/// <summary>
		///	<para>Identifies the next fingerprint in the list until a match is found.</para>
		///	<para>This function iterates through the list of templates that belong 
		///	to a person. Before calling this function, the IdentifyStart function has 
		///	to be called successfully.
		/// </para>
		/// <para>This function proceeds to find a single template match, and does not 
		/// iterate through the whole list of templates. See the example in the 
		/// IdentifyStart section for more information.</para>
		///	<para><b>NOTE:</b>
		///	<para>It is recommended to check for matches even after the IdentifyNext 
		/// function has already 
		/// returned the score valued over the matching threshold. This is needed, 
		/// because the missing match could be found later in the list.
		/// </para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">A pointer to the user Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="templateSize">Size of the user template buffer.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double IdentifyNext(IntPtr template, int templateSize, NlsmMatchDetails matchDetails)
		{
			using (NBuffer hTemplate = new NBuffer(template, templateSize, false))
			{
				double score;
				// The engine writes into the existing details memory. Passing a disposed details
				// object hands it a freed or reset pointer.
				NResult.Check(NlsmIdentifyNextN(SafeHandle, hTemplate.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
				// Managed copies are stale until re-read. Update must follow the native call so
				// Score, MatchedIndex and Faces show this step.
				if (matchDetails != null) matchDetails.Update();
				return score;
			}
		}
		/// <summary>
		///	<para>Identifies the next fingerprint in the list until a match is found.</para>
		///	<para>This function iterates through the list of templates that belong 
		///	to a person. Before calling this function, the IdentifyStart function has 
		///	to be called successfully.
		/// </para>
		/// <para>This function proceeds to find a single template match, and does not 
		/// iterate through the whole list of templates. See the example in the 
		/// IdentifyStart section for more information.</para>
		///	<para><b>NOTE:</b>
		///	<para>It is recommended to check for matches even after the IdentifyNext 
		/// function has already 
		/// returned the score valued over the matching threshold. This is needed, 
		/// because the missing match could be found later in the list.
		/// </para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">The <see cref="Byte"/> array containing user Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double IdentifyNext(byte[] template)
		{
			// Passing null means only the score is returned.
			return IdentifyNext(template, null);
		}
		/// <summary>
		///	<para>Identifies the next fingerprint in the list until a match is found.</para>
		///	<para>This function iterates through the list of templates that belong 
		///	to a person. Before calling this function, the IdentifyStart function has 
		///	to be called successfully.
		/// </para>
		/// <para>This function proceeds to find a single template match, and does not 
		/// iterate through the whole list of templates. See the example in the 
		/// IdentifyStart section for more information.</para>
		///	<para><b>NOTE:</b>
		///	<para>It is recommended to check for matches even after the IdentifyNext 
		/// function has already 
		/// returned the score valued over the matching threshold. This is needed, 
		/// because the missing match could be found later in the list.
		/// </para>
		/// </para>
		/// <para>The list search may be stopped by calling IdentifyEnd at any time.</para>
		/// </summary>
		/// <param name="template">The <see cref="Byte"/> array containing user Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <returns>The match score.</returns>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double IdentifyNext(byte[] template, NlsmMatchDetails matchDetails)
		{
			using (NBuffer hTemplate = new NBuffer(template))
			{
				double score;
				// Uses the same in-place details convention as the pointer overload.
				NResult.Check(NlsmIdentifyNextN(SafeHandle, hTemplate.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
				// Refreshes the managed snapshot after each step. It is skipped when no details
				// object was given.
				if (matchDetails != null) matchDetails.Update();
				return score;
			}
		}
		/// <summary>
		/// <para>Ends the current list search operation.</para>
		/// <para>This function ends the list processing after the IdentifyStart
		/// has been called and IdentifyNext has been used to process one 
		/// or more fingers from the list.</para>
		/// <para>This function must be called after each list search before 
		/// the next list can be processed.</para>
		/// </summary>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void IdentifyEnd()
		{
			// Must run before another IdentifyStart on this instance.
			NResult.Check(NlsmIdentifyEnd(SafeHandle));
		}
		#endregion

		#region Public properties

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public double MatchingThreshold
		{
			get
			{
				// The threshold lives under PartNone with id 100 and is exchanged as a double.
				return GetParameter<double>(PartNone, ParameterMatchingThreshold);
			}
			set
			{
				SetParameter<double>(PartNone, ParameterMatchingThreshold, value);
			}
		}

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public NlmSpeed MatchingSpeed
		{
			get
			{
				// Id 10001 equals NLMatcher.ParameterMatchingSpeed but is addressed under PartNlm,
				// the NLM part inside this matcher.
				return (NlmSpeed)GetParameter<Int32>(PartNlm, 10001);
			}
			set
			{
				// Written as Int32 under the same part and id that the getter reads.
				SetParameter<Int32>(PartNlm, 10001, (Int32)value);
			}
		}
		#endregion
	}
}
