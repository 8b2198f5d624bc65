/*
 * Wraps one face entry of a native match-details block, copying its score and matched index into a
 * managed object. The owning NlsmMatchDetails builds the entries in order, and each constructor
 * advances the shared pointer past its own struct. Update re-reads the memory after the owner
 * refreshes, and each getter first checks that the owner is not disposed.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NlsmFaceMatchDetails : MarshalByRefObject
	{

		#region Internal constructors

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		internal NlsmFaceMatchDetails(ref IntPtr pData, NlsmMatchDetails owner)
		{
			this.owner = owner;
			this.pData = pData;
			Update();
			// Moves the caller's pointer by one struct size so the next entry is read from just
			// after this one.
			pData = new IntPtr(pData.ToInt64() + Marshal.SizeOf(typeof(FaceMatchDetailsData)));
		}
		#endregion

		#region Internal methods

		internal void Dispose()
		{
			// Only the managed copy is dropped here; no native memory is released.
			data = null;
		}

		internal void Update()
		{
			// Overwrites the existing data object in place, so pData must still point into the
			// owner's live memory.
			Marshal.PtrToStructure(pData, data);
		}
		#endregion

		#region Private fields

		private NlsmMatchDetails owner;

		private IntPtr pData;

		private FaceMatchDetailsData data = new FaceMatchDetailsData();
		#endregion

		#region Public properties

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public double Score
		{
			get
			{
				owner.CheckInternal();
				return data.Score;
			}
		}

		/// <exception cref="ObjectDisposedException">Instance has been disposed of.</exception>
		public int MatchedIndex
		{
			get
			{
				owner.CheckInternal();
				return data.MatchedIndex;
			}
		}
		#endregion

		#region Private sealed classes

		[StructLayout(LayoutKind.Sequential)]
		private sealed class FaceMatchDetailsData
		{
			internal double Score;
			internal int MatchedIndex;
		}

		#endregion
	}
}
