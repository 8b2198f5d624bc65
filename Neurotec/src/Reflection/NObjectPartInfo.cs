/*
 * Wraps a native object-part descriptor whose declared constants, methods, properties and events
 * can be listed or looked up by name, and which yields the matching part of a given object through
 * GetObjectPart. Each lookup wraps the name in a native string, calls the matching NCore function
 * and checks its status code. It then turns the returned handle into a managed wrapper, releasing
 * the handle itself if wrapping fails. The four nested collections share one pattern: they forward
 * count, indexed and bulk reads to native calls on the owner's handle, with caching off and bulk
 * reads on.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	public class NObjectPartInfo : NMemberInfo
	{
		#region Native methods

		[DllImport("NCore")]
		private static extern int NObjectPartInfoTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NObjectPartInfoGetPropertyName(HNObject hObjectPartInfo, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NObjectPartInfoGetDeclaredConstantWithNameN(HNObject hObjectPartInfo, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NObjectPartInfoGetDeclaredMethodWithNameN(HNObject hObjectPartInfo, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NObjectPartInfoGetDeclaredMethodsWithNameN(HNObject hObjectPartInfo, HNString hName, out IntPtr arhValues, out int valueCount);

		[DllImport("NCore")]
		private static extern int NObjectPartInfoGetDeclaredPropertyWithNameN(HNObject hObjectPartInfo, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NObjectPartInfoGetDeclaredEventWithNameN(HNObject hObjectPartInfo, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NObjectPartInfoGetObjectPart(HNObject hObjectPartInfo, HNObject hObject, out HNObject hObjectPart);

		#endregion

		static NObjectPartInfo()
		{
			// Registers the native type with this class and a factory; the collection, dictionary
			// and array-collection info types are passed alongside as additional types in the
			// registration.
			NTypeMap.Add(NObjectPartInfoTypeOf, typeof(NObjectPartInfo), h => new NObjectPartInfo(h), new Type[] { typeof(NCollectionInfo), typeof(NDictionaryInfo), typeof(NArrayCollectionInfo) });
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NObjectPartInfoTypeOf, true);
			}
		}

		private readonly NObjectPartInfo.DeclaredConstantCollection declaredConstants;
		private readonly NObjectPartInfo.DeclaredMethodCollection declaredMethods;
		private readonly NObjectPartInfo.DeclaredPropertyCollection declaredProperties;
		private readonly NObjectPartInfo.DeclaredEventCollection declaredEvents;

		/// <summary>
		/// Protected so derived descriptor types can be built on the same handle; each of the four
		/// declared-member collections is created here once and kept for the life of the instance.
		/// </summary>
		protected NObjectPartInfo(HNObject handle)
			: base(handle)
		{
			this.declaredConstants = new NObjectPartInfo.DeclaredConstantCollection(this);
			this.declaredMethods = new NObjectPartInfo.DeclaredMethodCollection(this);
			this.declaredProperties = new NObjectPartInfo.DeclaredPropertyCollection(this);
			this.declaredEvents = new NObjectPartInfo.DeclaredEventCollection(this);
		}

		/// <summary>
		/// Single-item lookup by name; the name wrapper is disposed after the native call whether
		/// it succeeds or throws.
		/// </summary>
		public NConstantInfo GetDeclaredConstant(string name)
		{
			using (var nameWrapper = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NObjectPartInfoGetDeclaredConstantWithNameN(SafeHandle, nameWrapper, out hValue));
				try
				{
					return NObject.FromHandle<NConstantInfo>(hValue);
				}
				catch
				{
					// Reached only when FromHandle throws, so the native handle has no managed
					// owner yet and must be released here or it would leak.
					hValue.Dispose();
					throw;
				}
			}
		}

		public NMethodInfo GetDeclaredMethod(string name)
		{
			using (var nameWrapper = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NObjectPartInfoGetDeclaredMethodWithNameN(SafeHandle, nameWrapper, out hValue));
				try
				{
					return NObject.FromHandle<NMethodInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Returns all declared methods the native side reports for this name, copied into a
		/// managed array.
		/// </summary>
		public NMethodInfo[] GetDeclaredMethods(string name)
		{
			using (var nameWrapper = new NStringWrapper(name))
			{
				IntPtr hValues;
				int valueCount;
				NResult.Check(NObjectPartInfoGetDeclaredMethodsWithNameN(SafeHandle, nameWrapper, out hValues, out valueCount));
				try
				{
					// The NObjectArray takes over the native array and its element references and
					// is disposed when this block ends, after ToArray has built the managed
					// result.
					using (var values = new NObjectArray<NMethodInfo>(hValues, valueCount))
					{
						// Zeroing the pointer and count marks the ownership transfer, so if
						// ToArray throws, the catch calls UnrefArray with a zero count and nothing
						// is released twice. If the NObjectArray constructor throws, the original
						// pointer and count are still set, and the catch releases them.
						hValues = IntPtr.Zero;
						valueCount = 0;
						return values.ToArray();
					}
				}
				catch
				{
					NObject.UnrefArray(hValues, valueCount);
					throw;
				}
			}
		}

		/// <summary>
		/// Property lookup by name, using the same wrap, check and release-on-failure steps as the
		/// constant lookup.
		/// </summary>
		public NPropertyInfo GetDeclaredProperty(string name)
		{
			using (var nameWrapper = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NObjectPartInfoGetDeclaredPropertyWithNameN(SafeHandle, nameWrapper, out hValue));
				try
				{
					return NObject.FromHandle<NPropertyInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Event lookup by name, with the same handle ownership rules as the other single-item
		/// lookups.
		/// </summary>
		public NEventInfo GetDeclaredEvent(string name)
		{
			using (var nameWrapper = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NObjectPartInfoGetDeclaredEventWithNameN(SafeHandle, nameWrapper, out hValue));
				try
				{
					return NObject.FromHandle<NEventInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Asks the native side for the part this descriptor describes within the given object; obj
		/// must not be null, because its handle is passed straight to the native call.
		/// </summary>
		public NObjectPart GetObjectPart(NObject obj)
		{
			if (obj == null) throw new ArgumentNullException("object");
			HNObject hValue;
			NResult.Check(NObjectPartInfoGetObjectPart(SafeHandle, obj.SafeHandle, out hValue));
			try
			{
				return NObject.FromHandle<NObjectPart>(hValue);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Read through the base class string getter using the native property-name function.
		/// </summary>
		public string PropertyName
		{
			get { return GetString(NObjectPartInfoGetPropertyName); }
		}

		/// <summary>
		/// Returns the collection built in the constructor, so repeated reads give the same
		/// instance; the other three collection getters behave the same way.
		/// </summary>
		public NObjectPartInfo.DeclaredConstantCollection DeclaredConstants
		{
			get { return this.declaredConstants; }
		}

		public NObjectPartInfo.DeclaredMethodCollection DeclaredMethods
		{
			get { return this.declaredMethods; }
		}

		public NObjectPartInfo.DeclaredPropertyCollection DeclaredProperties
		{
			get { return this.declaredProperties; }
		}

		public NObjectPartInfo.DeclaredEventCollection DeclaredEvents
		{
			get { return this.declaredEvents; }
		}

		/// <summary>
		/// Read-only view of declared constants; each override below forwards to one native
		/// function, using the handle the base class supplies.
		/// </summary>
		public sealed class DeclaredConstantCollection : NObjectReadOnlyCollection<NConstantInfo>
		{
			#region Native methods

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredConstantCount(HNObject hObjectPartInfo, out int value);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredConstant(HNObject hObjectPartInfo, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredConstants(HNObject hObjectPartInfo, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredConstantCollection(NObjectPartInfo owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NObjectPartInfoGetDeclaredConstant(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NObjectPartInfoGetDeclaredConstants(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NObjectPartInfoGetDeclaredConstantCount(handle, out value);
			}

			/// <summary>
			/// Tells the base collection not to cache items and that the bulk getter is available;
			/// the other three collections use the same two settings.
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

		/// <summary>
		/// Same shape as DeclaredConstantCollection, but over declared methods.
		/// </summary>
		public sealed class DeclaredMethodCollection : NObjectReadOnlyCollection<NMethodInfo>
		{
			#region Native methods

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredMethodCount(HNObject hObjectPartInfo, out int value);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredMethod(HNObject hObjectPartInfo, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredMethods(HNObject hObjectPartInfo, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredMethodCollection(NObjectPartInfo owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NObjectPartInfoGetDeclaredMethod(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NObjectPartInfoGetDeclaredMethods(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NObjectPartInfoGetDeclaredMethodCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Declared properties, with the count, indexed and bulk reads mapped to the native
		/// property functions.
		/// </summary>
		public sealed class DeclaredPropertyCollection : NObjectReadOnlyCollection<NPropertyInfo>
		{
			#region Native methods

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredPropertyCount(HNObject hObjectPartInfo, out int value);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredProperty(HNObject hObjectPartInfo, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredProperties(HNObject hObjectPartInfo, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredPropertyCollection(NObjectPartInfo owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NObjectPartInfoGetDeclaredProperty(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NObjectPartInfoGetDeclaredProperties(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NObjectPartInfoGetDeclaredPropertyCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Declared events, built the same way as the other three collections.
		/// </summary>
		public sealed class DeclaredEventCollection : NObjectReadOnlyCollection<NEventInfo>
		{
			#region Native methods

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredEventCount(HNObject hObjectPartInfo, out int value);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredEvent(HNObject hObjectPartInfo, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NObjectPartInfoGetDeclaredEvents(HNObject hObjectPartInfo, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredEventCollection(NObjectPartInfo owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NObjectPartInfoGetDeclaredEvent(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NObjectPartInfoGetDeclaredEvents(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NObjectPartInfoGetDeclaredEventCount(handle, out value);
			}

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
