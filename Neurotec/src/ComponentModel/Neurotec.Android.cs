/*
 * Wraps native NCore descriptor objects in a managed class hierarchy. NDescriptor supplies the
 * name and attribute flags, NMemberDescriptor adds the owning component type, and the method,
 * event and custom property descriptors build on that. Each class's static constructor registers
 * its native TypeOf export, a factory lambda and related types with NTypeMap. Properties and calls
 * pass the object's handle to a native export and check the returned status with NResult.Check
 * before using any out value. NEventDescriptorEventDescriptor adapts an event descriptor to
 * System.ComponentModel's EventDescriptor, and NMethodDescriptor invokes native methods and
 * converts their results to managed objects.
 */
namespace Neurotec.ComponentModel
{
	using System;
	using System.Runtime.InteropServices;
	using Neurotec.Interop;

	public class NCustomPropertyDescriptor : NPropertyDescriptor
	{
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NCustomPropertyDescriptorTypeOf, true);
			}
		}

		[DllImport("NCore")]
		private static extern int NCustomPropertyDescriptorTypeOf(out HNObject hValue);

		static NCustomPropertyDescriptor()
		{
			// The lambda builds a managed wrapper around a raw handle of this native type, and
			// NPluginPropertyDescriptor is passed as the related type for this registration.
			NTypeMap.Add(NCustomPropertyDescriptorTypeOf, typeof(NCustomPropertyDescriptor),
				h => new NCustomPropertyDescriptor(h),
				typeof(Neurotec.Plugins.ComponentModel.NPluginPropertyDescriptor)
				);
		}

		protected NCustomPropertyDescriptor(HNObject handle) : base(handle)
		{
		}

		[DllImport("NCore")]
		private static extern int NCustomPropertyDescriptorGetData(HNObject hPropertyDescriptor, out HNObject hValue);

		public object Data
		{
			get
			{
				// The native value is converted with NValue.ToObject, and its wrapper is disposed
				// by the using block once that conversion returns.
				using (NValue value = this.GetObject<NValue>(NCustomPropertyDescriptorGetData))
				{
					return NValue.ToObject(value);
				}
			}
		}
	}

	public class NDescriptor : NObject
	{
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NDescriptorTypeOf, true);
			}
		}

		[DllImport("NCore")]
		private static extern int NDescriptorTypeOf(out HNObject hValue);

		static NDescriptor()
		{
			// The types listed after the factory differ from class to class; NDescriptor names the
			// parameter and member descriptor types.
			NTypeMap.Add(NDescriptorTypeOf, typeof(NDescriptor),
				h => new NDescriptor(h),
				typeof(NParameterDescriptor),
				typeof(NMemberDescriptor)
				);
		}

		protected NDescriptor(HNObject handle) : base(handle)
		{
		}

		[DllImport("NCore")]
		private static extern int NDescriptorGetName(HNObject hDescriptor, out HNString hValue);

		public string Name
		{
			get
			{
				return GetString(NDescriptorGetName);
			}
		}

		[DllImport("NCore")]
		private static extern int NDescriptorGetAttributes(HNObject hDescriptor, out NAttributes value);

		public NAttributes Attributes
		{
			get
			{
				NAttributes value;
				// The status code is checked before the out value is returned, so a failing native
				// call never yields an uninitialised flag set.
				NResult.Check(NDescriptorGetAttributes(SafeHandle, out value));
				return value;
			}
		}
	}

	public class NEventDescriptor : NMemberDescriptor
	{
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NEventDescriptorTypeOf, true);
			}
		}

		[DllImport("NCore")]
		private static extern int NEventDescriptorTypeOf(out HNObject hValue);

		static NEventDescriptor()
		{
			NTypeMap.Add(NEventDescriptorTypeOf, typeof(NEventDescriptor),
				h => new NEventDescriptor(h),
				typeof(NCustomEventDescriptor)
				);
		}

		protected NEventDescriptor(HNObject handle) : base(handle)
		{
		}

		[DllImport("NCore")]
		private static extern int NEventDescriptorGetEventType(HNObject hEventDescriptor, out HNObject hValue);

		public NType EventType
		{
			get
			{
				return GetObject<NType>(NEventDescriptorGetEventType, true);
			}
		}

		[DllImport("NCore")]
		private static extern int NEventDescriptorAddHandlerN(HNObject hEventDescriptor, HNObject hObject, HNObject hCallback);

		public void AddHandler(NObject obj, Delegate value)
		{
			// The delegate is packed into a native callback value tied to obj, and that value is
			// disposed as soon as the native add call returns.
			using (NValue callback = NValue.FromDelegate(value, obj))
			{
				NResult.Check(NEventDescriptorAddHandlerN(SafeHandle, NObject.ToHandle(obj), NObject.ToHandle(callback)));
			}
		}

		[DllImport("NCore")]
		private static extern int NEventDescriptorRemoveHandlerN(HNObject hEventDescriptor, HNObject hObject, HNObject hCallback);

		public void RemoveHandler(NObject obj, Delegate value)
		{
			// A fresh callback value is built from the same delegate and object here; the one made
			// in AddHandler is not reused.
			using (NValue callback = NValue.FromDelegate(value, obj))
			{
				NResult.Check(NEventDescriptorRemoveHandlerN(SafeHandle, NObject.ToHandle(obj), NObject.ToHandle(callback)));
			}
		}

		/// <summary>
		/// Each call returns a new adapter, which reads the component and event types once in its
		/// constructor.
		/// </summary>
		public global::System.ComponentModel.EventDescriptor AsEventDescriptor()
		{
			return new NEventDescriptorEventDescriptor(this);
		}
	}

	/// <summary>
	/// Lets System.ComponentModel code attach and detach handlers on native components through an
	/// NEventDescriptor.
	/// </summary>
	internal sealed class NEventDescriptorEventDescriptor : global::System.ComponentModel.EventDescriptor
	{
		private readonly NEventDescriptor _eventDescriptor;
		private readonly Type _componentType;
		private readonly Type _eventType;

		internal NEventDescriptorEventDescriptor(NEventDescriptor eventDescriptor) : base(eventDescriptor.Name, null)
		{
			if (eventDescriptor == null)
			{
				throw new ArgumentNullException("eventDescriptor");
			}

			_eventDescriptor = eventDescriptor;
			// The component type is converted with no attributes, while the event type uses the
			// descriptor's own attribute flags.
			_componentType = eventDescriptor.ComponentType.ToType(NAttributes.None, true);
			_eventType = eventDescriptor.EventType.ToType(eventDescriptor.Attributes, true);

			var attributes = new global::System.Collections.Generic.List<Attribute>();
			// Only the Deprecated flag is mapped, to ObsoleteAttribute; without it the attribute
			// array stays empty.
			if ((eventDescriptor.Attributes & NAttributes.Deprecated) == NAttributes.Deprecated)
			{
				attributes.Add(new ObsoleteAttribute());
			}
			AttributeArray = attributes.ToArray();
		}

		public override void AddEventHandler(object component, Delegate value)
		{
			// The component is turned into an NObject with NObject.FromObject before the native
			// handler call.
			_eventDescriptor.AddHandler(NObject.FromObject(component), value);
		}

		public override void RemoveEventHandler(object component, Delegate value)
		{
			_eventDescriptor.RemoveHandler(NObject.FromObject(component), value);
		}

		public override Type ComponentType
		{
			get
			{
				return _componentType;
			}
		}

		public override Type EventType
		{
			get
			{
				return _eventType;
			}
		}

		public override bool IsMulticast
		{
			get
			{
				// Always reports multicast, whatever the native event is.
				return true;
			}
		}
	}

	/// <summary>
	/// Keeps a native call stack string next to the managed exception data, and the serialization
	/// members carry it under the "CallStack" key.
	/// </summary>
	[global::System.Serializable]
	internal sealed class NInvalidEnumArgumentException : global::System.ComponentModel.InvalidEnumArgumentException, INeurotecException
	{
		private NInvalidEnumArgumentException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			// The deserialization constructor restores the call stack that GetObjectData wrote.
			_callStack = info.GetString("CallStack");
		}

		internal NInvalidEnumArgumentException(string message, string paramName, string callStack, Exception innerException)
			: base(NError.GetMessage(message, "ParamName", paramName), innerException)
		{
			_callStack = callStack;
		}

		public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("CallStack", _callStack, typeof(string));
		}

		public override string StackTrace
		{
			get
			{
				// The native call stack comes first, followed by the managed stack trace.
				return _callStack + base.StackTrace;
			}
		}

		public int Code
		{
			// Code returns the same fixed value for every instance.
			get { return -16; }
		}

		private readonly string _callStack;
	}

	public class NMemberDescriptor : NDescriptor
	{
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NMemberDescriptorTypeOf, true);
			}
		}

		[DllImport("NCore")]
		private static extern int NMemberDescriptorTypeOf(out HNObject hValue);

		static NMemberDescriptor()
		{
			NTypeMap.Add(NMemberDescriptorTypeOf, typeof(NMemberDescriptor),
				h => new NMemberDescriptor(h),
				typeof(NMethodDescriptor),
				typeof(NPropertyDescriptor),
				typeof(NEventDescriptor)
				);
		}

		protected NMemberDescriptor(HNObject handle) : base(handle)
		{
		}

		[DllImport("NCore")]
		private static extern int NMemberDescriptorGetComponentType(HNObject hMemberDescriptor, out HNObject hValue);

		public NType ComponentType
		{
			get
			{
				return GetObject<NType>(NMemberDescriptorGetComponentType, true);
			}
		}
	}

	public class NMethodDescriptor : NMemberDescriptor
	{
		/// <summary>
		/// Created once in the constructor and shared by every read of Parameters.
		/// </summary>
		private readonly ParameterCollection _parameters;
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NMethodDescriptorTypeOf, true);
			}
		}

		[DllImport("NCore")]
		private static extern int NMethodDescriptorTypeOf(out HNObject hValue);

		static NMethodDescriptor()
		{
			NTypeMap.Add(NMethodDescriptorTypeOf, typeof(NMethodDescriptor),
				h => new NMethodDescriptor(h),
				typeof(NParameterDescriptor),
				typeof(NCustomMethodDescriptor)
				);
		}

		protected NMethodDescriptor(HNObject handle) : base(handle)
		{
			_parameters = new ParameterCollection(this);
		}
		[DllImport("NCore")]
		private static extern int NMethodDescriptorGetReturnParameter(HNObject hMethodDescriptor, out HNObject hValue);

		public NParameterDescriptor ReturnParameter
		{
			get
			{
				return GetObject<NParameterDescriptor>(NMethodDescriptorGetReturnParameter);
			}
		}

		[DllImport("NCore")]
		private static extern int NMethodDescriptorInvoke(HNObject hMethodDescriptor, HNObject hObject, IntPtr arhParameters, int parameterCount, out HNObject hResult);

		public object Invoke(NObject obj, object[] parameters)
		{
			// The managed arguments are copied into a native object array, whose pointer and
			// length go to the call; the array is released when the using block ends.
			using (var parameterArray = new Neurotec.Interop.ObjectArray(parameters))
			{
				HNObject resultHandle;
				NResult.Check(NMethodDescriptorInvoke(SafeHandle, NObject.ToHandle(obj), parameterArray.Ptr, parameterArray.Length, out resultHandle));
				// resultHandle is set to null only after FromHandle has wrapped it, so ownership
				// is held in one place at a time. If wrapping throws, the handle is still set and
				// the catch disposes it. If ToObject throws, the handle is already null, the using
				// block disposes the wrapper, and the catch does nothing before rethrowing.
				try
				{
					using (var result = NObject.FromHandle<NValue>(resultHandle))
					{
						resultHandle = null;
						return NValue.ToObject(result);
					}
				}
				catch
				{
					if (resultHandle != null) resultHandle.Dispose();
					throw;
				}
			}
		}

		[DllImport("NCore")]
		private static extern int NMethodDescriptorInvokeWithPropertyBag(HNObject hMethodDescriptor, HNObject hObject, HNObject hParameters, out HNObject hResult);

		public object Invoke(NObject obj, NPropertyBag parameters)
		{
			// Only the bag is null-checked because its SafeHandle is read directly; obj goes
			// through NObject.ToHandle.
			if (parameters == null) throw new ArgumentNullException("parameters");
			HNObject resultHandle;
			NResult.Check(NMethodDescriptorInvokeWithPropertyBag(SafeHandle, NObject.ToHandle(obj), parameters.SafeHandle, out resultHandle));
			// The same ownership transfer as the array overload: the catch disposes the handle
			// only if it was never wrapped.
			try
			{
				using (var result = NObject.FromHandle<NValue>(resultHandle))
				{
					resultHandle = null;
					return NValue.ToObject(result);
				}
			}
			catch
			{
				if (resultHandle != null) resultHandle.Dispose();
				throw;
			}
		}

		[DllImport("NCore")]
		private static extern int NMethodDescriptorInvokeWithStringN(HNObject hMethodDescriptor, HNObject hObject, HNString hParameters, out HNObject hResult);

		public object Invoke(NObject obj, string parameters)
		{
			// The parameter string is handed to the native call as an NStringWrapper, which is
			// disposed once the call and conversion finish.
			using (var bParameters = new Neurotec.Interop.NStringWrapper(parameters))
			{
				HNObject resultHandle;
				NResult.Check(NMethodDescriptorInvokeWithStringN(SafeHandle, NObject.ToHandle(obj), bParameters, out resultHandle));
				// The same ownership transfer as the other overloads: the handle is nulled once
				// wrapped, so the catch frees only an unwrapped handle.
				try
				{
					using (var result = NObject.FromHandle<NValue>(resultHandle))
					{
						resultHandle = null;
						return NValue.ToObject(result);
					}
				}
				catch
				{
					if (resultHandle != null) resultHandle.Dispose();
					throw;
				}
			}
		}

		public ParameterCollection Parameters
		{
			get
			{
				return _parameters;
			}
		}

		/// <summary>
		/// A read-only view of the method's parameters that supplies its base collection with
		/// native calls for the count, one item by index, and all items at once.
		/// </summary>
		public sealed class ParameterCollection : Neurotec.Collections.ObjectModel.NObjectReadOnlyCollection<NParameterDescriptor>
		{
			internal ParameterCollection(NMethodDescriptor owner)
				: base(owner)
			{
			}

			[DllImport("NCore")]
			private static extern int NMethodDescriptorGetParameterCount(HNObject hMethodInfo, out int value);

			[DllImport("NCore")]
			private static extern int NMethodDescriptorGetParameter(HNObject hMethodInfo, int index, out HNObject hValue);

			/// <summary>
			/// Fetches one parameter descriptor handle by index for the owning method handle.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NMethodDescriptorGetParameter(handle, index, out hValue);
			}

			[DllImport("NCore")]
			private static extern int NMethodDescriptorGetParameters(HNObject hMethodInfo, out IntPtr arhValues, out int valueCount);

			/// <summary>
			/// Returns every parameter handle in a single native call, used because
			/// SupportsGetAllOut reports true.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NMethodDescriptorGetParameters(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NMethodDescriptorGetParameterCount(handle, out value);
			}

			/// <summary>
			/// Reports false, so the base collection is told not to cache the parameters.
			/// </summary>
			protected override bool Cache
			{
				get
				{
					return false;
				}
			}

			protected override bool SupportsGetAllOut
			{
				get
				{
					return true;
				}
			}
		}
	}
}
