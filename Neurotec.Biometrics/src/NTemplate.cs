using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;
using NSizeType = System.UIntPtr;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A template of several modalities: one finger, face, iris, palm and voice template each, any of
	/// them absent (null).
	/// </summary>
	public sealed class NTemplate : NObject, ICloneable
	{
		#region Native functions

		[DllImport("NBiometrics")]
		private static extern int NTemplateTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateCreateEx(uint flags, out HNObject hTemplate);

		/// <summary>
		/// The size output is received, but Create discards it, so callers cannot learn how many
		/// bytes the template consumed.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NTemplateCreateFromMemoryN(HNObject hBuffer, uint flags, out NSizeType size, out HNObject hTemplate);

		[DllImport("NBiometrics")]
		private static extern int NTemplateGetFingers(HNObject hTemplate, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateSetFingers(HNObject hTemplate, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateGetFaces(HNObject hTemplate, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateSetFaces(HNObject hTemplate, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateGetIrises(HNObject hTemplate, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateSetIrises(HNObject hTemplate, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateGetPalms(HNObject hTemplate, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateSetPalms(HNObject hTemplate, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateGetVoices(HNObject hTemplate, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NTemplateSetVoices(HNObject hTemplate, HNObject hValue);

		#endregion

		static NTemplate()
		{
			// Each sub-template type is registered here because the modality properties return it.
			// NFTemplate serves both Fingers and Palms.
			NTypeMap.Add(NTemplateTypeOf, typeof(NTemplate), h => new NTemplate(h), typeof(NFTemplate), typeof(NLTemplate), typeof(NETemplate), typeof(NSTemplate));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NTemplateTypeOf, true); } }

		private static HNObject Create(uint flags)
		{
			HNObject hTemplate;
			NResult.Check(NTemplateCreateEx(flags, out hTemplate));
			return hTemplate;
		}

		/// <summary>
		/// The null check runs before buffer.SafeHandle is read, so a null buffer raises
		/// ArgumentNullException, not a NullReferenceException.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			HNObject hTemplate;
			NSizeType size;
			NResult.Check(NTemplateCreateFromMemoryN(buffer.SafeHandle, flags, out size, out hTemplate));
			return hTemplate;
		}

		private NTemplate(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// The default flags are 0. Both parameterless and buffer-only construction pass 0
		/// explicitly.
		/// </summary>
		public NTemplate()
			: this(0)
		{
		}

		public NTemplate(uint flags)
			: this(Create(flags))
		{
		}

		public NTemplate(NBuffer buffer)
			: this(buffer, 0)
		{
		}

		public NTemplate(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{
		}

		/// <summary>
		/// Getters always pass true for caching. A null result means that modality is absent from
		/// the template.
		/// </summary>
		public NFTemplate Fingers
		{
			get { return GetObject<NFTemplate>(NTemplateGetFingers, true); }
			set { SetObject(NTemplateSetFingers, value); }
		}

		public NLTemplate Faces
		{
			get { return GetObject<NLTemplate>(NTemplateGetFaces, true); }
			set { SetObject(NTemplateSetFaces, value); }
		}

		public NETemplate Irises
		{
			get { return GetObject<NETemplate>(NTemplateGetIrises, true); }
			set { SetObject(NTemplateSetIrises, value); }
		}

		/// <summary>
		/// Palms uses NFTemplate, the same type as Fingers, but reads and writes a separate native
		/// slot.
		/// </summary>
		public NFTemplate Palms
		{
			get { return GetObject<NFTemplate>(NTemplateGetPalms, true); }
			set { SetObject(NTemplateSetPalms, value); }
		}

		public NSTemplate Voices
		{
			get { return GetObject<NSTemplate>(NTemplateGetVoices, true); }
			set { SetObject(NTemplateSetVoices, value); }
		}
	}
}
