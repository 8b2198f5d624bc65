namespace Neurotec.Media
{
	/// <summary>
	/// Represents video sample in video sequence.
	/// </summary>
	/// <remarks>
	///	<para>Applications neither create objects of this class directly, nor derive other
	/// classes from it. Objects of this class are initialized internally by SDK.</para>
	/// </remarks>
	/// <seealso cref="NVideoFormat"/>
	/// <seealso cref="Neurotec.Images.NImage"/>
	/// <seealso cref="Neurotec.IO.NBuffer"/>
	public class NVideoSample : NObject
	{
		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleTypeOf")]
		private static extern int NVideoSampleTypeOf(out Neurotec.Interop.HNObject hType);

		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleGetFormat")]
		private static extern int NVideoSampleGetFormat(Neurotec.Interop.HNObject hSample, out Neurotec.Interop.HNObject phValue);

		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleGetBuffer")]
		private static extern int NVideoSampleGetBuffer(Neurotec.Interop.HNObject hSample, out Neurotec.Interop.HNObject phValue);

		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleGetPtr")]
		private static extern int NVideoSampleGetPtr(Neurotec.Interop.HNObject hSample, out System.IntPtr phValue);

		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleGetSize")]
		private static extern int NVideoSampleGetSize(Neurotec.Interop.HNObject hSample, out uint length);

		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleToImage")]
		private static extern int NVideoSampleToImage(Neurotec.Interop.HNObject hSample, out Neurotec.Interop.HNObject phValue);

		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleGetTimeStamp")]
		private static extern int NVideoSampleGetTimeStamp(Neurotec.Interop.HNObject hSample, out long timeStamp);

		[System.Runtime.InteropServices.DllImport("NMedia", EntryPoint = "NVideoSampleGetDuration")]
		private static extern int NVideoSampleGetDuration(Neurotec.Interop.HNObject hSample, out long duration);

		static NVideoSample()
		{
			// Registers the native type with its managed wrapper, so generic lookups such as
			// FromHandle and GetObject can build an NVideoSample from a raw handle.
			NTypeMap.Add(new GetObjectPlain(NVideoSampleTypeOf), typeof(NVideoSample), (h) => new NVideoSample(h));
		}

		/// <summary>
		/// Gets <see cref="NType"/> object representing native object's type.
		/// </summary>
		/// <returns>
		/// An <b>NType</b> object representing native object's type.
		/// </returns>
		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NVideoSampleTypeOf, true);
			}
		}

		/// <summary>
		/// Private so instances come only from the factory registered in the static constructor.
		/// </summary>
		private NVideoSample(Neurotec.Interop.HNObject hObject)
			: base(hObject)
		{
		}

		/// <summary>
		/// Gets current format of sample.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">Object is disposed.</exception>
		public NVideoFormat VideoFormat
		{
			get
			{
				Neurotec.Interop.HNObject hValue;
				// NResult.Check runs before the try, so a failing native call throws without a
				// handle to release.
				NResult.Check(NVideoSampleGetFormat(SafeHandle, out hValue));
				try
				{
					return FromHandle<NVideoFormat>(hValue);
				}
				catch
				{
					// Only a handle that never got wrapped is released here; once FromHandle
					// succeeds, the returned NVideoFormat owns it.
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Gets sample buffer.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">Object is disposed.</exception>
		public Neurotec.IO.NBuffer Buffer
		{
			get
			{
				Neurotec.Interop.HNObject hValue;
				NResult.Check(NVideoSampleGetBuffer(SafeHandle, out hValue));
				try
				{
					return FromHandle<Neurotec.IO.NBuffer>(hValue);
				}
				catch
				{
					// Same ownership rule as VideoFormat: release the native buffer handle only
					// when wrapping it as an NBuffer fails.
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Gets pointer to raw sample data.
		/// </summary>
		/// <remarks>
		/// This method isn't memory-safe. Please use with caution.
		/// </remarks>
		public System.IntPtr Ptr
		{
			get
			{
				// The pointer covers Size bytes of raw data; Buffer exposes the same data as an
				// NBuffer.
				System.IntPtr phValue;
				// The returned pointer is not tied to any managed object, so the caller must keep
				// this sample alive while reading from it.
				NResult.Check(NVideoSampleGetPtr(SafeHandle, out phValue));
				return phValue;
			}
		}

		/// <summary>
		/// Gets size in Bytes of the sample buffer.
		/// </summary>
		public uint Size
		{
			get
			{
				uint length;
				// The native size is an unsigned 32-bit value, so it is returned unchanged as
				// uint.
				NResult.Check(NVideoSampleGetSize(SafeHandle, out length));
				return length;
			}
		}

		/// <summary>
		/// Gets timestamp of the sample.
		/// </summary>
		public long TimeStamp
		{
			get
			{
				long timeStamp;
				// The units come from the native library and are not converted here; Duration is
				// returned the same way.
				NResult.Check(NVideoSampleGetTimeStamp(SafeHandle, out timeStamp));
				return timeStamp;
			}
		}

		/// <summary>
		/// Gets duration of the sample.
		/// </summary>
		public long Duration
		{
			get
			{
				long duration;
				NResult.Check(NVideoSampleGetDuration(SafeHandle, out duration));
				return duration;
			}
		}

		/// <summary>
		/// Generates image from this video sample. 
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">Object is disposed.</exception>
		/// <returns>
		/// Image generated from this video sample.
		/// </returns>
		public Neurotec.Images.NImage ToImage()
		{
			// Each call asks the native side for a new image; the image is not cached on this
			// sample.
			return GetObject<Neurotec.Images.NImage>(NVideoSampleToImage);
		}
	}
}
