/*
 * Wraps a native neural-network execution provider object. Its Backend, Device and
 * PerformanceOptimization settings are read and written by name through NObject's property
 * accessors. The public constructor gets a fresh native handle from NNetExecutionProviderCreate
 * and hands it to the base class. The static constructor registers both this type and
 * NNetPerformanceOptimization with NTypeMap.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;
namespace Neurotec.Media
{
	public sealed class NNetExecutionProvider : NObject
	{
		#region Native Functions

		[DllImport("NMediaProc")]
		private static extern int NNetPerformanceOptimizationTypeOf(out HNObject hValue);
		[DllImport("NMediaProc")]
		private static extern int NNetExecutionProviderTypeOf(out HNObject hValue);

		[DllImport("NMediaProc")]
		private static extern int NNetExecutionProviderCreate(out HNObject hSelf);

		#endregion

		private static HNObject Create()
		{
			HNObject handle;
			// The status check runs before the handle is returned, so a failed create throws and
			// no wrapper is constructed.
			NResult.Check(NNetExecutionProviderCreate(out handle));
			return handle;
		}

		static NNetExecutionProvider()
		{
			NTypeMap.Add(NNetPerformanceOptimizationTypeOf, typeof(NNetPerformanceOptimization));
			// The lambda lets NTypeMap wrap an existing native handle through the private
			// constructor, which nothing outside this class can call.
			NTypeMap.Add(NNetExecutionProviderTypeOf, typeof(NNetExecutionProvider), (h) => new NNetExecutionProvider(h));
		}

		public static NType NativeType { get { return GetObject<NType>(NNetExecutionProviderTypeOf, true); } }

		private NNetExecutionProvider(HNObject handle)
			: base(handle)
		{
		}

		public NNetExecutionProvider()
			: this(Create())
		{
		}

		public string Backend
		{
			get
			{
				return GetProperty<string>("Backend");
			}
			set
			{
				SetProperty<string>("Backend", value);
			}
		}

		public string Device
		{
			get
			{
				return GetProperty<string>("Device");
			}
			set
			{
				SetProperty<string>("Device", value);
			}
		}

		public NNetPerformanceOptimization PerformanceOptimization
		{
			get
			{
				return GetProperty<NNetPerformanceOptimization>("PerformanceOptimization");
			}
			set
			{
				SetProperty<NNetPerformanceOptimization>("PerformanceOptimization", value);
			}
		}
	}
}
