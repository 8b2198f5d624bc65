/*
 * Pairs a processing priority with the segment identifiers it applies to, as a serializable value
 * type tied to a native library type. The static constructor registers this struct with its
 * interop counterpart in NTypeMap through the imported type-of entry point, which NativeType also
 * calls to fetch the native type handle.
 */
namespace Neurotec.Biometrics.Standards
{
	using System;
	using System.Runtime.InteropServices;
	using Neurotec;
	using Neurotec.Interop;

	[Serializable]
	public struct ANSegmentProcessingPriority
	{
		private uint[] _segmentIdentifierList;
		/// <summary>
		/// Any byte value is stored by the constructor and setter, so the documented 0–9 range is
		/// not checked here.
		/// </summary>
		private byte _priority;

		[DllImport("NBiometrics", EntryPoint = "ANSegmentProcessingPriorityTypeOf")]
		private static extern int ANSegmentProcessingPriorityTypeOf(out HNObject hValue);

		static ANSegmentProcessingPriority()
		{
			NTypeMap.AddDisposable(new NObject.GetObjectPlain(ANSegmentProcessingPriorityTypeOf),
				typeof(ANSegmentProcessingPriority),
				typeof(Standards.Interop.ANSegmentProcessingPriority_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANSegmentProcessingPriorityTypeOf, true); } }

		public ANSegmentProcessingPriority(uint[] segmentIdentifierList, byte priority)
		{
			// The array reference is kept rather than copied, so later changes to the caller's
			// array show through this struct.
			this._segmentIdentifierList = segmentIdentifierList;
			this._priority = priority;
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
		/// Gets or sets priority for processing (0 = highest, 9 = lowest).
		/// </summary>
		public byte Priority
		{
			get
			{
				return this._priority;
			}
			set
			{
			    this._priority = value;
			}
		}
	}
}
