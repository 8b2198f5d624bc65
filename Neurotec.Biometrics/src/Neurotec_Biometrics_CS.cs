/*
 * Wraps two native biometrics types for managed code. NTattooEngine holds a native engine handle.
 * Its parameterless constructor creates that handle, CreateTemplate turns an image into a template
 * buffer, and Verify compares two such buffers to get an integer score. Every native result code
 * goes through NResult.Check. ANQualityMetric is a plain value type holding a one-byte score and
 * two 16-bit algorithm identifiers; only its native type lookup uses the library. Both types
 * register in NTypeMap from their static constructors.
 */
using Neurotec.Interop;
using Neurotec.IO;
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NTattooEngine : NObject
	{
		#region Static constructor

		/// <summary>
		/// Registers a factory that wraps a raw handle, so NTattooEngine objects coming back from
		/// native code can be turned into NTattooEngine instances.
		/// </summary>
		static NTattooEngine()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(NTattooEngineTypeOf), typeof(NTattooEngine),
				new NObject.FromHandlePlain(handle => new NTattooEngine(handle)), Type.EmptyTypes);
		}

		#endregion

		#region Public static methods

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(new NObject.GetObjectPlain(NTattooEngineTypeOf), true);
			}
		}

		#endregion

		#region Private fields

		#region Native methods

		[DllImport("NBiometrics", EntryPoint = "NTattooEngineTypeOf")]
		private static extern int NTattooEngineTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "NTattoEngineCreate")]
		private static extern int NTattoEngineCreate(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "NTattooEngineCreateTemplate")]
		private static extern int NTattooEngineCreateTemplate(HNObject hNTattooEngine, HNObject hImage, out HNObject phTemplate);

		[DllImport("NBiometrics", EntryPoint = "NTattooEngineVerify")]
		private static extern int NTattooEngineVerify(HNObject hNTattooEngine, HNObject hTemplateBuffer1, HNObject hTemplateBuffer2, out Int32 score);

		#endregion

		/// <summary>
		/// Runs before the base constructor. The new handle is returned only after NResult.Check
		/// has accepted the create call's result code.
		/// </summary>
		private static HNObject Create()
		{
			HNObject hValue;
			NResult.Check(NTattoEngineCreate(out hValue));
			return hValue;
		}

		#endregion

		#region Private constructors

		/// <summary>
		/// Used both by the public constructor and by the factory registered in NTypeMap.
		/// </summary>
		private NTattooEngine(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Public constructors

		public NTattooEngine()
			: this(Create())
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Requires a non-null image, whose own handle is passed to the native engine along with
		/// this engine's handle.
		/// </summary>
		public NBuffer CreateTemplate(Neurotec.Images.NImage image)
		{
			if ((object)image == null)
				throw new ArgumentNullException("image");

			HNObject phTemplate;
			NResult.Check(NTattooEngineCreateTemplate(SafeHandle, ((NObject)image).SafeHandle, out phTemplate));
			// If wrapping the new template handle fails, the handle is disposed before the
			// exception is rethrown, so the native buffer is not leaked.
			try
			{
				return NObject.FromHandle<NBuffer>(phTemplate);
			}
			catch
			{
				phTemplate.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Both templates must be non-null. The score comes back through the out parameter, and its
		/// range is decided by the native library.
		/// </summary>
		public Int32 Verify(NBuffer firstTemplate, NBuffer secondTemplate)
		{
			if ((object)firstTemplate == null)
				throw new ArgumentNullException("firstTemplate");

			if ((object)secondTemplate == null)
				throw new ArgumentNullException("secondTemplate");

			Int32 score;
			NResult.Check(NTattooEngineVerify(SafeHandle, ((NObject)firstTemplate).SafeHandle, ((NObject)secondTemplate).SafeHandle, out score));
			return score;
		}

		#endregion
	}
}

namespace Neurotec.Biometrics.Standards
{
	#region ANQualityMetric

	[Serializable]
	public struct ANQualityMetric
	{
		#region Static constructor

		/// <summary>
		/// Registered without a handle factory, unlike NTattooEngine.
		/// </summary>
		static ANQualityMetric()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(ANQualityMetricTypeOf), typeof(ANQualityMetric), Type.EmptyTypes);
		}

		#endregion

		#region Public static methods

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(new NObject.GetObjectPlain(ANQualityMetricTypeOf), true);
			}
		}

		#endregion

		#region Private fields

		#region Native methods

		[DllImport("NBiometrics", EntryPoint = "ANQualityMetricTypeOf")]
		private static extern int ANQualityMetricTypeOf(out HNObject hValue);

		#endregion

		#endregion

		#region Private fields

		private Byte score;
		private UInt16 algorithmVendorId;
		private UInt16 algorithmProductId;

		#endregion

		/// <summary>
		/// Stores the values as given, without range checks; a Byte score can only hold values from
		/// 0 to 255.
		/// </summary>
		public ANQualityMetric(Byte score, UInt16 algorithmVendorId, UInt16 algorithmProductId)
		{
			this.score = score;
			this.algorithmVendorId = algorithmVendorId;
			this.algorithmProductId = algorithmProductId;
		}

		#region Public properties

		public Byte Score
		{
			get
			{
				return score;
			}

			set
			{
				score = value;
			}
		}

		public UInt16 AlgorithmVendorId
		{
			get
			{
				return algorithmVendorId;
			}

			set
			{
				algorithmVendorId = value;
			}
		}

		public UInt16 AlgorithmProductId
		{
			get
			{
				return algorithmProductId;
			}

			set
			{
				algorithmProductId = value;
			}
		}

		#endregion
	}

	#endregion
}
