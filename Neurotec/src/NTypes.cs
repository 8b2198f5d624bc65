/*
 * Bridges managed code and the NCore native library. It imports native functions that return type
 * handles, registers most of them with NTypeMap against managed types, and exposes each one as an
 * NType property. It also turns managed objects into GCHandle pointers so they can travel through
 * native callbacks as parameters. The static constructor pins three pointer-callback delegates and
 * takes their function pointers, which CreateCallback hands to native code as free, hash and
 * equality procedures. A pointer made by GetPointerForObject belongs to the caller until callback
 * creation succeeds, and then to the native callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Text;

namespace Neurotec
{
    public static class NTypes
    {
        public delegate void CreateNativeStruct<T, TNative>(T value, out TNative v) where T : struct where TNative : struct;
        /// <summary>
        /// Used by DisposeElements and DisposeArray to release one native struct that was copied
        /// out of unmanaged memory.
        /// </summary>
        public delegate void DisposeNativeStruct<TNative>([In] ref TNative value) where TNative : struct;
        public delegate T NativeStructToStruct<T, TNative>([In] ref TNative value) where T : struct where TNative : struct;
        /// <summary>
        /// Signatures of the procedures given to NCallbackCreateCustomRaw; each returns 0 on
        /// success or the error code produced by NResult.SetLastError.
        /// </summary>
        internal delegate int NPointerFreeProc(IntPtr ptr, IntPtr pParam);
        internal delegate int NPointerGetHashCodeProc(IntPtr ptr, out int value, IntPtr pParam);
        internal delegate int NPointerEqualsProc(IntPtr ptr, IntPtr otherPtr, out bool result, IntPtr pParam);

        [DllImport("NCore")]
        private static extern int NUInt8TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NInt8TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NUInt16TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NInt16TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NUInt32TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NInt32TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NUInt64TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NInt64TypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NSingleTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NDoubleTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NBooleanTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NSizeTypeTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NSSizeTypeTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NPointerTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NResultTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NACharTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NWCharTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NStringTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NCallbackTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NTypesTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NTimeSpanTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NDateTimeTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NGuidTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NMemoryTypeTypeOf(out HNObject hValue);
        /// <summary>
        /// Unlike the TypeOf imports, which return a result code that callers pass to
        /// NResult.Check, these two return the answer directly.
        /// </summary>
        [DllImport("NCore")]
        private static extern bool NMemoryTypeIsValid(NMemoryType value);
        [DllImport("NCore")]
        private static extern bool NMemoryTypeIsValidForFree(NMemoryType value);
        [DllImport("NCore")]
        private static extern int NAttributesTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern int NOSFamilyTypeOf(out HNObject hValue);
        [DllImport("NCore")]
        private static extern NOSFamily NOSFamilyGetCurrent();
        [DllImport("NCore")]
        private static extern int NNameStringPairTypeOf(out HNObject hValue);
        /// <summary>
        /// The plain form takes no free, hash or equality procedures; CreateCallback uses it only
        /// when there is no parameter pointer to manage.
        /// </summary>
        [DllImport("NCore")]
        private static extern int NCallbackCreateRaw(IntPtr pProc, IntPtr pParam, out HNCallback hCallback);
        [DllImport("NCore")]
        private static extern int NCallbackCreateCustomRaw(IntPtr pProc, IntPtr pParam, IntPtr pFree, IntPtr pGetHashCode, IntPtr pEquals, out HNCallback hCallback);
        [DllImport("NCore")]
        private static extern IntPtr NCallbackGetProcRaw(HNCallback hCallback);
        [DllImport("NCore")]
        private static extern void NStringFreeElements(IntPtr arhStrings, int count);
        [DllImport("NCore")]
        private static extern void NStringFreeArray(IntPtr arhStrings, int count);

        /// <summary>
        /// Kept in static readonly fields so the delegates stay reachable for the life of the
        /// process; a collected delegate would leave native code holding a dead function pointer
        /// taken from it.
        /// </summary>
        internal static readonly NPointerFreeProc pointerFreeProc;
        internal static readonly NPointerGetHashCodeProc pointerGetHashCodeProc;
        internal static readonly NPointerEqualsProc pointerEqualsProc;
        /// <summary>
        /// Compared in IsPointerFreeProc and passed to NCallbackCreateCustomRaw; computed once so
        /// every callback gets the same pointer values.
        /// </summary>
        private static readonly IntPtr pPointerFreeProc;
        private static readonly IntPtr pPointerGetHashCodeProc;
        private static readonly IntPtr pPointerEqualsProc;

        /// <summary>
        /// True on the Windows, WindowsCE and WindowsPhone families; it decides which native char
        /// type NCharNativeType returns and the order of the char registrations.
        /// </summary>
        public static readonly bool WCharApi;
        /// <summary>
        /// Set to UTF-16LE on every platform, independent of WCharApi.
        /// </summary>
        public static readonly NEncoding StringEncoding;
        /// <summary>
        /// Calling convention of the imports that name it: the platform default, as for every other import.
        /// </summary>
        public const CallingConvention CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi;

        /// <summary>
        /// Order matters: the delegates must exist before their pointers are taken, and WCharApi
        /// must be set before the char registrations that branch on it.
        /// </summary>
        static NTypes()
        {
            pointerFreeProc = OnPointerFree;
            pointerGetHashCodeProc = OnPointerGetHashCode;
            pointerEqualsProc = OnPointerEquals;
            pPointerFreeProc = Marshal.GetFunctionPointerForDelegate(pointerFreeProc);
            pPointerGetHashCodeProc = Marshal.GetFunctionPointerForDelegate(pointerGetHashCodeProc);
            pPointerEqualsProc = Marshal.GetFunctionPointerForDelegate(pointerEqualsProc);

            // Reads the OS family from native code once; OSFamilyCurrent asks again on every later
            // access.
            NOSFamily osFamily = OSFamilyCurrent;
            WCharApi = osFamily == NOSFamily.Windows || osFamily == NOSFamily.WindowsCE || osFamily == NOSFamily.WindowsPhone;

            StringEncoding = NEncoding.Utf16LE;

            NTypeMap.Add(new NObject.GetObjectPlain(NUInt8TypeOf), typeof(byte));
            NTypeMap.Add(new NObject.GetObjectPlain(NInt8TypeOf), typeof(sbyte));
            NTypeMap.Add(new NObject.GetObjectPlain(NUInt16TypeOf), typeof(ushort));
            NTypeMap.Add(new NObject.GetObjectPlain(NInt16TypeOf), typeof(short));
            NTypeMap.Add(new NObject.GetObjectPlain(NUInt32TypeOf), typeof(uint));
            NTypeMap.Add(new NObject.GetObjectPlain(NInt32TypeOf), typeof(int));
            NTypeMap.Add(new NObject.GetObjectPlain(NUInt64TypeOf), typeof(ulong));
            NTypeMap.Add(new NObject.GetObjectPlain(NInt64TypeOf), typeof(long));
            NTypeMap.Add(new NObject.GetObjectPlain(NSingleTypeOf), typeof(float));
            NTypeMap.Add(new NObject.GetObjectPlain(NDoubleTypeOf), typeof(double));
            NTypeMap.Add(new NObject.GetObjectPlain(NBooleanTypeOf), typeof(bool));
            NTypeMap.Add(new NObject.GetObjectPlain(NSizeTypeTypeOf), typeof(UIntPtr));
            NTypeMap.Add(new NObject.GetObjectPlain(NSSizeTypeTypeOf), typeof(IntPtr));
            // Several native types share a managed type here: IntPtr for both NSSizeType and
            // NPointer, and int for both NInt32 and NResult.
            NTypeMap.Add(new NObject.GetObjectPlain(NPointerTypeOf), typeof(IntPtr));
            NTypeMap.Add(new NObject.GetObjectPlain(NResultTypeOf), typeof(int));
            // Both char types map to char, but the platform's own native char type is registered
            // first: wide on Windows families, narrow elsewhere.
            if (WCharApi)
            {
                NTypeMap.Add(new NObject.GetObjectPlain(NWCharTypeOf), typeof(char));
                NTypeMap.Add(new NObject.GetObjectPlain(NACharTypeOf), typeof(char));
            }
            else
            {
                NTypeMap.Add(new NObject.GetObjectPlain(NACharTypeOf), typeof(char));
                NTypeMap.Add(new NObject.GetObjectPlain(NWCharTypeOf), typeof(char));
            }
            NTypeMap.Add(new NObject.GetObjectPlain(NStringTypeOf), typeof(string));
            NTypeMap.Add(new NObject.GetObjectPlain(NTimeSpanTypeOf), typeof(TimeSpan));
            NTypeMap.Add(new NObject.GetObjectPlain(NDateTimeTypeOf), typeof(DateTime));
            NTypeMap.Add(new NObject.GetObjectPlain(NGuidTypeOf), typeof(Guid));
            NTypeMap.Add(new NObject.GetObjectPlain(NMemoryTypeTypeOf), typeof(NMemoryType));
            NTypeMap.Add(new NObject.GetObjectPlain(NAttributesTypeOf), typeof(NAttributes));
            // Registered with AddDisposable and an extra NNameStringPair_ type, unlike the plain
            // Add calls around it.
            NTypeMap.AddDisposable(new NObject.GetObjectPlain(NNameStringPairTypeOf), typeof(KeyValuePair<string, string>), typeof(NNameStringPair_));
            // A single native type handle is registered for NTypes and the listed value types
            // together.
            NTypeMap.Add(new NObject.GetObjectPlain(NTypesTypeOf), typeof(NTypes), typeof(NURational), typeof(NRational),
                typeof(NComplex), typeof(NIndexPair), typeof(NRange), typeof(NVersion), typeof(NVersionRange), typeof(NEncodingEx));
        }

        #region Native callbacks

        /// <summary>
        /// Frees the GCHandle only when pParam is zero; otherwise it returns success without
        /// freeing. Exceptions become a result code through NResult.SetLastError instead of
        /// crossing into native code.
        /// </summary>
        private static int OnPointerFree(IntPtr ptr, IntPtr pParam)
        {
            try
            {
                if (pParam == IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(ptr).Free();
                }
                return 0;
            }
            catch (Exception ex)
            {
                return NResult.SetLastError(ex);
            }
        }

        /// <summary>
        /// Hashes the object the handle points to, not the handle value; on failure it reports 0
        /// along with the error code.
        /// </summary>
        private static int OnPointerGetHashCode(IntPtr ptr, out int value, IntPtr pParam)
        {
            try
            {
                GCHandle gch = GCHandle.FromIntPtr(ptr);
                value = gch.Target.GetHashCode();
                return 0;
            }
            catch (Exception ex)
            {
                value = 0;
                return NResult.SetLastError(ex);
            }
        }

        /// <summary>
        /// Uses static object.Equals on the two targets, so two separate handles to equal objects
        /// compare equal and null targets are handled. For a CallbackParam this comes down to
        /// comparing its delegate.
        /// </summary>
        private static int OnPointerEquals(IntPtr ptr, IntPtr otherPtr, out bool result, IntPtr pParam)
        {
            try
            {
                GCHandle gch1 = GCHandle.FromIntPtr(ptr);
                GCHandle gch2 = GCHandle.FromIntPtr(otherPtr);
                result = Equals(gch1.Target, gch2.Target);
                return 0;
            }
            catch (Exception ex)
            {
                result = false;
                return NResult.SetLastError(ex);
            }
        }

        #endregion

        #region Internal static methods

        /// <summary>
        /// Recognises callbacks created through the custom path by comparing their native proc
        /// pointer with OnPointerFree's pointer.
        /// </summary>
        internal static bool IsPointerFreeProc(HNCallback hCallback)
        {
            return NCallbackGetProcRaw(hCallback) == pPointerFreeProc;
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// A null object gives a zero pointer and no handle. Otherwise the handle keeps obj alive
        /// until FreeObjectPointer, or the native free procedure, releases it.
        /// </summary>
        public static IntPtr GetPointerForObject(object obj)
        {
            if (obj == null) return IntPtr.Zero;
            return GCHandle.ToIntPtr(GCHandle.Alloc(obj));
        }

        /// <summary>
        /// A zero pointer is ignored. Each non-zero pointer from GetPointerForObject must be freed
        /// exactly once, by this method or by native code, never both.
        /// </summary>
        public static void FreeObjectPointer(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(ptr).Free();
            }
        }

        /// <summary>
        /// Returns null for a zero pointer; the handle stays allocated.
        /// </summary>
        public static object GetObjectFromPointer(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) return null;
            return GCHandle.FromIntPtr(ptr).Target;
        }

        /// <summary>
        /// Both helpers pass count string handles starting at arhStrings straight to NCore.
        /// </summary>
        public static void FreeStringElements(IntPtr arhStrings, int count)
        {
            NStringFreeElements(arhStrings, count);
        }

        public static void FreeStringArray(IntPtr arhStrings, int count)
        {
            NStringFreeArray(arhStrings, count);
        }

        /// <summary>
        /// Walks the block with a stride of Marshal.SizeOf(TNative). For example, with a 16-byte
        /// struct and count 3 it reads at ptr, ptr+16 and ptr+32; with count 0 it reads nothing.
        /// Each element is copied into a managed struct and that copy is what dispose receives.
        /// </summary>
        public static void DisposeElements<TNative>(DisposeNativeStruct<TNative> dispose, IntPtr ptr, int count) where TNative : struct
        {
            IntPtr curPtr = ptr;
            Type type = typeof(TNative);
            int size = Marshal.SizeOf(type);
            for (int i = 0; i < count; i++)
            {
                TNative value = (TNative)Marshal.PtrToStructure(curPtr, type);
                dispose(ref value);
                curPtr = IntPtr.Add(curPtr, size);
            }
        }

        /// <summary>
        /// Elements are released before the block because DisposeElements still reads from ptr; the
        /// block itself is freed with NCore.Free.
        /// </summary>
        public static void DisposeArray<TNative>(DisposeNativeStruct<TNative> dispose, IntPtr ptr, int count) where TNative : struct
        {
            DisposeElements(dispose, ptr, count);
            NCore.Free(ptr);
        }

        /// <summary>
        /// With a null param, pParam is zero and the plain native call is used. Otherwise the
        /// custom call registers the three pointer procedures. If NResult.Check throws, pParam is
        /// still set, so the finally block frees the handle; after success it is zeroed, so the
        /// finally block does nothing.
        /// </summary>
        public static HNCallback CreateCallback(Delegate callback, object param)
        {
            IntPtr pCallback = Marshal.GetFunctionPointerForDelegate(callback);
            IntPtr pParam = GetPointerForObject(param);
            try
            {
                HNCallback hCallback;
                if (pParam == IntPtr.Zero)
                {
                    NResult.Check(NCallbackCreateRaw(pCallback, pParam, out hCallback));
                }
                else
                {
                    NResult.Check(NCallbackCreateCustomRaw(pCallback, pParam, pPointerFreeProc, pPointerGetHashCodeProc, pPointerEqualsProc, out hCallback));
                }
                pParam = IntPtr.Zero; // pParam is freed by NCallback*
                return hCallback;
            }
            finally
            {
                FreeObjectPointer(pParam);
            }
        }

        /// <summary>
        /// A null del gives an empty HNCallback and creates nothing natively; otherwise the
        /// delegate itself becomes the parameter object.
        /// </summary>
        public static HNCallback CreateCallback(Delegate callback, Delegate del)
        {
            if (del == null) return new HNCallback(IntPtr.Zero, false);
            return CreateCallback(callback, (object)del);
        }

        public static HNCallback CreateCallback(Delegate callback, NObject target, Delegate del)
        {
            return CreateCallback(callback, target, null, null, del);
        }

        /// <summary>
        /// A null del again gives an empty handle. Otherwise target, transform, param and del are
        /// wrapped in one CallbackParam, so native code holds a single handle.
        /// </summary>
        public static HNCallback CreateCallback(Delegate callback, NObject target, Func<NObject, object> targetTransform, object param, Delegate del)
        {
            if (del == null) return new HNCallback(IntPtr.Zero, false);
            return CreateCallback(callback, new CallbackParam(target, targetTransform, param, del));
        }

        /// <summary>
        /// Holds the target only through WeakThis, so a registered callback does not keep its
        /// NObject alive.
        /// </summary>
        public sealed class CallbackParam
        {
            private readonly WeakReference target;
            private readonly Func<NObject, object> targetTransform;
            private readonly object param;
            private readonly Delegate del;

            internal CallbackParam(NObject target, Func<NObject, object> targetTransform, object param, Delegate del)
            {
                if (del == null) throw new ArgumentNullException(nameof(del));
                this.target = target == null ? null : target.WeakThis;
                this.targetTransform = targetTransform;
                this.param = param;
                this.del = del;
            }

            /// <summary>
            /// Uses the weakly held target if it is still alive. If there was no target or it has
            /// been collected, it rebuilds a wrapper from hObject through NObject.FromHandle. The
            /// optional transform is then applied to whichever object was found. The cast to T
            /// throws if the live target is of another type.
            /// </summary>
            public object GetTarget<T>(IntPtr hObject) where T : NObject
            {
                var t = target == null ? default(T) : (T)target.Target;
                if (t == null)
                {
                    t = NObject.FromHandle<T>(hObject, false, true);
                }
                return targetTransform != null ? targetTransform(t) : t;
            }

            public object Param { get { return param; } }
            public Delegate Delegate { get { return del; } }

            /// <summary>
            /// Hash and equality look only at the delegate, so two instances with the same delegate
            /// but a different target or param count as equal. OnPointerEquals and
            /// OnPointerGetHashCode rely on this through the handle targets.
            /// </summary>
            public override int GetHashCode()
            {
                return del.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (!(obj is CallbackParam p))
                    return false;
                return del.Equals(p.del);
            }
        }

        #endregion

        #region Types

        /// <summary>
        /// Both checks are answered by NCore; no managed logic is involved.
        /// </summary>
        public static bool IsMemoryTypeValid(NMemoryType value)
        {
            return NMemoryTypeIsValid(value);
        }

        public static bool IsMemoryTypeValidForFree(NMemoryType value)
        {
            return NMemoryTypeIsValidForFree(value);
        }

        /// <summary>
        /// Each NType property asks NCore for the handle again on every access through
        /// NObject.GetObject; this class caches none of them.
        /// </summary>
        public static NType NUInt8NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NUInt8TypeOf), true);

        public static NType NInt8NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NInt8TypeOf), true);

        public static NType NUInt16NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NUInt16TypeOf), true);

        public static NType NInt16NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NInt16TypeOf), true);

        public static NType NUInt32NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NUInt32TypeOf), true);

        public static NType NInt32NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NInt32TypeOf), true);

        public static NType NUInt64NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NUInt64TypeOf), true);

        public static NType NInt64NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NInt64TypeOf), true);

        public static NType NSingleNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NSingleTypeOf), true);

        public static NType NDoubleNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NDoubleTypeOf), true);

        public static NType NBooleanNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NBooleanTypeOf), true);

        public static NType NSizeTypeNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NSizeTypeTypeOf), true);

        public static NType NSSizeTypeNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NSSizeTypeTypeOf), true);

        public static NType NPointerNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NPointerTypeOf), true);

        public static NType NResultNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NResultTypeOf), true);

        public static NType NACharNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NACharTypeOf), true);

        public static NType NWCharNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NWCharTypeOf), true);

        /// <summary>
        /// Returns the wide char type when WCharApi is true and the narrow one otherwise, matching
        /// the char type registered first in the constructor.
        /// </summary>
        public static NType NCharNativeType => WCharApi ? NTypes.NWCharNativeType : NTypes.NACharNativeType;

        public static NType NStringNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NStringTypeOf), true);

        /// <summary>
        /// The callback and OS-family types are exposed here but are not registered in NTypeMap by
        /// the constructor.
        /// </summary>
        public static NType NCallbackNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NCallbackTypeOf), true);

        /// <summary>
        /// The native type handle that the constructor registered for NTypes and its grouped value
        /// types.
        /// </summary>
        public static NType NativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NTypesTypeOf), true);

        public static NType NTimeSpanNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NTimeSpanTypeOf), true);

        public static NType NDateTimeNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NDateTimeTypeOf), true);

        public static NType NGuidNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NGuidTypeOf), true);

        public static NType NMemoryTypeNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NMemoryTypeTypeOf), true);

        public static NType NAttributesNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NAttributesTypeOf), true);

        public static NType NOSFamilyNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NOSFamilyTypeOf), true);

        public static NType NameStringPairNativeType => NObject.GetObject<NType>(new NObject.GetObjectPlain(NNameStringPairTypeOf), true);

        #endregion

        /// <summary>
        /// Calls native code on every access; only the static constructor's single read feeds
        /// WCharApi.
        /// </summary>
        public static NOSFamily OSFamilyCurrent => NOSFamilyGetCurrent();
    }
}
