/*
 * Wraps a handle to a native NCore object and forwards equality, hashing, formatting, cloning,
 * property access, saving, invocation and event subscription to native entry points, turning their
 * status codes into exceptions through NResult.Check. The static helpers adapt native getter and
 * setter delegates into managed values. They handle single objects, strings, value-type arrays and
 * object arrays. They take care to release native handles and buffers when wrapping fails. The
 * static constructor registers the managed type and the native-to-managed callbacks before any of
 * them are used. Each instance keeps its handle for life and stores a weak reference to itself on
 * that handle.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Neurotec.ComponentModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec
{
	/// <summary>
	/// ExpandableObjectConverter lets designers such as a property grid expand an instance into its
	/// properties; the static constructor also installs a type description provider for this class.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class NObject : NDisposable, IFormattable, INotifyPropertyChanged
	{
		public const uint FlagRefRet = 16u;

		/// <summary>
		/// Set once in the constructor and never replaced; it is disposed by Dispose(true), after
		/// which IsDisposed reports true.
		/// </summary>
		private readonly HNObject _handle;
		/// <summary>
		/// Set only by FromHandle&lt;T&gt;(handle, cache, owner) and cleared in Dispose; while set,
		/// it holds a strong reference that keeps the owner reachable for as long as this wrapper
		/// is.
		/// </summary>
		internal object _owner;

		#region Internal plain function delegates

		/// <summary>
		/// Shape of a native callback: the object handle plus an opaque parameter pointer,
		/// returning a status code.
		/// </summary>
		protected delegate int NObjectCallback(IntPtr hObject, IntPtr pParam);

		/// <summary>
		/// Static fields keep the delegate instances reachable for the life of the process, so the
		/// garbage collector cannot collect them while native code can still call them.
		/// </summary>
		protected static readonly NObjectCallback callback;
		protected static readonly NObjectCallback emptyHandlerCallback;

		/// <summary>
		/// The delegate fields are assigned first because the NTypeMap.Add calls below pass them;
		/// if the order were reversed, null delegates would be registered.
		/// </summary>
		static NObject()
		{
			callback = Callback;
			emptyHandlerCallback = EmptyHandlerCallback;
			propertyChangedCallback = PropertyChangedCallback;

			TypeDescriptor.AddProvider(new NTypeTypeDescriptionProvider(), typeof(NObject));

			// Maps the native object type to this class, with a factory that builds a plain
			// NObject around a handle.
			NTypeMap.Add(NObjectTypeOf, typeof(NObject), new NObject.FromHandlePlain((h) => new NObject(h)), Type.EmptyTypes);
			NTypeMap.Add(NObjectCallbackTypeOf, typeof(EventHandler<EventArgs>), callback, Type.EmptyTypes);
			NTypeMap.Add(NObjectPropertyChangedCallbackTypeOf, typeof(PropertyChangedEventHandler), propertyChangedCallback, Type.EmptyTypes);
		}

		[DllImport("NCore", EntryPoint = "NObjectCallbackTypeOf")]
		static extern int NObjectCallbackTypeOf(out HNObject hValue);

		/// <summary>
		/// Uses cache true, so the returned type wrapper goes through HNObject.FromHandle with
		/// caching on.
		/// </summary>
		public static NType NObjectCallbackNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NObject.NObjectCallbackTypeOf, true);
			}
		}

		/// <summary>
		/// Property-changed callbacks also receive a native string handle naming the changed
		/// property.
		/// </summary>
		protected delegate int NObjectPropertyChangedCallback(IntPtr hObject, IntPtr hProeprtyName, IntPtr pParam);

		protected static readonly NObjectPropertyChangedCallback propertyChangedCallback;

		[DllImport("NCore", EntryPoint = "NObjectPropertyChangedCallbackTypeOf")]
		static extern int NObjectPropertyChangedCallbackTypeOf(out HNObject hValue);

		public static NType NObjectPropertyChangedCallbackNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NObject.NObjectPropertyChangedCallbackTypeOf, true);
			}
		}

		#region NObjectTypeOf
		[DllImport("NCore", EntryPoint = "NObjectTypeOf")]
		static extern int NObjectTypeOf(out HNObject hValue);

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NObjectTypeOf, true);
			}
		}
		#endregion

		#region NObjectCopyProperties
		[DllImport("NCore", EntryPoint = "NObjectCopyProperties")]
		static extern int NObjectCopyProperties(HNObject hDstObject, HNObject hSrcObject);
		#endregion

		#region NObjectSaveManyToStream
		/// <summary>
		/// The many-object entry points take an unmanaged array of handles plus its count; the
		/// managed overloads build that array with NObjectArray&lt;T&gt;.
		/// </summary>
		[DllImport("NCore", EntryPoint = "NObjectSaveManyToStream")]
		static extern int NObjectSaveManyToStream(IntPtr arhObjects, int objectCount, HNObject hStream, uint flags);
		#endregion

		#region NObjectSaveManyToMemoryN
		[DllImport("NCore", EntryPoint = "NObjectSaveManyToMemoryN")]
		static extern int NObjectSaveManyToMemoryN(IntPtr arhObjects, int objectCount, uint flags, out HNObject hBuffer);
		#endregion

		#region NObjectGetSizeMany
		[DllImport("NCore", EntryPoint = "NObjectGetSizeMany")]
		static extern int NObjectGetSizeMany(IntPtr arhObjects, int objectCount, uint flags, out UIntPtr value);
		#endregion

		#region NObjectSaveManyToMemoryDstN
		[DllImport("NCore", EntryPoint = "NObjectSaveManyToMemoryDstN")]
		static extern int NObjectSaveManyToMemoryDstN(IntPtr arhObjects, int objectCount, HNObject hBuffer, uint flags, out UIntPtr size);
		#endregion

		#region NObjectRef
		/// <summary>
		/// NObjectRef and NObjectUnref are paired in FromHandle(IntPtr, ...) to bracket the
		/// wrapping of a raw pointer.
		/// </summary>
		[DllImport("NCore", EntryPoint = "NObjectRef")]
		static extern int NObjectRef(IntPtr hObject);
		#endregion

		#region NObjectUnref
		[DllImport("NCore", EntryPoint = "NObjectUnref")]
		static extern int NObjectUnref(IntPtr hObject);
		#endregion

		#region NObjectUnrefElements
		[DllImport("NCore", EntryPoint = "NObjectUnrefElements")]
		static extern int NObjectUnrefElements(IntPtr arhhObjects, int count);
		#endregion

		#region NObjectUnrefArray
		/// <summary>
		/// GetObjects calls this on the returned handle array when the handles are owned, and calls
		/// NCore.Free otherwise.
		/// </summary>
		[DllImport("NCore", EntryPoint = "NObjectUnrefArray")]
		static extern int NObjectUnrefArray(IntPtr arhhObjects, int count);
		#endregion

		#region NObjectEquals
		[DllImport("NCore", EntryPoint = "NObjectEquals")]
		internal static extern int NObjectEquals(HNObject hObject, HNObject hOtherObject, out bool result);
		#endregion

		#region NObjectCompareTo
		[DllImport("NCore", EntryPoint = "NObjectCompareTo")]
		internal static extern int NObjectCompareTo(HNObject hObject, HNObject hOtherObject, out int result);
		#endregion

		#region NObjectGetHashCode
		[DllImport("NCore", EntryPoint = "NObjectGetHashCode")]
		internal static extern int NObjectGetHashCode(HNObject hObject, out int value);
		#endregion

		#region NObjectToStringN
		[DllImport("NCore", EntryPoint = "NObjectToStringN")]
		internal static extern int NObjectToStringN(HNObject hObject, HNString hFormat, out HNString hValue);
		#endregion

		#region NObjectClone
		[DllImport("NCore", EntryPoint = "NObjectClone")]
		static extern int NObjectClone(HNObject hObject, out HNObject hClonedObject);
		#endregion

		#region NObjectReset
		[DllImport("NCore", EntryPoint = "NObjectReset")]
		static extern int NObjectReset(HNObject hObject);
		#endregion

		#region NObjectGetPropertyN
		[DllImport("NCore", EntryPoint = "NObjectGetPropertyN")]
		static extern int NObjectGetPropertyN(HNObject hObject, HNString hName, out HNObject hValue);
		#endregion

		#region NObjectSetPropertyN
		[DllImport("NCore", EntryPoint = "NObjectSetPropertyN")]
		static extern int NObjectSetPropertyN(HNObject hObject, HNString hName, HNObject hValue);
		#endregion

		#region NObjectResetPropertyN
		[DllImport("NCore", EntryPoint = "NObjectResetPropertyN")]
		static extern int NObjectResetPropertyN(HNObject hObject, HNString hName);
		#endregion

		#region NObjectSaveToStream
		[DllImport("NCore", EntryPoint = "NObjectSaveToStream")]
		static extern int NObjectSaveToStream(HNObject hObject, HNObject hStream, uint flags);
		#endregion

		#region NObjectSaveToMemoryN
		[DllImport("NCore", EntryPoint = "NObjectSaveToMemoryN")]
		static extern int NObjectSaveToMemoryN(HNObject hObject, uint flags, out HNObject hBuffer);
		#endregion

		#region NObjectGetSize
		[DllImport("NCore", EntryPoint = "NObjectGetSize")]
		static extern int NObjectGetSize(HNObject hObject, uint flags, out UIntPtr value);
		#endregion

		#region NObjectSaveToMemoryDstN
		[DllImport("NCore", EntryPoint = "NObjectSaveToMemoryDstN")]
		static extern int NObjectSaveToMemoryDstN(HNObject hObject, HNObject hBuffer, uint flags, out UIntPtr size);
		#endregion

		#region NObjectCaptureProperties
		[DllImport("NCore", EntryPoint = "NObjectCaptureProperties")]
		static extern int NObjectCaptureProperties(HNObject hObject, HNObject hProperties);
		#endregion

		#region NObjectInvokeN
		[DllImport("NCore", EntryPoint = "NObjectInvokeN")]
		static extern int NObjectInvokeN(HNObject hObject, HNString hName, IntPtr arhParameters, int parameterCount, out HNObject hResult);
		#endregion

		#region NObjectInvokeWithPropertyBagN
		[DllImport("NCore", EntryPoint = "NObjectInvokeWithPropertyBagN")]
		static extern int NObjectInvokeWithPropertyBagN(HNObject hObject, HNString hName, HNObject hParameters, out HNObject hResult);
		#endregion

		#region NObjectInvokeWithStringN
		[DllImport("NCore", EntryPoint = "NObjectInvokeWithStringN")]
		static extern int NObjectInvokeWithStringN(HNObject hObject, HNString hName, HNString hParameters, out HNObject hResult);
		#endregion

		#region NObjectAddHandlerN
		[DllImport("NCore", EntryPoint = "NObjectAddHandlerN")]
		static extern int NObjectAddHandlerN(HNObject hObject, HNString hName, HNObject hCallback);
		#endregion

		#region NObjectRemoveHandlerN
		[DllImport("NCore", EntryPoint = "NObjectRemoveHandlerN")]
		static extern int NObjectRemoveHandlerN(HNObject hObject, HNString hName, HNObject hCallback);
		#endregion

		#region NObjectGetType
		[DllImport("NCore", EntryPoint = "NObjectGetType")]
		internal static extern int NObjectGetType(HNObject hObject, out HNObject value);
		#endregion

		#region NObjectGetOwnerEx
		[DllImport("NCore", EntryPoint = "NObjectGetOwnerEx")]
		internal static extern int NObjectGetOwnerEx(HNObject hObject, out HNObject value);
		#endregion

		#region NObjectGetFlags
		[DllImport("NCore", EntryPoint = "NObjectGetFlags")]
		internal static extern int NObjectGetFlags(HNObject hObject, out uint value);
		#endregion

		#region NObjectSetFlags
		[DllImport("NCore", EntryPoint = "NObjectSetFlags")]
		static extern int NObjectSetFlags(HNObject hObject, uint value);
		#endregion

		#region NObjectAddOwnerChanged
		[DllImport("NCore", EntryPoint = "NObjectAddOwnerChanged")]
		internal static extern int NObjectAddOwnerChanged(HNObject hObject, HNCallback hCallback);
		#endregion

		#region NObjectRemoveOwnerChanged
		[DllImport("NCore", EntryPoint = "NObjectRemoveOwnerChanged")]
		internal static extern int NObjectRemoveOwnerChanged(HNObject hObject, HNCallback hCallback);
		#endregion

		#region NObjectAddPropertyChanged
		[DllImport("NCore", EntryPoint = "NObjectAddPropertyChanged")]
		internal static extern int NObjectAddPropertyChanged(HNObject hObject, HNCallback hCallback);
		#endregion

		#region NObjectRemovePropertyChanged
		[DllImport("NCore", EntryPoint = "NObjectRemovePropertyChanged")]
		internal static extern int NObjectRemovePropertyChanged(HNObject hObject, HNCallback hCallback);
		#endregion

		#region NTypeHasOwnerType
		[DllImport("NCore", EntryPoint = "NTypeHasOwnerType")]
		internal static extern int NTypeHasOwnerType(HNObject hType, out bool value);
		#endregion
		#endregion

		#region Internal callback methods
		/// <summary>
		/// Resolves pParam to the CallbackParam holding the managed delegate, finds the wrapper for
		/// hObject, and raises it as EventHandler&lt;EventArgs&gt;.
		/// </summary>
		private static int Callback(IntPtr hObject, IntPtr pParam)
		{
			try
			{
				NTypes.CallbackParam param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				NObject instance = (NObject)param.GetTarget<NObject>(hObject);
				((EventHandler<EventArgs>)param.Delegate)(instance, EventArgs.Empty);

				return NResult.OK;
			}
			catch (Exception ex)
			{
				// Any exception, including an invalid cast of the delegate, becomes an error code,
				// so no managed exception unwinds into native code.
				return NResult.SetLastError(ex);
			}
		}

		/// <summary>
		/// Same as Callback, except that the stored delegate must be a plain EventHandler.
		/// </summary>
		private static int EmptyHandlerCallback(IntPtr hObject, IntPtr pParam)
		{
			try
			{
				NTypes.CallbackParam param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				NObject instance = (NObject)param.GetTarget<NObject>(hObject);
				((EventHandler)param.Delegate)(instance, EventArgs.Empty);

				return NResult.OK;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		private static int PropertyChangedCallback(IntPtr hObject, IntPtr hPropertyName, IntPtr pParam)
		{
			try
			{
				NTypes.CallbackParam param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				NObject instance = (NObject)param.GetTarget<NObject>(hObject);
				// The name handle is wrapped with false as the second argument, as FromHandle does
				// for a handle it does not own, and is then converted to a managed string.
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(new HNString(hPropertyName, false).ToString());
				((PropertyChangedEventHandler)param.Delegate)(instance, e);

				return NResult.OK;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}
		#endregion

		/// <summary>
		/// The body is empty; calling it forces the static constructor to run, which registers the
		/// type map entries.
		/// </summary>
		internal static void EnsureRegistered()
		{
		}

		#region Public static methods
		public delegate void EventInvoker<T>(T ea) where T : EventArgs;

		public delegate NObject FromHandlePlain(HNObject handle);

		public static T FromHandle<T>(IntPtr hObject) where T : NObject
		{
			return FromHandle<T>(hObject, true, false);
		}

		/// <summary>
		/// A zero pointer gives null. When ownsHandle is true, Ref here and Unref in the outer
		/// finally keep an extra native reference for the whole wrapping, so the object stays alive
		/// even if the temporary handle below is disposed first.
		/// </summary>
		public static T FromHandle<T>(IntPtr hObject, bool ownsHandle, bool cache) where T : NObject
		{
			if (hObject == IntPtr.Zero)
			{
				return null;
			}
			if (ownsHandle)
			{
				Ref(hObject);
			}
			try
			{
				T target = null;
				HNObject handle = new HNObject(hObject, ownsHandle);
				try
				{
					target = FromHandle<T>(handle, cache);
					return target;
				}
				finally
				{
					// Dispose the temporary handle unless the returned wrapper is built around
					// this very handle. This covers a null result and a wrapper built around a
					// different handle; otherwise the wrapper now owns the handle and it must stay
					// open.
					if (target == null || !object.ReferenceEquals(target.SafeHandle, handle))
					{
						handle.Dispose();
					}
				}
			}
			finally
			{
				if (ownsHandle)
				{
					Unref(hObject);
				}
			}
		}

		public static T FromHandle<T>(HNObject handle) where T : NObject
		{
			return FromHandle<T>(handle, false);
		}

		public static T FromHandle<T>(HNObject handle, bool cache) where T : NObject
		{
			// The cast throws InvalidCastException if the wrapper created for the handle is not a
			// T.
			return (T)HNObject.FromHandle(handle, cache, typeof(T));
		}

		public static T FromHandle<T>(HNObject handle, bool cache, object owner) where T : NObject
		{
			T target = (T)HNObject.FromHandle(handle, cache, typeof(T));
			// The owner is recorded only on a non-null result.
			if (target != null)
			{
				target._owner = owner;
			}
			return target;
		}

		#region Ref
		public static void Ref(IntPtr hObject)
		{
			NResult.Check(NObjectRef(hObject));
		}
		#endregion

		#region Unref
		public static void Unref(IntPtr hObject)
		{
			NResult.Check(NObjectUnref(hObject));
		}
		#endregion
		
		#region UnrefElements
		public static void UnrefElements(IntPtr arhValues, int count)
		{
			NResult.Check(NObjectUnrefElements(arhValues, count));
		}
		#endregion
		
		#region UnrefArray
		public static void UnrefArray(IntPtr arhValues, int count)
		{
			NResult.Check(NObjectUnrefArray(arhValues, count));
		}
		#endregion
		
		#region DisposeArray
		/// <summary>
		/// A null array, and null entries within it, are skipped.
		/// </summary>
		public static void DisposeArray<T>(T[] objects) where T : NObject
		{
			if (objects == null)
			{
				return;
			}

			for (int i = 0, n = objects.Length; i < n; i++)
			{
				if (objects[i] != null)
				{
					objects[i].Dispose();
				}
			}
		}
		#endregion

		#region ToHandle
		public static HNObject ToHandle(NObject obj)
		{
			// A null wrapper maps to HNObject.Empty, so native calls receive an empty handle
			// rather than a null reference.
			return (obj != null) ? obj.SafeHandle : HNObject.Empty;
		}
		#endregion

		#region FromObject
		public static NObject FromObject(object obj)
		{
			if (obj == null)
			{
				return null;
			}
			// An existing NObject is returned as it is; any other value is converted through
			// NValue.FromObject.
			return obj as NObject ?? NValue.FromObject(obj);
		}
		#endregion

		#region ToObject
		/// <summary>
		/// Inverse of FromObject: an NValue is unwrapped to its managed value, and every other
		/// NObject is returned unchanged.
		/// </summary>
		public static object ToObject(NObject obj)
		{
			if (obj == null)
			{
				return null;
			}
			NValue value = obj as NValue;
			if (value != null)
			{
				return value.ToObject();
			}
			return obj;
		}
		#endregion

		#region GetObject
		public delegate int GetObjectPlain(out HNObject hValue);

		public static T GetObject<T>(GetObjectPlain getObject) where T : NObject
		{
			return GetObject<T>(getObject, false);
		}

		/// <summary>
		/// If wrapping fails, the handle obtained from native code is disposed before the exception
		/// is rethrown, so it is not left open.
		/// </summary>
		public static T GetObject<T>(GetObjectPlain getObject, bool cache) where T : NObject
		{
			HNObject handle;
			NResult.Check(getObject(out handle));
			try
			{
				return FromHandle<T>(handle, cache);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}
		#endregion

		#region SetObject
		public delegate int SetObjectPlain(HNObject hValue);

		public static void SetObject<T>(SetObjectPlain setObject, T value) where T : NObject
		{
			NResult.Check(setObject(ToHandle(value)));
		}
		#endregion
		
		#region GetArray
		public delegate int GetOutArrayPlain(out IntPtr arValues, out int count);
		
		/// <summary>
		/// Native code allocates the array and reports its count.
		/// </summary>
		public static T[] GetArray<T>(GetOutArrayPlain getArray) where T : struct
		{
			IntPtr ptr;
			int count;
			NResult.Check(getArray(out ptr, out count));
			try
			{
				ValueTypeArray<T> array = new ValueTypeArray<T>(ptr, count);
				// From here on, the ValueTypeArray owns the memory. Zeroing ptr keeps the finally
				// block from freeing it a second time, while memory from a failed constructor is
				// still freed.
				ptr = IntPtr.Zero;
				using (array)
				{
					return array.ToArray();
				}
			}
			finally
			{
				NCore.Free(ptr);
			}
		}

		public delegate int GetArrayPlain(IntPtr arValues, int valuesLength);

		/// <summary>
		/// Two-call protocol: the first call, with no buffer, returns the required length; the
		/// second fills the buffer and returns the count actually written, which ToArray uses. For
		/// example, if the first call returns 4 and the second returns 3, the result has 3
		/// elements.
		/// </summary>
		public static T[] GetArray<T>(GetArrayPlain getArray) where T : struct
		{
			using (ValueTypeArray<T> array = new ValueTypeArray<T>(NResult.Check(getArray(IntPtr.Zero, 0))))
			{
				return array.ToArray(NResult.Check(getArray(array.Ptr, array.Length)));
			}
		}
		#endregion	
		
		#region GetObjects
		public static T[] GetObjects<T>(GetOutArrayPlain getArray) where T : NObject
		{
			return GetObjects<T>(getArray, true, false);
		}

		public static T[] GetObjects<T>(GetOutArrayPlain getArray, bool ownsHandles, bool cache) where T : NObject
		{
			IntPtr arhValues;
			int count;
			NResult.Check(getArray(out arhValues, out count));
			try
			{
				// As in GetArray, the NObjectArray takes over the pointer. Zeroing arhValues and
				// count leaves the finally block with nothing to release.
				NObjectArray<T> array = new NObjectArray<T>(arhValues, count, true, ownsHandles, cache);
				arhValues = IntPtr.Zero;
				count = 0;
				using(array)
				{
					return array.ToArray();
				}
			}
			finally
			{
				// On failure before the hand-off, owned handles are released through UnrefArray; a
				// non-owned array is only freed.
				if (ownsHandles)
				{
					UnrefArray(arhValues, count);
				}
				else
				{
					NCore.Free(arhValues);
				}
			}
		}

		public static T[] GetObjects<T>(GetArrayPlain getArray) where T : NObject
		{
			return GetObjects<T>(getArray, true, false);
		}

		public static T[] GetObjects<T>(GetArrayPlain getArray, bool ownsHandles, bool cache) where T : NObject
		{
			// Same two-call protocol as GetArray(GetArrayPlain), but the elements are wrapped as T
			// objects.
			using (NObjectArray<T> array = new NObjectArray<T>(NResult.Check(getArray(IntPtr.Zero, 0)), ownsHandles, cache))
			{
				return array.ToArray(NResult.Check(getArray(array.Ptr, array.Length)));
			}
		}
		#endregion

		#region SetArray
		public delegate int SetArrayPlain(IntPtr arValues, int valueCount);

		public static void SetArray<T>(SetArrayPlain setArray, T[] value) where T : struct
		{
			// Copies the managed array into an unmanaged buffer that exists only for the duration
			// of the call.
			using (ValueTypeArray<T> array = new ValueTypeArray<T>(value))
			{
				NResult.Check(setArray(array.Ptr, array.Length));
			}
		}
		#endregion

		#region GetString
		public delegate int GetStringPlainN(out HNString hValue);

		public static string GetString(GetStringPlainN getString)
		{
			HNString value;
			NResult.Check(getString(out value));
			// The native string handle is disposed once it has been converted.
			using (value)
			{
				return value.ToString();
			}
		}
		#endregion

		#region SetString
		public delegate int SetStringPlainN(HNString value);

		public static void SetString(SetStringPlainN setString, string value)
		{
			// The wrapper turns the managed string into a native string for the duration of the
			// call.
			using (NStringWrapper w = new NStringWrapper(value))
			{
				NResult.Check(setString(w));
			}
		}
		#endregion

		#region CopyProperties
		public static void CopyProperties(NObject srcObj, NObject dstObj)
		{
			if (srcObj == null) throw new ArgumentNullException("srcObj");
			if (dstObj == null) throw new ArgumentNullException("dstObj");

			// The native function takes the destination first, the reverse of this method's
			// parameter order.
			NResult.Check(NObjectCopyProperties(dstObj.SafeHandle, srcObj.SafeHandle));
		}
		#endregion

		#region GetSizeMany
		public static int GetSizeMany<T>(T[] objects) where T : NObject
		{
			return GetSizeMany(objects, 0);
		}

		public static int GetSizeMany<T>(T[] objects, uint flags) where T : NObject
		{
			UIntPtr value;
			using (NObjectArray<T> array = new NObjectArray<T>(objects))
			{
				NResult.Check(NObjectGetSizeMany(array.Ptr, array.Length, flags, out value));
			}
			// The checked cast throws OverflowException if the native size exceeds int.MaxValue.
			return checked((int)value);
		}
		#endregion

		#region SaveMany
		public static void SaveMany<T>(T[] objects, NStream stream) where T : NObject
		{
			SaveMany(objects, stream, 0);
		}

		public static void SaveMany<T>(T[] objects, NStream stream, uint flags) where T : NObject
		{
			if (stream == null) throw new ArgumentNullException("stream");

			using (NObjectArray<T> array = new NObjectArray<T>(objects))
			{
				NResult.Check(NObjectSaveManyToStream(array.Ptr, array.Length, stream.SafeHandle, flags));
			}
		}

		public static int SaveMany<T>(T[] objects, NBuffer buffer) where T : NObject
		{
			return SaveMany(objects, buffer, 0);
		}

		/// <summary>
		/// Returns the number of bytes the native call reports as written into the buffer.
		/// </summary>
		public static int SaveMany<T>(T[] objects, NBuffer buffer, uint flags) where T : NObject
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			UIntPtr size;
			using (NObjectArray<T> array = new NObjectArray<T>(objects))
			{
				NResult.Check(NObjectSaveManyToMemoryDstN(array.Ptr, array.Length, buffer.SafeHandle, flags, out size));
			}
			return checked((int)size);
		}

		public static NBuffer SaveMany<T>(T[] objects) where T : NObject
		{
			return SaveMany(objects, 0);
		}

		/// <summary>
		/// Native code allocates a new buffer. If wrapping it fails, the buffer handle is disposed
		/// before the exception is rethrown.
		/// </summary>
		public static NBuffer SaveMany<T>(T[] objects, uint flags) where T : NObject
		{
			HNObject hbuffer;
			using (NObjectArray<T> array = new NObjectArray<T>(objects))
			{
				NResult.Check(NObjectSaveManyToMemoryN(array.Ptr, array.Length, flags, out hbuffer));
			}

			try
			{
				return FromHandle<NBuffer>(hbuffer);
			}
			catch
			{
				hbuffer.Dispose();
				throw;
			}
		}
		#endregion
		#endregion

		#region Protected constructor
		/// <summary>
		/// Rejects null and invalid handles, so every constructed instance starts with a usable
		/// handle.
		/// </summary>
		protected NObject(HNObject handle)
		{
			if (handle == null) throw new ArgumentNullException("handle");
			if (handle.IsInvalid) throw new ArgumentException("handle is invalid", "handle");
			_handle = handle;

			// The weak reference lets the handle lead back to this wrapper without keeping it
			// alive; WeakThis reads it back.
			handle.Obj = new WeakReference(this);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Does nothing once IsDisposed is true, and IsDisposed also becomes true when the handle
		/// is closed. The handle is disposed only on the disposing path, because a finalizer must
		/// not touch other managed objects.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				if (disposing)
				{
					_handle.Dispose();
				}

				_owner = null;
			}
		}

		#region GetObject
		public delegate int GetObjectWithHandle(HNObject handle, out HNObject hValue);

		protected internal T GetObject<T>(GetObjectWithHandle getObject) where T : NObject
		{
			return GetObject<T>(getObject, false);
		}

		/// <summary>
		/// Instance form of the static GetObject: it passes this object's handle as the first
		/// argument and disposes the new handle if wrapping fails.
		/// </summary>
		protected internal T GetObject<T>(GetObjectWithHandle getObject, bool cache) where T : NObject
		{
			HNObject handle;
			NResult.Check(getObject(SafeHandle, out handle));
			try
			{
				return FromHandle<T>(handle, cache);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}
		#endregion

		#region SetObject
		public delegate int SetObjectWithHandle(HNObject handle, HNObject hValue);

		protected internal void SetObject<T>(SetObjectWithHandle setObject, T value) where T : NObject
		{
			NResult.Check(setObject(SafeHandle, ToHandle(value)));
		}
		#endregion
		
		#region GetArray
		public delegate int GetOutArrayWithHandle(HNObject handle, out IntPtr arValues, out int count);

		/// <summary>
		/// Same ownership hand-off as the static GetArray: ptr is zeroed once the ValueTypeArray
		/// owns it, so it is not freed twice.
		/// </summary>
		protected internal T[] GetArray<T>(GetOutArrayWithHandle getArray) where T : struct
		{
			IntPtr ptr;
			int count;
			NResult.Check(getArray(SafeHandle, out ptr, out count));
			try
			{
				ValueTypeArray<T> array = new ValueTypeArray<T>(ptr, count);
				ptr = IntPtr.Zero;
				using (array)
				{
					return array.ToArray();
				}
			}
			finally
			{
				NCore.Free(ptr);
			}
		}

		public delegate int GetArrayWithHandle(HNObject handle, IntPtr arValues, int valuesLength);

		protected internal T[] GetArray<T>(GetArrayWithHandle getArray) where T : struct
		{
			// The handle is read once, so both the sizing call and the filling call use the same
			// handle.
			HNObject handle = SafeHandle;
			using (ValueTypeArray<T> array = new ValueTypeArray<T>(NResult.Check(getArray(handle, IntPtr.Zero, 0))))
			{
				return array.ToArray(NResult.Check(getArray(handle, array.Ptr, array.Length)));
			}
		}
		#endregion
		
		#region GetObjects
		protected internal T[] GetObjects<T>(GetOutArrayWithHandle getArray) where T : NObject
		{
			return GetObjects<T>(getArray, true, false);
		}

		protected internal T[] GetObjects<T>(GetOutArrayWithHandle getArray, bool ownsHandles, bool cache) where T : NObject
		{
			IntPtr arhObjects;
			int count;
			NResult.Check(getArray(SafeHandle, out arhObjects, out count));
			try
			{
				// The array takes over the handles. Zeroing the pointer and count means the
				// finally block releases nothing after a successful hand-off.
				NObjectArray<T> array = new NObjectArray<T>(arhObjects, count, true, ownsHandles, cache);
				arhObjects = IntPtr.Zero;
				count = 0;
				using (array)
				{
					return array.ToArray();
				}
			}
			finally
			{
				if (ownsHandles)
				{
					NResult.Check(NObjectUnrefArray(arhObjects, count));
				}
				else
				{
					NCore.Free(arhObjects);
				}
			}
		}

		protected internal T[] GetObjects<T>(GetArrayWithHandle getArray) where T : NObject
		{
			return GetObjects<T>(getArray, true, false);
		}

		protected internal T[] GetObjects<T>(GetArrayWithHandle getArray, bool ownsHandles, bool cache) where T : NObject
		{
			HNObject handle = SafeHandle;
			// Two-call protocol: size first, then fill, with the returned count passed to ToArray.
			using (NObjectArray<T> array = new NObjectArray<T>(NResult.Check(getArray(handle, IntPtr.Zero, 0)), ownsHandles, cache))
			{
				return array.ToArray(NResult.Check(getArray(handle, array.Ptr, array.Length)));
			}
		}
		#endregion
		
		#region SetArray
		public delegate int SetArrayWithHandle(HNObject handle, IntPtr arValues, int valueCount);

		protected internal void SetArray<T>(SetArrayWithHandle setArray, T[] value) where T : struct
		{
			using (ValueTypeArray<T> array = new ValueTypeArray<T>(value))
			{
				NResult.Check(setArray(SafeHandle, array.Ptr, array.Length));
			}
		}
		#endregion
		
		#region GetString
		public delegate int GetStringWithHandleN(HNObject handle, out HNString hValue);

		protected internal string GetString(GetStringWithHandleN getString)
		{
			HNString value;
			NResult.Check(getString(SafeHandle, out value));
			using (value)
			{
				return value.ToString();
			}
		}
		#endregion
		
		#region SetString
		public delegate int SetStringWithHandleN(HNObject handle, HNString value);

		protected internal void SetString(SetStringWithHandleN setString, string value)
		{
			using (NStringWrapper w = new NStringWrapper(value))
			{
				NResult.Check(setString(SafeHandle, w));
			}
		}
		#endregion

		internal WeakReference WeakThis
		{
			get
			{
				return _handle.Obj;
			}
		}
		#endregion

		#region Object overrides
		/// <summary>
		/// With object operands, == compares references, so the same instance short-circuits to
		/// true. A non-NObject gives false; otherwise the native objects decide.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}

			NObject other = obj as NObject;
			if (other == null)
			{
				return false;
			}

			bool result;
			NResult.Check(NObjectEquals(SafeHandle, other.SafeHandle, out result));
			return result;
		}
		#endregion

		#region CompareTo
		/// <summary>
		/// The same instance compares as 0, and null sorts before any object (result 1). A
		/// non-NObject argument throws ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (ReferenceEquals(obj, this))
			{
				return 0;
			}
			else if (obj == null)
			{
				return 1;
			}

			NObject other = obj as NObject;
			if (other == null)
			{
				throw new ArgumentException("obj is not an NObject");
			}

			int result;
			NResult.Check(NObjectCompareTo(SafeHandle, other.SafeHandle, out result));
			return result;
		}
		#endregion

		#region Object overrides
		/// <summary>
		/// The hash comes from native code, like Equals, rather than from the managed reference.
		/// </summary>
		public override int GetHashCode()
		{
			int value;
			NResult.Check(NObjectGetHashCode(SafeHandle, out value));
			return value;
		}

		public sealed override string ToString()
		{
			return ToString(null);
		}
		#endregion

		#region Custom ToString method
		/// <summary>
		/// If the handle is null or closed, this falls back to object.ToString instead of calling
		/// native code on a dead handle. A null format is passed through as a wrapped null string.
		/// </summary>
		public string ToString(string format)
		{
			if (_handle == null || _handle.IsClosed)
			{
				return base.ToString();
			}

			HNString value;
			using (NStringWrapper wFormat = new NStringWrapper(format))
			{
				NResult.Check(NObjectToStringN(SafeHandle, wFormat, out value));
			}
			using (value)
			{
				return value.ToString();
			}
		}
		#endregion

		#region Legacy members
		/// <summary>
		/// Raises an event through the context when one is given (synchronously), else on the calling thread.
		/// </summary>
		public static void Invoke<TEventArgs>(EventInvoker<TEventArgs> invoker, TEventArgs ea, System.Threading.SynchronizationContext synchronizationContext) where TEventArgs : EventArgs
		{
			// With no context, the invoker runs on the calling thread; otherwise
			// SynchronizationContext.Send runs it and blocks until it returns.
			if (synchronizationContext == null) invoker(ea);
			else synchronizationContext.Send(state => invoker((TEventArgs)state), ea);
		}

		protected T GetParameter<T>(ushort parameterId)
		{
			return GetParameter<T>(0, parameterId);
		}

		/// <summary>
		/// Both parameter accessors go through this object's native type; the shorter overloads use
		/// part 0.
		/// </summary>
		protected T GetParameter<T>(ushort partId, ushort parameterId)
		{
			return GetNativeType().GetParameter<T>(this, partId, parameterId);
		}

		protected void SetParameter<T>(ushort parameterId, T value)
		{
			SetParameter(0, parameterId, value);
		}

		protected void SetParameter<T>(ushort partId, ushort parameterId, T value)
		{
			GetNativeType().SetParameter(this, partId, parameterId, value);
		}
		#endregion

		#region GetNativeType
		public NType GetNativeType()
		{
			// Uses cache true, as NativeType does.
			return GetObject<NType>(NObjectGetType, true);
		}
		#endregion

		#region Clone
		/// <summary>
		/// The clone is wrapped as NObject, and its handle is disposed if wrapping fails.
		/// </summary>
		public object Clone()
		{
			HNObject hcloned;
			NResult.Check(NObjectClone(SafeHandle, out hcloned));
			try
			{
				return FromHandle<NObject>(hcloned);
			}
			catch
			{
				hcloned.Dispose();
				throw;
			}
		}
		#endregion

		#region Reset
		public void Reset()
		{
			NResult.Check(NObjectReset(SafeHandle));
		}
		#endregion

		#region GetProperty
		public object GetProperty(string name)
		{
			HNObject hvalue;
			using (NStringWrapper wName = new NStringWrapper(name))
			{
				NResult.Check(NObjectGetPropertyN(SafeHandle, wName, out hvalue));
			}
			try
			{
				// hvalue is set to null as soon as the NValue owns it. The catch block then
				// disposes the handle only if FromHandle itself failed, because using already
				// disposes the value.
				using (NValue value = FromHandle<NValue>(hvalue))
				{
					hvalue = null;
					return NValue.ToObject(value);
				}
			}
			catch
			{
				if (hvalue != null)
				{
					hvalue.Dispose();
				}
				throw;
			}
		}

		public T GetProperty<T>(string name)
		{
			HNObject hvalue;
			using (NStringWrapper wName = new NStringWrapper(name))
			{
				NResult.Check(NObjectGetPropertyN(SafeHandle, wName, out hvalue));
			}
			try
			{
				using (NValue value = FromHandle<NValue>(hvalue))
				{
					hvalue = null;
					// A null wrapper yields default(T); otherwise the value is converted with
					// ToType<T>.
					return value == null ? default(T) : value.ToType<T>();
				}
			}
			catch
			{
				if (hvalue != null)
				{
					hvalue.Dispose();
				}
				throw;
			}
		}
		#endregion

		#region SetProperty
		public void SetProperty(string name, object value)
		{
			// The value is boxed into a temporary NValue that is disposed after the call; ToHandle
			// turns a null wrapper into HNObject.Empty.
			using (NStringWrapper wName = new NStringWrapper(name))
			using (NValue wValue = NValue.FromObject(value))
			{
				NResult.Check(NObjectSetPropertyN(SafeHandle, wName, NObject.ToHandle(wValue)));
			}
		}

		public void SetProperty<T>(string name, T value)
		{
			// Same as the object overload, but NValue.FromType builds the value from the static
			// type T.
			using (NStringWrapper wName = new NStringWrapper(name))
			using (NValue wValue = NValue.FromType(value))
			{
				NResult.Check(NObjectSetPropertyN(SafeHandle, wName, NObject.ToHandle(wValue)));
			}
		}
		#endregion

		#region ResetProperty
		public void ResetProperty(string name)
		{
			using (NStringWrapper wName = new NStringWrapper(name))
			{
				NResult.Check(NObjectResetPropertyN(SafeHandle, wName));
			}
		}
		#endregion

		#region Save to stream
		public void Save(NStream stream)
		{
			Save(stream, 0);
		}

		/// <summary>
		/// The parameterless-flags overloads pass 0.
		/// </summary>
		public void Save(NStream stream, uint flags)
		{
			if (stream == null) throw new ArgumentNullException("stream");

			NResult.Check(NObjectSaveToStream(SafeHandle, stream.SafeHandle, flags));
		}
		#endregion

		#region Save to memory
		public NBuffer Save()
		{
			return Save(0);
		}

		/// <summary>
		/// Native code allocates the buffer. If wrapping fails, the handle is disposed so it is not
		/// left open.
		/// </summary>
		public NBuffer Save(uint flags)
		{
			HNObject hbuffer;
			NResult.Check(NObjectSaveToMemoryN(SafeHandle, flags, out hbuffer));
			try
			{
				return FromHandle<NBuffer>(hbuffer);
			}
			catch
			{
                hbuffer.Dispose();
				throw;
			}
		}
		#endregion

		#region GetSize
		public int GetSize()
		{
			return GetSize(0);
		}

		public int GetSize(uint flags)
		{
			UIntPtr value;
			NResult.Check(NObjectGetSize(SafeHandle, flags, out value));
			// Narrowed through uint and then checked into int, so a size above int.MaxValue throws
			// OverflowException.
			return checked((int)value.ToUInt32());
		}
		#endregion

		#region Save to memory destination
		public int Save(NBuffer buffer)
		{
			return Save(buffer, 0);
		}

		/// <summary>
		/// Writes into a caller-supplied buffer and returns the byte count the native call reports.
		/// </summary>
		public int Save(NBuffer buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			UIntPtr size;
			NResult.Check(NObjectSaveToMemoryDstN(SafeHandle, buffer.SafeHandle, flags, out size));
			return checked((int)size.ToUInt32());
		}
		#endregion

		#region CaptureProperties
		public void CaptureProperties(NPropertyBag properties)
		{
			if (properties == null) throw new ArgumentNullException("properties");

			NResult.Check(NObjectCaptureProperties(this.SafeHandle, properties.SafeHandle));
		}
		#endregion

		#region Invoke
		/// <summary>
		/// The parameters are marshaled through ObjectArray. The result handle is wrapped as an
		/// NValue and converted to a managed object, with the same null-out pattern as GetProperty,
		/// so it is disposed exactly once.
		/// </summary>
		public object Invoke(string name, object[] parameters)
		{
			using (NStringWrapper wName = new NStringWrapper(name))
			using (ObjectArray wParameters = new ObjectArray(parameters))
			{
				HNObject hresult;
				NResult.Check(NObjectInvokeN(SafeHandle, wName, wParameters.Ptr, wParameters.Length, out hresult));
				try
				{
					using (NValue value = FromHandle<NValue>(hresult))
					{
						hresult = null;
						return NValue.ToObject(value);
					}
				}
				catch
				{
					if (hresult != null)
					{
						hresult.Dispose();
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Same result handling, but the parameters travel as a property bag handle.
		/// </summary>
		public object Invoke(string name, NPropertyBag parameters)
		{
			if (parameters == null) throw new ArgumentNullException("parameters");

			using (NStringWrapper wName = new NStringWrapper(name))
			{
				HNObject hresult;
				NResult.Check(NObjectInvokeWithPropertyBagN(SafeHandle, wName, parameters.SafeHandle, out hresult));
				try
				{
					using (NValue value = FromHandle<NValue>(hresult))
					{
						hresult = null;
						return NValue.ToObject(value);
					}
				}
				catch
				{
					if (hresult != null)
					{
						hresult.Dispose();
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Same result handling, but all parameters travel as a single native string.
		/// </summary>
		public object Invoke(string name, string parameters)
		{
			using (NStringWrapper wName = new NStringWrapper(name))
			using (NStringWrapper wParameters = new NStringWrapper(parameters))
			{
				HNObject hresult;
				NResult.Check(NObjectInvokeWithStringN(SafeHandle, wName, wParameters, out hresult));
				try
				{
					using (NValue value = FromHandle<NValue>(hresult))
					{
						hresult = null;
						return NValue.ToObject(value);
					}
				}
				catch
				{
					if (hresult != null)
					{
						hresult.Dispose();
					}
					throw;
				}
			}
		}
		#endregion

		#region AddHandler
		public void AddHandler(string name, Delegate value)
		{
			// The delegate is wrapped as an NValue bound to this object, and the wrapper is
			// disposed after registration.
			using (NStringWrapper wName = new NStringWrapper(name))
			using (NValue wValue = NValue.FromDelegate(value, this))
			{
				NResult.Check(NObjectAddHandlerN(SafeHandle, wName, NObject.ToHandle(wValue)));
			}
		}
		#endregion
		#region RemoveHandler
		public void RemoveHandler(string name, Delegate value)
		{
			// This builds a new NValue from the same delegate and target rather than reusing the
			// one created by AddHandler.
			using (NStringWrapper wName = new NStringWrapper(name))
			using (NValue wValue = NValue.FromDelegate(value, this))
			{
				NResult.Check(NObjectRemoveHandlerN(SafeHandle, wName, NObject.ToHandle(wValue)));
			}
		}
		#endregion

		#region Public properties
		[Browsable(false)]
		public sealed override bool IsDisposed
		{
			get
			{
				// Reports disposed also when the handle is null, closed or invalid, for example
				// after the handle was disposed directly.
				return base.IsDisposed || _handle == null || _handle.IsClosed || _handle.IsInvalid;
			}
		}

		#region SafeHandle
		[Browsable(false)]
		public HNObject SafeHandle
		{
			get { return this._handle; }
		}
		#endregion

		#region Owner
		[Browsable(false)]
		public NObject Owner
		{
			get
			{
				// Asks native code for the owner, so this can differ from the _owner field set
				// through FromHandle.
				return GetObject<NObject>(NObjectGetOwnerEx, true);
			}
		}
		#endregion

		#region Flags
		[Browsable(false)]
		public uint Flags
		{
			get
			{
				uint value;
				NResult.Check(NObjectGetFlags(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NObjectSetFlags(SafeHandle, value));
			}
		}
		#endregion
		#endregion

		#region IFormattable implementation
		/// <summary>
		/// The format provider is ignored; only the format string reaches the native formatter.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}
		#endregion

		#region INotifyPropertyChanged implementation

		#region PropertyChanged Event
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Each add builds a callback from the shared static delegate, this object and the
				// handler, and disposes that HNCallback after the native call.
				using (HNCallback pCallback = NTypes.CreateCallback(propertyChangedCallback, this, value))
				{
					NResult.Check(NObjectAddPropertyChanged(SafeHandle, pCallback));
				}
			}

			remove
			{
				// Removal builds a fresh HNCallback from the same three parts rather than reusing
				// the one created when the handler was added.
				using (HNCallback pCallback = NTypes.CreateCallback(propertyChangedCallback, this, value))
				{
					NResult.Check(NObjectRemovePropertyChanged(SafeHandle, pCallback));
				}
			}
		}
		#endregion

		#endregion
	}
}
