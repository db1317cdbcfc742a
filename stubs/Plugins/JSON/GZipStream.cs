// Stand-in for Unity.IO.Compression (the GZip port bundled with Unity projects): GZipStream and CompressionMode
// handed on to System.IO.Compression.
using System.IO;

namespace Unity.IO.Compression
{
	public enum CompressionMode { Decompress = 0, Compress = 1 }

	public class GZipStream : Stream
	{
		readonly System.IO.Compression.GZipStream _inner;
		public GZipStream(Stream stream, CompressionMode mode) : this(stream, mode, false) { }
		public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
		{
			_inner = new System.IO.Compression.GZipStream(stream, (System.IO.Compression.CompressionMode)mode, leaveOpen);
		}
		public Stream BaseStream { get { return _inner.BaseStream; } }
		public override bool CanRead { get { return _inner.CanRead; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return _inner.CanWrite; } }
		public override long Length { get { throw new System.NotSupportedException(); } }
		public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
		public override void Flush() { _inner.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return _inner.Read(buffer, offset, count); }
		public override void Write(byte[] buffer, int offset, int count) { _inner.Write(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
		public override void SetLength(long value) { throw new System.NotSupportedException(); }
		protected override void Dispose(bool disposing) { if (disposing) _inner.Dispose(); base.Dispose(disposing); }
	}
}
