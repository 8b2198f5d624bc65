using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Drawing;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Attributes of a face found on an image: where it lies, its pose, its feature points, gender and liveness.
	/// </summary>
	public sealed class NLAttributes : NBiometricAttributes
	{
		/// <summary>
		/// Read-only view of the face feature points, read from the native object on each access.
		/// </summary>
		public sealed class FeaturePointCollection : StructReadOnlyCollection<NLFeaturePoint>
		{
			[DllImport("NBiometrics")]
			private static extern int NLAttributesGetFeaturePointCount(HNObject hAttributes, out int value);

			[DllImport("NBiometrics")]
			private static extern int NLAttributesGetFeaturePoint(HNObject hAttributes, int index, out NLFeaturePoint value);

			[DllImport("NBiometrics")]
			private static extern int NLAttributesGetFeaturePoints(HNObject hAttributes, out IntPtr arValues, out int valueCount);

			internal FeaturePointCollection(NLAttributes owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out NLFeaturePoint value)
			{
				return NLAttributesGetFeaturePoint(handle, index, out value);
			}

			/// <summary>
			/// This overload always throws; bulk reads use GetAllOutNative, which is enabled by
			/// SupportsGetAllOut.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NLAttributesGetFeaturePoints(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NLAttributesGetFeaturePointCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// This is built once per wrapper in the constructor, so FeaturePoints returns the same
		/// instance each time.
		/// </summary>
		private readonly FeaturePointCollection _featurePoints;

		[DllImport("NBiometrics")]
		private static extern int NLAttributesTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetBoundingRect(HNObject hAttributes, out Rectangle value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetYaw(HNObject hAttributes, out float value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetRoll(HNObject hAttributes, out float value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetLeftEyeCenter(HNObject hAttributes, out NLFeaturePoint value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetRightEyeCenter(HNObject hAttributes, out NLFeaturePoint value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetNoseTip(HNObject hAttributes, out NLFeaturePoint value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetMouthCenter(HNObject hAttributes, out NLFeaturePoint value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetGender(HNObject hAttributes, out NGender value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetGenderConfidence(HNObject hAttributes, out byte value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetIcaoWarnings(HNObject hAttributes, out NIcaoWarnings value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetLivenessAction(HNObject hAttributes, out NLivenessAction value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetLivenessTargetYaw(HNObject hAttributes, out float value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetLivenessScore(HNObject hAttributes, out byte value);

		[DllImport("NBiometrics")]
		private static extern int NLAttributesGetTokenImageRect(HNObject hAttributes, out Rectangle value);

		static NLAttributes()
		{
			// NLFeaturePoint is registered with the type because FeaturePoints and the eye, nose
			// and mouth properties return it.
			NTypeMap.Add(NLAttributesTypeOf, typeof(NLAttributes), h => new NLAttributes(h), typeof(NLFeaturePoint));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NLAttributesTypeOf, true); } }

		/// <summary>
		/// The constructor is private, so an NLAttributes is obtained only from a native handle,
		/// for example through NFace.Objects.
		/// </summary>
		private NLAttributes(HNObject handle)
			: base(handle)
		{
			_featurePoints = new FeaturePointCollection(this);
		}

		/// <summary>
		/// Every property below calls native code on each access. Nothing is cached, so repeated
		/// reads can differ if the native object changes.
		/// </summary>
		public Rectangle BoundingRect
		{
			get
			{
				Rectangle value;
				NResult.Check(NLAttributesGetBoundingRect(SafeHandle, out value));
				return value;
			}
		}

		public float Yaw
		{
			get
			{
				float value;
				NResult.Check(NLAttributesGetYaw(SafeHandle, out value));
				return value;
			}
		}

		public float Roll
		{
			get
			{
				float value;
				NResult.Check(NLAttributesGetRoll(SafeHandle, out value));
				return value;
			}
		}

		public NLFeaturePoint LeftEyeCenter
		{
			get
			{
				NLFeaturePoint value;
				NResult.Check(NLAttributesGetLeftEyeCenter(SafeHandle, out value));
				return value;
			}
		}

		public NLFeaturePoint RightEyeCenter
		{
			get
			{
				NLFeaturePoint value;
				NResult.Check(NLAttributesGetRightEyeCenter(SafeHandle, out value));
				return value;
			}
		}

		public NLFeaturePoint NoseTip
		{
			get
			{
				NLFeaturePoint value;
				NResult.Check(NLAttributesGetNoseTip(SafeHandle, out value));
				return value;
			}
		}

		public NLFeaturePoint MouthCenter
		{
			get
			{
				NLFeaturePoint value;
				NResult.Check(NLAttributesGetMouthCenter(SafeHandle, out value));
				return value;
			}
		}

		public NGender Gender
		{
			get
			{
				NGender value;
				NResult.Check(NLAttributesGetGender(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// The value is a byte, so it ranges from 0 to 255. The scale is set by native code.
		/// </summary>
		public byte GenderConfidence
		{
			get
			{
				byte value;
				NResult.Check(NLAttributesGetGenderConfidence(SafeHandle, out value));
				return value;
			}
		}

		public NIcaoWarnings IcaoWarnings
		{
			get
			{
				NIcaoWarnings value;
				NResult.Check(NLAttributesGetIcaoWarnings(SafeHandle, out value));
				return value;
			}
		}

		public NLivenessAction LivenessAction
		{
			get
			{
				NLivenessAction value;
				NResult.Check(NLAttributesGetLivenessAction(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// This is read separately from LivenessAction. The shown code does not link the two
		/// values.
		/// </summary>
		public float LivenessTargetYaw
		{
			get
			{
				float value;
				NResult.Check(NLAttributesGetLivenessTargetYaw(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// The value is a byte, so it ranges from 0 to 255.
		/// </summary>
		public byte LivenessScore
		{
			get
			{
				byte value;
				NResult.Check(NLAttributesGetLivenessScore(SafeHandle, out value));
				return value;
			}
		}

		public Rectangle TokenImageRect
		{
			get
			{
				Rectangle value;
				NResult.Check(NLAttributesGetTokenImageRect(SafeHandle, out value));
				return value;
			}
		}

		public FeaturePointCollection FeaturePoints { get { return _featurePoints; } }
	}
}
