/*
 * Runs a delegate on another thread while the calling UI thread keeps pumping messages, blocking
 * the caller until the delegate finishes.
 */
using System;
using System.Windows.Forms;

namespace Neurotec.Gui
{
	/// <summary>
	/// Contains helper methods for Graphical User Interface.
	/// </summary>
	public static class NGui
	{
		public static void InvokeAsync(MethodInvoker method)
		{
			InvokeAsync(method, null);
		}

		public static void InvokeAsync(MethodInvoker method, Control control)
		{
			bool enabled = false;
			try
			{
				if (control != null && control.Enabled)
				{
					control.Enabled = false;
					// Only a control disabled here gets re-enabled in finally.
					enabled = true;
				}
				IAsyncResult result = method.BeginInvoke(null, null);
				while (!result.IsCompleted)
				{
					System.Threading.Thread.Sleep(0);
					Application.DoEvents();
				}
				// Rethrows any exception the delegate raised.
				method.EndInvoke(result);
			}
			finally
			{
				if (enabled) control.Enabled = true;
			}
		}
	}
}
