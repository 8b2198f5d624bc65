/*
 * Wraps a native method descriptor from the NCore library, exposing the method's native name, its
 * return parameter and a read-only view of its parameters, and invoking the method on a target
 * object. The three Invoke overloads differ only in how they marshal arguments: an object array, a
 * property bag or a single string. Each then calls the native invoke function, checks its status
 * code and converts the native result value into a managed object. The nested ParameterCollection
 * forwards its count, indexed and bulk reads to native calls on the owning method's handle.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	public sealed class NMethodInfo : NMemberInfo
	{
		#region Native methods

		[DllImport("NCore")]
		private static extern int NMethodInfoTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NMethodInfoGetNativeName(HNObject hMethodInfo, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NMethodInfoGetReturnParameter(HNObject hMethodInfo, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NMethodInfoInvoke(HNObject hMethodInfo, HNObject hObject, IntPtr arhParameters, int parameterCount, out HNObject hResult);

		[DllImport("NCore")]
		private static extern int NMethodInfoInvokeWithPropertyBag(HNObject hMethodInfo, HNObject hObject, HNObject hParameters, out HNObject hResult);

		[DllImport("NCore")]
		private static extern int NMethodInfoInvokeWithStringN(HNObject hMethodInfo, HNObject hObject, HNString hParameters, out HNObject hResult);

		#endregion

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NMethodInfoTypeOf, true);
			}
		}

		private readonly NMethodInfo.ParameterCollection _parameters;

		static NMethodInfo()
		{
			// Registers the native type-of function with this managed type and a factory, so
			// native handles of that type are wrapped as NMethodInfo; NParameterInfo is passed as
			// an additional type in the registration.
			NTypeMap.Add(NMethodInfoTypeOf, typeof(NMethodInfo), h => new NMethodInfo(h), new Type[] { typeof(NParameterInfo) });
		}

		private NMethodInfo(HNObject handle)
			: base(handle)
		{
			// Built once per instance, so Parameters always returns this same collection object.
			_parameters = new NMethodInfo.ParameterCollection(this);
		}

		/// <summary>
		/// Packs the managed arguments into a native handle array for the call; the wrapper is
		/// disposed only after the result has been converted.
		/// </summary>
		public object Invoke(NObject obj, object[] parameters)
		{
			using (var parametersWrapper = new ObjectArray(parameters))
			{
				HNObject hResult;
				NResult.Check(NMethodInfoInvoke(SafeHandle, NObject.ToHandle(obj), parametersWrapper.Ptr, parametersWrapper.Length, out hResult));
				try
				{
					using (var result = NObject.FromHandle<NValue>(hResult))
					{
						// The NValue wrapper now owns the result handle, so clearing the local
						// keeps the catch block from releasing it a second time; if FromHandle
						// itself throws, the handle is still set and is released there.
						hResult = null;
						return NValue.ToObject(result);
					}
				}
				catch
				{
					if (hResult != null) hResult.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Named arguments come from a property bag; only the bag is checked for null, and obj is
		/// passed through unchecked.
		/// </summary>
		public object Invoke(NObject obj, NPropertyBag parameters)
		{
			if (parameters == null) throw new ArgumentNullException("parameters");

			HNObject hResult;
			NResult.Check(NMethodInfoInvokeWithPropertyBag(SafeHandle, NObject.ToHandle(obj), parameters.SafeHandle, out hResult));
			try
			{
				using (var result = NObject.FromHandle<NValue>(hResult))
				{
					hResult = null;
					return NValue.ToObject(result);
				}
			}
			catch
			{
				if (hResult != null) hResult.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Passes all arguments as one native string; the result handling matches the other two
		/// overloads.
		/// </summary>
		public object Invoke(NObject obj, string parameters)
		{
			using (var parametersWrapper = new NStringWrapper(parameters))
			{
				HNObject hResult;
				NResult.Check(NMethodInfoInvokeWithStringN(SafeHandle, NObject.ToHandle(obj), parametersWrapper, out hResult));
				try
				{
					using (var result = NObject.FromHandle<NValue>(hResult))
					{
						hResult = null;
						return NValue.ToObject(result);
					}
				}
				catch
				{
					if (hResult != null) hResult.Dispose();
					throw;
				}
			}
		}

		public string NativeName
		{
			get { return GetString(NMethodInfoGetNativeName); }
		}

		public NParameterInfo ReturnParameter
		{
			get { return GetObject<NParameterInfo>(NMethodInfoGetReturnParameter); }
		}

		public NMethodInfo.ParameterCollection Parameters
		{
			get { return _parameters; }
		}

		public sealed class ParameterCollection : Collections.ObjectModel.NObjectReadOnlyCollection<NParameterInfo>
		{
			#region Native methods

			[DllImport("NCore")]
			private static extern int NMethodInfoGetParameterCount(HNObject hMethodInfo, out int value);

			[DllImport("NCore")]
			private static extern int NMethodInfoGetParameter(HNObject hMethodInfo, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NMethodInfoGetParameters(HNObject hMethodInfo, out IntPtr arhValues, out int valueCount);

			#endregion

			internal ParameterCollection(NMethodInfo owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NMethodInfoGetParameter(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NMethodInfoGetParameters(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NMethodInfoGetParameterCount(handle, out value);
			}

			/// <summary>
			/// Reported to the base collection: parameter wrappers are not cached, and the bulk
			/// native getter may be used.
			/// </summary>
			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}
	}
}
