using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A set of engine operations on one or two subjects, made by NBiometricEngine.CreateTask and run by PerformTask.
	/// </summary>
	public sealed class NBiometricTask : NExpandableObject
	{
		[DllImport("NBiometrics")]
		private static extern int NBiometricTaskTypeOf(out HNObject hValue);

		static NBiometricTask()
		{
			NTypeMap.Add(NBiometricTaskTypeOf, typeof(NBiometricTask), h => new NBiometricTask(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NBiometricTaskTypeOf, true); } }

		private NBiometricTask(HNObject handle)
			: base(handle)
		{
		}
	}
}
