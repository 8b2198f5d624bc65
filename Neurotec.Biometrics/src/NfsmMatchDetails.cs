using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Managed view over native fingerprint match details. IsPalm, Score and Fingers are snapshots
	/// refreshed only by Update.
	/// </summary>
	public class NfsmMatchDetails : NInfoObject
	{
		#region Public static methods

		[DllImport("NBiometrics")]
		private static extern int NfsmMatchDetailsDeserializeN(HNObject hBuffer, out IntPtr pMatchDetails);
		[DllImport("NBiometrics")]
		private static extern int NfsmMatchDetailsDeserializeFromStream(HNObject hStream, out IntPtr pMatchDetails);
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NfsmMatchDetails Deserialize(IntPtr pBuffer, int bufferSize)
		{
			// The caller's memory is wrapped without ownership for the length of one call.
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return Deserialize(buffer);
			}
		}
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NfsmMatchDetails Deserialize(byte[] buffer)
		{
			using (NBuffer nBuffer = new NBuffer(buffer))
			{
				return Deserialize(nBuffer);
			}
		}
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NfsmMatchDetails Deserialize(NBuffer buffer)
		{
			// Guards the native call, which needs a real buffer handle.
			if (buffer == null) throw new ArgumentNullException("buffer");
			IntPtr pMatchDetails;
			NResult.Check(NfsmMatchDetailsDeserializeN(buffer.SafeHandle, out pMatchDetails));
			// The returned object owns the native-allocated details and frees them with
			// NfsmMatchDetailsFree.
			return new NfsmMatchDetails(pMatchDetails, true);
		}
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public static NfsmMatchDetails Deserialize(Stream stream)
		{
			// The stream adapter is released after one native read.
			using (NStream nStream = NStream.FromStream(stream))
			{
				IntPtr pMatchDetails;
				NResult.Check(NfsmMatchDetailsDeserializeFromStream(nStream.SafeHandle, out pMatchDetails));
				return new NfsmMatchDetails(pMatchDetails, true);
			}
		}

		[DllImport("NBiometrics")]
		private static extern void NfsmMatchDetailsFree(IntPtr pMatchDetails);
		#endregion

		#region Private fields

		private NfsmFingerMatchDetailsCollection fingers;

		private MatchDetailsData data = new MatchDetailsData();

		#endregion

		#region Protected internal constructors

		/// <param name="ownsData">A <see cref="Boolean"/> value to specify whether to manage internal data pointer. If <c>true</c> free function will be called to free internal data pointer.</param>
		protected internal NfsmMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			// Must run before the collection is built, because the collection reads FingerCount
			// and Fingers from data. With a fresh MatchDetailsData the count would be 0.
			Update();
			fingers = new NfsmFingerMatchDetailsCollection(this);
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
			// fingers is null during the constructor's first Update, so only the header is filled
			// then.
			if (fingers != null) fingers.Update();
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
			NfsmMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			// Drops the snapshot. Data must not be read afterwards, and the Check in Data enforces
			// this.
			data = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finger items are released only on the disposing path. The reference is
				// cleared on both paths.
				fingers.Dispose();
			}
			fingers = null;
			base.Dispose(disposing);
		}

		#endregion

		#region Protected properties

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		protected MatchDetailsData Data
		{
			get
			{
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
			NResult.Check(NfsmMatchDetailsSerializeN(PData, out hBuffer));
			// Keeps this object reachable until the native call has finished with PData.
			GC.KeepAlive(this);
			try
			{
				return NObject.FromHandle<NBuffer>(hBuffer);
			}
			catch
			{
				// Releases the native buffer if wrapping fails, so it does not leak.
				hBuffer.Dispose();
				throw;
			}
		}

		[DllImport("NBiometrics")]
		private static extern int NfsmMatchDetailsSerializeN(IntPtr pMatchDetails, out HNObject hBuffer);
		[DllImport("NBiometrics")]
		private static extern int NfsmMatchDetailsSerializeToStream(IntPtr pMatchDetails, HNObject hStream);
		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		/// <exception cref="ArgumentNullException">A <c>null</c> reference is passed to a method that does not accept it as a valid argument.</exception>
		/// <exception cref="IOException">A general I/O exception occurred.</exception>
		/// <exception cref="UnauthorizedAccessException"><b>Adobe AIR only:</b> Calling thread has no required permissions.</exception>
		public void Serialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(NfsmMatchDetailsSerializeToStream(PData, nStream.SafeHandle));
				// Keeps the owner alive until the stream write has completed.
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Public properties

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public bool IsPalm
		{
			get
			{
				return Data.IsPalm;
			}
		}

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public int Score
		{
			get
			{
				return Data.Score;
			}
		}

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public NfsmFingerMatchDetailsCollection Fingers
		{
			get
			{
				Check();
				return fingers;
			}
		}
		#endregion

		#region Public sealed classes

		[Serializable]
		public sealed class NfsmFingerMatchDetailsCollection : IList, ICollection, IEnumerable
		{
			private NfsmMatchDetails owner;
			private NfsmFingerMatchDetails[] items;

			internal NfsmFingerMatchDetailsCollection(NfsmMatchDetails owner)
			{
				this.owner = owner;

				// The count comes from the header filled by Update in the constructor.
				int count = owner.data.FingerCount;

				// Create items array
				items = new NfsmFingerMatchDetails[count];

				// Each NfsmFingerMatchDetails constructor advances pFingers past one record, so
				// the items are read in order.
				IntPtr pFingers = owner.data.Fingers;
				// Create all items
				for (int i = 0; i != count; i++)
					items[i] = new NfsmFingerMatchDetails(ref pFingers, owner);
			}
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
			/// <param name="value">The <see cref="NfsmFingerMatchDetails"/> object to locate in the <see cref="NfsmFingerMatchDetailsCollection"/> object.</param>
			/// <returns>A <see cref="Boolean"/> value. True if object found.</returns>
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public bool Contains(NfsmFingerMatchDetails value)
			{
				return IndexOf(value) != -1;
			}
			/// <summary>
			/// Indicates the index of reference object in this collection.
			/// </summary>
			/// <param name="value">The NfsmFingerMatchDetails object to locate in the NfsmFingerMatchDetailsCollection object.</param>
			/// <returns>A Int32 value. The zero-based index of the value parameter, if found in the set; otherwise, -1.</returns>
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public int IndexOf(NfsmFingerMatchDetails value)
			{
				// Compares by reference. Only instances taken from this collection match.
				owner.Check();
				for (int i = 0, count = items.Length; i != count; i++)
					if (items[i] == value) return i;
				return -1;
			}
			/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
			public NfsmFingerMatchDetails this[int index]
			{
				get
				{
					owner.Check();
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
			/// Read-only list. Setters and all mutating members throw NotSupportedException after
			/// the disposed check.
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
				return Contains((NfsmFingerMatchDetails)value);
			}
			void IList.Clear()
			{
				owner.Check();
				throw new NotSupportedException();
			}
			int IList.IndexOf(object value)
			{
				return IndexOf((NfsmFingerMatchDetails)value);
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
		/// Must match the native header layout in order and size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
		{
			/// <summary>
			/// A bool in a sequential marshalled class is copied as a 4-byte Win32 BOOL by default,
			/// which sets the offsets of the fields after it.
			/// </summary>
			internal bool IsPalm;
			internal int Score;
			internal int FingerCount;
			internal IntPtr Fingers = IntPtr.Zero;
		}
		#endregion
	}
}
