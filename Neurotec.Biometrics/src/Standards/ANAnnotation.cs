using System;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public struct ANAnnotation
	{
		#region Private fields

		private long _gmt;
		private string _processingAlgorithmName;
		private string _algorithmOwner;
		private string _processDescription;

		#endregion

		#region Native methods

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int ANAnnotationTypeOf(out HNObject hValue);

		static ANAnnotation()
		{
			NTypeMap.AddDisposable(ANAnnotationTypeOf, typeof(ANAnnotation), typeof(Interop.ANAnnotation_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANAnnotationTypeOf, true); } }

		#endregion

		public ANAnnotation(DateTime gmt, string processingAlgorithmName, string algorithmOwner, string processDescription)
		{
			// _gmt has to be assigned before the Gmt setter is called, because a struct
			// constructor cannot call members until every field is assigned.
			this._gmt = 0;
			this._processingAlgorithmName = processingAlgorithmName;
			this._algorithmOwner = algorithmOwner;
			this._processDescription = processDescription;

			this.Gmt = gmt;
		}

		#region Public properties

		/// <summary>
		/// Gets or sets a date and time when the processing was performed.
		/// </summary>
		public DateTime Gmt
		{
			// The stored ticks are always in UTC, so the result is marked Utc. For example, ticks
			// saved for 08:00 UTC read back as 08:00 with Kind Utc.
			get { return new DateTime(_gmt, DateTimeKind.Utc); }
			// A Local value is converted to UTC before its ticks are stored, and ToUniversalTime
			// treats Unspecified as local. For example, 10:00 local at UTC+2 is stored as the
			// ticks of 08:00.
			set { _gmt = value.ToUniversalTime().Ticks; }
		}

		/// <summary>
		/// Gets or sets a name of the software product used to process the data.
		/// </summary>
		public string ProcessingAlgorithmName
		{
			get { return _processingAlgorithmName; }
			set { _processingAlgorithmName = value; }
		}

		/// <summary>
		/// Gets or sets a name of owner of algorithm.
		/// </summary>
		public string AlgorithmOwner
		{
			get { return _algorithmOwner; }
			set { _algorithmOwner = value; }
		}

		/// <summary>
		/// Gets or sets a description of algorithm's process.
		/// </summary>
		public string ProcessDescription
		{
			get { return _processDescription; }
			set { _processDescription = value; }
		}

		#endregion
	}
}
