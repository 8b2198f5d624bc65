namespace Neurotec.Biometrics.Standards
{
	using System;
	using System.Runtime.InteropServices;
	using Neurotec;
	using Neurotec.Interop;

	/// <summary>
	/// The struct holds an array and strings, and these are reference fields. A copy of the struct
	/// shares the same array instance.
	/// </summary>
	[Serializable]
	public struct ANSegmentQualityBlock
	{
		private uint[] _segmentIdentifierList;
		private byte _score;
		private ushort _algorithmVendorId;
		private ushort _algorithmProductId;
		private string _comment;

		/// <summary>
		/// Entry point in NBiometrics giving the native type handle for this record.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "ANSegmentQualityBlockTypeOf")]
		private static extern int ANSegmentQualityBlockTypeOf(out HNObject hValue);

		/// <summary>
		/// Links the struct to ANSegmentQualityBlock_ so values can cross to and from the native
		/// type. Runs once per application domain.
		/// </summary>
		static ANSegmentQualityBlock()
		{
			NTypeMap.AddDisposable(new NObject.GetObjectPlain(ANSegmentQualityBlockTypeOf),
				typeof(ANSegmentQualityBlock),
				typeof(Standards.Interop.ANSegmentQualityBlock_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANSegmentQualityBlockTypeOf, true); } }

		/// <summary>
		/// No range checks here. Score may be any byte, though the documented usable scale ends at
		/// 100.
		/// </summary>
		public ANSegmentQualityBlock(uint[] segmentIdentifierList, byte score, ushort algorithmVendorId, ushort algorithmProductId, string comment)
		{
			this._segmentIdentifierList = segmentIdentifierList;
			this._score = score;
			this._algorithmVendorId = algorithmVendorId;
			this._algorithmProductId = algorithmProductId;
			this._comment = comment;
		}
		/// <summary>
		/// Gets segment identifier list.
		/// </summary>
		public uint[] SegmentIdentifierList
		{
			get
			{
				return this._segmentIdentifierList;
			}
			set
			{
			    this._segmentIdentifierList = value;
			}
		}

		/// <summary>
		/// Gets or sets assessed quality (0 = unusable and 1-100 = usable with 100 being the highest quality).
		/// </summary>
		public byte Score
		{
			get
			{
				return this._score;
			}
			// Values from 101 to 255 are accepted here even though they fall outside the
			// documented 0 to 100 scale.
			set
			{
			    this._score = value;
			}
		}

		/// <summary>
		/// Gets or sets the algorithm vendor identifier, a 16-bit Type 9.021 NIST central test identifier (or do not use for vendor unidentified algorithms).
		/// </summary>
		public ushort AlgorithmVendorId
		{
			get
			{
				return this._algorithmVendorId;
			}
			set
			{
			    this._algorithmVendorId = value;
			}
		}

		/// <summary>
		/// Gets or sets the algorithm product identifier, a 16-bit (vendor assigned) identifier.
		/// </summary>
		public ushort AlgorithmProductId
		{
			get
			{
				return this._algorithmProductId;
			}
			set
			{
			    this._algorithmProductId = value;
			}
		}

		/// <summary>
		/// Gets or sets comment or undefined score description.
		/// </summary>
		public string Comment
		{
			get
			{
				return this._comment;
			}
			set
			{
			    this._comment = value;
			}
		}
	}
}
