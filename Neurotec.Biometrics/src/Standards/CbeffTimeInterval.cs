/*
 * Holds a time span as two UTC tick counts and registers the struct with NTypeMap in its static
 * constructor. The From and To properties store any DateTime as universal ticks and return
 * DateTimes of Utc kind.
 */
#pragma warning disable 0169, 0649

using System;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable()]
	public struct CbeffTimeInterval
	{
		private long from;
		private long to;

		[DllImport("NBiometrics", EntryPoint = "CbeffTimeIntervalTypeOf")]
		private static extern int CbeffTimeIntervalTypeOf(out HNObject hValue);
		
		static CbeffTimeInterval()
		{
			NTypeMap.Add(CbeffTimeIntervalTypeOf, typeof(CbeffTimeInterval));
		}

		public CbeffTimeInterval(DateTime from, DateTime to)
		{
			// On a struct, both fields must be assigned before the property setters can be called
			// on this.
			this.from = 0;
			this.to = 0;
			this.From = from;
			this.To = to;
		}


		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(CbeffTimeIntervalTypeOf, true);
			}
		}

		public DateTime From
		{
			get
			{
				return new DateTime(this.from, DateTimeKind.Utc);
			}

			set
			{
				// ToUniversalTime treats an Unspecified kind as local time, so such a value is
				// shifted by the local offset before its ticks are stored.
				this.from = value.ToUniversalTime().Ticks;
			}
		}

		public DateTime To
		{
			get
			{
				return new DateTime(this.to, DateTimeKind.Utc);
			}

			set
			{
				this.to = value.ToUniversalTime().Ticks;
			}
		}
	}
}
