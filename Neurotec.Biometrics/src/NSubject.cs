using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Biometrics.Standards;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Represents an N-Biometric subject.
	/// <para>
	/// A subject holds the biometric samples of a person (fingers, faces, irises, palms, voices and signatures),
	/// its template, related subjects and matching results.
	/// </para>
	/// </summary>
	public sealed class NSubject : NExpandableObject
	{
		#region Native methods

		[DllImport("NBiometrics")]
		private static extern int NSubjectTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromFileN(
			HNString hFileName, uint flags, out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromMemoryN(
			HNObject hBuffer, uint flags, out UIntPtr size, out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromMemory(
			byte[] buffer, UIntPtr bufferSize, uint flags, out UIntPtr size, out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromStream(
			HNObject hStream, uint flags, out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromFileWithFormatN(
			HNString hFileName, ushort formatOwner, ushort formatType, uint flags,
			out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromMemoryWithFormatN(
			HNObject hBuffer, ushort formatOwner, ushort formatType, uint flags,
			out UIntPtr size, out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromMemoryWithFormat(
			byte[] buffer, UIntPtr bufferSize, ushort formatOwner, ushort formatType, uint flags,
			out UIntPtr size, out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreateFromStreamWithFormat(
			HNObject hStream, ushort formatOwner, ushort formatType, uint flags, out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectCreate(out HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetId(HNObject hSubject, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetIdN(HNObject hSubject, HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetGender(HNObject hSubject, out NGender value);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetGender(HNObject hSubject, NGender value);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetStatus(HNObject hSubject, out NBiometricStatus value);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetQueryString(HNObject hSubject, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetQueryStringN(HNObject hSubject, HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetStatistics(HNObject hSubject, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectIsMultipleSubjects(HNObject hSubject, out bool value);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetMultipleSubjects(HNObject hSubject, bool value);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetError(HNObject hSubject, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectClear(HNObject hSubject);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetTemplate(HNObject hSubject, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplate(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateAN(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateFM(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateFMC(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateFI(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateFC(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateII(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateCbeff(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetTemplateBuffer(HNObject hSubject, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectGetTemplateBufferWithFormatEx(
			HNObject hSubject, ushort formatOwner, ushort formatType, NVersion version, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateBuffer(HNObject hSubject, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectSetTemplateBufferWithFormat(
			HNObject hSubject, HNObject hValue, ushort formatOwner, ushort formatType);

		[DllImport("NBiometrics")]
		private static extern int NSubjectToANTemplateN(
			HNObject hSubject, NVersion version, HNString hTot, HNString hDai,
			HNString hOri, HNString hTcn, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectToFCRecord(
			HNObject hSubject, BdifStandard standard, NVersion version, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectToFIRecord(
			HNObject hSubject, BdifStandard standard, NVersion version, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectToFMRecordEx(
			HNObject hSubject, BdifStandard standard, NVersion version, uint flags, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectToFMCRecord(
			HNObject hSubject, BdifStandard standard, NVersion version,
			FmcrMinutiaFormat minutiaFomat, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSubjectToIIRecord(
			HNObject hSubject, BdifStandard standard, NVersion version, out HNObject hValue);

		#endregion

		private readonly FingerCollection _fingers;
		private readonly FaceCollection _faces;
		private readonly IrisCollection _irises;
		private readonly PalmCollection _palms;
		private readonly VoiceCollection _voices;
		private readonly SignatureCollection _signatures;
		private readonly MissingFingerCollection _missingFingers;
		private readonly MissingEyeCollection _missingEyes;
		private readonly RelatedSubjectCollection _relatedSubjects;
		private readonly MatchingResultCollection _matchingResults;

		/// <summary>
		/// Gets <c>NType</c> of the unmanaged N object.
		/// </summary>
		public static NType NativeType
		{
			// The second argument is passed as true, as in the Statistics getter.
			get { return NObject.GetObject<NType>(NSubjectTypeOf, true); }
		}

		static NSubject()
		{
			// This registers the native type with a factory that calls the private handle
			// constructor, so FromHandle<NSubject> and collection lookups can build managed
			// wrappers. NBiometric and NMatchingResult are registered as associated types in the
			// same call.
			NTypeMap.Add(NSubjectTypeOf, typeof(NSubject), h => new NSubject(h), typeof(NBiometric), typeof(NMatchingResult));
		}

		/// <summary>
		/// This is the single point where a handle becomes a subject. Each collection is created
		/// once, bound to this owner, and never replaced, so the collection properties always
		/// return the same instances.
		/// </summary>
		private NSubject(HNObject handle)
			: base(handle)
		{
			_fingers = new FingerCollection(this);
			_faces = new FaceCollection(this);
			_irises = new IrisCollection(this);
			_palms = new PalmCollection(this);
			_voices = new VoiceCollection(this);
			_signatures = new SignatureCollection(this);
			_missingFingers = new MissingFingerCollection(this);
			_missingEyes = new MissingEyeCollection(this);
			_relatedSubjects = new RelatedSubjectCollection(this);
			_matchingResults = new MatchingResultCollection(this);
		}

		#region Factory methods

		/// <summary>
		/// Creates a new subject.
		/// </summary>
		public NSubject()
			: this(Create())
		{
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from file.
		/// </summary>
		/// <param name="fileName">The file name to create a subject from.</param>
		/// <returns>New <c>NSubject</c> object created from file.</returns>
		public static NSubject FromFile(string fileName)
		{
			// A flags value of 0 means creation uses no modifying flags. All the shorter overloads
			// forward 0 in the same way.
			return FromFile(fileName, 0);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from file.
		/// </summary>
		/// <param name="fileName">The file name to create a subject from.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <returns>New <c>NSubject</c> object created from file.</returns>
		public static NSubject FromFile(string fileName, uint flags)
		{
			// The wrapper owns the marshalled file name only until the using block ends. The
			// native call has finished with it by then, because the handle is produced inside the
			// block.
			using (var fileNameRef = new NStringWrapper(fileName))
			{
				HNObject handle;
				// NResult.Check throws on a failing result code before any handle is wrapped. Only
				// a successfully created handle reaches the try block.
				NResult.Check(NSubjectCreateFromFileN((HNString)fileNameRef, flags, out handle));
				try
				{
					// If wrapping the native handle fails, the catch disposes it so the native
					// subject is not leaked, then rethrows the original exception unchanged. Every
					// factory and getter below repeats this pattern for the same reason.
					return FromHandle<NSubject>(handle);
				}
				catch
				{
					((SafeHandle)handle).Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		public static NSubject FromMemory(byte[] buffer)
		{
			HNObject handle;
			UIntPtr size;
			// A null array is passed through with a length of 0. Unlike the NBuffer overloads,
			// this one throws no ArgumentNullException, so the native call decides how a null
			// buffer is handled. The computed size is not returned to the caller.
			NResult.Check(NSubjectCreateFromMemory(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), 0, out size, out handle));
			try
			{
				return FromHandle<NSubject>(handle);
			}
			catch
			{
				((SafeHandle)handle).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <see langword="null"/>.</exception>
		public static NSubject FromMemory(NBuffer buffer)
		{
			return FromMemory(buffer, 0);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <see langword="null"/>.</exception>
		public static NSubject FromMemory(NBuffer buffer, uint flags)
		{
			int size;
			// The consumed size is discarded here. Use the overload with out size to learn how
			// many bytes were read.
			return FromMemory(buffer, flags, out size);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <param name="size">Size of the data structure to create <c>NSubject</c> object from.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <see langword="null"/>.</exception>
		public static NSubject FromMemory(NBuffer buffer, uint flags, out int size)
		{
			// The check comes before the SafeHandle cast, so a null buffer gives
			// ArgumentNullException rather than a NullReferenceException.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject handle;
			UIntPtr nSize;
			// The cast to NObject reaches the SafeHandle of the buffer that is passed in.
			NResult.Check(NSubjectCreateFromMemoryN(((NObject)buffer).SafeHandle, flags, out nSize, out handle));
			try
			{
				// The size is converted inside the try so that an overflow still disposes the
				// handle. The cast is checked: on a 64-bit process a size above uint.MaxValue
				// throws at the (uint) step, and a size such as 3,000,000,000 fits in uint but is
				// above int.MaxValue (2,147,483,647), so it throws at the (int) step.
				size = checked((int)(uint)nSize);
				return FromHandle<NSubject>(handle);
			}
			catch
			{
				((SafeHandle)handle).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from stream.
		/// </summary>
		/// <param name="stream">Stream to create subject from.</param>
		/// <returns>New <c>NSubject</c> object created from stream.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="stream"/> is <see langword="null"/>.</exception>
		public static NSubject FromStream(NStream stream)
		{
			return FromStream(stream, 0);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from stream.
		/// </summary>
		/// <param name="stream">Stream to create subject from.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <returns>New <c>NSubject</c> object created from stream.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="stream"/> is <see langword="null"/>.</exception>
		public static NSubject FromStream(NStream stream, uint flags)
		{
			// The check comes before the cast to NObject, so a null stream gives
			// ArgumentNullException.
			if (stream == null) throw new ArgumentNullException("stream");
			HNObject handle;
			NResult.Check(NSubjectCreateFromStream(((NObject)stream).SafeHandle, flags, out handle));
			try
			{
				return FromHandle<NSubject>(handle);
			}
			catch
			{
				((SafeHandle)handle).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from file only having the specified template format.
		/// </summary>
		/// <param name="fileName">The file name to create a subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <returns>New <c>NSubject</c> object created from file.</returns>
		public static NSubject FromFile(string fileName, ushort formatOwner, ushort formatType)
		{
			return FromFile(fileName, formatOwner, formatType, 0);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from file only having the specified template format.
		/// </summary>
		/// <param name="fileName">The file name to create a subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <returns>New <c>NSubject</c> object created from file.</returns>
		public static NSubject FromFile(string fileName, ushort formatOwner, ushort formatType, uint flags)
		{
			using (var fileNameRef = new NStringWrapper(fileName))
			{
				HNObject handle;
				// Only data in the given owner and type format is read, as the summary states.
				NResult.Check(NSubjectCreateFromFileWithFormatN((HNString)fileNameRef, formatOwner, formatType, flags, out handle));
				try
				{
					return FromHandle<NSubject>(handle);
				}
				catch
				{
					((SafeHandle)handle).Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory only having the specified template format.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		public static NSubject FromMemory(byte[] buffer, ushort formatOwner, ushort formatType)
		{
			HNObject handle;
			UIntPtr size;
			// This follows the same null handling as the byte[] overload without a format: a null
			// array goes to the native call with a length of 0.
			NResult.Check(NSubjectCreateFromMemoryWithFormat(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), formatOwner, formatType, 0, out size, out handle));
			try
			{
				return FromHandle<NSubject>(handle);
			}
			catch
			{
				((SafeHandle)handle).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory only having the specified template format.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <see langword="null"/>.</exception>
		public static NSubject FromMemory(NBuffer buffer, ushort formatOwner, ushort formatType)
		{
			return FromMemory(buffer, formatOwner, formatType, 0);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory only having the specified template format.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <see langword="null"/>.</exception>
		public static NSubject FromMemory(NBuffer buffer, ushort formatOwner, ushort formatType, uint flags)
		{
			int size;
			return FromMemory(buffer, formatOwner, formatType, flags, out size);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from memory.
		/// </summary>
		/// <param name="buffer">The memory buffer to create subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <param name="size">Size of the data structure to create <c>NSubject</c> object from.</param>
		/// <returns>New <c>NSubject</c> object created from memory.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="buffer"/> is <see langword="null"/>.</exception>
		public static NSubject FromMemory(NBuffer buffer, ushort formatOwner, ushort formatType, uint flags, out int size)
		{
			// The check comes before the SafeHandle cast, for the same reason as the overload
			// without a format.
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject handle;
			UIntPtr nSize;
			NResult.Check(NSubjectCreateFromMemoryWithFormatN(((NObject)buffer).SafeHandle, formatOwner, formatType, flags, out nSize, out handle));
			try
			{
				// This is converted inside the try for the same reason as the flag-only overload:
				// an OverflowException here must still reach the catch that disposes the handle.
				size = checked((int)(uint)nSize);
				return FromHandle<NSubject>(handle);
			}
			catch
			{
				((SafeHandle)handle).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from stream.
		/// </summary>
		/// <param name="stream">Stream to create subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <returns>New <c>NSubject</c> object created from stream.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="stream"/> is <see langword="null"/>.</exception>
		public static NSubject FromStream(NStream stream, ushort formatOwner, ushort formatType)
		{
			return FromStream(stream, formatOwner, formatType, 0);
		}

		/// <summary>
		/// Creates a new <c>NSubject</c> object from stream.
		/// </summary>
		/// <param name="stream">Stream to create subject from.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <param name="flags">Flags to modify subject creation.</param>
		/// <returns>New <c>NSubject</c> object created from stream.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="stream"/> is <see langword="null"/>.</exception>
		public static NSubject FromStream(NStream stream, ushort formatOwner, ushort formatType, uint flags)
		{
			// The check comes before the SafeHandle cast, for the same reason as the overload
			// without a format.
			if (stream == null) throw new ArgumentNullException("stream");
			HNObject handle;
			NResult.Check(NSubjectCreateFromStreamWithFormat(((NObject)stream).SafeHandle, formatOwner, formatType, flags, out handle));
			try
			{
				return FromHandle<NSubject>(handle);
			}
			catch
			{
				((SafeHandle)handle).Dispose();
				throw;
			}
		}

		#endregion

		#region Native object methods

		/// <summary>
		/// This helper exists so that the public constructor can chain to the private handle
		/// constructor. A failing result throws before any managed collections are built.
		/// </summary>
		private static HNObject Create()
		{
			HNObject handle;
			NResult.Check(NSubjectCreate(out handle));
			return handle;
		}

		/// <summary>
		/// Clears subjects fields.
		/// </summary>
		public void Clear()
		{
			// The native call resets the subject's fields. The managed collection objects stay the
			// same instances.
			NResult.Check(NSubjectClear(SafeHandle));
		}

		/// <summary>
		/// Gets a template stored in a subject.
		/// </summary>
		/// <returns>a template stored in a subject.</returns>
		public NTemplate GetTemplate()
		{
			HNObject value;
			NResult.Check(NSubjectGetTemplate(SafeHandle, out value));
			try
			{
				// The returned template is wrapped from a new handle. If wrapping fails, that
				// handle is disposed.
				return FromHandle<NTemplate>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Sets a subject template.
		/// </summary>
		/// <param name="value">a new subject template.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(NTemplate value)
		{
			// Every SetTemplate overload rejects null before touching the handle of the value.
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplate(SafeHandle, value.SafeHandle));
		}

		/// <summary>
		/// Sets a <see cref="ANTemplate"/> in the subject.
		/// </summary>
		/// <param name="value">A template for <see cref="ANTemplate"/> standard.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(ANTemplate value)
		{
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplateAN(SafeHandle, value.SafeHandle));
		}

		/// <summary>
		/// Sets a <see cref="FMRecord"/> in the subject.
		/// </summary>
		/// <param name="value">A template for <see cref="FMRecord"/> standard.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(FMRecord value)
		{
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplateFM(SafeHandle, value.SafeHandle));
		}

		/// <summary>
		/// Sets a <see cref="FMCRecord"/> in the subject.
		/// </summary>
		/// <param name="value">A template for <see cref="FMCRecord"/> standard.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(FMCRecord value)
		{
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplateFMC(SafeHandle, value.SafeHandle));
		}

		/// <summary>
		/// Sets a <see cref="FIRecord"/> in the subject.
		/// </summary>
		/// <param name="value">A template for <see cref="FIRecord"/> standard.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(FIRecord value)
		{
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplateFI(SafeHandle, value.SafeHandle));
		}

		/// <summary>
		/// Sets a <see cref="FCRecord"/> in the subject.
		/// </summary>
		/// <param name="value">A template for <see cref="FCRecord"/> standard.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(FCRecord value)
		{
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplateFC(SafeHandle, value.SafeHandle));
		}

		/// <summary>
		/// Sets a <see cref="IIRecord"/> in the subject.
		/// </summary>
		/// <param name="value">A template for <see cref="IIRecord"/> standard.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(IIRecord value)
		{
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplateII(SafeHandle, value.SafeHandle));
		}

		/// <summary>
		/// Sets a CBEFF record in the subject.
		/// </summary>
		/// <param name="value">A CBEFF record.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplate(CbeffRecord value)
		{
			if (value == null) throw new ArgumentNullException("value");
			// CbeffRecord, like NBuffer, reaches its SafeHandle through a cast to NObject.
			NResult.Check(NSubjectSetTemplateCbeff(SafeHandle, ((NObject)value).SafeHandle));
		}

		/// <summary>
		/// Gets a subject template buffer.
		/// </summary>
		/// <returns>A subject template buffer.</returns>
		public NBuffer GetTemplateBuffer()
		{
			HNObject value;
			NResult.Check(NSubjectGetTemplateBuffer(SafeHandle, out value));
			try
			{
				return FromHandle<NBuffer>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Gets a subject template buffer.
		/// </summary>
		/// <param name="formatOwner">Format owner.</param>
		/// <param name="formatType">Format type.</param>
		/// <param name="version">Version number containing target version.</param>
		/// <returns>A subject template buffer.</returns>
		public NBuffer GetTemplateBuffer(ushort formatOwner, ushort formatType, NVersion version)
		{
			HNObject value;
			// The version passed here selects the target version of the requested format.
			NResult.Check(NSubjectGetTemplateBufferWithFormatEx(SafeHandle, formatOwner, formatType, version, out value));
			try
			{
				return FromHandle<NBuffer>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Sets a subject template as a memory buffer.
		/// </summary>
		/// <param name="value">a template memory buffer content.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplateBuffer(NBuffer value)
		{
			if (value == null) throw new ArgumentNullException("value");
			// The NBuffer is cast to NObject to obtain its handle.
			NResult.Check(NSubjectSetTemplateBuffer(SafeHandle, ((NObject)value).SafeHandle));
		}

		/// <summary>
		/// Sets a subject template as a memory buffer.
		/// </summary>
		/// <param name="value">a template memory buffer content.</param>
		/// <param name="formatOwner">The template format owner identifier.</param>
		/// <param name="formatType">The template format type identifier.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
		public void SetTemplateBuffer(NBuffer value, ushort formatOwner, ushort formatType)
		{
			if (value == null) throw new ArgumentNullException("value");
			NResult.Check(NSubjectSetTemplateBufferWithFormat(SafeHandle, ((NObject)value).SafeHandle, formatOwner, formatType));
		}

		/// <summary>
		/// Converts the subject to an <see cref="ANTemplate"/>.
		/// </summary>
		/// <param name="version">A version of <see cref="ANTemplate"/> standard.</param>
		/// <param name="tot">Type of transaction.</param>
		/// <param name="dai">Destination agency identifier.</param>
		/// <param name="ori">Origin agency identifier.</param>
		/// <param name="tcn">Transaction control number.</param>
		/// <returns>A new <see cref="ANTemplate"/> object.</returns>
		public ANTemplate ToANTemplate(NVersion version, string tot, string dai, string ori, string tcn)
		{
			// All four wrappers are disposed in reverse order after the native call returns. A
			// null string is passed through to the wrapper unchanged.
			using (var totRef = new NStringWrapper(tot))
			using (var daiRef = new NStringWrapper(dai))
			using (var oriRef = new NStringWrapper(ori))
			using (var tcnRef = new NStringWrapper(tcn))
			{
				HNObject value;
				// The AN template is built from the subject together with the four transaction
				// strings.
				NResult.Check(NSubjectToANTemplateN(SafeHandle, version, (HNString)totRef, (HNString)daiRef, (HNString)oriRef, (HNString)tcnRef, out value));
				try
				{
					return FromHandle<ANTemplate>(value);
				}
				catch
				{
					((SafeHandle)value).Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Converts the subject to a <see cref="FCRecord"/>.
		/// </summary>
		/// <param name="standard">Determines standard used in template.</param>
		/// <param name="version">A version of <see cref="FCRecord"/> standard</param>
		/// <returns>A new <see cref="FCRecord"/> object.</returns>
		public FCRecord ToFCRecord(BdifStandard standard, NVersion version)
		{
			HNObject value;
			NResult.Check(NSubjectToFCRecord(SafeHandle, standard, version, out value));
			try
			{
				return FromHandle<FCRecord>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Converts the subject to a <see cref="FIRecord"/>.
		/// </summary>
		/// <param name="standard">Determines standard used in template.</param>
		/// <param name="version">A version of <see cref="FIRecord"/> standard</param>
		/// <returns>A new <see cref="FIRecord"/> object.</returns>
		public FIRecord ToFIRecord(BdifStandard standard, NVersion version)
		{
			HNObject value;
			NResult.Check(NSubjectToFIRecord(SafeHandle, standard, version, out value));
			try
			{
				return FromHandle<FIRecord>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Converts the subject to a <see cref="FMRecord"/>.
		/// </summary>
		/// <param name="standard">Determines standard used in template.</param>
		/// <param name="version">A version of <see cref="FMRecord"/> standard</param>
		/// <param name="flags">Conversion flags.</param>
		/// <returns>A new <see cref="FMRecord"/> object.</returns>
		public FMRecord ToFMRecord(BdifStandard standard, NVersion version, uint flags)
		{
			HNObject value;
			// The flags are passed straight to the native conversion. The overload without flags
			// uses 0.
			NResult.Check(NSubjectToFMRecordEx(SafeHandle, standard, version, flags, out value));
			try
			{
				return FromHandle<FMRecord>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Converts the subject to a <see cref="FMRecord"/>.
		/// </summary>
		/// <param name="standard">Determines standard used in template.</param>
		/// <param name="version">A version of <see cref="FMRecord"/> standard</param>
		/// <returns>A new <see cref="FMRecord"/> object.</returns>
		public FMRecord ToFMRecord(BdifStandard standard, NVersion version)
		{
			// A flags value of 0 means a default conversion with no extra flags.
			return ToFMRecord(standard, version, 0);
		}

		/// <summary>
		/// Converts the subject to a <see cref="FMCRecord"/>.
		/// </summary>
		/// <param name="standard">Determines standard used in template.</param>
		/// <param name="version">A version of <see cref="FMCRecord"/> standard</param>
		/// <param name="minutiaFormat"> minutiae format (<see cref="FmcrMinutiaFormat"/>)to use for computation.</param>
		/// <returns>A new <see cref="FMCRecord"/> object.</returns>
		public FMCRecord ToFMCRecord(BdifStandard standard, NVersion version, FmcrMinutiaFormat minutiaFormat)
		{
			HNObject value;
			// The minutia format selects how minutiae are encoded in the card record.
			NResult.Check(NSubjectToFMCRecord(SafeHandle, standard, version, minutiaFormat, out value));
			try
			{
				return FromHandle<FMCRecord>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		/// <summary>
		/// Converts the subject to a <see cref="IIRecord"/>.
		/// </summary>
		/// <param name="standard">Determines standard used in template.</param>
		/// <param name="version">A version of <see cref="IIRecord"/> standard</param>
		/// <returns>A new <see cref="IIRecord"/> object.</returns>
		public IIRecord ToIIRecord(BdifStandard standard, NVersion version)
		{
			HNObject value;
			NResult.Check(NSubjectToIIRecord(SafeHandle, standard, version, out value));
			try
			{
				return FromHandle<IIRecord>(value);
			}
			catch
			{
				((SafeHandle)value).Dispose();
				throw;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets a subject ID.
		/// </summary>
		public string Id
		{
			get
			{
				// The string marshalling is delegated to the base GetString and SetString helpers.
				return GetString(NSubjectGetId);
			}
			set
			{
				SetString(NSubjectSetIdN, value);
			}
		}

		/// <summary>
		/// Gets or sets a subject gender.
		/// </summary>
		public NGender Gender
		{
			get
			{
				NGender value;
				NResult.Check(NSubjectGetGender(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NSubjectSetGender(SafeHandle, value));
			}
		}

		/// <summary>
		/// Gets a <c>NSubject</c> status.
		/// </summary>
		public NBiometricStatus Status
		{
			get
			{
				NBiometricStatus value;
				NResult.Check(NSubjectGetStatus(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Gets or sets a flag determining whether this subject is multiple persons combined into one.
		/// </summary>
		public bool IsMultipleSubjects
		{
			get
			{
				bool value;
				NResult.Check(NSubjectIsMultipleSubjects(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NSubjectSetMultipleSubjects(SafeHandle, value));
			}
		}

		/// <summary>
		/// Gets or sets a subject query string.
		/// </summary>
		public string QueryString
		{
			get
			{
				return GetString(NSubjectGetQueryString);
			}
			set
			{
				SetString(NSubjectSetQueryStringN, value);
			}
		}

		/// <summary>
		/// Gets a subject statistics.
		/// </summary>
		public NPropertyBag Statistics
		{
			get
			{
				// The second argument is true, as in NativeType.
				return GetObject<NPropertyBag>(NSubjectGetStatistics, true);
			}
		}

		/// <summary>
		/// Gets a subject error.
		/// </summary>
		public Exception Error
		{
			get
			{
				HNObject value;
				// The error handle is disposed as soon as NError.Get has produced the managed
				// exception. The returned Exception does not depend on that handle.
				NResult.Check(NSubjectGetError(SafeHandle, out value));
				using (value)
				{
					return NError.Get(value);
				}
			}
		}

		/// <summary>
		/// Gets a collection of fingers associated with this subject.
		/// </summary>
		public FingerCollection Fingers
		{
			// This is the same instance for the lifetime of the subject, and it reads live from
			// the native object.
			get { return _fingers; }
		}

		/// <summary>
		/// Gets a collection of faces associated with this subject.
		/// </summary>
		public FaceCollection Faces
		{
			get { return _faces; }
		}

		/// <summary>
		/// Gets a collection of irises associated with this subject.
		/// </summary>
		public IrisCollection Irises
		{
			get { return _irises; }
		}

		/// <summary>
		/// Gets a collection of palms associated with this subject.
		/// </summary>
		public PalmCollection Palms
		{
			get { return _palms; }
		}

		/// <summary>
		/// Gets a collection of voices associated with this subject.
		/// </summary>
		public VoiceCollection Voices
		{
			get { return _voices; }
		}

		/// <summary>
		/// Gets a collection of signatures associated with this subject.
		/// </summary>
		public SignatureCollection Signatures
		{
			get { return _signatures; }
		}

		/// <summary>
		/// Gets a collection of missing fingers associated with this subject.
		/// </summary>
		public MissingFingerCollection MissingFingers
		{
			get { return _missingFingers; }
		}

		/// <summary>
		/// Gets a collection of missing eyes associated with this subject.
		/// </summary>
		public MissingEyeCollection MissingEyes
		{
			get { return _missingEyes; }
		}

		/// <summary>
		/// Gets a collections of related subjects associated with this subject.
		/// </summary>
		public RelatedSubjectCollection RelatedSubjects
		{
			get { return _relatedSubjects; }
		}

		/// <summary>
		/// Gets a collection of matching results associated with this subject.
		/// </summary>
		public MatchingResultCollection MatchingResults
		{
			get { return _matchingResults; }
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Represents a collection of N-Fingers.
		/// </summary>
		public sealed class FingerCollection : NObjectCollection<NFinger>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFingerCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFinger(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFingers(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFingerCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetFingerCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetFinger(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddFinger(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertFinger(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveFingerAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearFingers(HNObject hSubject);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddFingersCollectionChanged(HNObject hSubject, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveFingersCollectionChanged(HNObject hSubject, HNCallback hCallback);

			#endregion

			internal FingerCollection(NSubject owner) : base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This maps an owner object back to its collection, so the base collection can
				// find the collection that belongs to an NSubject.
				return obj => ((NSubject)obj).Fingers;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetFinger(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				// The base uses GetAllOutNative instead, because SupportsGetAllOut is true. This
				// array-filling variant is therefore not implemented.
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetFingers(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectSetFinger(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				// Adds go through AddWithOutIndexNative, which also returns the index of the new
				// item.
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NSubjectAddFinger(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectInsertFinger(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				// Removing by value is not implemented. Items are removed by index through
				// RemoveAtNative.
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetFingerCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetFingerCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetFingerCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveFingerAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				// Range removal is not implemented natively.
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearFingers(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectAddFingersCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectRemoveFingersCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				// This tells the base to fetch all items at once through GetAllOutNative.
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				// This enables registering change callbacks through
				// Add/RemoveCollectionChangedNative.
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-Faces.
		/// </summary>
		public sealed class FaceCollection : NObjectCollection<NFace>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFaceCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFace(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFaces(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetFaceCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetFaceCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetFace(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddFace(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertFace(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveFaceAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearFaces(HNObject hSubject);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddFacesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveFacesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			#endregion

			internal FaceCollection(NSubject owner): base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This maps an owner to its faces collection. It follows the same pattern as
				// FingerCollection.
				return obj => ((NSubject)obj).Faces;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetFace(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetFaces(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectSetFace(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NSubjectAddFace(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectInsertFace(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetFaceCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetFaceCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetFaceCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveFaceAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearFaces(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectAddFacesCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectRemoveFacesCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-Irises.
		/// </summary>
		public sealed class IrisCollection : NObjectCollection<NIris>
		{
			#region Native methods

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetIrisCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetIris(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetIrises(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetIrisCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetIrisCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetIris(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddIris(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertIris(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveIrisAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearIrises(HNObject hSubject);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddIrisesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveIrisesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			#endregion

			internal IrisCollection(NSubject owner) : base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This maps an owner to its irises collection. It follows the same pattern as
				// FingerCollection.
				return obj => ((NSubject)obj).Irises;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetIris(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetIrises(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectSetIris(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NSubjectAddIris(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectInsertIris(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetIrisCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetIrisCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetIrisCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveIrisAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearIrises(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectAddIrisesCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectRemoveIrisesCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-Palms.
		/// </summary>
		public sealed class PalmCollection : NObjectCollection<NPalm>
		{
			#region

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetPalmCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetPalm(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetPalms(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetPalmCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetPalmCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetPalm(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddPalm(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertPalm(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemovePalmAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearPalms(HNObject hSubject);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddPalmsCollectionChanged(HNObject hSubject, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemovePalmsCollectionChanged(HNObject hSubject, HNCallback hCallback);

			#endregion

			internal PalmCollection(NSubject owner) : base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This maps an owner to its palms collection.
				return obj => ((NSubject)obj).Palms;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetPalm(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetPalms(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectSetPalm(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NSubjectAddPalm(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectInsertPalm(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetPalmCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetPalmCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetPalmCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemovePalmAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearPalms(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectAddPalmsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectRemovePalmsCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-Voices.
		/// </summary>
		public sealed class VoiceCollection : NObjectCollection<NVoice>
		{
			#region

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetVoiceCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetVoice(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetVoices(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetVoiceCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetVoiceCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetVoice(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddVoice(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertVoice(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveVoiceAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearVoices(HNObject hSubject);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddVoicesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveVoicesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			#endregion

			internal VoiceCollection(NSubject owner) : base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This maps an owner to its voices collection.
				return obj => ((NSubject)obj).Voices;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetVoice(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetVoices(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectSetVoice(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NSubjectAddVoice(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectInsertVoice(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetVoiceCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetVoiceCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetVoiceCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveVoiceAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearVoices(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectAddVoicesCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectRemoveVoicesCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-Signatures.
		/// </summary>
		public sealed class SignatureCollection : NObjectCollection<NSignature>
		{
			[DllImport("NBiometrics")]
			private static extern int NSubjectGetSignatureCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetSignature(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetSignatures(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetSignatureCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetSignatureCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetSignature(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddSignature(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertSignature(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveSignatureAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearSignatures(HNObject hSubject);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddSignaturesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveSignaturesCollectionChanged(HNObject hSubject, HNCallback hCallback);

			internal SignatureCollection(NSubject owner) : base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This maps an owner to its signatures collection.
				return obj => ((NSubject)obj).Signatures;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetSignature(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetSignatures(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectSetSignature(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NSubjectAddSignature(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectInsertSignature(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetSignatureCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetSignatureCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetSignatureCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveSignatureAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearSignatures(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectAddSignaturesCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectRemoveSignaturesCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-Fposition objects.
		/// </summary>
		public sealed class MissingFingerCollection : ValueTypeCollection<NFPosition>
		{
			#region

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingFingerCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingFinger(HNObject hSubject, int index, out NFPosition value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingFingers(HNObject hSubject, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingFingerCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetMissingFingerCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetMissingFinger(HNObject hSubject, int index, NFPosition value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddMissingFinger(HNObject hSubject, NFPosition value, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertMissingFinger(HNObject hSubject, int index, NFPosition value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveMissingFingerAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearMissingFingers(HNObject hSubject);

			#endregion

			internal MissingFingerCollection(NSubject owner) : base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This value-type collection is not looked up from an owner object, so this
				// mapping is not implemented.
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out NFPosition value)
			{
				return NSubjectGetMissingFinger(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NSubjectGetMissingFingers(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, NFPosition value)
			{
				return NSubjectSetMissingFinger(handle, index, value);
			}

			protected override int AddNative(HNObject handle, NFPosition value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, NFPosition value, out int index)
			{
				return NSubjectAddMissingFinger(handle, value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, NFPosition value)
			{
				return NSubjectInsertMissingFinger(handle, index, value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, NFPosition value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetMissingFingerCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetMissingFingerCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetMissingFingerCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveMissingFingerAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearMissingFingers(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				// No change notifications exist for missing fingers, so these overrides throw, and
				// SupportsCollectionChanged is not overridden.
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// This tells the base to add through AddWithOutIndexNative, because AddNative throws.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-Eposition objects.
		/// </summary>
		public sealed class MissingEyeCollection : ValueTypeCollection<NEPosition>
		{
			#region

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingEyeCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingEye(HNObject hSubject, int index, out NEPosition value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingEyes(HNObject hSubject, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMissingEyeCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetMissingEyeCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetMissingEye(HNObject hSubject, int index, NEPosition value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddMissingEye(HNObject hSubject, NEPosition value, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertMissingEye(HNObject hSubject, int index, NEPosition value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveMissingEyeAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearMissingEyes(HNObject hSubject);

			#endregion

			internal MissingEyeCollection(NSubject owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This is not mapped from an owner, for the same reason as
				// MissingFingerCollection.
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out NEPosition value)
			{
				return NSubjectGetMissingEye(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NSubjectGetMissingEyes(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, NEPosition value)
			{
				return NSubjectSetMissingEye(handle, index, value);
			}

			protected override int AddNative(HNObject handle, NEPosition value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, NEPosition value, out int index)
			{
				return NSubjectAddMissingEye(handle, value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, NEPosition value)
			{
				return NSubjectInsertMissingEye(handle, index, value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, NEPosition value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetMissingEyeCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetMissingEyeCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetMissingEyeCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveMissingEyeAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearMissingEyes(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				// No change notifications exist for missing eyes.
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// This tells the base to add through AddWithOutIndexNative, because AddNative throws.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Represents a collection of N-MatchingResults.
		/// </summary>
		public sealed class MatchingResultCollection : NObjectReadOnlyCollection<NMatchingResult>
		{
			#region

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMatchingResultCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMatchingResult(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetMatchingResults(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			#endregion

			internal MatchingResultCollection(NSubject owner)
				: base(owner)
			{
			}

			/// <summary>
			/// This read-only collection is not looked up from an owner object.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetMatchingResult(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetMatchingResults(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetMatchingResultCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				// Matching results expose no change notifications.
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool Cache
			{
				// Caching is disabled in the base collection, so results are read from the native
				// subject on each access rather than kept.
				get { return false; }
			}
		}

		/// <summary>
		/// Represents a collection of N-subjects.
		/// </summary>
		public sealed class RelatedSubjectCollection : NObjectCollection<NSubject>
		{
			#region

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetRelatedSubjectCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetRelatedSubject(HNObject hSubject, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetRelatedSubjects(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int NSubjectGetRelatedSubjectCapacity(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetRelatedSubjectCapacity(HNObject hSubject, int value);

			[DllImport("NBiometrics")]
			private static extern int NSubjectSetRelatedSubject(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddRelatedSubject(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectInsertRelatedSubject(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveRelatedSubjectAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int NSubjectClearRelatedSubjects(HNObject hSubject);

			[DllImport("NBiometrics")]
			private static extern int NSubjectAddRelatedSubjectsCollectionChanged(HNObject hSubject, HNCallback hCallback);

			[DllImport("NBiometrics")]
			private static extern int NSubjectRemoveRlatedSubjectsCollectionChanged(HNObject hSubject, HNCallback hCallback);

			#endregion

			internal RelatedSubjectCollection(NSubject owner) : base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// This maps an owner to its related subjects. Each item is itself an NSubject with
				// its own collections.
				return obj => ((NSubject)obj).RelatedSubjects;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NSubjectGetRelatedSubject(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NSubjectGetRelatedSubjects(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectSetRelatedSubject(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NSubjectAddRelatedSubject(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NSubjectInsertRelatedSubject(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NSubjectGetRelatedSubjectCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NSubjectGetRelatedSubjectCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NSubjectSetRelatedSubjectCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NSubjectRemoveRelatedSubjectAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NSubjectClearRelatedSubjects(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NSubjectAddRelatedSubjectsCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				// The native entry point is bound under this exact spelling, so the name must
				// match the exported symbol.
				return NSubjectRemoveRlatedSubjectsCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}
		}

		#endregion
	}
}
