using System;
using System.Threading;
using System.Windows.Forms;
using Neurotec.Gui;
using Xunit;

namespace Gui.Tests
{
	public class NGuiTests
	{
		// U1: the work runs off the UI thread with the control disabled while window messages keep
		// being pumped (a WinForms timer ticks, which it only does while the UI thread is free); the
		// work's exception comes back to the caller and the control is enabled again.
		[Fact]
		public void InvokeAsyncKeepsUiResponsiveReenablesControlAndRethrows()
		{
			using (Button button = new Button())
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 10 })
			using (ManualResetEvent ticked = new ManualResetEvent(false))
			{
				button.CreateControl();
				int uiThread = Thread.CurrentThread.ManagedThreadId;
				bool enabledDuringWork = true;
				int workThread = uiThread;
				timer.Tick += (s, e) => ticked.Set();
				timer.Start();
				InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => NGui.InvokeAsync(() =>
					{
						enabledDuringWork = button.Enabled;
						workThread = Thread.CurrentThread.ManagedThreadId;
						Assert.True(ticked.WaitOne(5000), "the UI thread froze");
						throw new InvalidOperationException("work failed");
					}, button));
				Assert.Equal("work failed", ex.Message);
				Assert.False(enabledDuringWork);
				Assert.NotEqual(uiThread, workThread);
				Assert.True(button.Enabled);
			}
		}

		// A control that was disabled before the call is left disabled.
		[Fact]
		public void InvokeAsyncLeavesDisabledControlDisabled()
		{
			using (Button button = new Button { Enabled = false })
			{
				bool ran = false;
				NGui.InvokeAsync(() => ran = true, button);
				Assert.True(ran);
				Assert.False(button.Enabled);
			}
		}
	}
}
