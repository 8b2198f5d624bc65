using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Managed view over a native match-details block. Score, MatchedIndex and Faces are copies
	/// kept in data and the faces collection, and they only change when Update runs.
	/// </summary>
	public class NlsmMatchDetails : NInfoObject
	{
		#region Public static methods

		[DllImport("NBiometrics")]
		private static extern int NlsmMatchDetailsDeserializeN(HNObject hBuffer, out IntPtr pMatchDetails);
		[DllImport("NBiometrics")]
		private static extern int NlsmMatchDetailsDeserializeFromStream(HNObject hStream, out IntPtr pMatchDetails);
		[DllImport("NBiometrics")]
		private static extern void NlsmMatchDetailsFree(IntPtr pMatchDetails);
		[DllImport("NBiometrics")]
		private static extern int NlsmMatchDetailsSerializeN(IntPtr pMatchDetails, out HNObject hBuffer);
		[DllImport("NBiometrics")]
		private static extern int NlsmMatchDetailsSerializeToStream(IntPtr pMatchDetails, HNObject hStream);
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NlsmMatchDetails Deserialize(IntPtr pBuffer, int bufferSize)
		{
			// The pointer is wrapped without ownership for one deserialize call. The memory only
			// needs to outlive that call.
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return Deserialize(buffer);
			}
		}
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NlsmMatchDetails Deserialize(byte[] buffer)
		{
			using (NBuffer nBuffer = new NBuffer(buffer))
			{
				return Deserialize(nBuffer);
			}
		}
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NlsmMatchDetails Deserialize(NBuffer buffer)
		{
			// Guards the native call, which needs a real buffer handle.
			if (buffer == null) throw new ArgumentNullException("buffer");
			IntPtr pMatchDetails;
			NResult.Check(NlsmMatchDetailsDeserializeN(buffer.SafeHandle, out pMatchDetails));
			// Deserialized details are native-allocated, so the wrapper owns them and frees them
			// on dispose.
			return new NlsmMatchDetails(pMatchDetails, true);
		}
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NlsmMatchDetails Deserialize(Stream stream)
		{
			// The stream is adapted for one native read and released afterwards. The result owns
			// its native details.
			using (NStream nStream = NStream.FromStream(stream))
			{
				IntPtr pMatchDetails;
				NResult.Check(NlsmMatchDetailsDeserializeFromStream(nStream.SafeHandle, out pMatchDetails));
				return new NlsmMatchDetails(pMatchDetails, true);
			}
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Built once in the constructor. The item count stays fixed for the life of this object.
		/// </summary>
		private NlsmFaceMatchDetailsCollection faces;

		/// <summary>
		/// Snapshot of the native header. ResetData sets it to null, after which Data must not be
		/// read.
		/// </summary>
		private MatchDetailsData data = new MatchDetailsData();

		#endregion

		#region Protected internal constructors

		/// <param name="ownsData">A <see cref="Boolean"/> value to specify whether to manage internal data pointer. If <c>true</c> free function will be called to free internal data pointer.</param>
		protected internal NlsmMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			// Order matters. data must be filled first, because the collection reads FaceCount and
			// Faces from it. With a fresh MatchDetailsData, FaceCount is 0, so the collection
			// would be empty.
			Update();
			// Each face item points into this object's native block, so the items live only as
			// long as it does.
			faces = new NlsmFaceMatchDetailsCollection(this);
		}
		#endregion

		#region Internal methods

		internal void CheckInternal()
		{
			Check();
		}

		internal void Update()
		{
			UpdateData(data);
			// faces is still null during the constructor's own Update call. The check lets that
			// first call fill only the header.
			if (faces != null) faces.Update();
		}
		#endregion

		#region Internal properties

		internal IntPtr PData
		{
			get
			{
				return base.PData;
			}
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Frees the internal data.
		/// </summary>
		/// <param name="pData">Pointer to memory allocated by NBiometrics.dll.</param>
		protected override void FreeData(IntPtr pData)
		{
			// Frees the block with the engine's own free function, because the memory came from
			// NBiometrics.
			NlsmMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			// Drops the managed snapshot. Score and MatchedIndex on a reset object cannot be read
			// from data.
			data = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The face items are released only on the disposing path. The reference is cleared
				// on both paths.
				faces.Dispose();
			}
			faces = null;
			base.Dispose(disposing);
		}

		#endregion

		#region Protected properties

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		protected MatchDetailsData Data
		{
			get
			{
				// Throws once disposed, so a stale or null snapshot is never returned.
				Check();
				return (data);
			}
		}
		#endregion

		#region Public methods

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public NBuffer Serialize()
		{
			HNObject hBuffer;
			NResult.Check(NlsmMatchDetailsSerializeN(PData, out hBuffer));
			// Keeps this object alive until the native call has used PData. Otherwise a finalizer
			// could free the block during the call.
			GC.KeepAlive(this);
			try
			{
				return NObject.FromHandle<NBuffer>(hBuffer);
			}
			catch
			{
				// If wrapping the handle fails, the native buffer is released here before
				// rethrowing, so it does not leak.
				hBuffer.Dispose();
				throw;
			}
		}

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void Serialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(NlsmMatchDetailsSerializeToStream(PData, nStream.SafeHandle));
				// Keeps the owner reachable until the native write into the stream has finished
				// with PData.
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Public properties

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public double Score
		{
			get
			{
				return Data.Score;
			}
		}

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public int MatchedIndex
		{
			get
			{
				return Data.MatchedIndex;
			}
		}

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public NlsmFaceMatchDetailsCollection Faces
		{
			get
			{
				Check();
				return faces;
			}
		}
		#endregion

		#region Public sealed classes

		[Serializable]
		public sealed class NlsmFaceMatchDetailsCollection : IList, ICollection, IEnumerable
		{
			private NlsmMatchDetails owner;
			private NlsmFaceMatchDetails[] items;

			internal NlsmFaceMatchDetailsCollection(NlsmMatchDetails owner)
			{
				this.owner = owner;

				// Reads the count from the header snapshot, so Update must already have run.
				int count = owner.data.FaceCount;

				// Create items array
				items = new NlsmFaceMatchDetails[count];

				// Start of the contiguous face records. Each item constructor advances pFaces past
				// one record.
				IntPtr pFaces = owner.data.Faces;
				// Create all items
				for (int i = 0; i != count; i++)
					items[i] = new NlsmFaceMatchDetails(ref pFaces, owner);
			}
			/// <summary>
			/// Releases the item snapshots. The items point into the owner's memory and own nothing
			/// themselves.
			/// </summary>
			internal void Dispose()
			{
				//free array elements
				for (int i = 0, count = items.Length; i != count; i++) items[i].Dispose();
				items = null;
			}
			internal void Update()
			{
				for (int i = 0, count = items.Length; i != count; i++) items[i].Update();
			}
			/// <summary>
			/// Indicates whether reference object is contained by this collection.
			/// </summary>
			/// <param name="value">The <see cref="NlsmFaceMatchDetails"/> object to locate in the <see cref="NlsmFaceMatchDetailsCollection"/> object.</param>
			/// <returns>A <see cref="Boolean"/> value. True if object found.</returns>
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public bool Contains(NlsmFaceMatchDetails value)
			{
				return IndexOf(value) != -1;
			}
			/// <summary>
			/// Indicates the index of reference object in this collection.
			/// </summary>
			/// <param name="value">The <see cref="NlsmFaceMatchDetails"/> object to locate in the <see cref="NlsmFaceMatchDetailsCollection"/> object.</param>
			/// <returns>A Int32 value. The zero-based index of the value parameter, if found in the set; otherwise, -1.</returns>
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public int IndexOf(NlsmFaceMatchDetails value)
			{
				owner.Check();
				// Compares by reference. Only the exact instances from this collection are found.
				for (int i = 0, count = items.Length; i != count; i++)
					if (items[i] == value) return i;
				return -1;
			}
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public NlsmFaceMatchDetails this[int index]
			{
				get
				{
					owner.Check();
					// Out-of-range indexes throw from the array itself, not from a custom check.
					return items[index];
				}
			}
			bool IList.IsReadOnly
			{
				get
				{
					owner.Check();
					return true;
				}
			}
			/// <summary>
			/// Read-only list. Every mutating IList member throws NotSupportedException after the
			/// disposed check.
			/// </summary>
			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					owner.Check();
					throw new NotSupportedException();
				}
			}
			void IList.RemoveAt(int index)
			{
				owner.Check();
				throw new NotSupportedException();

			}
			void IList.Insert(int index, object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}
			void IList.Remove(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}
			bool IList.Contains(object value)
			{
				owner.Check();
				return Contains((NlsmFaceMatchDetails)value);
			}
			void IList.Clear()
			{
				owner.Check();
				throw new NotSupportedException();
			}
			int IList.IndexOf(object value)
			{
				return IndexOf((NlsmFaceMatchDetails)value);
			}
			int IList.Add(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}
			bool IList.IsFixedSize
			{
				get
				{
					owner.Check();
					return true;
				}
			}
			bool ICollection.IsSynchronized
			{
				get
				{
					owner.Check();
					return false;
				}
			}
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public int Count
			{
				get
				{
					owner.Check();
					return items.Length;
				}
			}
			void ICollection.CopyTo(Array array, int index)
			{
				owner.Check();
				items.CopyTo(array, index);
			}
			object ICollection.SyncRoot
			{
				get
				{
					owner.Check();
					// Returns the items array as the lock object, though the collection is fixed
					// and never changes after it is built.
					return items;
				}
			}
			/// <summary>
			/// Gets the enumerator.
			/// </summary>
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public IEnumerator GetEnumerator()
			{
				owner.Check();
				return items.GetEnumerator();
			}
		}
		#endregion

		#region Protected sealed classes

		/// <summary>
		/// Field order and types must match the native header exactly. Marshalling copies it field
		/// by field in this order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
		{
			internal double Score;
			internal int MatchedIndex;
			internal int FaceCount;
			internal IntPtr Faces = IntPtr.Zero;
		}
		#endregion
	}
}
