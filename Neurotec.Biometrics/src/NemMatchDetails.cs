/*
 * Mirrors a native match-details block in managed memory. The constructor copies the block's
 * leading Score field into MatchDetailsData through UpdateData, and Score reads that copy after
 * Check. Every Deserialize overload ends in a native deserialize call whose new block this wrapper
 * owns, while Serialize passes the native pointer back to the library. Update must be called again
 * whenever native code rewrites the block, as the matchers' IdentifyNext does.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	public class NemMatchDetails: NInfoObject
	{
		#region Nested types

		/// <summary>
		/// Sequential layout lets UpdateData copy the block's first int into Score.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		protected sealed class MatchDetailsData
		{
			internal int Score;
		}

		#endregion

		#region Private fields

		[DllImport("NBiometrics")]
		private static extern int NemMatchDetailsDeserializeN(HNObject hBuffer, out IntPtr pMatchDetails);
		[DllImport("NBiometrics")]
		private static extern int NemMatchDetailsDeserializeFromStream(HNObject hStream, out IntPtr pMatchDetails);

		[DllImport("NBiometrics")]
		private static extern void NemMatchDetailsFree(IntPtr pMatchDetails);

		[DllImport("NBiometrics")]
		private static extern int NemMatchDetailsSerializeN(IntPtr pMatchDetails, out HNObject hBuffer);
		[DllImport("NBiometrics")]
		private static extern int NemMatchDetailsSerializeToStream(IntPtr pMatchDetails, HNObject hStream);

		#endregion

		/// <summary>
		/// Raw memory and byte arrays are wrapped in a temporary NBuffer and routed to the NBuffer
		/// overload.
		/// </summary>
		public static NemMatchDetails Deserialize(IntPtr pBuffer, int bufferSize)
		{
			using (NBuffer buffer = new NBuffer(pBuffer, bufferSize, false))
			{
				return Deserialize(buffer);
			}
		}

		public static NemMatchDetails Deserialize(byte[] buffer)
		{
			using (NBuffer nBuffer = new NBuffer(buffer))
			{
				return Deserialize(nBuffer);
			}
		}

		public static NemMatchDetails Deserialize(NBuffer buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			IntPtr pMatchDetails;
			NResult.Check(NemMatchDetailsDeserializeN(buffer.SafeHandle, out pMatchDetails));
			// ownsData is true because the native deserializer has just allocated this block.
			return new NemMatchDetails(pMatchDetails, true);
		}

		public static NemMatchDetails Deserialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream))
			{
				IntPtr pMatchDetails;
				NResult.Check(NemMatchDetailsDeserializeFromStream(nStream.SafeHandle, out pMatchDetails));
				return new NemMatchDetails(pMatchDetails, true);
			}
		}

		#region Private fields

		private MatchDetailsData data = new MatchDetailsData();

		#endregion

		#region Protected constructors

		/// <summary>
		/// IrisNemMatchDetails passes ownsData false for blocks that are nested inside another
		/// details object.
		/// </summary>
		protected internal NemMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			Update();
		}

		internal void Update()
		{
			UpdateData(data);
		}

		#endregion

		internal IntPtr PData
		{
			get { return base.PData; }
		}

		#region Overrides

		protected override void FreeData(IntPtr pData)
		{
			NemMatchDetailsFree(pData);
		}

		/// <summary>
		/// Drops the managed mirror; Data and Score go through Check before reading it.
		/// </summary>
		protected override void ResetData()
		{
			data = null;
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
			NResult.Check(NemMatchDetailsSerializeN(PData, out hBuffer));
			// Keeps this object reachable until the native call has finished with PData, so
			// finalization cannot free the block mid-call. If wrapping the result fails, the raw
			// buffer handle is disposed before the exception is rethrown.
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
				NResult.Check(NemMatchDetailsSerializeToStream(PData, nStream.SafeHandle));
				GC.KeepAlive(this);
			}
		}

		#endregion

		#region Public properties

		public int Score
		{
			get { return Data.Score; }
		}

		#endregion
	}
}
