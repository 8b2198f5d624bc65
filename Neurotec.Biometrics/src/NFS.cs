using System;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Interop;
using Neurotec.Collections;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Provides methods to compare two multi-finger templates or six-finger fingerprints and return a single match score indicating whether the probe fingerprint and the candidate fingerprint are derived from the same fingerprint source. 
	/// </summary>
    [Obsolete("Use NMatcher instead.")]
	public sealed class NfsMatcher : NObject
	{
		/// <summary>
		/// No information available.
		/// </summary>
		public const ushort PartNone = 0;

		/// <summary>
		/// NFMatcher information is available.
		/// </summary>
		public const ushort PartNfm = 1;

		/// <summary>
		/// Sets/gets matching threshold.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 100;

		/// <summary>
		/// Sets/gets minimal count of matching fingers.
		/// </summary>
		public const ushort ParameterMinMatchedFingerCount = 201;

		/// <summary>
		/// Sets/gets minimal matching threshold used to match each finger.
		/// </summary>
		public const ushort ParameterMinMatchedFingerCountThreshold = 202;

        /// <summary>
        /// Maps the native type, so the type map can turn native handles into NfsMatcher objects.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfsMatcherTypeOf(out HNObject hValue);

        /// <summary>
        /// Whether the matcher works on fingers or palms is fixed when the matcher is created.
        /// IsPalm reads it back.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfsmCreateEx(bool isPalm, out HNObject hMatcher);
        /// <summary>
        /// IntPtr.Zero means no match details are allocated. The out overload below returns a block
        /// that the caller owns.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfsmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, IntPtr ppMatchDetails, out int score);
        [DllImport("NBiometrics")]
        private static extern int NfsmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, out IntPtr pMatchDetails, out int score);
        [DllImport("NBiometrics")]
        private static extern int NfsmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, IntPtr ppMatchDetails);
        [DllImport("NBiometrics")]
        private static extern int NfsmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, out IntPtr pMatchDetails);
        /// <summary>
        /// The details pointer is passed by value. Native code refills the block that IdentifyStart
        /// returned, and does not allocate a new one.
        /// </summary>
        [DllImport("NBiometrics")]
        private static extern int NfsmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, IntPtr pMatchDetails, out int score);
        [DllImport("NBiometrics")]
        private static extern int NfsmIdentifyEnd(HNObject hMatcher);

        [DllImport("NBiometrics")]
        private static extern int NfsmIsPalm(HNObject hMatcher, out bool value);

        /// <summary>
        /// Creates the native handle before construction, so a failure throws before any managed
        /// object exists.
        /// </summary>
        private static HNObject Create(bool isPalm)
        {
            HNObject hMatcher;
            NResult.Check(NfsmCreateEx(isPalm, out hMatcher));
            return hMatcher;
        }

        static NfsMatcher()
        {
            // Registers the factory that wraps existing native handles through the private
            // constructor.
            NTypeMap.Add(new GetObjectPlain(NfsMatcherTypeOf), typeof(NfsMatcher), h => new NfsMatcher(h), new Type[0]);
        }

        /// <summary>
        /// Retrieves NType object that represents this class.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(NfsMatcherTypeOf, true); } }

        private NfsMatcher(HNObject handle) : base(handle) { }

        /// <summary>
        /// INITIALIZES A NEW INSTANCE OF THE NFS MATCHER CLASS.
        /// </summary>
        public NfsMatcher()
            : this(false)
        {
        }

        /// <summary>
        /// INITIALIZES A NEW INSTANCE OF THE NFS MATCHER CLASS.
        /// </summary>
        public NfsMatcher(bool isPalm)
            : this(Create(isPalm))
        {
        }


        /// <summary>
        /// This function compares two fingerprint templates and returns a similarity score - a number in a range from 1 to 100. 
        /// </summary>
        public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
        {
            // The wrappers do not own the caller's memory. It must stay valid for the duration of
            // the call.
            using (NBuffer t1 = new NBuffer(template1, template1Size, false))
            using (NBuffer t2 = new NBuffer(template2, template2Size, false))
            {
                int score;
                NResult.Check(NfsmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, System.IntPtr.Zero, out score));
                return score;
            }
        }

        /// <summary>
        /// This function compares two fingerprint templates and returns a similarity score - a number in a range from 1 to 100. 
        /// </summary>
        public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NfsmMatchDetails matchDetails)
        {
            using (NBuffer t1 = new NBuffer(template1, template1Size, false))
            using (NBuffer t2 = new NBuffer(template2, template2Size, false))
            {
                IntPtr pMatchDetails;
                int score;
                NResult.Check(NfsmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, out pMatchDetails, out score));
                // ownsData is true, so the caller must dispose matchDetails to free the native
                // block.
                matchDetails = new NfsmMatchDetails(pMatchDetails, true);
                return score;
            }
        }

        /// <summary>
        /// This function compares two fingerprint templates and returns a similarity score - a number in a range from 1 to 100. 
        /// </summary>
        public int Verify(byte[] template1, byte[] template2)
        {
            using (NBuffer t1 = new NBuffer(template1))
            using (NBuffer t2 = new NBuffer(template2))
            {
                int score;
                NResult.Check(NfsmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, System.IntPtr.Zero, out score));
                return score;
            }
        }

        /// <summary>
        /// This function compares two fingerprint templates and returns a similarity score - a number in a range from 1 to 100. 
        /// </summary>
        public int Verify(byte[] template1, byte[] template2, out NfsmMatchDetails matchDetails)
        {
            using (NBuffer t1 = new NBuffer(template1))
            using (NBuffer t2 = new NBuffer(template2))
            {
                IntPtr pMatchDetails;
                int score;
                NResult.Check(NfsmVerifyN(SafeHandle, t1.SafeHandle, t2.SafeHandle, out pMatchDetails, out score));
                matchDetails = new NfsmMatchDetails(pMatchDetails, true);
                return score;
            }
        }

        /// <summary>
        /// This function initializes identification process to find the same fingerprint as this template buffer corresponds to among candidate templates in identification list set to this matcher. 
        /// </summary>
        public void IdentifyStart(IntPtr template, int templateSize)
        {
            // The probe buffer is disposed on return, so each IdentifyNext call must pass the
            // probe again.
            using (NBuffer t = new NBuffer(template, templateSize, false))
            {
                NResult.Check(NfsmIdentifyStartN(SafeHandle, t.SafeHandle, System.IntPtr.Zero));
            }
        }

        /// <summary>
        /// This function initializes identification process to find the same fingerprint as this template buffer corresponds to among candidate templates in identification list set to this matcher. 
        /// </summary>
        public void IdentifyStart(IntPtr template, int templateSize, out NfsmMatchDetails matchDetails)
        {
            using (NBuffer t = new NBuffer(template, templateSize, false))
            {
                IntPtr pMatchDetails;
                NResult.Check(NfsmIdentifyStartN(SafeHandle, t.SafeHandle, out pMatchDetails));
                matchDetails = new NfsmMatchDetails(pMatchDetails, true);
            }
        }

        /// <summary>
        /// This function initializes identification process to find the same fingerprint as this template buffer corresponds to among candidate templates in identification list set to this matcher. 
        /// </summary>
        public void IdentifyStart(byte[] template)
        {
            using (NBuffer t = new NBuffer(template))
            {
                NResult.Check(NfsmIdentifyStartN(SafeHandle, t.SafeHandle, System.IntPtr.Zero));
            }
        }

        /// <summary>
        /// This function initializes identification process to find the same fingerprint as this template buffer corresponds to among candidate templates in identification list set to this matcher. 
        /// </summary>
        public void IdentifyStart(byte[] template, out NfsmMatchDetails matchDetails)
        {
            using (NBuffer t = new NBuffer(template))
            {
                IntPtr pMatchDetails;
                NResult.Check(NfsmIdentifyStartN(SafeHandle, t.SafeHandle, out pMatchDetails));
                matchDetails = new NfsmMatchDetails(pMatchDetails, true);
            }
        }

        /// <summary>
        /// This functions continues identification process with this template as a probe using current identification list. 
        /// </summary>
        public int IdentifyNext(IntPtr template, int templateSize)
        {
            return IdentifyNext(template, templateSize, null);
        }

        /// <summary>
        /// This functions continues identification process with this template as a probe using current identification list. 
        /// </summary>
        public int IdentifyNext(IntPtr template, int templateSize, NfsmMatchDetails matchDetails)
        {
            using (NBuffer t = new NBuffer(template, templateSize, false))
            {
                int score;
                // The native side refills the block at matchDetails.PData. The managed view only
                // changes after Update.
                NResult.Check(NfsmIdentifyNextN(SafeHandle, t.SafeHandle, matchDetails == null ? System.IntPtr.Zero : matchDetails.PData, out score));
                if (matchDetails != null)
                {
                    // Refreshes the managed mirror, and through NfsmFingerMatchDetails.Update the
                    // nested NFM details, from the block that was just rewritten.
                    matchDetails.Update();
                }
                return score;
            }
        }

        /// <summary>
        /// This functions continues identification process with this template as a probe using current identification list. 
        /// </summary>
        public int IdentifyNext(byte[] template)
        {
            return IdentifyNext(template, null);
        }

        /// <summary>
        /// This functions continues identification process with this template as a probe using current identification list. 
        /// </summary>
        public int IdentifyNext(byte[] template, NfsmMatchDetails matchDetails)
        {
            using (NBuffer t = new NBuffer(template))
            {
                int score;
                NResult.Check(NfsmIdentifyNextN(SafeHandle, t.SafeHandle, matchDetails == null ? System.IntPtr.Zero : matchDetails.PData, out score));
                if (matchDetails != null)
                {
                    matchDetails.Update();
                }
                return score;
            }
        }

        /// <summary>
        /// This function ends identification process. 
        /// </summary>
        public void IdentifyEnd()
        {
            // Ends the session. Details from IdentifyStart still have to be disposed by the
            // caller.
            NResult.Check(NfsmIdentifyEnd(SafeHandle));
        }

        /// <summary>
        /// Returns true if matcher is for palms; false if matcher is for fingers.
        /// </summary>
        public bool IsPalm
        {
            get
            {
                bool value;
                NResult.Check(NfsmIsPalm(SafeHandle, out value));
                return value;
            }
        }

        /// <summary>
        /// Gets or sets matching threshold.
        /// </summary>
        public int MatchingThreshold
        {
            // PartNone addresses the matcher's own parameters. The NFM properties below use
            // PartNfm, which lets the same IDs as NFMatcher reach the embedded finger matcher.
            get { return GetParameter<int>(PartNone, ParameterMatchingThreshold); }
            set { SetParameter(PartNone, ParameterMatchingThreshold, value); }
        }

        /// <summary>
        /// Gets or sets minimal count of matching fingers.
        /// </summary>
        public int MinMatchedFingerCount
        {
            get { return GetParameter<int>(PartNone, ParameterMinMatchedFingerCount); }
            set { SetParameter(PartNone, ParameterMinMatchedFingerCount, value); }
        }

        /// <summary>
        /// Gets or sets minimal matching threshold used to match each finger.
        /// </summary>
        public int MinMatchedFingerCountThreshold
        {
            get { return GetParameter<int>(PartNone, ParameterMinMatchedFingerCountThreshold); }
            set { SetParameter(PartNone, ParameterMinMatchedFingerCountThreshold, value); }
        }

        // NFM
        /// <summary>
        /// Gets or sets maximal allowed rotation.
        /// </summary>
        public byte NfmMaximalRotation
        {
            // The parameter ID is borrowed from NFMatcher (201) and is scoped by PartNfm, so it
            // does not clash with ParameterMinMatchedFingerCount, which is also 201 but under
            // PartNone.
            get { return GetParameter<byte>(PartNfm, NFMatcher.ParameterMaximalRotation); }
            set { SetParameter(PartNfm, NFMatcher.ParameterMaximalRotation, value); }
        }

        /// <summary>
        /// Gets or sets NFM matching speed.
        /// </summary>
        public NfmSpeed NfmMatchingSpeed
        {
            // Stored natively as an int and cast to the enum in both directions, the same as
            // NFMatcher.MatchingSpeed.
            get { return (NfmSpeed)GetParameter<int>(PartNfm, NFMatcher.ParameterMatchingSpeed); }
            set { SetParameter(PartNfm, NFMatcher.ParameterMatchingSpeed, (int)value); }
        }

        /// <summary>
        /// Gets or sets mode.
        /// </summary>
        public uint NfmMode
        {
            get { return GetParameter<uint>(PartNfm, NFMatcher.ParameterMode); }
            set { SetParameter(PartNfm, NFMatcher.ParameterMode, value); }
        }
	}

    /// <summary>
    /// Represents information defined by the matching process of two fingerprints.
    /// </summary>
    public sealed class NfsmFingerMatchDetails : MarshalByRefObject
    {
        /// <summary>
        /// The layout must mirror one native per-finger entry. Its marshaled size is used to step
        /// through the array of entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private sealed class FingerMatchDetailsData
        {
            internal int Score;
            internal int MatchedIndex;
            internal IntPtr NfmMatchDetails = System.IntPtr.Zero;
        }

        /// <summary>
        /// Wraps a nested NFM block without owning it (ownsData is false). The memory belongs to
        /// the enclosing NfsmMatchDetails.
        /// </summary>
        private sealed class FingerNfmMatchDetails : NfmMatchDetails
        {
            internal NfsmMatchDetails owner;

            public FingerNfmMatchDetails(IntPtr pData, NfsmMatchDetails owner)
                : base(pData, false)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The block counts as owned while the owner is set. Dispose clears owner first, so the
            /// nested wrapper can be released on its own.
            /// </summary>
            protected override bool IsOwned
            {
                get { return owner != null; }
            }
        }

        private NfsmMatchDetails owner;
        private IntPtr pData;
        private FingerNfmMatchDetails nfmMatchDetails;

        private FingerMatchDetailsData data = new FingerMatchDetailsData();

        /// <summary>
        /// pData is passed by ref, and after reading it is moved past this entry. A loop building
        /// several entries therefore lands on the next one each time.
        /// </summary>
        internal NfsmFingerMatchDetails(ref IntPtr pData, NfsmMatchDetails owner)
        {
            this.owner = owner;
            this.pData = pData;
            // Update must run before the nested pointer is read below, because
            // data.NfmMatchDetails is only filled by the marshal copy.
            Update();
            // The step is the marshaled struct size. For example, on 64-bit this is 4 + 4 + 8 = 16
            // bytes per entry.
            pData = System.IntPtr.Add(pData, Marshal.SizeOf(typeof(FingerMatchDetailsData)));
            // A null native pointer means this finger has no NFM details, and the property then
            // returns null.
            nfmMatchDetails = data.NfmMatchDetails == System.IntPtr.Zero ? null : new FingerNfmMatchDetails(data.NfmMatchDetails, owner);
        }

        internal void Dispose()
        {
            if (nfmMatchDetails != null)
            {
                // The owner is cleared before Dispose, so IsOwned is false while the nested
                // wrapper releases itself.
                nfmMatchDetails.owner = null;
                nfmMatchDetails.Dispose();
                nfmMatchDetails = null;
            }
            data = null;
        }

        internal void Update()
        {
            // Overwrites data in place from native memory. It must run after every native refill
            // of the owner's block.
            Marshal.PtrToStructure(pData, data);
            if (nfmMatchDetails != null)
            {
                nfmMatchDetails.Update();
            }
        }

        /// <summary>
        /// Gets score.
        /// </summary>
        public int Score
        {
            get
            {
                // Every accessor checks the owner first, so a disposed NfsmMatchDetails makes
                // these properties fail and prevents reading freed memory.
                owner.CheckInternal();
                return data.Score;
            }
        }

        /// <summary>
        /// Gets matched index.
        /// </summary>
        public int MatchedIndex
        {
            get
            {
                owner.CheckInternal();
                return data.MatchedIndex;
            }
        }

        /// <summary>
        /// Gets NFM match details.
        /// </summary>
        public NfmMatchDetails NfmMatchDetails
        {
            get
            {
                owner.CheckInternal();
                return nfmMatchDetails;
            }
        }
    }
}
