using System.Text;
#if N_CPP
#endif
using Neurotec.Interop;
using Neurotec.Text;

namespace Neurotec.Text
{
	public enum NEncoding
	{
		Default,
		Utf8,
		Ascii,
		Utf7,
		Utf16BE,
		Utf16LE,
		Utf32BE,
		Utf32LE
	}
}
