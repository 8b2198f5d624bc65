using System;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// The <see cref="NLMatcher"/> allows verification or identification of the local 
	/// fingerprint features.
	///	<para>
	///	The NLMatcher class does not process images. This class only analyzes 
	///	and compares the minutia locations and the ridge counts.
	/// </para>
	/// </summary>
	[Obsolete("Use NMatcher instead.")]
	public sealed class NLMatcher : NObject
	{
		/// <summary>
		/// Parameter id that the MatchingThreshold property passes to GetParameter and
		/// SetParameter. The value is read and written as a double.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 10000;

		/// <summary>
		/// Parameter id for MatchingSpeed. The value is stored as an Int32 cast of NlmSpeed, so
		/// every NlmSpeed value must fit in an Int32.
		/// </summary>
		public const ushort ParameterMatchingSpeed = 10001;

		#region Public static functions

		[DllImport("NBiometrics")]
		private static extern int NLMatcherTypeOf(out HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int NlmCreate(out HNObject hMatcher);
		[DllImport("NBiometrics")]
		private static extern int NlmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, out double score);
		[DllImport("NBiometrics")]
		private static extern int NlmIdentifyStartN(HNObject hMatcher, HNObject hTemplate);
		[DllImport("NBiometrics")]
		private static extern int NlmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, out double score);
		[DllImport("NBiometrics")]
		private static extern int NlmIdentifyEnd(HNObject hMatcher);

		/// <summary>
		/// Runs before the base constructor gets a handle. NResult.Check throws when creation
		/// fails, so an NLMatcher is never built around a handle that was not created.
		/// </summary>
		private static HNObject Create()
		{
			HNObject hMatcher;
			NResult.Check(NlmCreate(out hMatcher));
			return hMatcher;
		}

		#endregion

		#region Private static constructor

		static NLMatcher()
		{
			// Registers this type with NTypeMap, so native handles of this type are wrapped as
			// NLMatcher through the private constructor.
			NTypeMap.Add(NLMatcherTypeOf, typeof(NLMatcher), h => new NLMatcher(h));
		}
		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NLMatcherTypeOf);
			}
		}
		#endregion

		#region Private constructors

		/// <summary>
		/// The base object takes the handle it is given. Public code only reaches this through
		/// Create or the type map.
		/// </summary>
		private NLMatcher(HNObject handle)
			: base(handle)
		{
		}
		#endregion

		#region Public constructors

		/// <summary>
		/// Creates a new NLMatcher object instance.
		/// </summary>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public NLMatcher()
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
			// The false flag wraps the caller's memory rather than owning it. Both pointers must
			// stay valid for template1Size and template2Size bytes until the native call returns,
			// because the wrappers are disposed when this method leaves.
			using (NBuffer hTemplate1 = new NBuffer(template1, template1Size, false))
			using (NBuffer hTemplate2 = new NBuffer(template2, template2Size, false))
			{
				double score;
				// The score is returned only when NResult.Check does not throw. A failed
				// comparison surfaces as an exception, not as a low score.
				NResult.Check(NlmVerifyN(SafeHandle, hTemplate1.SafeHandle, hTemplate2.SafeHandle, out score));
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
			// Each byte array is wrapped for the length of one native call. The wrappers are
			// disposed on return, whether the call succeeds or fails.
			using (NBuffer hTemplate1 = new NBuffer(template1))
			using (NBuffer hTemplate2 = new NBuffer(template2))
			{
				double score;
				NResult.Check(NlmVerifyN(SafeHandle, hTemplate1.SafeHandle, hTemplate2.SafeHandle, out score));
				return score;
			}
		}
		/// <summary>
		/// <para>Prepares the matcher for the list identification.</para>
		/// <para>This function prepares the NLMatcher for the finger identification 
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
		/// <param name="template">A pointer to the query Template sCBIO8 / Neurotec local fingerprint template.</param>
		/// <param name="templateSize">Size of the query template buffer.</param>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void IdentifyStart(IntPtr template, int templateSize)
		{
			// Begins a list search on this matcher's native state. IdentifyNext calls must follow,
			// and IdentifyEnd must run before another IdentifyStart on the same instance.
			using (NBuffer hTemplate = new NBuffer(template, templateSize, false))
			{
				NResult.Check(NlmIdentifyStartN(SafeHandle, hTemplate.SafeHandle));
			}
		}
		/// <summary>
		/// <para>Prepares the matcher for the list identification.</para>
		/// <para>This function prepares the NLMatcher for the finger identification 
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
			// The query buffer is released once the call returns. Only the native matcher state
			// carries the search forward.
			using (NBuffer hTemplate = new NBuffer(template))
			{
				NResult.Check(NlmIdentifyStartN(SafeHandle, hTemplate.SafeHandle));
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
			// Valid only between IdentifyStart and IdentifyEnd on this same instance. Each call
			// scores one list entry against the query.
			using (NBuffer hTemplate = new NBuffer(template, templateSize, false))
			{
				double score;
				NResult.Check(NlmIdentifyNextN(SafeHandle, hTemplate.SafeHandle, out score));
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
			// Each list entry is wrapped and released per call. The caller keeps the order of
			// entries and decides which score counts as a match.
			using (NBuffer hTemplate = new NBuffer(template))
			{
				double score;
				NResult.Check(NlmIdentifyNextN(SafeHandle, hTemplate.SafeHandle, out score));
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
			// Closes the list search so the native matcher can start a new one. Call it even when
			// stopping early.
			NResult.Check(NlmIdentifyEnd(SafeHandle));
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
				// The threshold is exchanged with the native side as a double. A different type
				// here would read the wrong bytes.
				return GetParameter<double>(ParameterMatchingThreshold);
			}
			set
			{
				SetParameter<double>(ParameterMatchingThreshold, value);
			}
		}
		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public NlmSpeed MatchingSpeed
		{
			get
			{
				// The engine stores speed as Int32. The cast back to NlmSpeed does not check that
				// the value is a defined member.
				return (NlmSpeed)GetParameter<Int32>(ParameterMatchingSpeed);
			}
			set
			{
				SetParameter<Int32>(ParameterMatchingSpeed, (Int32)value);
			}
		}
		#endregion
	}
}
