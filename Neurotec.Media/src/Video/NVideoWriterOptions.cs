/*
 * Creates video writer options through a native dialog tied to an owner window, using the thread's
 * active window when no parent is given. The constructor uses the strict native call, which fails
 * through NResult.Check. TryCreate uses the try variant and returns null when the native side
 * returns an invalid handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Neurotec.Interop;

namespace Neurotec.Video
{
	public sealed class NVideoWriterOptions : NObject
	{
		#region Native methods

		[DllImport("NMedia")]
		private static extern int NVideoWriterOptionsTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NVideoWriterOptionsCreateWithGui(IntPtr parent, out HNObject handle);

		[DllImport("NMedia")]
		private static extern int NVideoWriterOptionsTryCreateWithGui(IntPtr parent, out HNObject handle);

		[DllImport("user32.dll")]
		private static extern IntPtr GetActiveWindow();

		#endregion

		private static HNObject Create(IWin32Window parent)
		{
			HNObject handle;
			NResult.Check(NVideoWriterOptionsCreateWithGui(parent == null ? GetActiveWindow() : parent.Handle, out handle));
			// Keeps the parent reachable until the native call has finished with its window
			// handle.
			GC.KeepAlive(parent);
			return handle;
		}

		static NVideoWriterOptions()
		{
			NTypeMap.Add(NVideoWriterOptionsTypeOf, typeof(NVideoWriterOptions), (HNObject h) => new NVideoWriterOptions(h));
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NVideoWriterOptionsTypeOf, true);
			}
		}

		private NVideoWriterOptions(HNObject handle)
			: base(handle)
		{
		}

		public NVideoWriterOptions(IWin32Window parent)
			: this(Create(parent))
		{
		}

		public static NVideoWriterOptions TryCreate(IWin32Window parent)
		{
			HNObject handle = null;
			NResult.Check(NVideoWriterOptionsTryCreateWithGui(parent == null ? GetActiveWindow() : parent.Handle, out handle));
			GC.KeepAlive(parent);
			// An invalid handle with a success code means no options were produced, so null is
			// returned.
			if (!handle.IsInvalid)
				return new NVideoWriterOptions(handle);
			else
				return null;
		}
	}
}
