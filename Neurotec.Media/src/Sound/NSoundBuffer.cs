/*
 * Wraps a native sound buffer from the NMedia library in managed methods. Static factories create
 * or wrap buffers from raw sample NBuffers, other buffers, files, memory, streams or audio
 * samples. Instance methods copy, append, crop and save, and properties read or set format, rate,
 * length, capacity and the min/max limits. Almost every member forwards handles to a P/Invoke
 * entry point and passes the returned int status to NResult.Check before it uses any out value.
 * Overloads without a flags argument forward to the flags overload with 0. The static constructor
 * registers the type in NTypeMap so that raw handles of this native type can be turned into
 * NSoundBuffer objects.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Media;

namespace Neurotec.Sound
{
    public sealed class NSoundBuffer : NObject, ICloneable
    {
        #region Public constants

        /// <summary>
        /// The three masks are bit groups for the uint flags parameters used throughout the class.
        /// FlagAllDstAndSrc equals FlagAllDst | FlagAllSrc, that is 0x0F00 | 0xF000 = 0xFF00.
        /// </summary>
        public const uint FlagAllDst = 0x0F00;
        public const uint FlagAllSrc = 0xF000;
        public const uint FlagAllDstAndSrc = 0xFF00;

        #endregion

        #region Native methods

        /// <summary>
        /// Every import below returns an int status code, which the callers check through
        /// NResult.Check. Any out HNObject receives a fresh handle that the managed side must
        /// either wrap or dispose.
        /// </summary>
        [DllImport("NMedia")]
        private static extern int NSoundBufferTypeOf(out HNObject hValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateWrapperN(NSoundFormat soundFormat, int sampleRate, int sampleCount, HNObject hSamples, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateWrapperForPartN(NSoundFormat soundFormat, int sampleRate, int srcSampleCount, HNObject hSamples, int sampleIndex, int sampleCount, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateWrapperForSoundBufferPart(HNObject hSrcSoundBuffer, int sampleIndex, int sampleCount, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreate(NSoundFormat soundFormat, int sampleRate, int sampleCount, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromDataN(NSoundFormat soundFormat, int sampleRate, int sampleCount, HNObject hSamples, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromDataPartN(NSoundFormat soundFormat, int sampleRate, int srcSampleCount, HNObject hSamples, int sampleIndex, int sampleCount, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromSoundBuffer(NSoundFormat soundFormat, HNObject hSrcSoundBuffer, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromSoundBufferPart(NSoundFormat soundFormat, HNObject hSrcSoundBuffer, int sampleIndex, int sampleCount, uint flags, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromFileN(HNString hFileName, uint flags, out HNObject hSoundBuffer);

        /// <summary>
        /// This variant takes its input as an NBuffer handle. The byte[] variant below takes a raw
        /// array with an explicit length. Both report a size back through pSize.
        /// </summary>
        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromMemoryN(HNObject hBuffer, uint flags, out nuint pSize, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromMemory(byte[] buffer, nuint bufferSize, uint flags, out nuint pSize, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromStream(HNObject hStream, uint flags, out HNObject hSoundBuffer);

        /// <summary>
        /// Hands back a pointer to a natively allocated array and its element count.
        /// GetSupportedAudioSubtypes copies the values out and frees the pointer.
        /// </summary>
        [DllImport("NMedia")]
        private static extern int NSoundBufferGetSupportedAudioSubtypes(out IntPtr arValues, out int valueCount);

        [DllImport("NMedia")]
        private static extern int NSoundBufferIsAudioSubtypeSupported(uint value, out bool result);

        [DllImport("NMedia")]
        private static extern int NSoundBufferIsAudioFormatSupported(HNObject hFormat, out bool result);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromAudioSampleN(HNObject hFormat, HNObject hSample, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCreateFromAudioSample(HNObject hFormat, [In] byte[] sample, nuint sampleSize, out HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyDataN(NSoundFormat srcSoundFormat, int srcSampleRate, int srcSampleCount, HNObject hSrcSamples, int srcSampleIndex,
            NSoundFormat dstSoundFormat, int dstSampleRate, int dstSampleCount, HNObject hDstSamples, int dstSampleIndex, int sampleCount, uint flags);

        /// <summary>
        /// Same shape as NSoundBufferCopyDataN, with min and max value handles added for both the
        /// source side and the destination side.
        /// </summary>
        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyDataExN(NSoundFormat srcSoundFormat, int srcSampleRate, HNObject hSrcMinValue, HNObject hSrcMaxValue, int srcSampleCount, HNObject hSrcSamples, int srcSampleIndex,
            NSoundFormat dstSoundFormat, int dstSampleRate, HNObject hDstMinValue, HNObject hDstMaxValue, int dstSampleCount, HNObject hDstSamples, int dstSampleIndex, int sampleCount, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopy(HNObject hSrcSoundBuffer, int sampleIndex, HNObject hDstSoundBuffer, int dstSampleIndex, int sampleCount);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyFromDataN(HNObject hSoundBuffer, NSoundFormat srcSoundFormat, int srcSampleRate, int srcSampleCount, HNObject hSrcSamples, int sampleIndex, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyFromDataPartN(HNObject hSoundBuffer, NSoundFormat srcSoundFormat, int srcSampleRate, int srcSampleCount, HNObject hSrcSamples, int srcSampleIndex, int sampleIndex, int sampleCount, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyFromDataPartExN(HNObject hSoundBuffer, NSoundFormat srcSoundFormat, int srcSampleRate, HNObject hSrcMinValue, HNObject hSrcMaxValue, int srcSampleCount, HNObject hSrcSamples, int srcSampleIndex, int sampleIndex, int sampleCount, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferAppend(HNObject hSoundBuffer, HNObject hOther);

        [DllImport("NMedia")]
        private static extern int NSoundBufferAppendDataN(HNObject hSoundBuffer, NSoundFormat soundFormat, int sampleRate, int sampleCount, HNObject hSamples, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferAppendDataExN(HNObject hSoundBuffer, NSoundFormat soundFormat, int sampleRate, HNObject hMinValue, HNObject hMaxValue, int sampleCount, HNObject hSamples, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferClear(HNObject hSoundBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyTo(HNObject hSoundBuffer, HNObject hDstSoundBuffer, int dstSampleIndex);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyToDataN(HNObject hSoundBuffer, NSoundFormat dstSoundFormat, int dstSampleRate, int dstSampleCount, HNObject hDstSamples, int dstSampleIndex, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyToDataPartN(HNObject hSoundBuffer, int sampleIndex, NSoundFormat dstSoundFormat, int dstSampleRate, int dstSampleCount, HNObject hDstSamples, int dstSampleIndex, int sampleCount, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCopyToDataPartExN(HNObject hSoundBuffer, int sampleIndex, NSoundFormat dstSoundFormat, int dstSampleRate, HNObject hDstMinValue, HNObject hDstMaxValue, int dstSampleCount, HNObject hDstSamples, int dstSampleIndex, int sampleCount, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferCrop(HNObject hSoundBuffer, int sampleIndex, int sampleCount, out HNObject hResultSoundBuffer);

        /// <summary>
        /// The hImage parameter of the three save imports receives the sound buffer's own
        /// SafeHandle from the Save methods.
        /// </summary>
        [DllImport("NMedia")]
        private static extern int NSoundBufferSaveToFileN(HNObject hImage, HNString hFileName, HNObject hReserved, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferSaveToMemoryN(HNObject hImage, HNObject hReserved, uint flags, out HNObject hBuffer);

        [DllImport("NMedia")]
        private static extern int NSoundBufferSaveToStream(HNObject hImage, HNObject hStream, HNObject hReserved, uint flags);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetSoundFormat(HNObject hSoundBuffer, out NSoundFormat pValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetSampleRate(HNObject hSoundBuffer, out int pValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetLength(HNObject hSoundBuffer, out int pValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferSetLength(HNObject hSoundBuffer, int value);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetCapacity(HNObject hSoundBuffer, out int pValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferSetCapacity(HNObject hSoundBuffer, int value);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetSample(HNObject hSoundBuffer, int sampleIndex, out HNObject hValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferSetSample(HNObject hSoundBuffer, int sampleIndex, HNObject hValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetSamplesN(HNObject hSoundBuffer, out HNObject hValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetSamplesSize(HNObject hSoundBuffer, out nuint pValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetMinValue(HNObject hSoundBuffer, out HNObject hValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferSetMinValue(HNObject hSoundBuffer, HNObject hValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferGetMaxValue(HNObject hSoundBuffer, out HNObject hValue);

        [DllImport("NMedia")]
        private static extern int NSoundBufferSetMaxValue(HNObject hSoundBuffer, HNObject hValue);

        #endregion

        /// <summary>
        /// Runs once, before the type is first used, so the type mapping exists before any factory
        /// below wraps a handle.
        /// </summary>
        static NSoundBuffer()
        {
            // NSoundFormat is registered as an item type alongside the buffer type.
            Type[] itemTypes = new Type[]
            {
                typeof(NSoundFormat),
            };

            // The lambda is the only shown caller of the private constructor. It gives the type
            // map a way to build an NSoundBuffer around a raw handle of the type that
            // NSoundBufferTypeOf reports.
            NTypeMap.Add(NSoundBufferTypeOf, typeof(NSoundBuffer), handle => new NSoundBuffer(handle), itemTypes);
        }

        #region Public static methods

        public static NType NativeType
        {
            get
            {
                // Each access fetches the native type descriptor anew through GetObject, using
                // NSoundBufferTypeOf as the getter.
                return GetObject<NType>(NSoundBufferTypeOf, true);
            }
        }

        /// <summary>
        /// Raw-to-raw copy with flags 0.
        /// </summary>
        public static void Copy(NSoundFormat srcSoundFormat, int srcSampleRate, NBuffer srcSamples, int srcSampleCount, int srcSampleIndex,
            NSoundFormat dstSoundFormat, int dstSampleRate, NBuffer dstSamples, int dstSampleCount, int dstSampleIndex, int sampleCount)
        {
            Copy(srcSoundFormat, srcSampleRate, srcSamples, srcSampleCount, srcSampleIndex, dstSoundFormat, dstSampleRate, dstSamples, dstSampleCount, dstSampleIndex, sampleCount, 0);
        }

        /// <summary>
        /// Only the two sample buffers are checked for null. Formats, rates, counts and indices go
        /// to the native side unchecked, so range problems show up only as a failing status in
        /// NResult.Check.
        /// </summary>
        public static void Copy(NSoundFormat srcSoundFormat, int srcSampleRate, NBuffer srcSamples, int srcSampleCount, int srcSampleIndex,
            NSoundFormat dstSoundFormat, int dstSampleRate, NBuffer dstSamples, int dstSampleCount, int dstSampleIndex, int sampleCount, uint flags)
        {
            if (srcSamples == null) throw new ArgumentNullException("srcSamples");
            if (dstSamples == null) throw new ArgumentNullException("dstSamples");
            NResult.Check(NSoundBufferCopyDataN(srcSoundFormat, srcSampleRate, srcSampleCount, srcSamples.SafeHandle, srcSampleIndex,
                dstSoundFormat, dstSampleRate, dstSampleCount, dstSamples.SafeHandle, dstSampleIndex, sampleCount, flags));
        }

        /// <summary>
        /// Unlike the plain overload, this one also rejects an invalid source or destination format
        /// with ArgumentException before any native work. The four min/max arrays are converted to
        /// NArray wrappers. The nested using blocks dispose the wrappers after the native call,
        /// whether it succeeds or throws.
        /// </summary>
        public static void Copy(NSoundFormat srcSoundFormat, int srcSampleRate, Array srcMinValue, Array srcMaxValue, NBuffer srcSamples, int srcSampleCount, int srcSampleIndex,
            NSoundFormat dstSoundFormat, int dstSampleRate, Array dstMinValue, Array dstMaxValue, NBuffer dstSamples, int dstSampleCount, int dstSampleIndex, int sampleCount, uint flags)
        {
            if (srcSamples == null) throw new ArgumentNullException("srcSamples");
            if (dstSamples == null) throw new ArgumentNullException("dstSamples");
            if (!srcSoundFormat.IsValid) throw new ArgumentException("srcSoundFormat");
            if (!dstSoundFormat.IsValid) throw new ArgumentException("dstSoundFormat");

            using (NArray nSrcMinValue = NArray.FromArray(srcMinValue))
            using (NArray nSrcMaxValue = NArray.FromArray(srcMaxValue))
            using (NArray nDstMinValue = NArray.FromArray(dstMinValue))
            using (NArray nDstMaxValue = NArray.FromArray(dstMaxValue))
            {
                // ToHandle turns each NArray wrapper into the handle argument the Ex entry point
                // expects.
                NResult.Check(NSoundBufferCopyDataExN(srcSoundFormat, srcSampleRate, ToHandle(nSrcMinValue), ToHandle(nSrcMaxValue), srcSampleCount, srcSamples.SafeHandle, srcSampleIndex,
                    dstSoundFormat, dstSampleRate, ToHandle(nDstMinValue), ToHandle(nDstMaxValue), dstSampleCount, dstSamples.SafeHandle, dstSampleIndex, sampleCount, flags));
            }
        }

        /// <summary>
        /// Buffer-to-buffer copy between two managed wrappers. Both must be non-null. The indices
        /// and the count go to NSoundBufferCopy unchanged.
        /// </summary>
        public static void Copy(NSoundBuffer srcSoundBuffer, int sampleIndex, NSoundBuffer dstSoundBuffer, int dstSampleIndex, int sampleCount)
        {
            if (srcSoundBuffer == null) throw new ArgumentNullException("srcSoundBuffer");
            if (dstSoundBuffer == null) throw new ArgumentNullException("dstSoundBuffer");
            NResult.Check(NSoundBufferCopy(srcSoundBuffer.SafeHandle, sampleIndex, dstSoundBuffer.SafeHandle, dstSampleIndex, sampleCount));
        }

        public static NSoundBuffer GetWrapper(NSoundFormat soundFormat, int sampleRate, int sampleCount, NBuffer samples)
        {
            return GetWrapper(soundFormat, sampleRate, sampleCount, samples, 0);
        }

        /// <summary>
        /// Builds a buffer through NSoundBufferCreateWrapperN over the given sample NBuffer. A null
        /// NBuffer is rejected here rather than passed to native code.
        /// </summary>
        public static NSoundBuffer GetWrapper(NSoundFormat soundFormat, int sampleRate, int sampleCount, NBuffer samples, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            HNObject hSoundBuffer;
            // The status is checked before hSoundBuffer is used, so a failed native creation
            // throws before the wrapping step is reached.
            NResult.Check(NSoundBufferCreateWrapperN(soundFormat, sampleRate, sampleCount, samples.SafeHandle, flags, out hSoundBuffer));
            try
            {
                // If wrapping the new handle throws, the catch disposes the raw handle and
                // rethrows, so the native object created just above does not stay alive without a
                // managed owner. Every factory and result-returning method below follows the same
                // pattern.
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer GetWrapper(NSoundFormat soundFormat, int sampleRate, int srcSampleCount, NBuffer samples, int sampleIndex, int sampleCount)
        {
            return GetWrapper(soundFormat, sampleRate, srcSampleCount, samples, sampleIndex, sampleCount, 0);
        }

        /// <summary>
        /// srcSampleCount describes the whole NBuffer, while sampleIndex and sampleCount select the
        /// part handed to NSoundBufferCreateWrapperForPartN.
        /// </summary>
        public static NSoundBuffer GetWrapper(NSoundFormat soundFormat, int sampleRate, int srcSampleCount, NBuffer samples, int sampleIndex, int sampleCount, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateWrapperForPartN(soundFormat, sampleRate, srcSampleCount, samples.SafeHandle, sampleIndex, sampleCount, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer GetWrapper(NSoundBuffer srcSoundBuffer, int sampleIndex, int sampleCount)
        {
            return GetWrapper(srcSoundBuffer, sampleIndex, sampleCount, 0);
        }

        /// <summary>
        /// Creates a buffer over a range of an existing NSoundBuffer through
        /// NSoundBufferCreateWrapperForSoundBufferPart. Only the source is null-checked.
        /// </summary>
        public static NSoundBuffer GetWrapper(NSoundBuffer srcSoundBuffer, int sampleIndex, int sampleCount, uint flags)
        {
            if (srcSoundBuffer == null) throw new ArgumentNullException("srcSoundBuffer");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateWrapperForSoundBufferPart(srcSoundBuffer.SafeHandle, sampleIndex, sampleCount, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer Create(NSoundFormat soundFormat, int sampleRate, int sampleCount)
        {
            return Create(soundFormat, sampleRate, sampleCount, 0);
        }

        /// <summary>
        /// Nothing is validated on the managed side. Format, rate, count and flags go straight to
        /// NSoundBufferCreate, and any rejection comes back as a failing status.
        /// </summary>
        public static NSoundBuffer Create(NSoundFormat soundFormat, int sampleRate, int sampleCount, uint flags)
        {
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreate(soundFormat, sampleRate, sampleCount, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer FromData(NSoundFormat soundFormat, int sampleRate, int sampleCount, NBuffer samples)
        {
            return FromData(soundFormat, sampleRate, sampleCount, samples, 0);
        }

        /// <summary>
        /// Same parameters as the matching GetWrapper overload, but it calls
        /// NSoundBufferCreateFromDataN instead of the wrapper entry point.
        /// </summary>
        public static NSoundBuffer FromData(NSoundFormat soundFormat, int sampleRate, int sampleCount, NBuffer samples, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromDataN(soundFormat, sampleRate, sampleCount, samples.SafeHandle, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer FromData(NSoundFormat soundFormat, int sampleRate, int srcSampleCount, NBuffer samples, int sampleIndex, int sampleCount)
        {
            return FromData(soundFormat, sampleRate, srcSampleCount, samples, sampleIndex, sampleCount, 0);
        }

        /// <summary>
        /// Part variant of FromData. As with GetWrapper, srcSampleCount sizes the whole NBuffer,
        /// and sampleIndex with sampleCount pick the range.
        /// </summary>
        public static NSoundBuffer FromData(NSoundFormat soundFormat, int sampleRate, int srcSampleCount, NBuffer samples, int sampleIndex, int sampleCount, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromDataPartN(soundFormat, sampleRate, srcSampleCount, samples.SafeHandle, sampleIndex, sampleCount, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer FromSoundBuffer(NSoundFormat soundFormat, NSoundBuffer srcSoundBuffer)
        {
            return FromSoundBuffer(soundFormat, srcSoundBuffer, 0);
        }

        /// <summary>
        /// Builds a buffer in soundFormat from an existing buffer through
        /// NSoundBufferCreateFromSoundBuffer. The source must be non-null.
        /// </summary>
        public static NSoundBuffer FromSoundBuffer(NSoundFormat soundFormat, NSoundBuffer srcSoundBuffer, uint flags)
        {
            if (srcSoundBuffer == null) throw new ArgumentNullException("srcSoundBuffer");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromSoundBuffer(soundFormat, srcSoundBuffer.SafeHandle, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer FromSoundBuffer(NSoundFormat soundFormat, NSoundBuffer srcSoundBuffer, int sampleIndex, int sampleCount)
        {
            return FromSoundBuffer(soundFormat, srcSoundBuffer, sampleIndex, sampleCount, 0);
        }

        /// <summary>
        /// Range variant: only sampleIndex..sampleIndex+sampleCount of the source is handed to
        /// NSoundBufferCreateFromSoundBufferPart.
        /// </summary>
        public static NSoundBuffer FromSoundBuffer(NSoundFormat soundFormat, NSoundBuffer srcSoundBuffer, int sampleIndex, int sampleCount, uint flags)
        {
            if (srcSoundBuffer == null) throw new ArgumentNullException("srcSoundBuffer");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromSoundBufferPart(soundFormat, srcSoundBuffer.SafeHandle, sampleIndex, sampleCount, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer FromFile(string fileName)
        {
            return FromFile(fileName, 0);
        }

        /// <summary>
        /// The NStringWrapper supplies the native string handle for the file name. Its using block
        /// encloses both the native call and the wrapping, so it is disposed on success and on
        /// every exception path.
        /// </summary>
        public static NSoundBuffer FromFile(string fileName, uint flags)
        {
            using (var nFileName = new NStringWrapper(fileName))
            {
                HNObject hSoundBuffer;
                NResult.Check(NSoundBufferCreateFromFileN(nFileName, flags, out hSoundBuffer));
                try
                {
                    return FromHandle<NSoundBuffer>(hSoundBuffer);
                }
                catch
                {
                    hSoundBuffer.Dispose();
                    throw;
                }
            }
        }

        /// <summary>
        /// A null array is not rejected here; it is sent with length 0. The length goes through
        /// uint into UIntPtr, so a 1024-byte array passes size 1024. Flags are fixed at 0, and the
        /// size reported back is discarded.
        /// </summary>
        public static NSoundBuffer FromMemory(byte[] buffer)
        {
            nuint size;
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromMemory(buffer, new UIntPtr((uint)(buffer != null ? buffer.Length : 0)), 0, out size, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer FromMemory(NBuffer buffer)
        {
            return FromMemory(buffer, 0);
        }

        /// <summary>
        /// Forwards to the out-size overload and drops the reported size.
        /// </summary>
        public static NSoundBuffer FromMemory(NBuffer buffer, uint flags)
        {
            int size;
            return FromMemory(buffer, flags, out size);
        }

        /// <summary>
        /// The only FromMemory overload that returns the size value reported by
        /// NSoundBufferCreateFromMemoryN. The NBuffer must be non-null.
        /// </summary>
        public static NSoundBuffer FromMemory(NBuffer buffer, uint flags, out int size)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            HNObject hSoundBuffer;
            nuint nativeSize;
            NResult.Check(NSoundBufferCreateFromMemoryN(buffer.SafeHandle, flags, out nativeSize, out hSoundBuffer));
            try
            {
                // The whole conversion is checked. A native size of 3,000,000,000 fits in uint but
                // not in int, so OverflowException is thrown. Because the assignment sits inside
                // the try, that exception also disposes the freshly created handle before it
                // propagates.
                size = checked((int)(uint)nativeSize);
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        public static NSoundBuffer FromStream(NStream stream)
        {
            return FromStream(stream, 0);
        }

        /// <summary>
        /// Reads a buffer from an NStream through NSoundBufferCreateFromStream. A null stream
        /// throws ArgumentNullException before any native call.
        /// </summary>
        public static NSoundBuffer FromStream(NStream stream, uint flags)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromStream(stream.SafeHandle, flags, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The native side returns a pointer and a count. The values are copied into a managed
        /// uint[] through a ValueTypeArray view, and the native memory is released in the finally
        /// block.
        /// </summary>
        public static uint[] GetSupportedAudioSubtypes()
        {
            IntPtr arValues = IntPtr.Zero;
            int valueCount;
            NResult.Check(NSoundBufferGetSupportedAudioSubtypes(out arValues, out valueCount));
            try
            {
                using (var nArValues = new ValueTypeArray<uint>(arValues, valueCount))
                {
                    // Clearing the pointer once the wrapper exists makes the finally block pass
                    // IntPtr.Zero to NCore.Free, which leaves the memory to the wrapper disposed
                    // by the using block. If the wrapper constructor throws first, arValues still
                    // holds the pointer and the finally block frees it.
                    arValues = IntPtr.Zero;
                    valueCount = 0;
                    // ToArray runs inside the using, so the values are copied out before the
                    // wrapper is disposed.
                    return nArValues.ToArray();
                }
            }
            finally
            {
                NCore.Free(arValues);
            }
        }

        /// <summary>
        /// Answers for a single subtype code; the result is whatever the native check reports.
        /// </summary>
        public static bool IsAudioSubtypeSupported(uint value)
        {
            bool result;
            NResult.Check(NSoundBufferIsAudioSubtypeSupported(value, out result));
            return result;
        }

        /// <summary>
        /// Asks the native side whether a full NAudioFormat object is supported. The format must be
        /// non-null.
        /// </summary>
        public static bool IsAudioFormatSupported(NAudioFormat format)
        {
            if (format == null) throw new ArgumentNullException("format");
            bool result;
            NResult.Check(NSoundBufferIsAudioFormatSupported(format.SafeHandle, out result));
            return result;
        }

        /// <summary>
        /// Decodes one audio sample held in an NBuffer according to the given NAudioFormat. Both
        /// arguments are required, and no flags are passed.
        /// </summary>
        public static NSoundBuffer FromAudioSample(NAudioFormat format, NBuffer sample)
        {
            if (format == null) throw new ArgumentNullException("format");
            if (sample == null) throw new ArgumentNullException("sample");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromAudioSampleN(format.SafeHandle, sample.SafeHandle, out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Unlike the NBuffer overload, a null byte array is accepted here and sent with size 0.
        /// The [In] marshalling on the import copies the array to the native side only.
        /// </summary>
        public static NSoundBuffer FromAudioSample(NAudioFormat format, byte[] sample)
        {
            if (format == null) throw new ArgumentNullException("format");
            HNObject hSoundBuffer;
            NResult.Check(NSoundBufferCreateFromAudioSample(format.SafeHandle, sample, new UIntPtr((uint)(sample != null ? sample.Length : 0)), out hSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hSoundBuffer);
            }
            catch
            {
                hSoundBuffer.Dispose();
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Takes an existing native handle and passes it to the NObject base; it is reached from
        /// the factory lambda registered in the static constructor.
        /// </summary>
        private NSoundBuffer(HNObject handle) : base(handle) { }

        #region Public methods

        public void CopyFrom(NSoundFormat srcSoundFormat, int srcSampleRate, int srcSampleCount, NBuffer srcSamples, int sampleIndex)
        {
            CopyFrom(srcSoundFormat, srcSampleRate, srcSampleCount, srcSamples, sampleIndex, 0);
        }

        /// <summary>
        /// Writes raw samples from srcSamples into this buffer, starting at sampleIndex in this
        /// buffer. srcSampleCount describes the source NBuffer.
        /// </summary>
        public void CopyFrom(NSoundFormat srcSoundFormat, int srcSampleRate, int srcSampleCount, NBuffer srcSamples, int sampleIndex, uint flags)
        {
            if (srcSamples == null) throw new ArgumentNullException("srcSamples");
            NResult.Check(NSoundBufferCopyFromDataN(SafeHandle, srcSoundFormat, srcSampleRate, srcSampleCount, srcSamples.SafeHandle, sampleIndex, flags));
        }

        public void CopyFrom(NSoundFormat srcSoundFormat, int srcSampleRate, int srcSampleCount, NBuffer samples, int srcSampleIndex, int sampleIndex, int sampleCount)
        {
            CopyFrom(srcSoundFormat, srcSampleRate, srcSampleCount, samples, srcSampleIndex, sampleIndex, sampleCount, 0);
        }

        /// <summary>
        /// Here srcSampleIndex chooses where reading starts in the source NBuffer, sampleIndex is
        /// the position in this buffer, and sampleCount limits how many samples move.
        /// </summary>
        public void CopyFrom(NSoundFormat srcSoundFormat, int srcSampleRate, int srcSampleCount, NBuffer samples, int srcSampleIndex, int sampleIndex, int sampleCount, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            NResult.Check(NSoundBufferCopyFromDataPartN(SafeHandle, srcSoundFormat, srcSampleRate, srcSampleCount, samples.SafeHandle, srcSampleIndex, sampleIndex, sampleCount, flags));
        }

        /// <summary>
        /// Extends the part copy with source min/max arrays, wrapped as NArray and disposed after
        /// the native call. Only the sample buffer is null-checked.
        /// </summary>
        public void CopyFrom(NSoundFormat srcSoundFormat, int srcSampleRate, Array minValue, Array maxValue, int srcSampleCount, NBuffer samples, int srcSampleIndex, int sampleIndex, int sampleCount, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");

            using (NArray nSrcMinValue = NArray.FromArray(minValue))
            using (NArray nSrcMaxValue = NArray.FromArray(maxValue))
            {
                NResult.Check(NSoundBufferCopyFromDataPartExN(SafeHandle, srcSoundFormat, srcSampleRate,
                    ToHandle(nSrcMinValue), ToHandle(nSrcMaxValue), srcSampleCount, samples.SafeHandle, srcSampleIndex, sampleIndex, sampleCount, flags));
            }
        }

        /// <summary>
        /// Adds the other buffer's samples to this one through NSoundBufferAppend. The argument
        /// must be non-null.
        /// </summary>
        public void Append(NSoundBuffer soundBuffer)
        {
            if (soundBuffer == null) throw new ArgumentNullException("soundBuffer");
            NResult.Check(NSoundBufferAppend(SafeHandle, soundBuffer.SafeHandle));
        }

        public void Append(NSoundFormat soundFormat, int sampleRate, int sampleCount, NBuffer samples)
        {
            Append(soundFormat, sampleRate, sampleCount, samples, 0);
        }

        /// <summary>
        /// Appends raw samples described by format, rate and count. Conversion, if any, happens on
        /// the native side according to flags.
        /// </summary>
        public void Append(NSoundFormat soundFormat, int sampleRate, int sampleCount, NBuffer samples, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            NResult.Check(NSoundBufferAppendDataN(SafeHandle, soundFormat, sampleRate, sampleCount, samples.SafeHandle, flags));
        }

        /// <summary>
        /// Same as the raw append, plus min/max arrays converted to temporary NArray wrappers that
        /// live only for the duration of the native call.
        /// </summary>
        public void Append(NSoundFormat soundFormat, int sampleRate, Array minValue, Array maxValue, int sampleCount, NBuffer samples, uint flags)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            using (NArray nMinValue = NArray.FromArray(minValue))
            using (NArray nMaxValue = NArray.FromArray(maxValue))
            {
                NResult.Check(NSoundBufferAppendDataExN(SafeHandle, soundFormat, sampleRate, ToHandle(nMinValue), ToHandle(nMaxValue), sampleCount, samples.SafeHandle, flags));
            }
        }

        /// <summary>
        /// Delegates entirely to NSoundBufferClear; no managed state is touched.
        /// </summary>
        public void Clear()
        {
            NResult.Check(NSoundBufferClear(SafeHandle));
        }

        /// <summary>
        /// Copies this buffer's samples into another buffer starting at dstSampleIndex. The
        /// destination must be non-null.
        /// </summary>
        public void CopyTo(NSoundBuffer dstSoundBuffer, int dstSampleIndex)
        {
            if (dstSoundBuffer == null) throw new ArgumentNullException("dstSoundBuffer");
            NResult.Check(NSoundBufferCopyTo(SafeHandle, dstSoundBuffer.SafeHandle, dstSampleIndex));
        }

        public void CopyTo(NSoundFormat dstSoundFormat, int dstSampleRate, int dstSampleCount, NBuffer dstSamples, int dstSampleIndex)
        {
            CopyTo(dstSoundFormat, dstSampleRate, dstSampleCount, dstSamples, dstSampleIndex, 0);
        }

        /// <summary>
        /// Exports this buffer's samples into a raw NBuffer described by the destination format,
        /// rate and count, starting at dstSampleIndex.
        /// </summary>
        public void CopyTo(NSoundFormat dstSoundFormat, int dstSampleRate, int dstSampleCount, NBuffer dstSamples, int dstSampleIndex, uint flags)
        {
            if (dstSamples == null) throw new ArgumentNullException("dstSamples");
            NResult.Check(NSoundBufferCopyToDataN(SafeHandle, dstSoundFormat, dstSampleRate, dstSampleCount, dstSamples.SafeHandle, dstSampleIndex, flags));
        }

        public void CopyTo(int sampleIndex, NSoundFormat dstSoundFormat, int dstSampleRate, int dstSampleCount, NBuffer dstSamples, int dstSampleIndex, int sampleCount)
        {
            CopyTo(sampleIndex, dstSoundFormat, dstSampleRate, dstSampleCount, dstSamples, dstSampleIndex, sampleCount, 0);
        }

        /// <summary>
        /// Part export: sampleIndex is the read position in this buffer, dstSampleIndex the write
        /// position in dstSamples, and sampleCount limits the amount.
        /// </summary>
        public void CopyTo(int sampleIndex, NSoundFormat dstSoundFormat, int dstSampleRate, int dstSampleCount, NBuffer dstSamples, int dstSampleIndex, int sampleCount, uint flags)
        {
            if (dstSamples == null) throw new ArgumentNullException("dstSamples");
            NResult.Check(NSoundBufferCopyToDataPartN(SafeHandle, sampleIndex, dstSoundFormat, dstSampleRate, dstSampleCount, dstSamples.SafeHandle, dstSampleIndex, sampleCount, flags));
        }

        /// <summary>
        /// Part export with destination min/max arrays. They are wrapped as NArray for the call and
        /// disposed afterwards even if the native call fails.
        /// </summary>
        public void CopyTo(int sampleIndex, NSoundFormat dstSoundFormat, int dstSampleRate, Array dstMinValue, Array dstMaxValue, int dstSampleCount, NBuffer dstSamples, int dstSampleIndex, int sampleCount, uint flags)
        {
            if (dstSamples == null) throw new ArgumentNullException("dstSamples");
            using (NArray nDstMinValue = NArray.FromArray(dstMinValue))
            using (NArray nDstMaxValue = NArray.FromArray(dstMaxValue))
            {
                NResult.Check(NSoundBufferCopyToDataPartExN(SafeHandle, sampleIndex, dstSoundFormat, dstSampleRate, ToHandle(nDstMinValue), ToHandle(nDstMaxValue), dstSampleCount, dstSamples.SafeHandle, dstSampleIndex, sampleCount, flags));
            }
        }

        /// <summary>
        /// Returns a separate NSoundBuffer built from the result handle of NSoundBufferCrop. This
        /// instance is only read through its handle.
        /// </summary>
        public NSoundBuffer Crop(int sampleIndex, int sampleCount)
        {
            HNObject hResultSoundBuffer;
            NResult.Check(NSoundBufferCrop(SafeHandle, sampleIndex, sampleCount, out hResultSoundBuffer));
            try
            {
                return FromHandle<NSoundBuffer>(hResultSoundBuffer);
            }
            catch
            {
                hResultSoundBuffer.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Shorthand that passes a null reserved object and flags 0.
        /// </summary>
        public void Save(string fileName)
        {
            Save(fileName, null, 0);
        }

        /// <summary>
        /// The file name is wrapped in an NStringWrapper for the duration of the call. reserved is
        /// forwarded through ToHandle, and the shorter overload passes null for it.
        /// </summary>
        public void Save(string fileName, NObject reserved, uint flags)
        {
            using (var nFileName = new NStringWrapper(fileName))
            {
                NResult.Check(NSoundBufferSaveToFileN(SafeHandle, nFileName, ToHandle(reserved), flags));
            }
        }

        public NBuffer Save(NObject reserved)
        {
            return Save(reserved, 0);
        }

        /// <summary>
        /// Saves into memory and returns the native result as a new NBuffer. If wrapping fails, the
        /// raw buffer handle is disposed before rethrowing.
        /// </summary>
        public NBuffer Save(NObject reserved, uint flags)
        {
            HNObject hBuffer;
            NResult.Check(NSoundBufferSaveToMemoryN(SafeHandle, ToHandle(reserved), flags, out hBuffer));
            try
            {
                return FromHandle<NBuffer>(hBuffer);
            }
            catch
            {
                hBuffer.Dispose();
                throw;
            }
        }

        public void Save(NStream stream, NObject reserved)
        {
            Save(stream, reserved, 0);
        }

        /// <summary>
        /// Writes to an NStream; the stream is required, while reserved is forwarded through
        /// ToHandle as given.
        /// </summary>
        public void Save(NStream stream, NObject reserved, uint flags)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            NResult.Check(NSoundBufferSaveToStream(SafeHandle, stream.SafeHandle, ToHandle(reserved), flags));
        }

        /// <summary>
        /// Converts one native sample into a managed Array. The NArray wrapper is disposed by its
        /// using block once ToArray has copied the values out.
        /// </summary>
        public Array GetSample(int sampleIndex)
        {
            HNObject hValue;
            NResult.Check(NSoundBufferGetSample(SafeHandle, sampleIndex, out hValue));
            try
            {
                using (var nValue = FromHandle<NArray>(hValue))
                {
                    return nValue.ToArray();
                }
            }
            catch
            {
                hValue.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The managed array is converted to a temporary NArray for the native call and disposed
        /// right after it.
        /// </summary>
        public void SetSample(int sampleIndex, Array value)
        {
            using (var nValue = NArray.FromArray(value))
            {
                NResult.Check(NSoundBufferSetSample(SafeHandle, sampleIndex, ToHandle(nValue)));
            }
        }

        /// <summary>
        /// Returns the sample data as an NBuffer wrapped around the handle from
        /// NSoundBufferGetSamplesN.
        /// </summary>
        public NBuffer GetSamples()
        {
            HNObject hValue;
            NResult.Check(NSoundBufferGetSamplesN(SafeHandle, out hValue));
            try
            {
                return FromHandle<NBuffer>(hValue);
            }
            catch
            {
                hValue.Dispose();
                throw;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Like every property below, this queries the native object on each access; nothing is
        /// cached on the managed side.
        /// </summary>
        public NSoundFormat SoundFormat
        {
            get
            {
                NSoundFormat value;
                NResult.Check(NSoundBufferGetSoundFormat(SafeHandle, out value));
                return value;
            }
        }

        public int SampleRate
        {
            get
            {
                int value;
                NResult.Check(NSoundBufferGetSampleRate(SafeHandle, out value));
                return value;
            }
        }

        /// <summary>
        /// Both read and write go straight to the native side. Whether a new length is accepted is
        /// decided by the status that NResult.Check inspects.
        /// </summary>
        public int Length
        {
            get
            {
                int value;
                NResult.Check(NSoundBufferGetLength(SafeHandle, out value));
                return value;
            }
            set
            {
                NResult.Check(NSoundBufferSetLength(SafeHandle, value));
            }
        }

        /// <summary>
        /// Read and write go to the native capacity calls; no relation to Length is enforced on the
        /// managed side.
        /// </summary>
        public int Capacity
        {
            get
            {
                int value;
                NResult.Check(NSoundBufferGetCapacity(SafeHandle, out value));
                return value;
            }
            set
            {
                NResult.Check(NSoundBufferSetCapacity(SafeHandle, value));
            }
        }

        /// <summary>
        /// Narrows NativeSamplesSize with checked casts. A size of 5,000,000,000 bytes fails the
        /// (uint) step, and 3,000,000,000 fails the (int) step; both throw OverflowException.
        /// LongSamplesSize covers values up to long.MaxValue.
        /// </summary>
        public int SamplesSize
        {
            get
            {
                return checked((int)(uint)NativeSamplesSize);
            }
        }

        public long LongSamplesSize
        {
            get
            {
                return checked((long)(ulong)NativeSamplesSize);
            }
        }
        /// <summary>
        /// The single native query behind both SamplesSize and LongSamplesSize, so each of those
        /// getters makes one native call.
        /// </summary>
        public nuint NativeSamplesSize
        {
            get
            {
                nuint value;
                NResult.Check(NSoundBufferGetSamplesSize(SafeHandle, out value));
                return value;
            }
        }

        /// <summary>
        /// The getter copies the native NArray into a managed Array. The setter converts the given
        /// array to a temporary NArray for the native call.
        /// </summary>
        public Array MinValue
        {
            get
            {
                HNObject hValue;
                NResult.Check(NSoundBufferGetMinValue(SafeHandle, out hValue));
                try
                {
                    using (var nValue = FromHandle<NArray>(hValue))
                    {
                        return nValue.ToArray();
                    }
                }
                catch
                {
                    // The null test covers the case where the out handle was left unset before the
                    // failure.
                    if (hValue != null) hValue.Dispose();
                    throw;
                }
            }
            set
            {
                using (var nValue = NArray.FromArray(value))
                {
                    NResult.Check(NSoundBufferSetMinValue(SafeHandle, ToHandle(nValue)));
                }
            }
        }

        /// <summary>
        /// Mirrors MinValue with the max-value native calls, using the same copy, dispose and
        /// rethrow handling.
        /// </summary>
        public Array MaxValue
        {
            get
            {
                HNObject hValue;
                NResult.Check(NSoundBufferGetMaxValue(SafeHandle, out hValue));
                try
                {
                    using (var nValue = FromHandle<NArray>(hValue))
                    {
                        return nValue.ToArray();
                    }
                }
                catch
                {
                    if (hValue != null) hValue.Dispose();
                    throw;
                }
            }
            set
            {
                using (var nValue = NArray.FromArray(value))
                {
                    NResult.Check(NSoundBufferSetMaxValue(SafeHandle, ToHandle(nValue)));
                }
            }
        }

        #endregion
    }
}
