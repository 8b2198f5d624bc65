/*
 * Static helpers for file-system queries and whole-file reads and writes, each implemented by one
 * NCore call. Every method wraps the path in an NStringWrapper that lives only for the call and
 * passes the returned result code through NResult.Check before using any output.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.IO
{
	public static class NFile
	{
		[DllImport("NCore")]
		private static extern int NFileTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NFileGetAttributesN(HNString hPath, out NFileAttributes phValue);

		[DllImport("NCore")]
		private static extern int NFileExistsN(HNString hPath, out bool pValue);

		[DllImport("NCore")]
		private static extern int NDirectoryExistsN(HNString hPath, out bool pValue);

		[DllImport("NCore")]
		private static extern int NFileDeleteN(HNString hPath);

		[DllImport("NCore")]
		private static extern int NFileReadAllBytesN(HNString hPath, out HNObject phContent);

		[DllImport("NCore")]
		private static extern int NFileWriteAllBytesN(HNString hPath, HNObject hContent);

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFileTypeOf, true);
			}
		}

		static NFile()
		{
			// Registered without a factory, since this static class has no instances to build from
			// a handle.
			NTypeMap.Add(NFileTypeOf, typeof(NFile));
		}

		public static NFileAttributes GetAttributes(string path)
		{
			NFileAttributes value;
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileGetAttributesN(pPath, out value));
				return value;
			}
		}

		public static bool Exists(string path)
		{
			bool value;
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileExistsN(pPath, out value));
				return value;
			}
		}

		public static bool DirectoryExists(string path)
		{
			bool value;
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NDirectoryExistsN(pPath, out value));
				return value;
			}
		}

		public static void DeleteFile(string path)
		{
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileDeleteN(pPath));
			}
		}

		public static NBuffer ReadAllBytes(string path)
		{
			using (var pPath = new NStringWrapper(path))
			{
				HNObject hBuffer;
				NResult.Check(NFileReadAllBytesN(pPath, out hBuffer));
				// Wrapping the returned handle may fail; the handle is then disposed before
				// rethrowing, so the native buffer is not leaked.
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
		}

		public static void WriteAllBytes(string path, NBuffer buffer)
		{
			// Checked before the path is wrapped, because buffer.SafeHandle would otherwise be
			// read from a null reference.
			if (buffer == null) throw new ArgumentNullException("buffer");
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileWriteAllBytesN(pPath, buffer.SafeHandle));
			}
		}
	}
}
