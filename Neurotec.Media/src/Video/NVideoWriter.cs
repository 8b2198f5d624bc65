/*
 * Wraps a native video writer. The public constructor passes the file name, frame size, frame rate
 * and options handle to the native create call and wraps the handle it returns. WriteFrame then
 * hands each image's handle to that writer. The static constructor registers the native type so
 * handles of this type map back to NVideoWriter.
 */
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Video
{
	public sealed class NVideoWriter : NObject
	{
		#region Native methods

		[DllImport("NMedia")]
		private static extern int NVideoWriterTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NVideoWriterCreateFileN(HNString hFileName, int width, int height, double frameRate, HNObject hOptions, out HNObject hWriter);

		[DllImport("NMedia")]
		private static extern int NVideoWriterWriteFrame(HNObject hWriter, HNObject hFrame);

		#endregion

		private static HNObject Create(string fileName, int width, int height, double frameRate, NVideoWriterOptions options)
		{
			// The wrapper is disposed once the native call returns, so the native string exists
			// only for the duration of creation.
			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				HNObject handle;
				NResult.Check(NVideoWriterCreateFileN(fileNameWrapper, width, height, frameRate, NObject.ToHandle(options), out handle));
				return handle;
			}
		}

		static NVideoWriter()
		{
			NTypeMap.Add(NVideoWriterTypeOf, typeof(NVideoWriter), (HNObject h) => new NVideoWriter(h));
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NVideoWriterTypeOf, true);
			}
		}

		private NVideoWriter(HNObject handle)
			: base(handle)
		{
		}

		public NVideoWriter(string fileName, int width, int height, double frameRate, NVideoWriterOptions options)
			: this(Create(fileName, width, height, frameRate, options))
		{
		}

		public void WriteFrame(NImage frame)
		{
			// A null frame throws NullReferenceException here, before any native call is made.
			NResult.Check(NVideoWriterWriteFrame(SafeHandle, frame.SafeHandle));
		}
	}
}
