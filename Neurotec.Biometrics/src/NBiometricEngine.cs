/*
 * Wraps a native biometric engine object so managed code can enroll, identify, verify, list,
 * delete and detect through it. Each public method checks its managed arguments, calls the
 * matching entry point in the NBiometrics library through P/Invoke, and turns the returned status,
 * count, handle or array into a managed value. Most operations come in pairs: a blocking call that
 * returns the result directly, and an Async call that returns an NAsyncOperation built from a
 * native handle. All calls pass this instance's SafeHandle, so the native engine made in the
 * constructor is the state every operation and property shares. When wrapping a returned handle or
 * array fails, it is disposed or freed before the exception is rethrown.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;
using HResult = System.Int32;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// The handle given to the NObject base constructor is the one every method below reads back as
	/// SafeHandle and passes as the engine argument.
	/// </summary>
	public class NBiometricEngine : NObject
	{
		#region Native methods

		/// <summary>
		/// Every DllImport in the class names this constant, so changing it moves all native entry
		/// points to another library at once.
		/// </summary>
		private const string LibraryName = "NBiometrics";

		/// <summary>
		/// The language runs this before any member of the class is used. It registers the native
		/// type getter, the managed type and a factory that wraps a raw handle through the
		/// protected constructor. The related types NSubject, NBiometricTask and
		/// NBiometricEngineTypes are listed in the same registration.
		/// </summary>
		static NBiometricEngine()
		{
			NTypeMap.Add(new GetObjectPlain(NBiometricEngineTypeOf), typeof(NBiometricEngine), new FromHandlePlain(h => new NBiometricEngine(h)),
				typeof(NSubject), typeof(NBiometricTask), typeof(NBiometricEngineTypes));
		}

		/// <summary>
		/// Reports the native type object through an out handle; NativeType reads it through
		/// GetObject.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineTypeOf(out HNObject hValue);

		/// <summary>
		/// Makes a new native engine and returns its handle. NResult.Check runs on the result code
		/// before the handle is returned, so the constructor only receives a handle after that
		/// check has passed.
		/// </summary>
		private static HNObject Create()
		{
			HNObject value;
			NResult.Check(NBiometricEngineCreate(out value));
			return value;
		}
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineCreate(out HNObject hValue);

		/// <summary>
		/// The only parameter is named hConfiguration, and Initialize passes the engine's own
		/// SafeHandle into it.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineInitialize(HNObject hConfiguration);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineInitializeAsync(HNObject hBiometricEngine, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineCreateTask(HNObject hBiometricEngine, NBiometricOperations operation, HNObject hSubject, HNObject hOtherSubject, out HNObject phBiometricTask);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEnginePerformTask(HNObject hBiometricEngine, HNObject hBiometricTask);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEnginePerformTaskAsync(HNObject hBiometricEngine, HNObject hBiometricTask, out HNObject hAsyncOperation);

		/// <summary>
		/// checkForDuplicates is marshalled as a plain bool, and the outcome comes back as an
		/// NBiometricStatus out value, not as the HResult.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineEnroll(HNObject hBiometricEngine, HNObject hSubject, bool checkForDuplicates, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineEnrollAsync(HNObject hBiometricEngine, HNObject hSubject, bool checkForDuplicates, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineCreateTemplate(HNObject hBiometricEngine, HNObject hSubject, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineCreateTemplateAsync(HNObject hBiometricEngine, HNObject hSubject, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineIdentify(HNObject hBiometricEngine, HNObject hSubject, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineIdentifyAsync(HNObject hBiometricEngine, HNObject hSubject, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineVerify(HNObject hBiometricEngine, HNObject hSubject, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineVerifyAsync(HNObject hBiometricEngine, HNObject hSubject, out HNObject hAsyncOperation);

		/// <summary>
		/// Takes two subject handles. The two-subject Verify overloads call this in place of
		/// NBiometricEngineVerify.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineVerifyOffline(HNObject hBiometricEngine, HNObject hSubject, HNObject hOtherSubject, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineVerifyOfflineAsync(HNObject hBiometricEngine, HNObject hSubject, HNObject hOtherSubject, out HNObject hAsyncOperation);

		/// <summary>
		/// The subject id is passed as an HNString. Delete and DeleteAsync build it from a managed
		/// string with NStringWrapper.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineDelete(HNObject hBiometricEngine, HNString hId, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineDeleteAsync(HNObject hBiometricEngine, HNString hId, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineClear(HNObject hBiometricEngine, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineClearAsync(HNObject hBiometricEngine, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineGet(HNObject hBiometricEngine, HNObject hSubject, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineGetAsync(HNObject hBiometricEngine, HNObject hSubject, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineUpdate(HNObject hBiometricEngine, HNObject hSubject, out NBiometricStatus result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineUpdateAsync(HNObject hBiometricEngine, HNObject hSubject, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineGetCount(HNObject hBiometricEngine, out int result);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineGetCountAsync(HNObject hBiometricEngine, out HNObject hAsyncOperation);

		/// <summary>
		/// Returns a native pointer and an element count. ListGalleries takes ownership of both and
		/// is responsible for releasing them.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineListGalleries(HNObject hBiometricEngine, out IntPtr arhValues, out int valueCount);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineListGalleriesAsync(HNObject hBiometricEngine, out HNObject hAsyncOperation);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineListIds(HNObject hBiometricEngine, out IntPtr arhValues, out int valueCount);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineListIdsAsync(HNObject hBiometricEngine, out HNObject hAsyncOperation);

		/// <summary>
		/// Like the string lists, this returns a pointer and count, but the elements are object
		/// handles. List wraps them in NObjectArray&lt;NSubject&gt;.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineList(HNObject hBiometricEngine, out IntPtr arhValues, out int valueCount);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineListAsync(HNObject hBiometricEngine, out HNObject hAsyncOperation);

		/// <summary>
		/// Returns a single handle, which DetectFaces wraps as an NFace.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineDetectFaces(HNObject hBiometricEngine, HNObject hImage, out HNObject hResult);

		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineDetectFacesAsync(HNObject hBiometricEngine, HNObject hImage, out HNObject hAsyncOperation);

		/// <summary>
		/// Takes only the engine handle and returns nothing but the result code.
		/// </summary>
		[DllImport(LibraryName)]
		private static extern HResult NBiometricEngineWaitForAllTasks(HNObject hBiometricEngine);

		#endregion

		#region Public static properties

		/// <summary>
		/// Looked up through the native type getter on each read. The value is not cached in this
		/// class.
		/// </summary>
		public static NType NativeType { get { return GetObject<NType>(NBiometricEngineTypeOf, true); } }

		#endregion

		#region Protected constructors

		/// <summary>
		/// Wraps an existing native handle without creating one. The static factory uses it to turn
		/// handles handed back by the library into engine objects.
		/// </summary>
		protected NBiometricEngine(HNObject handle) : base(handle) { }

		#endregion

		#region Public constructors

		/// <summary>
		/// Create() is an argument to the chained constructor, so the native engine exists before
		/// the base NObject constructor receives its handle. If Create throws, no managed object is
		/// produced.
		/// </summary>
		public NBiometricEngine() : this(Create()) { }

		#endregion

		#region Public methods

		/// <summary>
		/// The native call hands back a handle for the pending initialization. It is wrapped as
		/// NAsyncOperation&lt;NBiometricTask&gt; and returned through the non-generic
		/// NAsyncOperation return type.
		/// </summary>
		public NAsyncOperation InitializeAsync()
		{
			HNObject value;
			NResult.Check(NBiometricEngineInitializeAsync(SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricTask>.FromHandle(value);
			}
			catch
			{
				// If wrapping throws, no managed object owns the handle yet, so it is disposed
				// here to release it before the error leaves the method.
				value.Dispose();
				// A bare throw rethrows the original exception with its stack trace, so callers
				// see where wrapping failed.
				throw;
			}
		}

		/// <summary>
		/// Blocking counterpart of InitializeAsync. It returns once the native call reports back,
		/// and any failing code goes through NResult.Check.
		/// </summary>
		public void Initialize()
		{
			NResult.Check(NBiometricEngineInitialize(SafeHandle));
		}

		/// <summary>
		/// Forwards null as the second subject, so single-subject tasks and two-subject tasks go
		/// through the same native call.
		/// </summary>
		public NBiometricTask CreateTask(NBiometricOperations operation, NSubject subject)
		{
			return CreateTask(operation, subject, null);
		}

		/// <summary>
		/// Neither subject is checked for null here. Both go through ToHandle, so a null subject
		/// reaches that helper instead of raising ArgumentNullException in this method. The new
		/// task handle is wrapped with FromHandle&lt;NBiometricTask&gt; and disposed if that
		/// wrapping throws.
		/// </summary>
		public NBiometricTask CreateTask(NBiometricOperations operation, NSubject subject, NSubject otherSubject)
		{
			HNObject value;
			NResult.Check(NBiometricEngineCreateTask(SafeHandle, operation, ToHandle(subject), ToHandle(otherSubject), out value));
			try
			{
				return FromHandle<NBiometricTask>(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Starts the given task on this engine and returns a handle-backed async operation typed
		/// by the task. The task must be non-null because its SafeHandle is read directly.
		/// </summary>
		public NAsyncOperation<NBiometricTask> PerformTaskAsync(NBiometricTask biometricTask)
		{
			if (biometricTask == null) throw new ArgumentNullException("biometricTask");
			HNObject value;
			NResult.Check(NBiometricEnginePerformTaskAsync(SafeHandle, biometricTask.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricTask>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Blocking form of PerformTaskAsync. The task is changed only by native code, and this
		/// method returns nothing.
		/// </summary>
		public void PerformTask(NBiometricTask biometricTask)
		{
			if (biometricTask == null) throw new ArgumentNullException("biometricTask");
			NResult.Check(NBiometricEnginePerformTask(SafeHandle, biometricTask.SafeHandle));
		}

		/// <summary>
		/// checkForDuplicates defaults to false, the same value the one-argument Enroll overload
		/// forwards. Both async and blocking enrolls therefore skip the duplicate flag unless a
		/// caller sets it.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> EnrollAsync(NSubject subject, bool checkForDuplicates = false)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			HNObject value;
			NResult.Check(NBiometricEngineEnrollAsync(SafeHandle, subject.SafeHandle, checkForDuplicates, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Shorthand for Enroll(subject, false).
		/// </summary>
		public NBiometricStatus Enroll(NSubject subject)
		{
			return Enroll(subject, false);
		}

		/// <summary>
		/// The status comes from the native out parameter. It is returned only after NResult.Check
		/// has processed the HResult, so a failing code never yields a status.
		/// </summary>
		public NBiometricStatus Enroll(NSubject subject, bool checkForDuplicates)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			NBiometricStatus result;
			NResult.Check(NBiometricEngineEnroll(SafeHandle, subject.SafeHandle, checkForDuplicates, out result));
			return result;
		}

		/// <summary>
		/// Same handle-wrapping pattern as the other Async methods, with the result typed as
		/// NBiometricStatus.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> CreateTemplateAsync(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			HNObject value;
			NResult.Check(NBiometricEngineCreateTemplateAsync(SafeHandle, subject.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Passes only the subject and returns the native status. Whatever the native side produces
		/// for the subject is not read back in this method.
		/// </summary>
		public NBiometricStatus CreateTemplate(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			NBiometricStatus result;
			NResult.Check(NBiometricEngineCreateTemplate(SafeHandle, subject.SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// Async form of Identify. The subject is the only object passed, so the engine's current
		/// settings, such as the Matching properties below, apply to the search.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> IdentifyAsync(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			HNObject value;
			NResult.Check(NBiometricEngineIdentifyAsync(SafeHandle, subject.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns the status reported by the native identify call for the subject.
		/// </summary>
		public NBiometricStatus Identify(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			NBiometricStatus result;
			NResult.Check(NBiometricEngineIdentify(SafeHandle, subject.SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// The one-subject form calls NBiometricEngineVerifyAsync. The two-subject overload below
		/// calls the Offline variant instead.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> VerifyAsync(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			HNObject value;
			NResult.Check(NBiometricEngineVerifyAsync(SafeHandle, subject.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Blocking one-subject verify. It returns the native status after the result code is
		/// checked.
		/// </summary>
		public NBiometricStatus Verify(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			NBiometricStatus result;
			NResult.Check(NBiometricEngineVerify(SafeHandle, subject.SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// Both subjects are required. subject is checked first, so when both are null the
		/// exception names subject.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> VerifyAsync(NSubject subject, NSubject otherSubject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			if (otherSubject == null) throw new ArgumentNullException("otherSubject");
			HNObject value;
			NResult.Check(NBiometricEngineVerifyOfflineAsync(SafeHandle, subject.SafeHandle, otherSubject.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Blocking two-subject verify through NBiometricEngineVerifyOffline, with the same
		/// argument order and null checks as the async form.
		/// </summary>
		public NBiometricStatus Verify(NSubject subject, NSubject otherSubject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			if (otherSubject == null) throw new ArgumentNullException("otherSubject");
			NBiometricStatus result;
			NResult.Check(NBiometricEngineVerifyOffline(SafeHandle, subject.SafeHandle, otherSubject.SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// The id is wrapped in an NStringWrapper for the duration of the using block only. The
		/// cast to HNString is what the native call receives, and the wrapper is disposed when the
		/// method leaves the block, whether by return or by rethrow.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> DeleteAsync(string subjectId)
		{
			if (subjectId == null) throw new ArgumentNullException("subjectId");
			HNObject value;
			using (NStringWrapper w_subjectId = new NStringWrapper(subjectId))
			{
				// Both NResult.Check and the wrapping of the async handle run inside the using, so
				// the string handle is still alive while the native call runs.
				NResult.Check(NBiometricEngineDeleteAsync(SafeHandle, (HNString)w_subjectId, out value));
				try
				{
					return NAsyncOperation<NBiometricStatus>.FromHandle(value);
				}
				catch
				{
					value.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Unlike DeleteAsync, there is no explicit null check before the id reaches
		/// NStringWrapper.
		/// </summary>
		public NBiometricStatus Delete(string subjectId)
		{
			using (NStringWrapper w_subjectId = new NStringWrapper(subjectId))
			{
				NBiometricStatus result;
				NResult.Check(NBiometricEngineDelete(SafeHandle, (HNString)w_subjectId, out result));
				return result;
			}
		}

		/// <summary>
		/// Takes no arguments beyond the engine. The async result carries a status and no data.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> ClearAsync()
		{
			HNObject value;
			NResult.Check(NBiometricEngineClearAsync(SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Blocking form of ClearAsync. It returns the status the native clear reports.
		/// </summary>
		public NBiometricStatus Clear()
		{
			NBiometricStatus result;
			NResult.Check(NBiometricEngineClear(SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// Same argument checks and wrapping as EnrollAsync, but without a duplicate flag.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> UpdateAsync(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			HNObject value;
			NResult.Check(NBiometricEngineUpdateAsync(SafeHandle, subject.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns the native status for the update of the given subject.
		/// </summary>
		public NBiometricStatus Update(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			NBiometricStatus result;
			NResult.Check(NBiometricEngineUpdate(SafeHandle, subject.SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// The subject handle is passed in and only a status is returned. Any effect on the subject
		/// happens on the native side.
		/// </summary>
		public NAsyncOperation<NBiometricStatus> GetAsync(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			HNObject value;
			NResult.Check(NBiometricEngineGetAsync(SafeHandle, subject.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Blocking form of GetAsync, with the same null check on subject.
		/// </summary>
		public NBiometricStatus Get(NSubject subject)
		{
			if (subject == null) throw new ArgumentNullException("subject");
			NBiometricStatus result;
			NResult.Check(NBiometricEngineGet(SafeHandle, subject.SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// The async result is typed as int, matching the out int of the blocking GetCount.
		/// </summary>
		public NAsyncOperation<int> GetCountAsync()
		{
			HNObject value;
			NResult.Check(NBiometricEngineGetCountAsync(SafeHandle, out value));
			try
			{
				return NAsyncOperation<int>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The count is read from the native out parameter after the result code has been checked.
		/// </summary>
		public int GetCount()
		{
			int result;
			NResult.Check(NBiometricEngineGetCount(SafeHandle, out result));
			return result;
		}

		/// <summary>
		/// Unlike ListGalleries, this method does no array handling of its own. The string array is
		/// produced by the NAsyncOperation&lt;string[]&gt; wrapper.
		/// </summary>
		public NAsyncOperation<string[]> ListGalleriesAsync()
		{
			HNObject value;
			NResult.Check(NBiometricEngineListGalleriesAsync(SafeHandle, out value));
			try
			{
				return NAsyncOperation<string[]>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The native side returns a pointer to an array of string handles plus their count. Both
		/// are handed to StringArray, and ToArray copies them into a managed string[].
		/// </summary>
		public string[] ListGalleries()
		{
			IntPtr arValues;
			int valueCount;
			NResult.Check(NBiometricEngineListGalleries(SafeHandle, out arValues, out valueCount));
			try
			{
				// The StringArray takes over the native array. Its using block disposes it after
				// the managed copy is made, or when ToArray throws.
				using (StringArray values = new StringArray(arValues, valueCount, true, true))
				{
					// Zeroing the locals right after ownership moves means the catch below
					// receives IntPtr.Zero and 0 rather than the original pointer. For example, if
					// the native call returns pointer p and count 3 and the StringArray
					// constructor throws, the catch frees p with 3. If ToArray throws later, the
					// catch gets zero and 0 and leaves the release to the using block, so p is
					// never released twice.
					arValues = IntPtr.Zero;
					valueCount = 0;
					return values.ToArray();
				}
			}
			catch
			{
				// Reached only with the original pointer when the StringArray was never built, so
				// this is the single release of that native array.
				NTypes.FreeStringArray(arValues, valueCount);
				throw;
			}
		}

		/// <summary>
		/// Same shape as ListGalleriesAsync, but it calls the id listing entry point.
		/// </summary>
		public NAsyncOperation<string[]> ListIdsAsync()
		{
			HNObject value;
			NResult.Check(NBiometricEngineListIdsAsync(SafeHandle, out value));
			try
			{
				return NAsyncOperation<string[]>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Follows the same ownership hand-off as ListGalleries: StringArray takes the array, the
		/// locals are zeroed, and the catch frees only an array that was never taken over.
		/// </summary>
		public string[] ListIds()
		{
			IntPtr arValues;
			int valueCount;
			NResult.Check(NBiometricEngineListIds(SafeHandle, out arValues, out valueCount));
			try
			{
				using (StringArray values = new StringArray(arValues, valueCount, true, true))
				{
					arValues = IntPtr.Zero;
					valueCount = 0;
					return values.ToArray();
				}
			}
			catch
			{
				NTypes.FreeStringArray(arValues, valueCount);
				throw;
			}
		}

		/// <summary>
		/// The async result is typed NSubject[], so wrapping each subject handle is left to the
		/// NAsyncOperation wrapper.
		/// </summary>
		public NAsyncOperation<NSubject[]> ListAsync()
		{
			HNObject value;
			NResult.Check(NBiometricEngineListAsync(SafeHandle, out value));
			try
			{
				return NAsyncOperation<NSubject[]>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The native array holds subject object handles, not strings, so it is wrapped as
		/// NObjectArray&lt;NSubject&gt; and released in the catch with NObject.UnrefArray instead
		/// of FreeStringArray.
		/// </summary>
		public NSubject[] List()
		{
			IntPtr arValues;
			int valueCount;
			NResult.Check(NBiometricEngineList(SafeHandle, out arValues, out valueCount));
			try
			{
				using (NObjectArray<NSubject> values = new NObjectArray<NSubject>(arValues, valueCount))
				{
					// Zeroed for the same reason as in ListGalleries: once the NObjectArray owns
					// the array, the catch must not release it a second time.
					arValues = IntPtr.Zero;
					valueCount = 0;
					return values.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arValues, valueCount);
				throw;
			}
		}

		/// <summary>
		/// The image must be non-null because its SafeHandle is passed straight to the native
		/// detector.
		/// </summary>
		public NAsyncOperation<NFace> DetectFacesAsync(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject value;
			NResult.Check(NBiometricEngineDetectFacesAsync(SafeHandle, image.SafeHandle, out value));
			try
			{
				return NAsyncOperation<NFace>.FromHandle(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns one NFace object wrapped from the native result handle. If
		/// FromHandle&lt;NFace&gt; throws, the handle is disposed before rethrowing.
		/// </summary>
		public NFace DetectFaces(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			HNObject value;
			NResult.Check(NBiometricEngineDetectFaces(SafeHandle, image.SafeHandle, out value));
			try
			{
				return FromHandle<NFace>(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Passes only the engine handle. Any failure code is routed through NResult.Check like
		/// every other call.
		/// </summary>
		public void WaitForAllTasks()
		{
			NResult.Check(NBiometricEngineWaitForAllTasks(SafeHandle));
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Every property below is a thin pass-through to GetProperty/SetProperty, keyed by a
		/// string. Nothing is stored in this class, so each get reads the native object's current
		/// value, and an invalid value is handled wherever SetProperty handles it.
		/// </summary>
		public TimeSpan Timeout { get { return GetProperty<TimeSpan>("Timeout"); } set { SetProperty<TimeSpan>("Timeout", value); } }

		/// <summary>
		/// Stored as an int, so any bounds on the value are not checked here.
		/// </summary>
		public int MaximalThreadCount { get { return GetProperty<int>("MaximalThreadCount"); } set { SetProperty<int>("MaximalThreadCount", value); } }

		public NBiographicDataSchema BiographicDataSchema { get { return GetProperty<NBiographicDataSchema>("BiographicDataSchema"); } set { SetProperty<NBiographicDataSchema>("BiographicDataSchema", value); } }

		/// <summary>
		/// A string-valued key. Setting it changes the value stored on the native engine and
		/// nothing in this class.
		/// </summary>
		public string SelectedGalleryId { get { return GetProperty<string>("SelectedGalleryId"); } set { SetProperty<string>("SelectedGalleryId", value); } }

		public BiometricTemplateFormat BiometricTemplateFormat { get { return GetProperty<BiometricTemplateFormat>("BiometricTemplateFormat"); } set { SetProperty<BiometricTemplateFormat>("BiometricTemplateFormat", value); } }
		
		/// <summary>
		/// Keys with a Fingers. prefix group the fingerprint settings. The managed property name is
		/// the prefix followed by the rest of the key.
		/// </summary>
		public bool FingersDeterminePatternClass { get { return GetProperty<bool>("Fingers.DeterminePatternClass"); } set { SetProperty<bool>("Fingers.DeterminePatternClass", value); } }

		public bool FingersCalculateNfiq { get { return GetProperty<bool>("Fingers.CalculateNfiq"); } set { SetProperty<bool>("Fingers.CalculateNfiq", value); } }

		public bool FingersCalculateNfiq2 { get { return GetProperty<bool>("Fingers.CalculateNfiq2"); } set { SetProperty<bool>("Fingers.CalculateNfiq2", value); } }

		public bool FingersCalculateNfiq21 { get { return GetProperty<bool>("Fingers.CalculateNfiq21"); } set { SetProperty<bool>("Fingers.CalculateNfiq21", value); } }

		public bool FingersDetectLiveness { get { return GetProperty<bool>("Fingers.DetectLiveness"); } set { SetProperty<bool>("Fingers.DetectLiveness", value); } }

		/// <summary>
		/// Thresholds typed as byte can only carry values from 0 to 255. A wider number cannot be
		/// passed without an explicit cast that the caller must perform.
		/// </summary>
		public byte FingersLivenessConfidenceThreshold { get { return GetProperty<byte>("Fingers.LivenessConfidenceThreshold"); } set { SetProperty<byte>("Fingers.LivenessConfidenceThreshold", value); } }

		public bool FingersFastExtraction { get { return GetProperty<bool>("Fingers.FastExtraction"); } set { SetProperty<bool>("Fingers.FastExtraction", value); } }

		public NTemplateSize FingersTemplateSize { get { return GetProperty<NTemplateSize>("Fingers.TemplateSize"); } set { SetProperty<NTemplateSize>("Fingers.TemplateSize", value); } }

		public byte FingersQualityThreshold { get { return GetProperty<byte>("Fingers.QualityThreshold"); } set { SetProperty<byte>("Fingers.QualityThreshold", value); } }

		public bool FingersReturnBinarizedImage { get { return GetProperty<bool>("Fingers.ReturnBinarizedImage"); } set { SetProperty<bool>("Fingers.ReturnBinarizedImage", value); } }

		/// <summary>
		/// An int count passed through unchanged. Negative values are not rejected in this class.
		/// </summary>
		public int FingersMinimalMinutiaCount { get { return GetProperty<int>("Fingers.MinimalMinutiaCount"); } set { SetProperty<int>("Fingers.MinimalMinutiaCount", value); } }

		/// <summary>
		/// Float settings like this one are passed without any unit conversion, as stored by the
		/// native side.
		/// </summary>
		public float FingersMaximalRotation { get { return GetProperty<float>("Fingers.MaximalRotation"); } set { SetProperty<float>("Fingers.MaximalRotation", value); } }

		public NMatchingSpeed FingersMatchingSpeed { get { return GetProperty<NMatchingSpeed>("Fingers.MatchingSpeed"); } set { SetProperty<NMatchingSpeed>("Fingers.MatchingSpeed", value); } }

		public NExtractionScenario FingersExtractionScenario { get { return GetProperty<NExtractionScenario>("Fingers.ExtractionScenario"); } set { SetProperty<NExtractionScenario>("Fingers.ExtractionScenario", value); } }

		/// <summary>
		/// Keys with a Faces. prefix group the face settings, including thumbnail, token, liveness
		/// and ICAO options.
		/// </summary>
		public bool FacesCreateThumbnailImage { get { return GetProperty<bool>("Faces.CreateThumbnailImage"); } set { SetProperty<bool>("Faces.CreateThumbnailImage", value); } }

		public int FacesThumbnailImageWidth { get { return GetProperty<int>("Faces.ThumbnailImageWidth"); } set { SetProperty<int>("Faces.ThumbnailImageWidth", value); } }

		public int FacesMinimalInterOcularDistance { get { return GetProperty<int>("Faces.MinimalInterOcularDistance"); } set { SetProperty<int>("Faces.MinimalInterOcularDistance", value); } }

		public byte FacesConfidenceThreshold { get { return GetProperty<byte>("Faces.ConfidenceThreshold"); } set { SetProperty<byte>("Faces.ConfidenceThreshold", value); } }

		public float FacesMaximalRoll { get { return GetProperty<float>("Faces.MaximalRoll"); } set { SetProperty<float>("Faces.MaximalRoll", value); } }

		public float FacesMaximalYaw { get { return GetProperty<float>("Faces.MaximalYaw"); } set { SetProperty<float>("Faces.MaximalYaw", value); } }

		public bool FacesDetectAllFeaturePoints { get { return GetProperty<bool>("Faces.DetectAllFeaturePoints"); } set { SetProperty<bool>("Faces.DetectAllFeaturePoints", value); } }

		public bool FacesDetermineGender { get { return GetProperty<bool>("Faces.DetermineGender"); } set { SetProperty<bool>("Faces.DetermineGender", value); } }

		public bool FacesDetectProperties { get { return GetProperty<bool>("Faces.DetectProperties"); } set { SetProperty<bool>("Faces.DetectProperties", value); } }

		public bool FacesDetermineAge { get { return GetProperty<bool>("Faces.DetermineAge"); } set { SetProperty<bool>("Faces.DetermineAge", value); } }

		public bool FacesDetectLiveness { get { return GetProperty<bool>("Faces.DetectLiveness"); } set { SetProperty<bool>("Faces.DetectLiveness", value); } }

		public byte FacesLivenessConfidenceThreshold { get { return GetProperty<byte>("Faces.LivenessConfidenceThreshold"); } set { SetProperty<byte>("Faces.LivenessConfidenceThreshold", value); } }

		public byte FacesPassiveLivenessSensitivityThreshold { get { return GetProperty<byte>("Faces.PassiveLivenessSensitivityThreshold"); } set { SetProperty<byte>("Faces.PassiveLivenessSensitivityThreshold", value); } }

		public NTemplateSize FacesTemplateSize { get { return GetProperty<NTemplateSize>("Faces.TemplateSize"); } set { SetProperty<NTemplateSize>("Faces.TemplateSize", value); } }

		public byte FacesQualityThreshold { get { return GetProperty<byte>("Faces.QualityThreshold"); } set { SetProperty<byte>("Faces.QualityThreshold", value); } }

		public byte FacesLivenessThreshold { get { return GetProperty<byte>("Faces.LivenessThreshold"); } set { SetProperty<byte>("Faces.LivenessThreshold", value); } }

		/// <summary>
		/// Stored as a plain int with no TimeSpan conversion, unlike Timeout above.
		/// </summary>
		public int FacesLivenessBlinkTimeout { get { return GetProperty<int>("Faces.LivenessBlinkTimeout"); } set { SetProperty<int>("Faces.LivenessBlinkTimeout", value); } }

		public NLivenessMode FacesLivenessMode { get { return GetProperty<NLivenessMode>("Faces.LivenessMode"); } set { SetProperty<NLivenessMode>("Faces.LivenessMode", value); } }

		public NMatchingSpeed FacesMatchingSpeed { get { return GetProperty<NMatchingSpeed>("Faces.MatchingSpeed"); } set { SetProperty<NMatchingSpeed>("Faces.MatchingSpeed", value); } }

		public int FacesTokenImageWidth { get { return GetProperty<int>("Faces.TokenImageWidth"); } set { SetProperty<int>("Faces.TokenImageWidth", value); } }

		public byte FacesTokenQualityThreshold { get { return GetProperty<byte>("Faces.TokenQualityThreshold"); } set { SetProperty<byte>("Faces.TokenQualityThreshold", value); } }

		/// <summary>
		/// The ICAO flags here and on the next two keys are independent booleans, each mapped to
		/// its own Faces.Icao or Faces.Check key.
		/// </summary>
		public bool FacesCheckIcaoCompliance { get { return GetProperty<bool>("Faces.CheckIcaoCompliance"); } set { SetProperty<bool>("Faces.CheckIcaoCompliance", value); } }

		public bool FacesIcaoRemoveRedEye { get { return GetProperty<bool>("Faces.IcaoRemoveRedEye"); } set { SetProperty<bool>("Faces.IcaoRemoveRedEye", value); } }

		public bool FacesIcaoRemoveBackground { get { return GetProperty<bool>("Faces.IcaoRemoveBackground"); } set { SetProperty<bool>("Faces.IcaoRemoveBackground", value); } }

		public NExtractionScenario FacesExtractionScenario { get { return GetProperty<NExtractionScenario>("Faces.ExtractionScenario"); } set { SetProperty<NExtractionScenario>("Faces.ExtractionScenario", value); } }

		public byte FacesAdditionalFacesConfidenceThreshold { get { return GetProperty<byte>("Faces.AdditionalFacesConfidenceThreshold"); } set { SetProperty<byte>("Faces.AdditionalFacesConfidenceThreshold", value); } }

		/// <summary>
		/// Keys with an Irises. prefix group the iris settings.
		/// </summary>
		public byte IrisesConfidenceThreshold { get { return GetProperty<byte>("Irises.ConfidenceThreshold"); } set { SetProperty<byte>("Irises.ConfidenceThreshold", value); } }

		public bool IrisesFastExtraction { get { return GetProperty<bool>("Irises.FastExtraction"); } set { SetProperty<bool>("Irises.FastExtraction", value); } }

		public bool IrisesDetectCosmeticLenses { get { return GetProperty<bool>("Irises.DetectCosmeticLenses"); } set { SetProperty<bool>("Irises.DetectCosmeticLenses", value); } }

		public NTemplateSize IrisesTemplateSize { get { return GetProperty<NTemplateSize>("Irises.TemplateSize"); } set { SetProperty<NTemplateSize>("Irises.TemplateSize", value); } }

		public byte IrisesQualityThreshold { get { return GetProperty<byte>("Irises.QualityThreshold"); } set { SetProperty<byte>("Irises.QualityThreshold", value); } }

		public NMatchingSpeed IrisesMatchingSpeed { get { return GetProperty<NMatchingSpeed>("Irises.MatchingSpeed"); } set { SetProperty<NMatchingSpeed>("Irises.MatchingSpeed", value); } }

		public float IrisesMaximalRotation { get { return GetProperty<float>("Irises.MaximalRotation"); } set { SetProperty<float>("Irises.MaximalRotation", value); } }

		public NExtractionScenario IrisesExtractionScenario { get { return GetProperty<NExtractionScenario>("Irises.ExtractionScenario"); } set { SetProperty<NExtractionScenario>("Irises.ExtractionScenario", value); } }

		public bool IrisesDetectLiveness { get { return GetProperty<bool>("Irises.DetectLiveness"); } set { SetProperty<bool>("Irises.DetectLiveness", value); } }

		public bool IrisesDetectPosition { get { return GetProperty<bool>("Irises.DetectPosition"); } set { SetProperty<bool>("Irises.DetectPosition", value); } }

		public byte IrisesLivenessConfidenceThreshold { get { return GetProperty<byte>("Irises.LivenessConfidenceThreshold"); } set { SetProperty<byte>("Irises.LivenessConfidenceThreshold", value); } }

		/// <summary>
		/// Keys with a Palms. prefix group the palm settings, and they mirror several of the finger
		/// options.
		/// </summary>
		public NTemplateSize PalmsTemplateSize { get { return GetProperty<NTemplateSize>("Palms.TemplateSize"); } set { SetProperty<NTemplateSize>("Palms.TemplateSize", value); } }

		public byte PalmsQualityThreshold { get { return GetProperty<byte>("Palms.QualityThreshold"); } set { SetProperty<byte>("Palms.QualityThreshold", value); } }

		public bool PalmsReturnBinarizedImage { get { return GetProperty<bool>("Palms.ReturnBinarizedImage"); } set { SetProperty<bool>("Palms.ReturnBinarizedImage", value); } }

		public float PalmsMaximalRotation { get { return GetProperty<float>("Palms.MaximalRotation"); } set { SetProperty<float>("Palms.MaximalRotation", value); } }

		public NMatchingSpeed PalmsMatchingSpeed { get { return GetProperty<NMatchingSpeed>("Palms.MatchingSpeed"); } set { SetProperty<NMatchingSpeed>("Palms.MatchingSpeed", value); } }

		public NExtractionScenario PalmsExtractionScenario { get { return GetProperty<NExtractionScenario>("Palms.ExtractionScenario"); } set { SetProperty<NExtractionScenario>("Palms.ExtractionScenario", value); } }

		/// <summary>
		/// The only long-typed setting, so values above the int range can be stored here.
		/// </summary>
		public long VoicesMaximalLoadedFileSize { get { return GetProperty<long>("Voices.MaximalLoadedFileSize"); } set { SetProperty<long>("Voices.MaximalLoadedFileSize", value); } }

		public NTemplateSize VoicesTemplateSize { get { return GetProperty<NTemplateSize>("Voices.TemplateSize"); } set { SetProperty<NTemplateSize>("Voices.TemplateSize", value); } }

		public bool VoicesExtractTextDependentFeatures { get { return GetProperty<bool>("Voices.ExtractTextDependentFeatures"); } set { SetProperty<bool>("Voices.ExtractTextDependentFeatures", value); } }

		public bool VoicesExtractTextIndependentFeatures { get { return GetProperty<bool>("Voices.ExtractTextIndependentFeatures"); } set { SetProperty<bool>("Voices.ExtractTextIndependentFeatures", value); } }

		/// <summary>
		/// The managed name ends in Ms, but the key it reads and writes is
		/// Voices.MaximalPauseDurationRaw. A search for the key by the property name will not find
		/// it.
		/// </summary>
		public int VoicesMaximalPauseDurationMs { get { return GetProperty<int>("Voices.MaximalPauseDurationRaw"); } set { SetProperty<int>("Voices.MaximalPauseDurationRaw", value); } }

		public bool VoicesMatchTextDependentFeatures { get { return GetProperty<bool>("Voices.MatchTextDependentFeatures"); } set { SetProperty<bool>("Voices.MatchTextDependentFeatures", value); } }

		public bool VoicesMatchTextIndependentFeatures { get { return GetProperty<bool>("Voices.MatchTextIndependentFeatures"); } set { SetProperty<bool>("Voices.MatchTextIndependentFeatures", value); } }

		/// <summary>
		/// Keys with a Matching. prefix apply to the matching calls, such as Identify and Verify,
		/// rather than to a single modality.
		/// </summary>
		public bool MatchingWithDetails { get { return GetProperty<bool>("Matching.WithDetails"); } set { SetProperty<bool>("Matching.WithDetails", value); } }

		public NMatchingScenario MatchingScenario { get { return GetProperty<NMatchingScenario>("Matching.Scenario"); } set { SetProperty<NMatchingScenario>("Matching.Scenario", value); } }

		public int MatchingMaximalResultCount { get { return GetProperty<int>("Matching.MaximalResultCount"); } set { SetProperty<int>("Matching.MaximalResultCount", value); } }

		public bool MatchingFirstResultOnly { get { return GetProperty<bool>("Matching.FirstResultOnly"); } set { SetProperty<bool>("Matching.FirstResultOnly", value); } }

		/// <summary>
		/// An int threshold, unlike the byte thresholds above, so it is not limited to 0 to 255 by
		/// its type.
		/// </summary>
		public int MatchingThreshold { get { return GetProperty<int>("Matching.Threshold"); } set { SetProperty<int>("Matching.Threshold", value); } }
		#endregion
	}
}
