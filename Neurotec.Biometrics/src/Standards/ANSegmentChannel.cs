namespace Neurotec.Biometrics.Standards
{
	using System;
	using System.Runtime.InteropServices;
	using Neurotec;
	using Neurotec.Interop;

	/// <summary>
	/// Each channel record describes one capture path for the listed segments. A copy of the struct
	/// shares the identifier array.
	/// </summary>
	[Serializable]
	public struct ANSegmentChannel
	{
		private uint[] _segmentIdentifierList;
		private ANAudioCaptureDevice _audioCaptureDevice;
		private ANMicrophoneType _microphoneType;
		private string _captureEnvironmentDescription;
		private int _transducerDistance;
		private ANAcquisitionSourceType _acquisitionSourceType;
		private string _voiceModificationDescription;
		private string _comment;

		[DllImport("NBiometrics", EntryPoint = "ANSegmentChannelTypeOf")]
		private static extern int ANSegmentChannelTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the mapping to ANSegmentChannel_ once, before the first use of the struct, so
		/// conversion to the native type works.
		/// </summary>
		static ANSegmentChannel()
		{
			NTypeMap.AddDisposable(new NObject.GetObjectPlain(ANSegmentChannelTypeOf),
				typeof(ANSegmentChannel),
				typeof(Standards.Interop.ANSegmentChannel_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANSegmentChannelTypeOf, true); } }

		/// <summary>
		/// Stores all values as given. The distance keeps its -1 and 0 special codes without
		/// interpretation.
		/// </summary>
		public ANSegmentChannel(uint[] segmentIdentifierList, Neurotec.Biometrics.Standards.ANAudioCaptureDevice audioCaptureDevice, Neurotec.Biometrics.Standards.ANMicrophoneType microphoneType, string captureEnvironmentDescription, int transducerDistance, Neurotec.Biometrics.Standards.ANAcquisitionSourceType acquisitionSourceType, string voiceModificationDescription, string comment)
		{
			this._segmentIdentifierList = segmentIdentifierList;
			this._audioCaptureDevice = audioCaptureDevice;
			this._microphoneType = microphoneType;
			this._captureEnvironmentDescription = captureEnvironmentDescription;
			this._transducerDistance = transducerDistance;
			this._acquisitionSourceType = acquisitionSourceType;
			this._voiceModificationDescription = voiceModificationDescription;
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
		/// Gets the transducer type used to capture the record.
		/// </summary>
		public Neurotec.Biometrics.Standards.ANAudioCaptureDevice AudioCaptureDevice
		{
			get
			{
				return this._audioCaptureDevice;
			}
			set
			{
			    this._audioCaptureDevice = value;
			}
		}

		/// <summary>
		/// Gets the microphone type.
		/// </summary>
		public Neurotec.Biometrics.Standards.ANMicrophoneType MicrophoneType
		{
			get
			{
				return this._microphoneType;
			}
			set
			{
			    this._microphoneType = value;
			}
		}

		/// <summary>
		/// Gets or sets an optional text describing the conditions in the environment when the speech sample was captured (e.g., open field, silent office walls, noisy parking lot).
		/// </summary>
		public string CaptureEnvironmentDescription
		{
			get
			{
				return this._captureEnvironmentDescription;
			}
			set
			{
			    this._captureEnvironmentDescription = value;
			}
		}

		/// <summary>
		/// Gets or sets transducer distance from speaker (-1 = Unknown, 0 = Other).
		/// </summary>
		public int TransducerDistance
		{
			get
			{
				return this._transducerDistance;
			}
			// -1 means unknown and 0 means other, so a real distance must be positive. Any other
			// negative value is stored unchecked.
			set
			{
			    this._transducerDistance = value;
			}
		}

		/// <summary>
		/// Gets the source of the signal captured in this channel.
		/// </summary>
		public Neurotec.Biometrics.Standards.ANAcquisitionSourceType AcquisitionSourceType
		{
			get
			{
				return this._acquisitionSourceType;
			}
			set
			{
			    this._acquisitionSourceType = value;
			}
		}

		/// <summary>
		/// Gets or sets an optional text describing the modification or alteration techniques, processes, or devices are use to modify the speech signal.
		/// </summary>
		public string VoiceModificationDescription
		{
			get
			{
				return this._voiceModificationDescription;
			}
			set
			{
			    this._voiceModificationDescription = value;
			}
		}

		/// <summary>
		/// Gets or sets the comment.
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
