/*
 * Reads one element of a native array of per-iris results owned by a NesmMatchDetails. The
 * constructor copies the element and advances the caller's pointer past it, so a loop can walk the
 * array. It also wraps any nested details pointer in a non-owning NemMatchDetails. Each getter
 * validates through the owner's CheckInternal.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NesmIrisMatchDetails : MarshalByRefObject
	{
		#region Nested types

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private sealed class IrisMatchDetailsData
		{
			internal int Score;

			internal int MatchedIndex;

			internal IntPtr NemMatchDetails = IntPtr.Zero;
		}

		/// <summary>
		/// Wraps a nested block with ownsData false, because the memory belongs to the outer
		/// NesmMatchDetails; IsOwned stays true while an owner is set.
		/// </summary>
		private sealed class IrisNemMatchDetails : NemMatchDetails
		{
			internal NesmMatchDetails owner;

			public IrisNemMatchDetails(IntPtr pData, NesmMatchDetails owner)
				: base(pData, false)
			{
				this.owner = owner;
			}

			protected override bool IsOwned
			{
				get { return owner != null; }
			}
		}

		#endregion

		#region Private fields

		private NesmMatchDetails owner;
		private IntPtr pData;

		#endregion

		private IrisMatchDetailsData data = new IrisMatchDetailsData();

		private IrisNemMatchDetails nfmMatchDetails;

		#region Internal constructors

		/// <summary>
		/// Example: with Sequential layout, an int, an int and an IntPtr take 16 bytes in a 64-bit
		/// process (12 in a 32-bit one), so the next element is read 16 bytes further on.
		/// </summary>
		internal NesmIrisMatchDetails(ref IntPtr pData, NesmMatchDetails owner)
		{
			this.owner = owner;
			this.pData = pData;
			Update();
			pData = new IntPtr(pData.ToInt64() + Marshal.SizeOf(typeof(IrisMatchDetailsData)));
			// A zero nested pointer leaves the NemMatchDetails property null.
			nfmMatchDetails = data.NemMatchDetails == IntPtr.Zero ? null : new IrisNemMatchDetails(data.NemMatchDetails, owner);
		}
		#endregion

		internal void Dispose()
		{
			if (nfmMatchDetails != null)
			{
				// Clears owner first, so IsOwned is already false when the nested object is
				// disposed.
				nfmMatchDetails.owner = null;
				nfmMatchDetails.Dispose();
				nfmMatchDetails = null;
			}
			data = null;
		}

		/// <summary>
		/// Rereads from the saved element address without advancing it.
		/// </summary>
		internal void Update()
		{
			Marshal.PtrToStructure(pData, data);
			if (nfmMatchDetails != null) nfmMatchDetails.Update();
		}

		#region Public properties

		public int Score
		{
			get
			{
				owner.CheckInternal();
				return data.Score;
			}
		}

		public int MatchedIndex
		{
			get
			{
				owner.CheckInternal();
				return data.MatchedIndex;
			}
		}

		public NemMatchDetails NemMatchDetails
		{
			get
			{
				owner.CheckInternal();
				return nfmMatchDetails;
			}
		}

		#endregion
	}
}
