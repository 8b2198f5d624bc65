using System;
using System.Runtime.InteropServices;
using Neurotec.ComponentModel;
using Neurotec.Interop;

namespace Neurotec.Plugins.ComponentModel
{
	/// <summary>
	/// A method that a plugin adds to the objects it serves.
	/// </summary>
	public sealed class NPluginMethodDescriptor : NCustomMethodDescriptor
	{
		[DllImport("NCore")]
		private static extern int NPluginMethodDescriptorTypeOf(out HNObject hValue);

		static NPluginMethodDescriptor()
		{
			NTypeMap.Add(NPluginMethodDescriptorTypeOf, typeof(NPluginMethodDescriptor), h => new NPluginMethodDescriptor(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NPluginMethodDescriptorTypeOf, true); }
		}

		private NPluginMethodDescriptor(HNObject handle)
			: base(handle)
		{
		}
	}
}
