using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Drawing;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Attributes of an iris found on an image: where it lies and the points of its inner and outer boundaries.
	/// </summary>
	public sealed class NEAttributes : NBiometricAttributes
	{
		/// <summary>
		/// Read-only view of the inner boundary points, read from the native object on each access.
		/// </summary>
		public sealed class InnerBoundaryPointCollection : StructReadOnlyCollection<Point>
		{
			[DllImport("NBiometrics")]
			private static extern int NEAttributesGetInnerBoundaryPointCount(HNObject hAttributes, out int value);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesGetInnerBoundaryPoint(HNObject hAttributes, int index, out Point value);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesGetInnerBoundaryPoints(HNObject hAttributes, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesAddInnerBoundaryPointsCollectionChanged(HNObject hAttributes, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesRemoveInnerBoundaryPointsCollectionChanged(HNObject hAttributes, HNCallback hCallback);

			internal InnerBoundaryPointCollection(NEAttributes owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out Point value)
			{
				return NEAttributesGetInnerBoundaryPoint(handle, index, out value);
			}

			/// <summary>
			/// This overload always throws. Bulk reads are served by GetAllOutNative, which
			/// SupportsGetAllOut reports as available, and the native side allocates the array.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NEAttributesGetInnerBoundaryPoints(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NEAttributesGetInnerBoundaryPointCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NEAttributesAddInnerBoundaryPointsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NEAttributesRemoveInnerBoundaryPointsCollectionChanged(hObject, hCallback);
			}

			/// <summary>
			/// Maps a changed NObject back to its collection. The cast holds only for NEAttributes
			/// owners, which is the only type the constructor accepts.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				return obj => ((NEAttributes)obj).InnerBoundaryPoints;
			}

			/// <summary>
			/// Change notifications are wired through the Add/Remove callback imports. Returning
			/// false here would leave those imports unused.
			/// </summary>
			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Read-only view of the outer boundary points, read from the native object on each access.
		/// </summary>
		public sealed class OuterBoundaryPointCollection : StructReadOnlyCollection<Point>
		{
			[DllImport("NBiometrics")]
			private static extern int NEAttributesGetOuterBoundaryPointCount(HNObject hAttributes, out int value);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesGetOuterBoundaryPoint(HNObject hAttributes, int index, out Point value);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesGetOuterBoundaryPoints(HNObject hAttributes, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesAddOuterBoundaryPointsCollectionChanged(HNObject hAttributes, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NEAttributesRemoveOuterBoundaryPointsCollectionChanged(HNObject hAttributes, HNCallback hCallback);

			internal OuterBoundaryPointCollection(NEAttributes owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out Point value)
			{
				return NEAttributesGetOuterBoundaryPoint(handle, index, out value);
			}

			/// <summary>
			/// This overload always throws, as in the inner collection; GetAllOutNative supplies
			/// the bulk read.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NEAttributesGetOuterBoundaryPoints(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NEAttributesGetOuterBoundaryPointCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NEAttributesAddOuterBoundaryPointsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NEAttributesRemoveOuterBoundaryPointsCollectionChanged(hObject, hCallback);
			}

			/// <summary>
			/// The cast assumes the owner is an NEAttributes, which the internal constructor
			/// guarantees.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				return obj => ((NEAttributes)obj).OuterBoundaryPoints;
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		/// <summary>
		/// These are readonly and built once per wrapper, so InnerBoundaryPoints and
		/// OuterBoundaryPoints return the same instance on every access.
		/// </summary>
		private readonly InnerBoundaryPointCollection _innerBoundaryPoints;
		private readonly OuterBoundaryPointCollection _outerBoundaryPoints;

		[DllImport("NBiometrics")]
		private static extern int NEAttributesTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NEAttributesGetBoundingRect(HNObject hAttributes, out Rectangle value);

		[DllImport("NBiometrics")]
		private static extern int NEAttributesGetIsInnerBoundaryAvailable(HNObject hAttributes, out bool value);

		[DllImport("NBiometrics")]
		private static extern int NEAttributesGetIsOuterBoundaryAvailable(HNObject hAttributes, out bool value);

		static NEAttributes()
		{
			NTypeMap.Add(NEAttributesTypeOf, typeof(NEAttributes), h => new NEAttributes(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NEAttributesTypeOf, true); } }

		private NEAttributes(HNObject handle)
			: base(handle)
		{
			// The collections are built after the base constructor has taken the handle, because
			// they read through this owner's handle.
			_innerBoundaryPoints = new InnerBoundaryPointCollection(this);
			_outerBoundaryPoints = new OuterBoundaryPointCollection(this);
		}

		/// <summary>
		/// Each read calls native code, and the result code goes through NResult.Check instead of
		/// being returned to the caller.
		/// </summary>
		public Rectangle BoundingRect
		{
			get
			{
				Rectangle value;
				NResult.Check(NEAttributesGetBoundingRect(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// This flag and the point collections are read independently. The shown code does not tie
		/// the collection's count to this value.
		/// </summary>
		public bool IsInnerBoundaryAvailable
		{
			get
			{
				bool value;
				NResult.Check(NEAttributesGetIsInnerBoundaryAvailable(SafeHandle, out value));
				return value;
			}
		}

		public bool IsOuterBoundaryAvailable
		{
			get
			{
				bool value;
				NResult.Check(NEAttributesGetIsOuterBoundaryAvailable(SafeHandle, out value));
				return value;
			}
		}

		public InnerBoundaryPointCollection InnerBoundaryPoints { get { return _innerBoundaryPoints; } }

		public OuterBoundaryPointCollection OuterBoundaryPoints { get { return _outerBoundaryPoints; } }
	}
}
