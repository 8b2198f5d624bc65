/*
 * Wraps a match-details record held in native NBiometrics memory, letting callers deserialize it
 * from unmanaged memory, a byte array, an NBuffer or a Stream, and serialize it back. The
 * constructor copies the native struct into a managed MatchDetailsData through UpdateData. It then
 * builds a child wrapper for each non-zero pointer in that struct (fingers, faces, irises, palms),
 * each pointing back to this object as its owner. Update refreshes the struct and then each child.
 * Dispose detaches and disposes the children before the base class releases the record through
 * NMMatchDetailsFree.
 */
using System;
using System.IO;
using Neurotec.Interop;
using Neurotec.IO;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
    public class NMMatchDetails : NInfoObject
    {
        /// <summary>
        /// Child wrappers over pointers inside the native record; each stays null when the matching
        /// pointer in data is zero.
        /// </summary>
        private NMFingersMatchDetails fingersMatchDetails;
        private NMFacesMatchDetails facesMatchDetails;
        private NMIrisesMatchDetails irisesMatchDetails;
        /// <summary>
        /// Palms reuse the fingers wrapper type, so PalmsMatchDetails is exposed as
        /// NfsmMatchDetails.
        /// </summary>
        private NMFingersMatchDetails palmsMatchDetails;

        #region Native methods

        [DllImport("NBiometrics", EntryPoint = "NMMatchDetailsDeserializeN")]
        private static extern int NMMatchDetailsDeserializeN(HNObject hBuffer, out IntPtr pMatchDetails);

        [DllImport("NBiometrics", EntryPoint = "NMMatchDetailsDeserializeFromStream")]
        private static extern int NMMatchDetailsDeserializeFromStream(HNObject hStream, out IntPtr pMatchDetails);

        [DllImport("NBiometrics", EntryPoint = "NMMatchDetailsFree")]
        private static extern void NMMatchDetailsFree(IntPtr pMatchDetails);

        [DllImport("NBiometrics", EntryPoint = "NMMatchDetailsSerializeN")]
        private static extern int NMMatchDetailsSerializeN(IntPtr pMatchDetails, out HNObject hBuffer);

        [DllImport("NBiometrics", EntryPoint = "NMMatchDetailsSerializeToStream")]
        private static extern int NMMatchDetailsSerializeToStream(IntPtr pMatchDetails, HNObject hStream);

        #endregion

        /// <summary>
        /// The NBuffer over the caller's memory is disposed when this method returns; the result
        /// owns the record returned by the native call, not this buffer.
        /// </summary>
        public static NMMatchDetails Deserialize(IntPtr pBuffer, int bufferSize)
        {
            using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
            {
                return Deserialize(buffer);
            }
        }

        public static NMMatchDetails Deserialize(byte[] buffer)
        {
            using (NBuffer nBuffer = new NBuffer(buffer))
            {
                return Deserialize(nBuffer);
            }
        }

        /// <summary>
        /// The native status goes through NResult.Check before the pointer is wrapped, so a failing
        /// call throws and no wrapper is built. Passing true makes the new object free the record
        /// later through FreeData.
        /// </summary>
        public static NMMatchDetails Deserialize(NBuffer buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            IntPtr pMatchDetails;
            NResult.Check(NMMatchDetailsDeserializeN(buffer.SafeHandle, out pMatchDetails));
            return new NMMatchDetails(pMatchDetails, true);
        }

        /// <summary>
        /// The NStream adapter is disposed once the native read returns; the result owns the
        /// returned record.
        /// </summary>
        public static NMMatchDetails Deserialize(Stream stream)
        {
            using (NStream nstream = NStream.FromStream(stream))
            {
                IntPtr pMatchDetails;
                NResult.Check(NMMatchDetailsDeserializeFromStream(nstream.SafeHandle, out pMatchDetails));
                return new NMMatchDetails(pMatchDetails, true);
            }
        }

        #region Protected classes

        #region FINGERS_MATCH_DETAILS

        /// <summary>
        /// Passes false to the base constructor so the child never frees the memory, which belongs
        /// to the parent record; IsOwned reports true only while owner is set.
        /// </summary>
        private sealed class NMFingersMatchDetails : NfsmMatchDetails
        {
            internal NMMatchDetails owner;

            #region Public constructor

            public NMFingersMatchDetails(IntPtr pData, NMMatchDetails owner)
                : base(pData, false)
            {
                this.owner = owner;
            }

            #endregion

            #region Protected methods

            protected override bool IsOwned
            {
                get { return owner != null; }
            }

            #endregion
        }
        #endregion

        #region FACES_MATCH_DETAILS

        /// <summary>
        /// Same pattern as the fingers wrapper, over a faces pointer from the parent record.
        /// </summary>
        private sealed class NMFacesMatchDetails : NlsmMatchDetails
        {
            internal NMMatchDetails owner;

            #region Public Constructor

            public NMFacesMatchDetails(IntPtr pData, NMMatchDetails owner)
                : base(pData, false)
            {
                this.owner = owner;
            }

            #endregion

            #region Protected methods

            protected override bool IsOwned
            {
                get
                {
                    return owner != null;
                }
            }

            #endregion
        }

        #endregion

        #region IRISES_MATCH_DETAILS

        /// <summary>
        /// Same pattern as the fingers wrapper, over an irises pointer from the parent record.
        /// </summary>
        private sealed class NMIrisesMatchDetails : NesmMatchDetails
        {
            internal NMMatchDetails owner;

            #region Public Constructor

            public NMIrisesMatchDetails(IntPtr pData, NMMatchDetails owner)
                : base(pData, false)
            {
                this.owner = owner;
            }

            #endregion

            #region Protected methods

            protected override bool IsOwned
            {
                get
                {
                    return owner != null;
                }
            }
            #endregion
        }

        #endregion

        #region MATCH_DETAILS_DATA

        /// <summary>
        /// Sequential layout lets UpdateData fill the fields in declared order, a score followed by
        /// four pointers; reordering fields would shift every value read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected sealed class MatchDetailsData
        {
            internal Int32 Score;
            internal IntPtr FingersMatchDetails = IntPtr.Zero;
            internal IntPtr FacesMatchDetails = IntPtr.Zero;
            internal IntPtr IrisesMatchDetails = IntPtr.Zero;
            internal IntPtr PalmsMatchDetails = IntPtr.Zero;
        }
        #endregion

        #endregion

        /// <summary>
        /// Filled in place by each Update; ResetData sets it to null.
        /// </summary>
        private MatchDetailsData data = new MatchDetailsData();

        #region Protected constructor

        /// <summary>
        /// Update has to run first because it fills the pointers the next lines test. At this point
        /// every child field is still null, so Update only refreshes data.
        /// </summary>
        protected internal NMMatchDetails(IntPtr pData, bool ownsData)
            : base(pData, ownsData)
        {
            Update();

            // A zero pointer gives a null child, so callers of the public getters must expect null
            // for a modality absent from the record.
            fingersMatchDetails = data.FingersMatchDetails == IntPtr.Zero ? null : new NMFingersMatchDetails(data.FingersMatchDetails, this);
            facesMatchDetails = data.FacesMatchDetails == IntPtr.Zero ? null : new NMFacesMatchDetails(data.FacesMatchDetails, this);
            irisesMatchDetails = data.IrisesMatchDetails == IntPtr.Zero ? null : new NMIrisesMatchDetails(data.IrisesMatchDetails, this);
            palmsMatchDetails = data.PalmsMatchDetails == IntPtr.Zero ? null : new NMFingersMatchDetails(data.PalmsMatchDetails, this);
        }

        #endregion

        #region Internal override methods

        /// <summary>
        /// The parent struct is refreshed before the children, so the child wrappers update after
        /// the parent's copy is current.
        /// </summary>
        internal void Update()
        {
            UpdateData(data);
            if (fingersMatchDetails != null) fingersMatchDetails.Update();
            if (facesMatchDetails != null) facesMatchDetails.Update();
            if (irisesMatchDetails != null) irisesMatchDetails.Update();
            if (palmsMatchDetails != null) palmsMatchDetails.Update();
        }

        /// <summary>
        /// Exposes the base pointer to other code in the assembly.
        /// </summary>
        internal IntPtr PData { get { return base.PData; } }

        #endregion

        #region Protected override methods

        /// <summary>
        /// Native records are released only through the library's own free routine.
        /// </summary>
        protected override void FreeData(IntPtr pData)
        {
            NMMatchDetailsFree(pData);
        }

        protected override void ResetData()
        {
            data = null;
        }

        /// <summary>
        /// Each child's owner is cleared before its Dispose so that it reports IsOwned as false
        /// while being disposed. The fields are nulled whether or not disposing is true, and the
        /// base call comes last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (fingersMatchDetails != null)
                {
                    fingersMatchDetails.owner = null;
                    fingersMatchDetails.Dispose();
                }
                if (facesMatchDetails != null)
                {
                    facesMatchDetails.owner = null;
                    facesMatchDetails.Dispose();
                }
                if (irisesMatchDetails != null)
                {
                    irisesMatchDetails.owner = null;
                    irisesMatchDetails.Dispose();
                }
                if (palmsMatchDetails != null)
                {
                    palmsMatchDetails.owner = null;
                    palmsMatchDetails.Dispose();
                }
            }

            fingersMatchDetails = null;
            facesMatchDetails = null;
            irisesMatchDetails = null;
            palmsMatchDetails = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Check runs before the cached struct is returned, so Score goes through the same check as
        /// the child getters.
        /// </summary>
        protected MatchDetailsData Data
        {
            get
            {
                Check();
                return data;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// GC.KeepAlive keeps this object reachable until the native call has finished with PData,
        /// so finalization cannot free the record mid-call. If wrapping the returned handle throws,
        /// the handle is disposed before the exception is rethrown.
        /// </summary>
        public NBuffer Serialize()
        {
            HNObject hBuffer;
            NResult.Check(NMMatchDetailsSerializeN(PData, out hBuffer));
            GC.KeepAlive(this);
            try
            {
                return NObject.FromHandle<NBuffer>(hBuffer);
            }
            catch
            {
                hBuffer.Dispose();
                throw;
            }
        }

        /// <summary>
        /// KeepAlive sits after the native write for the same reason as in the buffer overload; the
        /// NStream adapter is disposed afterwards.
        /// </summary>
        public void Serialize(Stream stream)
        {
            using (NStream nstream = NStream.FromStream(stream))
            {
                NResult.Check(NMMatchDetailsSerializeToStream(PData, nstream.SafeHandle));
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Read from the managed copy made at construction or the last Update, not from native
        /// memory on each call.
        /// </summary>
        public int Score
        {
            get
            {
                return Data.Score;
            }
        }

        /// <summary>
        /// Returns the wrapper built in the constructor, or null if the record had no fingers
        /// pointer.
        /// </summary>
        public NfsmMatchDetails FingersMatchDetails
        {
            get
            {
                Check();
                return fingersMatchDetails;
            }
        }

        public NlsmMatchDetails FacesMatchDetails
        {
            get
            {
                Check();
                return facesMatchDetails;
            }
        }

        public NesmMatchDetails IrisesMatchDetails
        {
            get
            {
                Check();
                return irisesMatchDetails;
            }
        }

        /// <summary>
        /// Returns the palms wrapper, or null if the record had no palms pointer.
        /// </summary>
        public NfsmMatchDetails PalmsMatchDetails
        {
            get
            {
                Check();
                return palmsMatchDetails;
            }
        }

        #endregion
    }
}
