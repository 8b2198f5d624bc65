/*
 * Wraps a native waveform renderer. Callers assign a sound buffer, may set foreground and
 * background colors, and call Render with a span in seconds and a target NImage. Each operation
 * forwards this object's handle to NMedia. The colors travel through NObject's generic
 * named-property mechanism.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Sound
{
	public sealed class NWaveformRenderer : NObject
	{
		#region Public static properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NWaveformRendererTypeOf, true); }
		}

		#endregion

		#region Private static methods

		static NWaveformRenderer()
		{
			// Registers a factory so that native handles of this type are wrapped as
			// NWaveformRenderer instances.
			NTypeMap.Add(NWaveformRendererTypeOf, typeof(NWaveformRenderer), h => new NWaveformRenderer(h));
		}

		[DllImport("NMedia")]
		private static extern int NWaveformRendererTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NWaveformRendererCreate(out HNObject hRenderer);

		[DllImport("NMedia")]
		private static extern int NWaveformRendererSetSoundBuffer(HNObject hRenderer, HNObject hSoundBuffer);

		[DllImport("NMedia")]
		private static extern int NWaveformRendererRender(HNObject hRenderer, double startSeconds, double endSeconds, HNObject hImage);

		private static HNObject Create()
		{
			HNObject hRenderer;
			NResult.Check(NWaveformRendererCreate(out hRenderer));
			return hRenderer;
		}

		#endregion

		private NWaveformRenderer(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Create runs first and checks the native status, then the new handle goes to the base
		/// constructor.
		/// </summary>
		public NWaveformRenderer()
			: this(Create())
		{
		}

		#region Public methods

		public void Render(double startSeconds, double endSeconds, NImage image)
		{
			// A null image throws NullReferenceException at image.SafeHandle before any native
			// call is made.
			NResult.Check(NWaveformRendererRender(SafeHandle, startSeconds, endSeconds, image.SafeHandle));
		}

		#endregion

		#region Public properties

		public NSoundBuffer SoundBuffer
		{
			// Write-only, with no getter, so keep your own reference to the buffer. A null value
			// throws at value.SafeHandle.
			set { NResult.Check(NWaveformRendererSetSoundBuffer(SafeHandle, value.SafeHandle)); }
		}

		public Array ForegroundColor
		{
			get { return (Array)GetProperty("ForegroundColor"); }
			set
			{
				// The managed array is turned into a temporary NArray, which the using disposes
				// after SetProperty returns; BackgroundColor follows the same pattern.
				using (NArray nValue = NArray.FromArray(value))
				{
					SetProperty("ForegroundColor", nValue);
				}
			}
		}

		public Array BackgroundColor
		{
			get { return (Array)GetProperty("BackgroundColor"); }
			set
			{
				using (NArray nValue = NArray.FromArray(value))
				{
					SetProperty("BackgroundColor", nValue);
				}
			}
		}

		#endregion
	}
}
