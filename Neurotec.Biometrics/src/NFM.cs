using System;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Interop;
using Neurotec.Collections;

namespace Neurotec.Biometrics
{
	// ----------------------------------------------------
	// NFMatcher
	// ----------------------------------------------------

	/// <summary>
	/// Provides methods to compare two templates or two fingerprints and return a single fingerprint match score indicating whether the probe fingerprint and the candidate fingerprint are derived from the same biometric source.
	/// </summary>
    /// <remarks>
    /// This matcher is legacy, as much faster and more accurate <see cref="NMatcher"/>() is available.
    /// </remarks>
    [Obsolete("Use NMatcher instead.")]
	public sealed class NFMatcher : NObject
	{
		/// <summary>
		/// Sets/gets matching threshold.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 200;
		/// <summary>
		/// Sets/gets maximal finger rotation.
		/// </summary>
		public const ushort ParameterMaximalRotation = 201;
		/// <summary>
		/// Sets/gets matching speed.
		/// </summary>
		public const ushort ParameterMatchingSpeed = 220;
        /// <summary>
        /// Gets or sets mode.
        /// </summary>
        public const ushort ParameterMode = 1000;

		/// <summary>
		/// Mode for all other devices.
		/// </summary>
		public const uint ModeGeneral = 0x00000000;
		/// <summary>
		/// Mode is tuned to work with DigitalPersona UareU series of fingerprint readers.
		/// </summary>
		public const uint ModeDigitalPersonaUareU = 0x00000064;
		/// <summary>
		/// Mode is tuned to work with Biometrika FX2000 series of fingerprint readers.
		/// </summary>
		public const uint ModeBiometrikaFX2000 = 0x000000C8;
		/// <summary>
		/// Mode is tuned to work with Biometrika FX3000 series of fingerprint readers.
		/// </summary>
		public const uint ModeBiometrikaFX3000 = 0x000000C9;
		/// <summary>
		/// Mode is tuned to work with Keytronic Secure Desktop series of fingerprint readers.
		/// </summary>
		public const uint ModeKeytronicSecureDesktop = 0x0000012C;
		/// <summary>
		/// Mode is tuned to work with Identix TouchView series of fingerprint readers.
		/// </summary>
		public const uint ModeIdentixTouchView = 0x00000190;
		/// <summary>
		/// Mode is tuned to work with Identix DFR2090 series of fingerprint readers.
		/// </summary>
		public const uint ModeIdentixDfr2090 = 0x00000191;
		/// <summary>
		/// Mode is tuned to work with Precise Biometrics 100CS reader.
		/// </summary>
		public const uint ModePreciseBiometrics100CS = 0x000001F4;
		/// <summary>
		/// Mode is tuned to work with UPEK TouchChip fingerprint reader.
		/// </summary>
		public const uint ModeUpekTouchChip = 0x00000258;
		/// <summary>
		/// Mode is tuned to work with Identicator Technology DF-90 reader.
		/// </summary>
		public const uint ModeIdenticatorTechnologyDF90 = 0x000002BC;
		/// <summary>
		/// Mode is tuned to work with Authentec AFS2 reader.
		/// </summary>
		public const uint ModeAuthentecAFS2 = 0x00000320;
		/// <summary>
		/// Mode is tuned to work with Authentec AES4000 reader.
		/// </summary>
		public const uint ModeAuthentecAes4000 = 0x0000032A;
		/// <summary>
		/// Mode is tuned to work with Authentec AES2501B reader.
		/// </summary>
		public const uint ModeAuthentecAes2501B = 0x0000032B;
		/// <summary>
		/// Mode is tuned to work with Atmel FingerChip reader.
		/// </summary>
		public const uint ModeAtmelFingerChip = 0x00000384;
		/// <summary>
		/// Mode is tuned to work with BMF BLP-100 series reader.
		/// </summary>
		public const uint ModeBmfBlp100 = 0x000003E8;
		/// <summary>
		/// Mode is tuned to work with SecuGen Hamster readers.
		/// </summary>
		public const uint ModeSecugenHamster = 0x0000044C;
		/// <summary>
		/// Mode is tuned to work with Ethentica readers.
		/// </summary>
		public const uint ModeEthentica = 0x000004B0;
		/// <summary>
		/// Mode is tuned to work with Cross Match Verifier 300 readers.
		/// </summary>
		public const uint ModeCrossMatchVerifier300 = 0x00000514;
		/// <summary>
		/// Mode is tuned to work with Nitgen readers.
		/// </summary>
		public const uint ModeNitgenFingkeyHamster = 0x00000578;
		/// <summary>
		/// Mode is tuned to work with Testech BioI reader.
		/// </summary>
		public const uint ModeTestechBioI = 0x000005DC;
		/// <summary>
		/// Mode is tuned to work with Digent Izzix reader.
		/// </summary>
		public const uint ModeDigentIzzix = 0x00000640;
		/// <summary>
		/// Mode is tuned to work with Startek FM200 reader.
		/// </summary>
		public const uint ModeStartekFM200 = 0x000006A4;
		/// <summary>
		/// Mode is tuned to work with Fujitsu readers.
		/// </summary>
		public const uint ModeFujitsuMbf200 = 0x00000708;
		/// <summary>
		/// Mode is tuned to work with Futronic readers.
		/// </summary>
		public const uint ModeFutronicFS80 = 0x0000076C;
		/// <summary>
		/// Mode is tuned to work with LighTuning readers.
		/// </summary>
		public const uint ModeLighTuningLttC500 = 0x000007D0;
		/// <summary>
		/// Mode is tuned to work with TacomaCMOS readers.
		/// </summary>
		public const uint ModeTacomaCmos = 0x00000834;

        /// <summary>
        /// Maps the native type of this class so that handles the library returns can be wrapped as
        /// NFMatcher objects. The registration in the static constructor depends on this import.
        /// </summary>
        [DllImport("NBiometrics")]
		private static extern int NFMatcherTypeOf(out HNObject hValue);

        /// <summary>
        /// Whether the matcher works on fingers or palms is fixed when the native object is
        /// created. Only IsPalm reads it back later, and no member changes it.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfmCreateEx(bool isPalm, out HNObject hMatcher);
        /// <summary>
        /// This overload passes IntPtr.Zero for the details pointer, so the native side is asked
        /// not to allocate match details. The out overload below is the one that receives a freshly
        /// allocated block.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, IntPtr ppMatchDetails, out int score);
        /// <summary>
        /// This overload returns a newly allocated details block. The caller wraps it with ownsData
        /// set to true, so it is released through NfmMatchDetailsFree when the wrapper is disposed.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, out IntPtr pMatchDetails, out int score);
        /// <summary>
        /// Passing IntPtr.Zero starts identification without asking for a details block.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, IntPtr ppMatchDetails);
        /// <summary>
        /// Returns a details block that the caller owns. That block is later refilled in place by
        /// each NfmIdentifyNextN call.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, out IntPtr pMatchDetails);
        /// <summary>
        /// pMatchDetails is passed by value here and is not an out parameter. The native call
        /// writes into a block that already exists, the one returned by IdentifyStart, or it
        /// receives IntPtr.Zero.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, IntPtr pMatchDetails, out int score);
        [DllImport("NBiometrics")]
        private static extern int NfmIdentifyEnd(HNObject hMatcher);

        [DllImport("NBiometrics")]
        private static extern int NfmIsPalm(HNObject hMatcher, out bool value);

        /// <summary>
        /// Creates the native handle before the private constructor runs. This lets the public
        /// constructors chain through this(...) with a handle that is already valid. If creation
        /// fails, NResult.Check throws, and no managed object is ever built.
        /// </summary>
        private static HNObject Create(bool isPalm)
        {
            HNObject hMatcher;
            NResult.Check(NfmCreateEx(isPalm, out hMatcher));
            return hMatcher;
        }

        static NFMatcher()
        {
            // The factory lambda lets the type map rebuild a managed NFMatcher from a bare native
            // handle. It uses the private constructor, which only accepts an existing handle.
            NTypeMap.Add(new GetObjectPlain(NFMatcherTypeOf), typeof(NFMatcher), h => new NFMatcher(h), new Type[0]);
        }

        /// <summary>
        /// Retrieves NType object that represents this class.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(NFMatcherTypeOf, true); } }

        /// <summary>
        /// Used by the public constructors and by the type map. The handle it receives is taken
        /// over by NObject.
        /// </summary>
        private NFMatcher(HNObject handle) : base(handle) { }

        /// <summary>
        /// Creates a fingerprint matcher, based on the 'General' devices calibration.
        /// </summary>
        public NFMatcher()
            : this(false)
        {
        }

        /// <summary>
        /// Creates a fingerprint matcher, based on the 'General' devices calibration.
        /// </summary>
        public NFMatcher(bool isPalm)
            : this(Create(isPalm))
        {
        }

        /// <summary>
        /// Compares two fingerprint templates and returns a similarity score - a number in a range from 0 to 100.
        /// </summary>
        /// <param name="template1">Template buffer.</param>
        /// <param name="template1Size">Template buffer size.</param>
        /// <param name="template2">Template buffer.</param>
        /// <param name="template2Size">Template buffer size.</param>
        /// <returns>Similarity score - a number in a range from 0 to 100.</returns>
        public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
        {
            // The third argument is false, so the buffers wrap the caller's memory and do not take
            // ownership of it. template1 must stay valid until the native call returns.
            using (NBuffer t1 = new NBuffer(template1, template1Size, false))
            using (NBuffer t2 = new NBuffer(template2, template2Size, false))
            {
                int score;
                // IntPtr.Zero means no match details are produced, so nothing needs freeing
                // afterwards.
                NResult.Check(NfmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, IntPtr.Zero, out score));
                return score;
            }
        }

        /// <summary>
        /// Compares two fingerprint templates and returns a similarity score - a number in a range from 0 to 100.
        /// </summary>
        /// <param name="template1">Template buffer.</param>
        /// <param name="template1Size">Template buffer size.</param>
        /// <param name="template2">Template buffer.</param>
        /// <param name="template2Size">Template buffer size.</param>
        /// <param name="matchDetails">Match details.</param>
        /// <returns>Similarity score - a number in a range from 0 to 100.</returns>
        public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NfmMatchDetails matchDetails)
        {
            // Both buffers wrap unmanaged memory that the caller owns. Only the NBuffer wrappers
            // are disposed when the using blocks end.
            using (NBuffer t1 = new NBuffer(template1, template1Size, false))
            using (NBuffer t2 = new NBuffer(template2, template2Size, false))
            {
                IntPtr pMatchDetails;
                int score;
                NResult.Check(NfmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, out pMatchDetails, out score));
                // ownsData is true, so disposing the returned details frees the native block. The
                // caller becomes responsible for disposing matchDetails.
                matchDetails = new NfmMatchDetails(pMatchDetails, true);
                return score;
            }
        }

        /// <summary>
        /// Compares two fingerprint templates and returns a similarity score - a number in a range from 0 to 100.
        /// </summary>
        /// <param name="template1">Template buffer.</param>
        /// <param name="template2">Template buffer.</param>
        /// <returns>Similarity score - a number in a range from 0 to 100.</returns>
        public int Verify(byte[] template1, byte[] template2)
        {
            // The buffers are built from managed arrays and are disposed right after the native
            // call. The score is copied out before that happens.
            using (NBuffer t1 = new NBuffer(template1))
            using (NBuffer t2 = new NBuffer(template2))
            {
                int score;
                NResult.Check(NfmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, IntPtr.Zero, out score));
                return score;
            }
        }

        /// <summary>
        /// Compares two fingerprint templates and returns a similarity score - a number in a range from 0 to 100.
        /// </summary>
        /// <param name="template1">Template buffer.</param>
        /// <param name="template2">Template buffer.</param>
        /// <param name="matchDetails">Match details.</param>
        /// <returns>Similarity score - a number in a range from 0 to 100.</returns>
        public int Verify(byte[] template1, byte[] template2, out NfmMatchDetails matchDetails)
        {
            using (NBuffer t1 = new NBuffer(template1))
            using (NBuffer t2 = new NBuffer(template2))
            {
                IntPtr pMatchDetails;
                int score;
                NResult.Check(NfmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, out pMatchDetails, out score));
                matchDetails = new NfmMatchDetails(pMatchDetails, true);
                return score;
            }
        }

        /// <summary>
        /// Initializes identification process to find the same body part as this template buffer correspond to among the candidate body part in identification list set to this matcher. 
        /// </summary>
        /// <param name="template">Probe template.</param>
        /// <param name="templateSize">Probe template size.</param>
        public void IdentifyStart(IntPtr template, int templateSize)
        {
            // The probe buffer is disposed when IdentifyStart returns. IdentifyNext therefore has
            // to pass the probe template again on every call.
            using (NBuffer t = new NBuffer(template, templateSize, false))
            {
                NResult.Check(NfmIdentifyStartN(SafeHandle, t.SafeHandle, IntPtr.Zero));
            }
        }

        /// <summary>
        /// Initializes identification process to find the same body part as this template buffer correspond to among the candidate body part in identification list set to this matcher. 
        /// </summary>
        /// <param name="template">Probe template.</param>
        /// <param name="templateSize">Probe template size.</param>
        /// <param name="matchDetails">Match details.</param>
        public void IdentifyStart(IntPtr template, int templateSize, out NfmMatchDetails matchDetails)
        {
            using (NBuffer t = new NBuffer(template, templateSize, false))
            {
                // The details block allocated here is meant to be handed to IdentifyNext. It is
                // refilled there, so each call does not need a new block.
                IntPtr pMatchDetails;
                NResult.Check(NfmIdentifyStartN(SafeHandle, t.SafeHandle, out pMatchDetails));
                matchDetails = new NfmMatchDetails(pMatchDetails, true);
            }
        }

        /// <summary>
        /// Initializes identification process to find the same body part as this template buffer correspond to among the candidate body part in identification list set to this matcher. 
        /// </summary>
        /// <param name="template">Probe template.</param>
        public void IdentifyStart(byte[] template)
        {
            using (NBuffer t = new NBuffer(template))
            {
                NResult.Check(NfmIdentifyStartN(SafeHandle, t.SafeHandle, IntPtr.Zero));
            }
        }

        /// <summary>
        /// Initializes identification process to find the same body part as this template buffer correspond to among the candidate body part in identification list set to this matcher. 
        /// </summary>
        /// <param name="template">Probe template.</param>
        /// <param name="matchDetails">Match details.</param>
        public void IdentifyStart(byte[] template, out NfmMatchDetails matchDetails)
        {
            using (NBuffer t = new NBuffer(template))
            {
                IntPtr pMatchDetails;
                NResult.Check(NfmIdentifyStartN(SafeHandle, t.SafeHandle, out pMatchDetails));
                matchDetails = new NfmMatchDetails(pMatchDetails, true);
            }
        }

        /// <summary>
        /// Continues identification process with this template as a probe using current identification list.
        /// </summary>
        /// <param name="template">Probe template.</param>
        /// <param name="templateSize">Probe template size.</param>
        /// <returns>Similarity score - a number in a range from -1 to 100.</returns>
        public int IdentifyNext(IntPtr template, int templateSize)
        {
            // Passing null skips the details entirely. The native call then gets IntPtr.Zero, and
            // Update is not run.
            return IdentifyNext(template, templateSize, null);
        }

        /// <summary>
        /// Continues identification process with this template as a probe using current identification list.
        /// </summary>
        /// <param name="template">Probe template.</param>
        /// <param name="templateSize">Probe template size.</param>
        /// <param name="matchDetails">Match details.</param>
        /// <returns>Similarity score - a number in a range from -1 to 100.</returns>
        public int IdentifyNext(IntPtr template, int templateSize, NfmMatchDetails matchDetails)
        {
                // Without details the score is still returned, within the documented range of -1
                // to 100.
                using (NBuffer t = new NBuffer(template, templateSize, false))
            {
                int score;
                // The native side writes into the existing block that matchDetails.PData points
                // to. The managed copy stays stale until Update runs.
                NResult.Check(NfmIdentifyNextN(SafeHandle, t.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
                if (matchDetails != null)
                {
                    // This copies the block the native call just refilled into the managed mirror.
                    // Without it, the Score, Rotation and other properties would still show the
                    // previous candidate.
                    matchDetails.Update();
                }
                return score;
            }
        }

        /// <summary>
        /// Continues identification process with this template as a probe using current identification list.
        /// </summary>
        /// <param name="template">Probe template.</param>
        /// <returns>Similarity score - a number in a range from -1 to 100.</returns>
        public int IdentifyNext(byte[] template)
        {
            return IdentifyNext(template, null);
        }

        /// <summary>
        /// Continues identification process with this template as a probe using current identification list.
        /// </summary>
        /// <param name="template">Probe template.</param>
        /// <param name="matchDetails">Match details.</param>
        /// <returns>Similarity score - a number in a range from -1 to 100.</returns>
        public int IdentifyNext(byte[] template, NfmMatchDetails matchDetails)
        {
            using (NBuffer t = new NBuffer(template))
            {
                int score;
                NResult.Check(NfmIdentifyNextN(SafeHandle, t.SafeHandle, matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
                if (matchDetails != null)
                {
                    matchDetails.Update();
                }
                return score;
            }
        }

        /// <summary>
        /// Cleans identification process.
        /// </summary>
        public void IdentifyEnd()
        {
            // Ends the identification that IdentifyStart began. Any details object created by
            // IdentifyStart is still owned by the caller and has to be disposed separately.
            NResult.Check(NfmIdentifyEnd(SafeHandle));
        }

        /// <summary>
        /// Gets value indicating whether matcher is for fingers or palms.
        /// </summary>
        public bool IsPalm
        {
            get
            {
                bool value;
                NResult.Check(NfmIsPalm(SafeHandle, out value));
                return value;
            }
        }

        /// <summary>
        /// Gets or sets similarity score.
        /// </summary>
        public int MatchingThreshold
        {
            // Parameters are read and written by numeric ID through NObject. The generic type must
            // match the native type of that ID, for example int for the threshold and byte for
            // rotation.
            get { return GetParameter<int>(ParameterMatchingThreshold); }
            set { SetParameter(ParameterMatchingThreshold, value); }
        }

        /// <summary>
        /// Gets or sets maximal allowed rotation.
        /// </summary>
        public byte MaximalRotation
        {
            get { return GetParameter<byte>(ParameterMaximalRotation); }
            set { SetParameter(ParameterMaximalRotation, value); }
        }

        /// <summary>
        /// Gets or sets matching speed.
        /// </summary>
        public NfmSpeed MatchingSpeed
        {
            // The speed is stored natively as an int and is cast to the enum on both the get and
            // the set. An out-of-range native value would come back as an enum value with no name.
            get { return (NfmSpeed)GetParameter<int>(ParameterMatchingSpeed); }
            set { SetParameter(ParameterMatchingSpeed, (int)value); }
        }

        /// <summary>
        /// Gets or sets mode.
        /// </summary>
        public uint Mode
        {
            // The mode is one of the Mode... constants above, for example ModeGeneral (0) or
            // ModeUpekTouchChip (0x258 = 600).
            get { return GetParameter<uint>(ParameterMode); }
            set { SetParameter(ParameterMode, value); }
        }
	}

    /// <summary>
    /// Details of fingerprint matching process.
    /// </summary>
    public class NfmMatchDetails : NInfoObject
    {
        /// <summary>
        /// Returns a newly allocated details block that the caller owns. The Deserialize overloads
        /// wrap it with ownsData set to true.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfmMatchDetailsDeserializeN(HNObject hBuffer, out IntPtr pMatchDetails);
        [DllImport("NBiometrics")]
        private static extern int NfmMatchDetailsDeserializeFromStream(HNObject hStream, out IntPtr pMatchDetails);
        /// <summary>
        /// Releases blocks allocated by the native side. FreeData calls it when an owning wrapper
        /// is disposed.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern void NfmMatchDetailsFree(IntPtr pMatchDetails);
        [DllImport("NBiometrics")]
        private static extern int NfmMatchDetailsSerializeN(IntPtr pMatchDetails, out HNObject hBuffer);
        [DllImport("NBiometrics")]
        private static extern int NfmMatchDetailsSerializeToStream(IntPtr pMatchDetails, HNObject hStream);

        /// <summary>
        /// This function deserializes the match details that was serialized with NfmMatchDetailsSerialize function. 
        /// </summary>
        /// <param name="pBuffer">Serialized match details.</param>
        /// <param name="bufferSize">Serialized match details size.</param>
        /// <returns>The function returns the deserialized match details.</returns>
        public static NfmMatchDetails Deserialize(IntPtr pBuffer, int bufferSize)
        {
            // The NBuffer only wraps the caller's memory. Disposing it after the native call
            // returns does not affect the deserialized details, which live in their own
            // allocation.
            using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
            {
                return Deserialize(buffer);
            }
        }

        /// <summary>
        /// This function deserializes the match details that was serialized with NfmMatchDetailsSerialize function. 
        /// </summary>
        /// <param name="buffer">Serialized match details.</param>
        /// <returns>The function returns the deserialized match details.</returns>
        public static NfmMatchDetails Deserialize(byte[] buffer)
        {
            using (NBuffer nBuffer = new NBuffer(buffer))
            {
                return Deserialize(nBuffer);
            }
        }

        /// <summary>
        /// This function deserializes the match details that was serialized with NfmMatchDetailsSerialize function. 
        /// </summary>
        /// <param name="buffer">Serialized match details.</param>
        /// <returns>The function returns the deserialized match details.</returns>
        public static NfmMatchDetails Deserialize(NBuffer buffer)
        {
            // Explicit null check. Without it, buffer.SafeHandle would throw
            // NullReferenceException instead of ArgumentNullException.
            if (buffer == null) throw new ArgumentNullException("buffer");

            IntPtr pMatchDetails;
            NResult.Check(NfmMatchDetailsDeserializeN(buffer.SafeHandle, out pMatchDetails));
            return new NfmMatchDetails(pMatchDetails, true);
        }

        /// <summary>
        /// This function deserializes the match details that was serialized with NfmMatchDetailsSerialize function. 
        /// </summary>
        /// <param name="stream">Serialized match details.</param>
        /// <returns>The function returns the deserialized match details.</returns>
        public static NfmMatchDetails Deserialize(Stream stream)
        {
            // The NStream wrapper is disposed after deserializing. The managed stream it wraps is
            // passed in by the caller.
            using (NStream nStream = NStream.FromStream(stream))
            {
                IntPtr pMatchDetails;
                NResult.Check(NfmMatchDetailsDeserializeFromStream(nStream.SafeHandle, out pMatchDetails));
                return new NfmMatchDetails(pMatchDetails, true);
            }
        }

        /// <summary>
        /// This is the managed mirror of the native block. It is filled by Update and is set to
        /// null by ResetData once the object is released.
        /// </summary>
        private MatchDetailsData data = new MatchDetailsData();

        /// <summary>
        /// Constructs management class from native data.
        /// </summary>
        /// <param name="pData">Match details.</param>
        /// <param name="ownsData">Indicating whether the data is dispose able by this object.</param>
        protected internal NfmMatchDetails(IntPtr pData, bool ownsData) : base(pData, ownsData)
        {
            // Reads the native data immediately, so the properties are valid right after
            // construction.
            Update();
        }

        /// <summary>
        /// Copies the current native struct into data. It has to be called again every time native
        /// code rewrites the block, as IdentifyNext does.
        /// </summary>
        internal void Update()
        {
            UpdateData(data);
        }

        /// <summary>
        /// Re-exposes the base pointer as internal, so the matcher classes can pass the block to
        /// native calls to be refilled.
        /// </summary>
        internal IntPtr PData
        {
            get { return base.PData; }
        }

        /// <summary>
        /// Called by the base class to release native pointer.
        /// </summary>
        /// <param name="pData">Native pointer to be freed.</param>
        protected override void FreeData(IntPtr pData)
        {
            // Runs only for blocks this object owns, as decided by ownsData or IsOwned in the base
            // class.
            NfmMatchDetailsFree(pData);
        }

        /// <summary>
        /// Releases references to data object.
        /// </summary>
        protected override void ResetData()
        {
            // After reset, data is null. Access through Data goes through Check first.
            data = null;
        }

        /// <summary>
        /// Gets the match details data.
        /// </summary>
        protected MatchDetailsData Data
        {
            get
            {
                // Check runs before data is returned, so the properties fail through the base
                // class once the object has been released, and do not read a null mirror.
                Check();
                return data;
            }
        }

        /// <summary>
        /// This function serializes the match details into a memory buffer. 
        /// </summary>
        /// <returns>The function returns a memory buffer containing serialized match details.</returns>
        public NBuffer Serialize()
        {
            HNObject hBuffer;

            // The native call reads the block through PData.
            NResult.Check(NfmMatchDetailsSerializeN(PData, out hBuffer));

            // KeepAlive keeps this wrapper, and the native block it may free, reachable until the
            // serialize call has finished.
            GC.KeepAlive(this);

            try
            {
                // If wrapping the new handle fails, the raw handle is disposed and the exception
                // is rethrown, so the native buffer is not leaked.
                return NObject.FromHandle<NBuffer>(hBuffer);
            }
            catch
            {
                hBuffer.Dispose();
                throw;
            }
        }

        /// <summary>
        /// This function serializes the match details into an output stream. 
        /// </summary>
        /// <param name="stream">Stream to write match details into.</param>
        public void Serialize(Stream stream)
        {
            using (NStream nStream = NStream.FromStream(stream))
            {
                // KeepAlive below keeps the native block alive until the stream write has
                // finished.
                NResult.Check(NfmMatchDetailsSerializeToStream(PData, nStream.SafeHandle));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Checks if their is information about palm or fingerprint.
        /// </summary>
        public bool IsPalm
        {
            get { return Data.IsPalm; }
        }

        /// <summary>
        /// Gets score.
        /// </summary>
        public int Score
        {
            get { return Data.Score; }
        }

        /// <summary>
        /// Gets center X.
        /// </summary>
        public int CenterX
        {
            get { return Data.CenterX; }
        }

        /// <summary>
        /// Gets center Y.
        /// </summary>
        public int CenterY
        {
            get { return Data.CenterY; }
        }

        /// <summary>
        /// Gets raw rotation.
        /// </summary>
        public byte RawRotation
        {
            get { return Data.Rotation; }
        }

        /// <summary>
        /// Gets rotation.
        /// </summary>
        public double Rotation
        {
            // The raw byte counts steps of pi/128 radians, so 256 steps make a full turn. For
            // example, raw 64 gives 64*pi/128 = pi/2, which is 90 degrees. The maximum raw value,
            // 255, gives about 6.26 rad.
            get { return this.Data.Rotation * Math.PI / 128; }
        }

        /// <summary>
        /// Gets translation X.
        /// </summary>
        public int TranslationX
        {
            get { return Data.TranslationX; }
        }

        /// <summary>
        /// Gets translation Y.
        /// </summary>
        public int TranslationY
        {
            get { return Data.TranslationY; }
        }

        /// <summary>
        /// Gets paired minutiae.
        /// </summary>
        public NIndexPair[] MatedMinutiae
        {
            get
            {
                // A count of -1 means the mate list is not available, and null is returned in that
                // case. A count of 0 still returns an array, which is empty.
                if (Data.MatedMinutiaCount != -1)
                {
                    // The pairs are copied out of native memory, so the array returned does not
                    // change when the block is later refilled.
                    return NCore.GetArray<NIndexPair>(Data.MatedMinutiae, Data.MatedMinutiaCount);
                }
                return null;
            }
        }

        /// <summary>
        /// The field order and types must exactly match the native struct, because Update copies
        /// the memory into this class field by field. Reordering or retyping a field corrupts every
        /// value after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected sealed class MatchDetailsData
        {
            internal bool IsPalm;
            internal int Score;
            internal int CenterX;
            internal int CenterY;
            internal byte Rotation;
            internal int TranslationX;
            internal int TranslationY;
            internal int MatedMinutiaCount;
            internal IntPtr MatedMinutiae = IntPtr.Zero;
        }
    }
}
