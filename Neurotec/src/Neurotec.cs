/*
 * Declares the shared interface through which exceptions expose a numeric code, together with
 * enums for asynchronous status, attribute flags, memory kinds, module options, operating-system
 * families, processor features and vendors, and type codes. NKeyNotFoundException implements the
 * interface. Members without explicit values are numbered from 0 in order, so inserting one
 * renumbers every later member.
 */
using System;

namespace Neurotec
{
	public interface INeurotecException
	{
		int Code { get; }
	}

	public enum NAsyncStatus
	{
		None,
		Started,
		Completed,
		Canceled,
		Faulted
	}

	/// <summary>
	/// Flag values combine bitwise. No member uses bits 0x200 through 0x800 or 0x10000 through
	/// 0x80000.
	/// </summary>
	[Flags]
	public enum NAttributes
	{
		None = 0x0,
		SignNeutral = 0x1,
		SingleValue = 0x2,
		Array = 0x4,
		Nullable = 0x8,
		Local = 0x10,
		Global = 0x20,
		Set = 0x40,
		Cache = 0x80,
		Deprecated = 0x100,
		Abstract = 0x1000,
		Static = 0x2000,
		Public = 0x4000,
		Sealed = 0x8000,
		MinValue = 0x100000,
		MaxValue = 0x200000,
		StdValues = 0x400000,
		StdValuesExclusive = 0x800000,
		NoRead = 0x1000000,
		NoWrite = 0x2000000,
		ByRef = 0x4000000,
		RetValue = 0x8000000,
		DefaultValue = 0x10000000,
		Optional = 0x20000000,
		/// <summary>
		/// int.MinValue is the top bit, 0x80000000, written as the signed value because the enum's
		/// underlying type is int.
		/// </summary>
		PromoteValue = int.MinValue
	}

	public enum NMemoryType
	{
		None,
		Default,
		Aligned,
		Standard,
		Win32Local,
		Win32Global,
		/// <summary>
		/// Custom is set explicitly to 15, so the values from 6 to 14 have no named member.
		/// </summary>
		Custom = 15
	}

	/// <summary>
	/// Each member is a separate bit, so options can be combined.
	/// </summary>
	[Flags]
	public enum NModuleOptions
	{
		None = 0x0,
		Debug = 0x1,
		Protected = 0x2,
		Unicode = 0x4,
		NoAnsiFunc = 0x8,
		NoUnicode = 0x10,
		Lib = 0x20,
		Exe = 0x40
	}

	/// <summary>
	/// Each member occupies its own bit, so a value can name several families at once.
	/// </summary>
	[Flags]
	public enum NOSFamily
	{
		None = 0x0,
		Windows = 0x1,
		WindowsCE = 0x2,
		WindowsPhone = 0x4,
		MacOS = 0x8,
		IOS = 0x10,
		Linux = 0x20,
		EmbeddedLinux = 0x40,
		Android = 0x80,
		Unix = 0x100,
		Mobile = 0x200
	}

	[Serializable]
	public enum NProcessorFeature
	{
		/// <summary>
		/// x86 features run without gaps from 0 to 53, and ARM features start at 1000.
		/// </summary>
		X86Sse = 0,
		X86Sse2 = 1,
		X86Sse3 = 2,
		X86Ssse3 = 3,
		X86LZCnt = 4,
		X86PopCnt = 5,
		X86Sse41 = 6,
		X86Sse42 = 7,
		X86Sse4a = 8,
		X86Avx = 9,
		X86Avx2 = 10,
		X86pclmulqdq = 11,
		X86fma = 12,
		X86cmpxchg16b = 13,
		X86movbe = 14,
		X86aesni = 15,
		X86f16c = 16,
		X86rdrand = 17,
		X86bmi1 = 18,
		X86bmi2 = 19,
		X86hle = 20,
		X86rtm = 21,
		X86rdseed = 22,
		X86adx = 23,
		X86clflushopt = 24,
		X86clwb = 25,
		X86sha = 26,
		X86gfni = 27,
		X86vaes = 28,
		X86vpclmulqdq = 29,
		X86Avx512f = 30,
		X86Avx512cd = 31,
		X86Avx512er = 32,
		X86Avx512pf = 33,
		X86Avx512dq = 34,
		X86Avx512bw = 35,
		X86Avx512vl = 36,
		X86Avx512_ifma = 37,
		X86Avx512_vbmi = 38,
		X86Avx512_4vnniw = 39,
		X86Avx512_4fmaps = 40,
		X86Avx512_vpopcntdq = 41,
		X86Avx512_vnni = 42,
		X86Avx512_vbmi2 = 43,
		X86Avx512_bitalg = 44,
		X86Avx512_vp2intersect = 45,
		X86Avx512_fp16 = 46,
		X86Avx512_bf16 = 47,
		X86Avx_vnni = 48,
		X86cldemote = 49,
		X86Amx_bf16 = 50,
		X86Amx_tile = 51,
		X86Amx_int8 = 52,
		X86HypervisorPresent = 53,
		ArmNeon = 1000,
		ArmCrc32 = 1001,
		ArmVfp4 = 1002
	}

	[Serializable]
	public enum NProcessorVendor
	{
		Unknown,
		Amd,
		Centaur,
		Cyrix,
		Intel,
		NationalSemiconductor,
		NexGen,
		RiseTechnology,
		SiS,
		Transmeta,
		Umc,
		Via
	}

	/// <summary>
	/// Values follow declaration order from None at 0 to ArrayCollection at 35.
	/// </summary>
	public enum NTypeCode
	{
		None,
		Other,
		Byte,
		SByte,
		UInt16,
		Int16,
		UInt32,
		Int32,
		UInt64,
		Int64,
		Single,
		Double,
		Boolean,
		SizeType,
		SSizeType,
		Pointer,
		Result,
		AChar,
		WChar,
		String,
		Object,
		Value,
		Array,
		TimeSpan,
		DateTime,
		URational,
		Rational,
		Complex,
		Guid,
		Buffer,
		Callback,
		AsyncOperation,
		ObjectPart,
		Collection,
		Dictionary,
		ArrayCollection
	}
}
