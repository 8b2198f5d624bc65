/*
 * Wraps a native runtime object that holds execution provider lists, either a general list or one
 * per identifier and version pair. The public constructor asks the native library for a new
 * object, while the private one wraps a handle that already exists. The static constructor
 * registers that private path with NTypeMap so that handles coming back from native calls become
 * NNetRuntime instances. Each method hands its arguments straight to one native export and passes
 * the result code to NResult.Check.
 */
using System.Runtime.InteropServices;
using System.Security;
using Neurotec.Interop;
using Neurotec.Media.Processing;
namespace Neurotec.Media
{
	public sealed class NNetRuntime : NObject
	{
		#region Native

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetRuntimeTypeOf")]
		private static extern int NNetRuntimeTypeOf(out HNObject hValue);

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetRuntimeCreate")]
		private static extern int NNetRuntimeCreate(out HNObject hRuntime);

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetRuntimeGetExecutionProvidersForNNet")]
		private static extern int NNetRuntimeGetExecutionProvidersForNNet(HNObject hRuntime, HNString hId, NVersion version, out HNObject phValue);

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetRuntimeSetExecutionProvidersForNNet")]
		private static extern int NNetRuntimeSetExecutionProvidersForNNet(HNObject hRuntime, HNString hId, NVersion version, HNObject hValue);

		#endregion

		private static HNObject Create()
		{
			HNObject hRuntime;
			NResult.Check(NNetRuntimeCreate(out hRuntime));
			return hRuntime;
		}

		/// <summary>
		/// Runs before any handle of this native type is wrapped, because NTypeMap uses the lambda
		/// to build instances from raw handles.
		/// </summary>
		static NNetRuntime()
		{
			NTypeMap.Add(NNetRuntimeTypeOf, typeof(NNetRuntime), h => new NNetRuntime(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NNetRuntimeTypeOf); }
		}

		private NNetRuntime(HNObject handle)
			: base(handle)
		{
		}

		public NNetRuntime()
			: this(Create())
		{
		}

		/// <summary>
		/// The id is copied into a native string that lives only for this call, and the returned
		/// handle is wrapped as a list through FromHandle.
		/// </summary>
		public NNetExecutionProviderList GetExecutionProviders(string id, NVersion version)
		{
			using (var hIdStr = new NStringWrapper(id))
			{
				HNObject hList;
				NResult.Check(NNetRuntimeGetExecutionProvidersForNNet(this.SafeHandle, hIdStr, version, out hList));
				return FromHandle<NNetExecutionProviderList>(hList);
			}
		}

		/// <summary>
		/// Stores the list for one id and version pair; value must not be null, because its
		/// SafeHandle is read directly.
		/// </summary>
		public void SetExecutionProviders(string id, NVersion version, NNetExecutionProviderList value)
		{
			using (var hIdStr = new NStringWrapper(id))
			{
				NResult.Check(NNetRuntimeSetExecutionProvidersForNNet(this.SafeHandle, hIdStr, version, value.SafeHandle));
			}
		}

		/// <summary>
		/// Unlike the per-id methods, this goes through the base class's named-property mechanism
		/// and reads or writes the property called ExecutionProviders.
		/// </summary>
		public NNetExecutionProviderList ExecutionProviders
		{
			get { return GetProperty<NNetExecutionProviderList>("ExecutionProviders"); }
			set { SetProperty<NNetExecutionProviderList>("ExecutionProviders", value); }
		}
	}
}
