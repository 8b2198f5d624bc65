/*
 * Exposes the owner's strings by index; each access reads its string through Owner.GetString with
 * the get delegate, so nothing is cached, and counting is left to the base with getCount.
 */
using System;
using System.Text;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NStringReadOnlyCollection : NSimpleReadOnlyCollection<string>
	{
		private NObject.GetStringWithHandleAndIndex get;

		protected NStringReadOnlyCollection(NObject owner, GetCountDelegate getCount, NObject.GetStringWithHandleAndIndex get)
			: base(owner, getCount)
		{
			if (get == null) throw new ArgumentNullException("get");
			this.get = get;
		}

		protected sealed override string GetInternal(int index)
		{
			return Owner.GetString(get, index);
		}
	}
}
