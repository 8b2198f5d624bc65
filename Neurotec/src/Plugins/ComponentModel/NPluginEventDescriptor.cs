using System;
using System.Runtime.InteropServices;
using Neurotec.ComponentModel;
using Neurotec.Interop;

namespace Neurotec.Plugins.ComponentModel
{
	/// <summary>
	/// An event that a plugin adds to the objects it serves.
	/// </summary>
	public sealed class NPluginEventDescriptor : NCustomEventDescriptor
	{
		[DllImport("NCore")]
		private static extern int NPluginEventDescriptorTypeOf(out HNObject hValue);

		static NPluginEventDescriptor()
		{
			NTypeMap.Add(NPluginEventDescriptorTypeOf, typeof(NPluginEventDescriptor), h => new NPluginEventDescriptor(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NPluginEventDescriptorTypeOf, true); }
		}

		private NPluginEventDescriptor(HNObject handle)
			: base(handle)
		{
		}
	}
}
