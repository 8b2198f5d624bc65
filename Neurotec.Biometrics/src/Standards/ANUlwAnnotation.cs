using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds an unsolved latent workflow annotation. The native side holds it as ANUlwAnnotation_.
	/// </summary>
	[Serializable]
	public struct ANUlwAnnotation
	{
		private DateTime _dateTime;
		private string _text;

		[DllImport("NBiometrics")]
		private static extern int ANUlwAnnotationTypeOf(out HNObject hValue);

		static ANUlwAnnotation()
		{
			// Pairs this struct with its native form ANUlwAnnotation_ through AddDisposable.
			NTypeMap.AddDisposable(ANUlwAnnotationTypeOf, typeof(ANUlwAnnotation), typeof(ANUlwAnnotation_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANUlwAnnotationTypeOf, true); } }

		/// <summary>
		/// Both values are stored as given, and the DateTime keeps its Kind.
		/// default(ANUlwAnnotation) has DateTime.MinValue and a null Text.
		/// </summary>
		public ANUlwAnnotation(DateTime dateTime, string text)
		{
			_dateTime = dateTime;
			_text = text;
		}

		public DateTime DateTime { get { return _dateTime; } set { _dateTime = value; } }
		public string Text { get { return _text; } set { _text = value; } }
	}
}
