using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A time index of a Type-20 or Type-21 record: the start and the end of a segment of the
	/// source, marshalled as their ticks.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ANTimeIndex
	{
		private long timeIndexStart;
		private long timeIndexEnd;

		[DllImport("NBiometrics")]
		private static extern int ANTimeIndexTypeOf(out HNObject hValue);

		static ANTimeIndex()
		{
			NTypeMap.Add(ANTimeIndexTypeOf, typeof(ANTimeIndex));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANTimeIndexTypeOf, true); } }

		public ANTimeIndex(TimeSpan timeIndexStart, TimeSpan timeIndexEnd)
		{
			this.timeIndexStart = timeIndexStart.Ticks;
			this.timeIndexEnd = timeIndexEnd.Ticks;
		}

		public TimeSpan TimeIndexStart { get { return new TimeSpan(timeIndexStart); } set { timeIndexStart = value.Ticks; } }
		public TimeSpan TimeIndexEnd { get { return new TimeSpan(timeIndexEnd); } set { timeIndexEnd = value.Ticks; } }
	}
}
