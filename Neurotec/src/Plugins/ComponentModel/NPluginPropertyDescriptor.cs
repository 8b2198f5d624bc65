using System;
using System.Runtime.InteropServices;
using Neurotec.ComponentModel;
using Neurotec.Interop;

namespace Neurotec.Plugins.ComponentModel
{
	/// <summary>
	/// A property that a plugin adds to the objects it serves.
	/// </summary>
	public sealed class NPluginPropertyDescriptor : NCustomPropertyDescriptor
	{
		[DllImport("NCore")]
		private static extern int NPluginPropertyDescriptorTypeOf(out HNObject hValue);

		static NPluginPropertyDescriptor()
		{
			NTypeMap.Add(NPluginPropertyDescriptorTypeOf, typeof(NPluginPropertyDescriptor), h => new NPluginPropertyDescriptor(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NPluginPropertyDescriptorTypeOf, true); }
		}

		private NPluginPropertyDescriptor(HNObject handle)
			: base(handle)
		{
		}
	}
}
