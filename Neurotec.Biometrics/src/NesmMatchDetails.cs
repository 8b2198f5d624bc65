/*
 * Mirrors a native match result that holds an overall score, an iris count and a pointer to an
 * array of per-iris entries. The constructor copies that header with UpdateData, then builds a
 * collection that walks the array IrisCount times; each entry advances a shared pointer. Update
 * rereads the header and every entry. Disposal tears the entries down before the base releases the
 * native block. The nested collection is a fixed, read-only IList whose members call the owner's
 * Check.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	public class NesmMatchDetails: NInfoObject
	{
		#region Nested types

		[Serializable]
		public sealed class NesmIrisMatchDetailsCollection : IList
		{
			private NesmMatchDetails owner;
			private NesmIrisMatchDetails[] items;
			internal NesmIrisMatchDetailsCollection(NesmMatchDetails owner)
			{
				this.owner = owner;
				// The count comes from the header copied just before in the constructor; a count
				// of zero gives an empty array, and the Irises pointer is then never read.
				int count = owner.data.IrisCount;
				items = new NesmIrisMatchDetails[count];
				IntPtr pData = owner.data.Irises;
				// pData is passed by ref, so each NesmIrisMatchDetails moves it past its own
				// element before the next one is read.
				for (int i = 0; i != count; i++)
				{
					items[i] = new NesmIrisMatchDetails(ref pData, owner);
				}
			}

			/// <summary>
			/// Disposes each entry, which in turn disposes its nested NemMatchDetails, and then
			/// drops the array.
			/// </summary>
			internal void Dispose()
			{
				for (int i = 0, count = items.Length; i != count; i++)
				{
					items[i].Dispose();
				}
				items = null;
			}

			/// <summary>
			/// The entry count is fixed at construction; only the contents of the entries are
			/// reread.
			/// </summary>
			internal void Update()
			{
				for (int i = 0, count = items.Length; i != count; i++)
				{
					items[i].Update();
				}
			}

			public bool Contains(NesmIrisMatchDetails value)
			{
				return IndexOf(value) != -1;
			}

			/// <summary>
			/// Compares by reference, so only the instances held in this collection are found.
			/// </summary>
			public int IndexOf(NesmIrisMatchDetails value)
			{
				owner.Check();
				for (int i = 0, count = items.Length; i != count; i++)
				{
					if (items[i] == value) return i;
				}
				return -1;
			}

			#region IList Members

			/// <summary>
			/// Check runs on every access so a disposed owner is detected; an out-of-range index
			/// throws from the array.
			/// </summary>
			public NesmIrisMatchDetails this[int index]
			{
				get { owner.Check(); return items[index]; }
			}

			bool IList.IsReadOnly
			{
				get { owner.Check(); return true; }
			}

			object IList.this[int index]
			{
				get { return this[index]; }
				// Every writable IList member throws NotSupportedException after the owner check,
				// which keeps the collection read-only and fixed-size.
				set { owner.Check(); throw new NotSupportedException(); }
			}

			void IList.RemoveAt(int index)
			{
				owner.Check(); throw new NotSupportedException();
			}

			void IList.Insert(int index, object value)
			{
				owner.Check(); throw new NotSupportedException();
			}

			void IList.Remove(object value)
			{
				owner.Check(); throw new NotSupportedException();
			}

			bool IList.Contains(object value)
			{
				owner.Check();
				// A non-null value of another type throws InvalidCastException from the cast; null
				// is simply not found.
				return Contains((NesmIrisMatchDetails)value);
			}

			void IList.Clear()
			{
				owner.Check(); throw new NotSupportedException();
			}

			int IList.IndexOf(object value)
			{
				return IndexOf((NesmIrisMatchDetails)value);
			}

			int IList.Add(object value)
			{
				owner.Check(); throw new NotSupportedException();
			}

			bool IList.IsFixedSize
			{
				get { owner.Check(); return true; }
			}

			#endregion

			#region ICollection Members

			bool ICollection.IsSynchronized
			{
				get { owner.Check(); return false; }
			}

			public int Count
			{
				get { owner.Check(); return items.Length; }
			}

			void ICollection.CopyTo(Array array, int index)
			{
				owner.Check();
				items.CopyTo(array, index);
			}

			object ICollection.SyncRoot
			{
				// The backing array doubles as the sync root.
				get { owner.Check(); return items; }
			}

			#endregion

			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				owner.Check();
				return items.GetEnumerator();
			}

			#endregion
		}

		/// <summary>
		/// Header fields in native order; Irises points at IrisCount consecutive entries.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		protected sealed class MatchDetailsData
		{
			internal int Score;

			internal int IrisCount;

			internal IntPtr Irises = IntPtr.Zero;
		}

		#endregion

		#region Private fields

		[DllImport("NBiometrics")]
		private static extern int NesmMatchDetailsDeserializeN(HNObject hBuffer, out IntPtr pMatchDetails);
		[DllImport("NBiometrics")]
		private static extern int NesmMatchDetailsDeserializeFromStream(HNObject hStream, out IntPtr pMatchDetails);

		[DllImport("NBiometrics")]
		private static extern void NesmMatchDetailsFree(IntPtr pMatchDetails);

		[DllImport("NBiometrics")]
		private static extern int NesmMatchDetailsSerializeN(IntPtr pMatchDetails, out HNObject hBuffer);
		[DllImport("NBiometrics")]
		private static extern int NesmMatchDetailsSerializeToStream(IntPtr pMatchDetails, HNObject hStream);

		/// <summary>
		/// Built in the constructor after the header is copied; set to null on disposal.
		/// </summary>
		private NesmIrisMatchDetailsCollection irises;

		#endregion

		public static NesmMatchDetails Deserialize(IntPtr pBuffer, int bufferSize)
		{
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return Deserialize(buffer);
			}
		}

		public static NesmMatchDetails Deserialize(byte[] buffer)
		{
			using (NBuffer nBuffer = new NBuffer(buffer))
			{
				return Deserialize(nBuffer);
			}
		}

		public static NesmMatchDetails Deserialize(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			IntPtr pMatchDetails;
			NResult.Check(NesmMatchDetailsDeserializeN(buffer.SafeHandle, out pMatchDetails));
			return new NesmMatchDetails(pMatchDetails, true);
		}

		public static NesmMatchDetails Deserialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream))
			{
				IntPtr pMatchDetails;
				NResult.Check(NesmMatchDetailsDeserializeFromStream(nStream.SafeHandle, out pMatchDetails));
				return new NesmMatchDetails(pMatchDetails, true);
			}
		}

		#region Private fields

		private MatchDetailsData data = new MatchDetailsData();

		#endregion

		#region Protected constructors

		/// <summary>
		/// Update must run first because the collection reads IrisCount and Irises from data.
		/// irises is still null during that first Update, which is why Update checks it.
		/// </summary>
		protected internal NesmMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			Update();
			irises = new NesmIrisMatchDetailsCollection(this);
		}

		#endregion

		internal void CheckInternal()
		{
			Check();
		}

		internal void Update()
		{
			UpdateData(data);
			if (irises != null) irises.Update();
		}

		internal IntPtr PData
		{
			get { return base.PData; }
		}

		#region Overrides

		protected override void FreeData(IntPtr pData)
		{
			NesmMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			data = null;
		}

		/// <summary>
		/// Only a disposing call tears down the iris entries; irises is cleared in both cases
		/// before the base disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) irises.Dispose();
			irises = null;
			base.Dispose(disposing);
		}

		protected MatchDetailsData Data
		{
			get
			{
				Check();
				return data;
			}
		}

		#endregion

		#region Public methods

		public NBuffer Serialize()
		{
			HNObject hBuffer;
			NResult.Check(NesmMatchDetailsSerializeN(PData, out hBuffer));
			// Keeps this object reachable until the native serializer has used PData. If wrapping
			// the handle fails, the handle is disposed before the exception is rethrown.
			GC.KeepAlive(this);
			try
			{
				return NObject.FromHandle<NBuffer>(hBuffer);
			}
			catch
			{
				hBuffer.Dispose();
				throw;
			}
		}

		public void Serialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream))
			{
				NResult.Check(NesmMatchDetailsSerializeToStream(PData, nStream.SafeHandle));
				GC.KeepAlive(this);
			}
		}

		#endregion

		#region Public properties

		public int Score
		{
			get { return Data.Score; }
		}

		/// <summary>
		/// Runs Check before handing out the collection, in the same way Data does for Score.
		/// </summary>
		public NesmIrisMatchDetailsCollection Irises
		{
			get
			{
				Check();
				return irises;
			}
		}

		#endregion
	}
}
