/*
 * Wraps a native face verification library through P/Invoke: constructing NFaceVerification
 * initializes the native engine with a database name and password, and disposing it uninitializes
 * the engine. Between those two calls the engine offers enrollment, verification, cancellation,
 * tunable thresholds, camera selection and a list of enrolled users. The engine-level native
 * functions take no engine handle, so they and UserCollection act on state held inside the library
 * itself. Native int result codes go through NResult.Check, which turns them into exceptions.
 * Preview frames come back through one static callback, which unwraps the subscribed handler and
 * raises it with an NFaceVerificationEventInfo.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Neurotec.Collections;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.FaceVerification
{
	/// <summary>
	/// Carries one preview frame's event info to CapturePreview subscribers; the object is built by
	/// the static native callback, not by user code.
	/// </summary>
	public  class NFaceVerificationCapturePreviewEventArgs : EventArgs
	{

		public NFaceVerificationCapturePreviewEventArgs (NFaceVerificationEventInfo eventInfo)
		{
			EventInfo = eventInfo;
		}

		/// <summary>
		/// The setter is private, so the info stays fixed after construction.
		/// </summary>
		public NFaceVerificationEventInfo EventInfo { get; private set;}

	}

   

	/// <summary>
	/// Engine-level calls always check the native result and then call GC.KeepAlive(this), so the
	/// wrapper stays reachable until the native call has returned.
	/// </summary>
	public class NFaceVerification : NDisposable
	{

		public const string DllName = "NFaceVerification";

		public const int MaxUserCount = 10;

		/// <summary>
		/// Created once in the constructor, only after native initialization has succeeded, and
		/// returned by Users for the object's whole lifetime.
		/// </summary>
		private readonly UserCollection _users;

		[DllImport(DllName)]
		private static extern int NFaceVerificationStatusTypeOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationLivenessActionTypeOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationLivenessModeTypeOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationCapturePreviewCallbackTypeOf(out HNObject value);
		/// <summary>
		/// C# runs static field initializers before the static constructor body, so
		/// capturePreviewCallback is already non-null when it is registered for the EventHandler
		/// type at the last call. Each registration pairs a native type getter with the managed
		/// types that handles of that native type should map to.
		/// </summary>
		static NFaceVerification()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(NFaceVerificationTypeOf), typeof(NFaceVerification), typeof(NFaceVerificationUser));
			NTypeMap.Add(new NObject.GetObjectPlain(NFaceVerificationStatusTypeOf), typeof(NFaceVerificationStatus));
			NTypeMap.Add(new NObject.GetObjectPlain(NFaceVerificationLivenessModeTypeOf), typeof(NFaceVerificationLivenessMode));
			NTypeMap.Add(new NObject.GetObjectPlain(NFaceVerificationLivenessActionTypeOf), typeof(NFaceVerificationLivenessAction));
			NTypeMap.Add(new NObject.GetObjectPlain(NFaceVerificationCapturePreviewCallbackTypeOf), typeof(EventHandler<NFaceVerificationCapturePreviewEventArgs>), capturePreviewCallback);
		}

		/// <summary>
		/// These static getters each fetch a native type or module object through the matching
		/// *TypeOf or ModuleOf import.
		/// </summary>
		public static NType NativeType 
		{
			get 
			{
				return NObject.GetObject<NType>(NFaceVerificationTypeOf, true); 
			}
		}

		public static NModule NativeModule 
		{
			get 
			{
				return NObject.GetObject<NModule>(NFaceVerificationModuleOf, true); 
			}
		}


		public static NType NFaceVerificationCapturePreviewCallbackNativeType 
		{
			get 
			{
				 return NObject.GetObject<NType>(NFaceVerificationCapturePreviewCallbackTypeOf, true); 
			}
		}

		public static NType NFaceVerificationStatusNativeType 
		{
			get 
			{
				return NObject.GetObject<NType>(NFaceVerificationStatusTypeOf, true); 
			}
		}

		public static NType NFaceVerificationLivenessModeNativeType 
		{
			get 
			{
				return NObject.GetObject<NType>(NFaceVerificationLivenessModeTypeOf, true); 
			}
		}

		public static NType NFaceVerificationLivenessActionNativeType 
		{
			get 
			{
				return NObject.GetObject<NType>(NFaceVerificationLivenessActionTypeOf, true); 
			}
		}


		/// <summary>
		/// Native signature of the preview callback: the event info handle and an opaque parameter
		/// pointer, returning a result code.
		/// </summary>
		private delegate int NFaceVerificationCapturePreviewCallback(IntPtr eventInfo, IntPtr pParam);
		/// <summary>
		/// Held in a static readonly field so the marshaled delegate stays rooted for as long as
		/// native code may call it; the same instance serves every subscription.
		/// </summary>
		private static readonly NFaceVerificationCapturePreviewCallback capturePreviewCallback = new NFaceVerificationCapturePreviewCallback(CapturePreviewCallback);
		/// <summary>
		/// Shared by all subscribers. The handler is recovered from pParam rather than from a
		/// closure, so one static delegate can dispatch to any number of EventHandler instances.
		/// </summary>
		private static int CapturePreviewCallback(IntPtr hEventInfo, IntPtr pParam)
		{
		    try
		    {
		        // pParam points to the CallbackParam that NTypes.CreateCallback built in the
		        // event's add accessor, which holds the subscriber's handler as its Delegate.
		        NTypes.CallbackParam param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
		        var eventInfo = NObject.FromHandle<NFaceVerificationEventInfo>(hEventInfo, false, true);
		        
		        // The handler is invoked with a null sender, so subscribers cannot tell which
		        // NFaceVerification raised the event.
		        var e = new NFaceVerificationCapturePreviewEventArgs(eventInfo);
		        ((EventHandler<NFaceVerificationCapturePreviewEventArgs>)param.Delegate)(null, e);
		        return 0;
		    }
		    catch (Exception ex)
		    {
		        // Handler exceptions are turned into a native error code here instead of letting
		        // them unwind into native code.
		        return NResult.SetLastError(ex);
		    }
		}

		public NFaceVerification (string dbName, string dbPassword)
		{
			// Both strings are wrapped as native strings only for the duration of the initialize
			// call and are released when the using block ends.
			using (Neurotec.Interop.NStringWrapper hDbName = new Neurotec.Interop.NStringWrapper(dbName), hDbPassword = new Neurotec.Interop.NStringWrapper(dbPassword))
			{
				NResult.Check(NFaceVerificationInitializeN((HNString)hDbName, (HNString)hDbPassword));
			}
			_users = new UserCollection(this);
		}

		/// <summary>
		/// Returns a new managed wrapper that owns the native user handle; each call yields a
		/// separate wrapper object.
		/// </summary>
		public NFaceVerificationUser GetUserById (string id)
		{
			using (Neurotec.Interop.NStringWrapper hId = new Neurotec.Interop.NStringWrapper(id))
			{
				NResult.Check(NFaceVerificationGetUserByIdN((HNString)hId, out var value));
				GC.KeepAlive(this);
				
				try
				{
					return NObject.FromHandle<NFaceVerificationUser>(value, true);
				}
				catch
				{
					// If wrapping fails, the handle is disposed here so it does not leak, and the
					// original exception is rethrown.
					value.Dispose();
					throw;
				}
			}

		}

		/// <summary>
		/// Blocks for the duration of the native enroll call, bounded by timeout. The outcome comes
		/// back as a status value, not an exception: NResult.Check throws only when the native call
		/// itself fails.
		/// </summary>
		public NFaceVerificationStatus Enroll (string id, int timeout, NPropertyBag metadata)
		{
			using (Neurotec.Interop.NStringWrapper hId = new Neurotec.Interop.NStringWrapper(id))
			{
				// The metadata bag is passed as a native handle through NObject.ToHandle; the
				// native side receives the handle, not a copy made here.
				NResult.Check(NFaceVerificationEnrollN((HNString)hId, timeout, NObject.ToHandle(metadata), out var status));
				GC.KeepAlive(this);
				return status;
			}
		}

		/// <summary>
		/// Like Enroll, it reports a failed match, timeout or cancellation through the returned
		/// NFaceVerificationStatus rather than by throwing.
		/// </summary>
		public NFaceVerificationStatus Verify (string id, int timeout)
		{
			using (Neurotec.Interop.NStringWrapper hId = new Neurotec.Interop.NStringWrapper(id))
			{
				NResult.Check(NFaceVerificationVerifyN((HNString)hId, timeout, out var status));
				GC.KeepAlive(this);
				return status;
			}
		}

		/// <summary>
		/// Intended to be called from another thread while Enroll or Verify is blocking; those
		/// calls then report their result through their status.
		/// </summary>
		public void Cancel ()
		{
			NResult.Check(NFaceVerificationCancel());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// None of these settings are cached: each get and set is a direct native round trip. The
		/// byte type limits this value to 0–255.
		/// </summary>
		public byte QualityThreshold 
		{
			get
			{
				NResult.Check(NFaceVerificationGetQualityThreshold(out var value));
				GC.KeepAlive(this);
				return value ;
			}
			set
			{
				NResult.Check(NFaceVerificationSetQualityThreshold(value));
				GC.KeepAlive(this);
			}
		}

		public int MatchingThreshold 
		{
			get
			{
				NResult.Check(NFaceVerificationGetMatchingThreshold(out var value));
				GC.KeepAlive(this);
				return value ;
			}
			set
			{
				NResult.Check(NFaceVerificationSetMatchingThreshold(value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Maps straight onto the native enum; the value set here and the value read back are both
		/// NFaceVerificationLivenessMode.
		/// </summary>
		public NFaceVerificationLivenessMode LivenessMode 
		{
			get
			{
				NResult.Check(NFaceVerificationGetLivenessMode(out var value));
				GC.KeepAlive(this);
				return value ;
			}
			set
			{
				NResult.Check(NFaceVerificationSetLivenessMode(value));
				GC.KeepAlive(this);
			}
		}

		public NFaceVerificationLivenessAction LivenessAction 
		{
			get
			{
				NResult.Check(NFaceVerificationGetLivenessAction(out var value));
				GC.KeepAlive(this);
				return value ;
			}
			set
			{
				NResult.Check(NFaceVerificationSetLivenessAction(value));
				GC.KeepAlive(this);
			}
		}

		public byte LivenessThreshold 
		{
			get
			{
				NResult.Check(NFaceVerificationGetLivenessThreshold(out var value));
				GC.KeepAlive(this);
				return value ;
			}
			set
			{
				NResult.Check(NFaceVerificationSetLivenessThreshold(value));
				GC.KeepAlive(this);
			}
		}

		public int LivenessBlinkTimeout 
		{
			get
			{
				NResult.Check(NFaceVerificationGetLivenessBlinkTimeout(out var value));
				GC.KeepAlive(this);
				return value ;
			}
			set
			{
				NResult.Check(NFaceVerificationSetLivenessBlinkTimeout(value));
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// NObject.GetString and SetString handle the native string marshaling around the camera
		/// getter and setter imports.
		/// </summary>
		public string Camera 
		{
			get
			{
				string returnValue = NObject.GetString(NFaceVerificationGetCameraN);
				GC.KeepAlive(this);
				return returnValue;
			}
			set
			{
				NObject.SetString(NFaceVerificationSetCameraN, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The native call allocates a string array and returns its pointer and count; this method
		/// converts it to a managed string[] and frees the native copy.
		/// </summary>
		public string[] GetAvailableCameraNames()
		{
			NResult.Check(NFaceVerificationGetAvailableCameraNamesN(out var arhValues, out var count));
			try
			{
				// The StringArray takes ownership of the native buffer, and disposing it at the
				// end of the using block frees the buffer.
				using (var ret = new Neurotec.Interop.StringArray(arhValues, count, true, true))
				{
					// Zeroed once ownership has passed, so the catch below does not free the
					// buffer again. If the StringArray constructor throws, these still hold the
					// originals and the catch frees them.
					arhValues = IntPtr.Zero;
					count = 0;
					return ret.ToArray();
				}
			}
			catch
			{
				NTypes.FreeStringArray(arhValues, count);
				throw;
			}
		}

		/// <summary>
		/// Check() runs before the shared collection is returned on each access.
		/// </summary>
		public UserCollection Users 
		{
			get
			{
				Check();
				return _users;
			}
		}

		/// <summary>
		/// Uninitializes the process-wide engine only on explicit disposal, never from the
		/// finalizer. A failure code throws here as well.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				NResult.Check(NFaceVerificationUninitialize());
			}
		}

		/// <summary>
		/// A managed view over the engine's global user list. It is built with a null native
		/// handle, so every handle argument in the overrides below is ignored. Only indexed get,
		/// count, remove-at and clear reach native code; every other collection operation throws
		/// NotSupportedException, so users are added only through Enroll.
		/// </summary>
		[Serializable]
		public sealed class UserCollection : NObjectCollection<NFaceVerificationUser>
		{
			/// <summary>
			/// The owning NFaceVerification. It is returned as PlainOwner and kept alive across
			/// native calls made through this collection.
			/// </summary>
			private readonly object plainOwner;

			[DllImport(DllName)]
			private static extern int NFaceVerificationGetUserCount(out int value);

			[DllImport(DllName)]
			private static extern int NFaceVerificationGetUser(int index, out HNObject hValue);

			[DllImport(DllName)]
			private static extern int NFaceVerificationRemoveUserAt(int index);

			[DllImport(DllName)]
			private static extern int NFaceVerificationClearUsers();

			[DllImport(DllName)]
			private static extern int NFaceVerificationGetUserIndexByIdN(HNString hId, out int value);

			internal UserCollection(object owner)
				: base(null)
			{
				this.plainOwner = owner;
			}

			/// <summary>
			/// Throws because no alternative conversion path is supported; items are produced only
			/// by GetNative.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The index goes straight to the native list; the handle argument is unused because
			/// the list is global.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NFaceVerificationGetUser(index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Reports the native engine's current user count on each call, so the count reflects
			/// enrollments and removals made by any path.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFaceVerificationGetUserCount(out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Removes the user at that index in the native list; the indices of later users then
			/// refer to different users.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NFaceVerificationRemoveUserAt(index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Clears the whole native user list in one call.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				return NFaceVerificationClearUsers();
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}


			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override object PlainOwner
			{
				get { return plainOwner; }
			}

			/// <summary>
			/// Asks the native side to resolve the id; Contains treats a result of -1 as not
			/// enrolled.
			/// </summary>
			public int IndexOf(string id)
			{
				using (Neurotec.Interop.NStringWrapper hId = new Neurotec.Interop.NStringWrapper(id))
				{
					NResult.Check(NFaceVerificationGetUserIndexByIdN((HNString)hId, out var index));
					GC.KeepAlive(plainOwner);
					return index;
				}
			}

			public bool Contains(string id)
			{
				return IndexOf(id) != -1;
			}

			/// <summary>
			/// Same lookup as NFaceVerification.GetUserById, including disposing the handle on
			/// failure, but it keeps no reference alive across the call.
			/// </summary>
			public NFaceVerificationUser GetById(string id)
			{
				using (Neurotec.Interop.NStringWrapper hId = new Neurotec.Interop.NStringWrapper(id))
				{
					NResult.Check(NFaceVerification.NFaceVerificationGetUserByIdN((HNString)hId, out var value));
					try
					{
						return NObject.FromHandle<NFaceVerificationUser>(value, true);
					}
					catch
					{
						value.Dispose();
						throw;
					}
				}
			}
		}

		
		/// <summary>
		/// Subscribing wraps the static capturePreviewCallback together with the handler in a new
		/// native callback and registers it. Unsubscribing builds a fresh callback from the same
		/// delegate and handler rather than reusing a stored one.
		/// </summary>
		public event EventHandler<NFaceVerificationCapturePreviewEventArgs> CapturePreview
		{
			add
			{
				// The managed callback object is disposed right after registration; the native
				// side receives it through the add call.
				using (var hCallback = NTypes.CreateCallback(capturePreviewCallback, null, value))
				{
					NResult.Check(NFaceVerificationAddCapturePreview(hCallback));
				}
			}
			remove
			{
				using (var hCallback = NTypes.CreateCallback(capturePreviewCallback, null, value))
				{
					NResult.Check(NFaceVerificationRemoveCapturePreview(hCallback));
				}
			}
		}

		/// <summary>
		/// Engine-level imports. None takes an engine handle, and each returns an int result code
		/// that callers pass to NResult.Check.
		/// </summary>
		[DllImport(DllName)]
		private static extern int NFaceVerificationModuleOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationTypeOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationInitializeN(HNString hDbName, HNString hPassword);

		[DllImport(DllName)]
		private static extern int NFaceVerificationUninitialize();

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetQualityThreshold(out byte value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationSetQualityThreshold(byte value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetMatchingThreshold(out int value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationSetMatchingThreshold(int value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetLivenessBlinkTimeout(out int value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationSetLivenessBlinkTimeout(int value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetLivenessMode(out NFaceVerificationLivenessMode value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationSetLivenessMode(NFaceVerificationLivenessMode value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetLivenessAction(out NFaceVerificationLivenessAction value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationSetLivenessAction(NFaceVerificationLivenessAction value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetLivenessThreshold(out byte value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationSetLivenessThreshold(byte value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetUserByIdN(HNString hId, out HNObject value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetCameraN(out HNString id);

		[DllImport(DllName)]
		private static extern int NFaceVerificationSetCameraN(HNString hId);

		[DllImport(DllName)]
		private static extern int NFaceVerificationGetAvailableCameraNamesN(out IntPtr values, out int value);
		
		[DllImport(DllName)]
		private static extern int NFaceVerificationEnrollN(HNString hId, int timeout, HNObject hMetadata, out NFaceVerificationStatus status);

		[DllImport(DllName)]
		private static extern int NFaceVerificationVerifyN(HNString hId, int timeout, out NFaceVerificationStatus status);

		[DllImport(DllName)]
		private static extern int NFaceVerificationCancel();

		[DllImport(DllName)]
		private static extern int NFaceVerificationAddCapturePreview(HNCallback hCallback);

		[DllImport(DllName)]
		private static extern int NFaceVerificationRemoveCapturePreview(HNCallback hCallback);



	}

	/// <summary>
	/// Wrapper around a native user handle. Its constructor is private, so instances come only from
	/// the factory registered in NTypeMap by the static constructor.
	/// </summary>
	public sealed class NFaceVerificationUser : NObject
	{

		public const string DllName = NFaceVerification.DllName;

		private static FromHandlePlain instanceConstructor;
		static NFaceVerificationUser()
		{
			// Registers a factory so that handles of the native user type are wrapped as
			// NFaceVerificationUser.
			NTypeMap.Add(new GetObjectPlain(NFaceVerificationUserTypeOf), typeof(NFaceVerificationUser), new FromHandlePlain(h => new NFaceVerificationUser(h)));
		}
		private NFaceVerificationUser(HNObject handle) : base(handle)
		{
		}

		public static NType NativeType 
		{
			get 
			{
				return NObject.GetObject<NType>(NFaceVerificationUserTypeOf, true);
			}
		}

		/// <summary>
		/// Read from the native user on every access; it is not cached.
		/// </summary>
		public string Id 
		{
			get
			{
				return this.GetString(NFaceVerificationUserGetId);
			}
		}

		/// <summary>
		/// Each access fetches a property bag object for the user's metadata through the native
		/// getter.
		/// </summary>
		public NPropertyBag Metadata 
		{
			get
			{
				 return this.GetObject<NPropertyBag>(NFaceVerificationUserGetMetadata, true);
			}
		}



		[DllImport(DllName)]
		private static extern int NFaceVerificationUserTypeOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationUserGetId(HNObject hUser, out HNString value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationUserGetMetadata(HNObject hUser, out HNObject rhValue);
	}

	/// <summary>
	/// Describes one preview frame: image, status, requested liveness action, head pose angles,
	/// face rectangle and liveness score. Every value is read from native code on access.
	/// </summary>
	public sealed class NFaceVerificationEventInfo : NObject
	{

		public const string DllName = NFaceVerification.DllName;

		private static FromHandlePlain instanceConstructor;
		static NFaceVerificationEventInfo()
		{
			NTypeMap.Add(new GetObjectPlain(NFaceVerificationEventInfoTypeOf), typeof(NFaceVerificationEventInfo), new FromHandlePlain(h => new NFaceVerificationEventInfo(h)));
		}
		private NFaceVerificationEventInfo(HNObject handle) : base(handle)
		{
		}

		public static NType NativeType 
		{
			get
			{
				return NObject.GetObject<NType>(NFaceVerificationEventInfoTypeOf, true);
			}
		}

		public NImage Image 
		{
			get
			{
				return GetObject<NImage>(NFaceVerificationEventInfoGetImage, true);
			}
		}

		/// <summary>
		/// This getter and the ones below pass SafeHandle to the native getter and throw through
		/// NResult.Check if the read fails.
		/// </summary>
		public NFaceVerificationStatus Status 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetStatus(this.SafeHandle, out var value));
				return value ;
			}
		}

		public NFaceVerificationLivenessAction LivenessAction 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetLivenessAction(this.SafeHandle, out var value));
				return value ;
			}
		}

		public float LivenessTargetYaw 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetLivenessTargetYaw(this.SafeHandle, out var value));
				return value ;
			}
		}

		public float Yaw 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetYaw(this.SafeHandle, out var value));
				return value ;
			}
		}

		public float Roll 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetRoll(this.SafeHandle, out var value));
				return value ;
			}
		}

		public float Pitch 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetPitch(this.SafeHandle, out var value));
				return value ;
			}
		}

		/// <summary>
		/// The native rectangle is marshaled directly into System.Drawing.Rectangle.
		/// </summary>
		public System.Drawing.Rectangle BoundingRect 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetBoundingRect(this.SafeHandle, out var value));
				return value ;
			}
		}

		public byte LivenessScore 
		{
			get
			{
				NResult.Check(NFaceVerificationEventInfoGetLivenessScore(this.SafeHandle, out var value));
				return value ;
			}
		}



		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoTypeOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetImage(HNObject hEventInfo, out HNObject hImage);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetStatus(HNObject hEventInfo, out NFaceVerificationStatus value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetLivenessAction(HNObject hEventInfo, out NFaceVerificationLivenessAction value);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetLivenessTargetYaw(HNObject hEventInfo, out float pValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetYaw(HNObject hEventInfo, out float pValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetRoll(HNObject hEventInfo, out float pValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetPitch(HNObject hEventInfo, out float pValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetBoundingRect(HNObject hEventInfo, out Rectangle pValue);

		[DllImport(DllName)]
		private static extern int NFaceVerificationEventInfoGetLivenessScore(HNObject hEventInfo, out byte pValue);
	}



	/// <summary>
	/// Flags enum with one bit per action, so actions can be combined: KeepStill | Blink is 1 + 2 =
	/// 3.
	/// </summary>
	[Serializable]
	[Flags]
	public enum NFaceVerificationLivenessAction : int
	{
		None = 0,
		KeepStill = 1 << 0,
		Blink = 1 << 1,
		RotateYaw = 1 << 2,
		KeepRotatingYaw = 1 << 3
	}

	[Serializable]
	public enum NFaceVerificationLivenessMode : int
	{
		None = 0,
		Passive = 1,
		Active = 2,
		PassiveAndActive = 3,
		/// <summary>
		/// Simple has the same value as PassiveAndActive (3), so the two names cannot be told apart
		/// at runtime.
		/// </summary>
		Simple = 3
	}

	/// <summary>
	/// Returned by Enroll, Verify and EventInfo.Status. None (0) is the default value of the enum.
	/// </summary>
	[Serializable]
	public enum NFaceVerificationStatus : int
	{
		None = 0,
		Success = 1,
		Timeout = 2,
		Canceled = 3,
		BadQuality = 4,
		UserExists = 5,
		MatchNotFound = 6,
		CameraNotFound = 7,
		OperationNotActivated = 8,
		RequiresLivenessAction = 9,
		UserNotFound = 10,
		FaceNotFound = 11,
		LivenessCheckFailed = 12
	}
}
