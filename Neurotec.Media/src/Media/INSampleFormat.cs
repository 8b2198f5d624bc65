namespace Neurotec.Media
{
	/// <summary>
	/// Layout of a packed sample format code, shared by pixel and sound formats; both implement it
	/// by decoding their code through NSampleFormat.
	/// </summary>
	public interface INSampleFormat
	{
		NType GetChannelType();
		NExtraChannel ExtraChannel { get; }
		int ChannelCount { get; }
		NChannelFormat ChannelFormat { get; }
		int BitsPerChannel { get; }
		bool IsIndexed { get; }
		int BitsPerIndex { get; }
		int MaxPaletteLength { get; }
		bool IsSeparated { get; }
		int PlaneCount { get; }
		int BitsPerValue { get; }
		int BitsPerSample { get; }
		int BitsPerPaletteEntry { get; }
		int BytesPerChannel { get; }
		int BytesPerValue { get; }
		int BytesPerSample { get; }
		int BytesPerPaletteEntry { get; }
	}
}
