/*
 * Adapts an NStream to System.IO.Stream by forwarding each member to the wrapped stream, and owns
 * it: disposing or closing the adapter disposes the NStream. NStream.FromStream recognises this
 * type and unwraps it.
 */
using System;
using System.IO;

namespace Neurotec.IO
{
	sealed class NStreamStream : System.IO.Stream
	{
		private readonly NStream _stream;

		internal NStreamStream(NStream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			_stream = stream;
		}

		internal NStream Stream
		{
			get
			{
				return _stream;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Only an explicit dispose releases the NStream; a call with disposing false leaves it
			// alone.
			if (disposing)
				_stream.Dispose();
			base.Dispose(disposing);
		}

		#region Read/Write

		public override void SetLength(long value)
		{
			_stream.SetLength(value);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			// NStream.Seek returns nothing, so the new position is read back to meet Stream.Seek's
			// contract of returning it.
			_stream.Seek(offset, origin);
			return _stream.Position;
		}

		public override int ReadByte()
		{
			return _stream.ReadByte();
		}

		public override void WriteByte(byte value)
		{
			_stream.WriteByte(value);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return _stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_stream.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override void Close()
		{
			// Close goes straight to Dispose(true), so the wrapped NStream is released along with
			// the adapter.
			Dispose(true);
		}

		#endregion

		#region Properties

		public override bool CanRead
		{
			get
			{
				return _stream.CanRead;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return _stream.CanWrite;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return _stream.CanSeek;
			}
		}

		public override long Length
		{
			get
			{
				return _stream.Length;
			}
		}

		public override long Position
		{
			get
			{
				return _stream.Position;
			}
			set
			{
				_stream.Position = value;
			}
		}

		#endregion
	}
}
