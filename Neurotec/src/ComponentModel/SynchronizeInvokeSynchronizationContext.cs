/*
 * Adapts an ISynchronizeInvoke target into a SynchronizationContext, so Post and Send marshal
 * callbacks onto that target's thread. With a null target, Post runs the callback through the
 * delegate's own BeginInvoke.
 */
using System.ComponentModel;
using System.Threading;

namespace Neurotec.ComponentModel
{
	public sealed class SynchronizeInvokeSynchronizationContext : SynchronizationContext
	{
		private readonly ISynchronizeInvoke _synInvoke;

		public SynchronizeInvokeSynchronizationContext(ISynchronizeInvoke synInvoke)
		{
			_synInvoke = synInvoke;
		}

		public override SynchronizationContext CreateCopy()
		{
			return new SynchronizeInvokeSynchronizationContext(_synInvoke);
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			if (_synInvoke == null)
			{
				d.BeginInvoke(state, null, null);
			}
			else
			{
				_synInvoke.BeginInvoke(d, new object[] { state });
			}
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			// Runs inline when there is no target or the caller is already on the target's thread,
			// skipping the blocking Invoke.
			if (_synInvoke == null || !_synInvoke.InvokeRequired)
			{
				d(state);
			}
			else
			{
				_synInvoke.Invoke(d, new object[] { state });
			}
		}
	}
}
