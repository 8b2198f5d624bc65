using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a file format: its type and decoding instructions. The native side holds it as ANFileFormat_.
	/// </summary>
	[Serializable]
	public struct ANFileFormat
	{
		/// <summary>
		/// Under [Serializable] these names form the serialized shape, so renaming one breaks data
		/// written earlier.
		/// </summary>
		private string _fileType;
		private string _decodingInstructions;

		[DllImport("NBiometrics")]
		private static extern int ANFileFormatTypeOf(out HNObject hValue);

		static ANFileFormat()
		{
			NTypeMap.AddDisposable(ANFileFormatTypeOf, typeof(ANFileFormat), typeof(ANFileFormat_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANFileFormatTypeOf, true); } }

		/// <summary>
		/// Both strings are stored as passed. Nothing checks FileType against known types or parses
		/// DecodingInstructions.
		/// </summary>
		public ANFileFormat(string fileType, string decodingInstructions)
		{
			_fileType = fileType;
			_decodingInstructions = decodingInstructions;
		}

		public string FileType { get { return _fileType; } set { _fileType = value; } }
		public string DecodingInstructions { get { return _decodingInstructions; } set { _decodingInstructions = value; } }
	}
}
