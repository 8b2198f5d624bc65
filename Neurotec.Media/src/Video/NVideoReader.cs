/*
 * Wraps a native video reader that opens a file by name and then serves frames as NImage objects,
 * along with frame count, size and rate. The constructor creates the native handle before the base
 * NObject constructor runs. Every property getter queries native code on each access; no value is
 * cached.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Video
{
	[Obsolete("Use Neurotec.Media.NMediaReader instead.")]
	public sealed class NVideoReader : NObject
	{
		#region Static

		#region Native methods

		[DllImport("NMedia")]
		private static extern int NVideoReaderTypeOf([Out] out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NVideoReaderCreateFromFileN(HNString hFileName, out HNObject hReader);

		[DllImport("NMedia")]
		private static extern int NVideoReaderGetFrameCount(HNObject hReader, out int value);

		[DllImport("NMedia")]
		private static extern int NVideoReaderGetFrameWidth(HNObject hReader, out uint value);

		[DllImport("NMedia")]
		private static extern int NVideoReaderGetFrameHeight(HNObject hReader, out uint value);

		[DllImport("NMedia")]
		private static extern int NVideoReaderGetFrameRate(HNObject hReader, out double value);

		[DllImport("NMedia")]
		private static extern int NVideoReaderGetFrame(HNObject hReader, int frameIndex, out HNObject hFrame);

		#endregion

		/// <summary>
		/// This runs inside the constructor chain, so the native reader exists before the base
		/// constructor takes its handle. The filename wrapper is disposed as soon as the create
		/// call returns.
		/// </summary>
		private static HNObject Create(string fileName)
		{
			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				HNObject handle;
				NResult.Check(NVideoReaderCreateFromFileN((HNString)fileNameWrapper, out handle));
				return handle;
			}
		}

		static NVideoReader()
		{
			// Registers the native reader type with a factory so handles of this type can be
			// wrapped as NVideoReader.
			NTypeMap.Add(NVideoReaderTypeOf, typeof(NVideoReader), h => new NVideoReader(h), new Type[0]);
		}

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NVideoReaderTypeOf, true);
			}
		}

		#endregion

		private NVideoReader(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// The file is opened at construction through Create.
		/// </summary>
		public NVideoReader(string fileName)
			: this(Create(fileName))
		{
		}

		/// <summary>
		/// The frame index is passed to native code unchanged; no range is checked here. If
		/// wrapping the frame handle fails, the handle is disposed and the exception is rethrown.
		/// </summary>
		public NImage GetFrame(int frameIndex)
		{
			HNObject handle;
			NResult.Check(NVideoReaderGetFrame(SafeHandle, frameIndex, out handle));
			try
			{
				return FromHandle<NImage>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The count is read from the native reader on each access, as are the width, height and
		/// rate below.
		/// </summary>
		public int FrameCount
		{
			get
			{
				int value;
				NResult.Check(NVideoReaderGetFrameCount(SafeHandle, out value));
				return value;
			}
		}

		public uint FrameWidth
		{
			get
			{
				uint value;
				NResult.Check(NVideoReaderGetFrameWidth(SafeHandle, out value));
				return value;
			}
		}

		public uint FrameHeight
		{
			get
			{
				uint value;
				NResult.Check(NVideoReaderGetFrameHeight(SafeHandle, out value));
				return value;
			}
		}

		public double FrameRate
		{
			get
			{
				double value;
				NResult.Check(NVideoReaderGetFrameRate(SafeHandle, out value));
				return value;
			}
		}
	}
}
