/*
 * Keeps the two-way map between native NCore type handles and managed types. Registrations arrive
 * through the public Add overloads, often from static constructors, and are only pushed on a
 * pending stack. Each Get moves pending entries into the handle-keyed and Type-keyed dictionaries
 * under the map lock, first running static constructors of expected and related types so their own
 * registrations join the batch. Lookups by handle walk up native base types, lookups by Type walk
 * up managed base types, and Clear disposes every stored handle and resets all state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
    /// <summary>
    /// The base registration pairs one managed type with the native type handle obtained from its
    /// typeOf delegate. Subclasses add object, disposable-struct or callback data.
    /// </summary>
    internal class NTypeReg
    {
        private readonly HNObject _hType;

        public NTypeReg(NObject.GetObjectPlain typeOf, Type type)
        {
            if (typeOf == null)
                throw new ArgumentNullException("typeOf");
            if (type == null)
                throw new ArgumentNullException("type");
            // The native typeOf call fills the handle, and its status goes to NResult.Check. An
            // invalid handle makes NTypeMap.Add drop the registration without error.
            NResult.Check(typeOf(out _hType));
            Type = type;
        }

        public HNObject TypeHandle
        {
            get
            {
                return _hType;
            }
        }

        public Type Type { get; private set; }
    }

    internal sealed class NDisposableTypeReg : NTypeReg
    {
        /// <summary>
        /// valueType must declare public static ToStruct, Create and Dispose with the exact
        /// signatures GetStaticMethod checks. A missing one throws ArgumentException here, before
        /// anything is queued.
        /// </summary>
        public NDisposableTypeReg(NObject.GetObjectPlain typeOf, Type type, Type valueType)
            : base(typeOf, type)
        {
            if (valueType == null)
                throw new ArgumentNullException("valueType");
            ValueType = valueType;
            ToStruct = NTypeMap.GetDisposableStructToStructMethod(type, valueType);
            Create = NTypeMap.GetDisposableStructCreateMethod(type, valueType);
            Dispose = NTypeMap.GetDisposableStructDisposeMethod(type, valueType);
        }

        public Type ValueType { get; private set; }

        public MethodInfo ToStruct { get; private set; }

        public MethodInfo Create { get; private set; }

        public MethodInfo Dispose { get; private set; }
    }

    internal sealed class NObjectReg : NTypeReg
    {
        public NObjectReg(NObject.GetObjectPlain typeOf, Type type, NObject.FromHandlePlain fromHandle)
            : base(typeOf, type)
        {
            FromHandle = fromHandle;
        }

        public NObject.FromHandlePlain FromHandle { get; private set; }
    }

    internal sealed class NCallbackTypeReg : NTypeReg
    {
        public NCallbackTypeReg(NObject.GetObjectPlain typeOf, Type type, Delegate callback)
            : base(typeOf, type)
        {
            Callback = callback;
        }

        public Delegate Callback { get; private set; }
    }

    public static class NTypeMap
    {
        /// <summary>
        /// Types whose class constructors were already considered; each type is warmed at most once
        /// until Clear.
        /// </summary>
        private static readonly HashSet<Type> _warmedUpTypes = new HashSet<Type>();
        /// <summary>
        /// Guards both dictionaries and the warmed set. Whenever both locks are held (Get, Clear),
        /// this one is taken first; Add takes only the queue lock.
        /// </summary>
        private static readonly object _typeMapLock = new object();
        /// <summary>
        /// Pending registrations are locked separately, so Add can push without waiting on the map
        /// lock. Because this is a stack, it is copied newest-first.
        /// </summary>
        private static readonly Stack<TypeRegistrationRequest> _typeRegistrationQueue = new Stack<TypeRegistrationRequest>();

        private struct TypeRegistrationRequest
        {
            public NTypeReg typeReg;
            public Type[] relatedTypes;
        }

        /// <summary>
        /// Keyed by the raw native handle value. A second entry for the same handle makes
        /// Dictionary.Add throw.
        /// </summary>
        private static readonly Dictionary<IntPtr, NTypeReg> _typeMap = new Dictionary<IntPtr, NTypeReg>();
        /// <summary>
        /// The first registration processed for a Type wins; later ones with the same Type only
        /// enter the handle map.
        /// </summary>
        private static readonly Dictionary<Type, NTypeReg> _reverseTypeMap = new Dictionary<Type, NTypeReg>();

        [DllImport("NCore")]
        private static extern int NTypeGetBaseType(HNObject hType, out HNObject hValue);

        private static bool IsInterface(Type value)
        {
            return value.IsInterface;
        }

        private static bool IsN(Type value)
        {
            // Rules out generic type definitions, arrays, enums, interfaces and delegates; only
            // other types are candidates for warm-up or the simple-type check.
            return !value.IsGenericTypeDefinition && !value.IsArray && !value.IsEnum && !value.IsInterface && !typeof(Delegate).IsAssignableFrom(value);
        }

        private static PropertyInfo GetStaticProperty(Type type, string name, Type propertyType)
        {
            PropertyInfo pi = type.GetProperty(name, BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Static);
            if (pi == null || !pi.CanRead || pi.PropertyType != propertyType)
            {
                return null;
            }
            return pi;
        }

        private static IEnumerable<PropertyInfo> GetStaticProperties(Type type, Type propertyType)
        {
            foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Static))
            {
                if (pi.CanRead && pi.PropertyType == propertyType)
                {
                    yield return pi;
                }
            }
        }

        /// <summary>
        /// Warms the expected type so its static constructor can queue itself, then takes and
        /// clears the pending stack and stores each entry. Next it warms related types not seen
        /// before. If any were warmed, it recurses with no expected type to pick up what they
        /// queued, and it stops when a pass finds the stack empty or warms nothing new.
        /// </summary>
        private static void ProcessQueuedTypeRegistrations(Type expectedType)
        {
            if (expectedType != null)
            {
                WarmUpTypeInternal(expectedType);
            }

            List<TypeRegistrationRequest> queueCopy = null;
            lock (_typeRegistrationQueue)
            {
                if (_typeRegistrationQueue.Count == 0)
                {
                    return;
                }
                queueCopy = new List<TypeRegistrationRequest>();
                // Stack enumeration runs from top to bottom, so the most recently pushed request
                // is stored first and wins in the reverse map.
                queueCopy.AddRange(_typeRegistrationQueue);
                _typeRegistrationQueue.Clear();
            }

            bool warmUpTypes = false;
            foreach (TypeRegistrationRequest request in queueCopy)
            {
                _typeMap.Add(request.typeReg.TypeHandle.DangerousGetHandle(), request.typeReg);
                if (!_reverseTypeMap.ContainsKey(request.typeReg.Type))
                {
                    _reverseTypeMap.Add(request.typeReg.Type, request.typeReg);
                }
                foreach (Type relatedType in request.relatedTypes)
                {
                    if (!_warmedUpTypes.Contains(relatedType))
                    {
                        WarmUpTypeInternal(relatedType);
                        warmUpTypes = true;
                    }
                }
            }

            if (warmUpTypes)
            {
                ProcessQueuedTypeRegistrations(null);
            }
        }

        private static void WarmUpTypeInternal(Type type)
        {
            if (_warmedUpTypes.Add(type))
            {
                // Only types with a readable public static NType property named NativeType get
                // their class constructor run, and the runtime does this at most once per type.
                if (IsN(type) && GetStaticProperty(type, "NativeType", typeof(NType)) != null)
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                }
            }
        }

        /// <summary>
        /// An unregistered native type falls back to its nearest registered native base, and a type
        /// with no base returns null. Each base handle is disposed after its lookup.
        /// </summary>
        private static NTypeReg GetInternal(HNObject hType)
        {
            NTypeReg typeReg;
            if (_typeMap.TryGetValue(hType.DangerousGetHandle(), out typeReg))
            {
                return typeReg;
            }
            HNObject hBaseType;
            NResult.Check(NTypeGetBaseType(hType, out hBaseType));
            using (hBaseType)
            {
                if (hBaseType.IsInvalid)
                {
                    return null;
                }
                return GetInternal(hBaseType);
            }
        }

        private static void Add(NTypeReg typeReg, Type[] relatedTypes)
        {
            // An invalid handle from typeOf means nothing is queued and no error is raised.
            if (typeReg.TypeHandle.IsInvalid)
                return;
            NObject.EnsureRegistered();
            lock (_typeRegistrationQueue)
            {
                _typeRegistrationQueue.Push(new TypeRegistrationRequest { typeReg = typeReg, relatedTypes = relatedTypes });
            }
        }

        internal static MethodInfo GetDisposableStructToStructMethod(Type type, Type nativeType)
        {
            var method = GetStaticMethod(nativeType, "ToStruct", type, new[] { nativeType.MakeByRefType() });
            if (method == null)
                throw new ArgumentException("No suitable ToStruct method found");
            return method;
        }

        internal static MethodInfo GetDisposableStructCreateMethod(Type type, Type nativeType)
        {
            var method = GetStaticMethod(nativeType, "Create", typeof(void), new[] { type, nativeType.MakeByRefType() });
            if (method == null)
                throw new ArgumentException("No suitable Create method found");
            return method;
        }

        internal static MethodInfo GetDisposableStructDisposeMethod(Type type, Type nativeType)
        {
            var method = GetStaticMethod(nativeType, "Dispose", typeof(void), new[] { nativeType.MakeByRefType() });
            if (method == null)
                throw new ArgumentException("No suitable Dispose method found");
            return method;
        }

        internal static MethodInfo GetStaticMethod(Type type, string name, Type returnType, params Type[] paramTypes)
        {
            // GetMethod with a Type array matches public members with exactly those parameter
            // types. A match inherited from a base type is rejected, so the method must be
            // declared on type itself.
            MethodInfo mi = type.GetMethod(name, paramTypes);
            if (mi != null && mi.DeclaringType != type)
            {
                mi = null;
            }
            if (mi == null || !mi.IsPublic || !mi.IsStatic || mi.ReturnType != returnType)
            {
                return null;
            }
            return mi;
        }

        internal static bool Is<T>(Type value)
        {
            return typeof(T).IsAssignableFrom(value);
        }

        internal static bool IsNObject(Type value)
        {
            return Is<NObject>(value);
        }

        internal static bool IsEnum(Type value)
        {
            return value.IsEnum;
        }

        internal static bool IsSimple(Type value)
        {
            // True for a type that is not a generic definition, array, enum, interface or delegate
            // and lies outside the NObject hierarchy.
            return IsN(value) && !IsInterface(value) && !IsNObject(value);
        }

        internal static bool IsSimple(NType value)
        {
            return !value.IsEnum && !value.IsObject && !value.IsCallback;
        }

        internal static bool IsInstance(Type type, object value)
        {
            return type.IsInstanceOfType(value);
        }

        internal static void Clear()
        {
            // Disposes every stored native handle before emptying the maps, the pending stack and
            // the warmed set.
            lock (_typeMapLock)
            {
                foreach (KeyValuePair<IntPtr, NTypeReg> pair in _typeMap)
                {
                    pair.Value.TypeHandle.Dispose();
                }
                _typeMap.Clear();
                _reverseTypeMap.Clear();
                lock (_typeRegistrationQueue)
                {
                    _typeRegistrationQueue.Clear();
                }
                _warmedUpTypes.Clear();
            }
        }

        internal static NTypeReg Get(HNObject hType, Type expectedType)
        {
            NObject.EnsureRegistered();
            lock (_typeMapLock)
            {
                // Pending registrations are processed before the lookup, so types queued by recent
                // static constructors, including expectedType's own, are visible.
                ProcessQueuedTypeRegistrations(expectedType);
                return GetInternal(hType);
            }
        }

        internal static NTypeReg Get(Type type)
        {
            NObject.EnsureRegistered();
            lock (_typeMapLock)
            {
                ProcessQueuedTypeRegistrations(type);

                // Walks the managed base chain, so a subclass of a registered type resolves to its
                // nearest registered ancestor. Null comes back once the chain ends without a
                // match.
                Type searchType = type;
                NTypeReg typeReg;
                while (!_reverseTypeMap.TryGetValue(searchType, out typeReg))
                {
                    searchType = searchType.BaseType;
                    if (searchType == null)
                    {
                        break;
                    }
                }

                return typeReg;
            }
        }

        public static void Add(NObject.GetObjectPlain typeOf, Type type, NObject.FromHandlePlain fromHandle, params Type[] relatedTypes)
        {
            // fromHandle is required for object registrations and is checked here before the
            // NObjectReg is built.
            if (fromHandle == null)
                throw new ArgumentNullException("fromHandle");
            Add(new NObjectReg(typeOf, type, fromHandle), relatedTypes);
        }

        public static void Add(NObject.GetObjectPlain typeOf, Type type, params Type[] relatedTypes)
        {
            Add(new NTypeReg(typeOf, type), relatedTypes);
        }

        public static void AddDisposable(NObject.GetObjectPlain typeOf, Type type, Type nativeType, params Type[] relatedTypes)
        {
            Add(new NDisposableTypeReg(typeOf, type, nativeType), relatedTypes);
        }

        public static void Add(NObject.GetObjectPlain typeOf, Type type, Delegate callback, params Type[] relatedTypes)
        {
            Add(new NCallbackTypeReg(typeOf, type, callback), relatedTypes);
        }
    }
}
