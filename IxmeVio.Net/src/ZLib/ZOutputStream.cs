using System;
using System.IO;
using System.IO.Compression;

namespace IxmeVio.Net.ZLib
{
    /// <summary>
    /// Writes the zlib stream format: a two-byte header, deflate data and the Adler-32 of the
    /// uncompressed bytes, big-endian. The deflate work is done by DeflateStream. Close finishes
    /// the stream and closes the underlying one.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ZOutputStream : Stream
    {
        private Stream __out;
        private int __level;
        private DeflateStream __deflate = null;
        private long __adler = 1;

        /// <param name="level">zlib level 0 to 9, or -1 for the default (6)</param>
        public ZOutputStream(Stream output, int level)
        {
            __out = output;
            __level = level;
        }

        /// <summary>
        /// Writes one byte straight to the underlying stream, ahead of the compressed data.
        /// </summary>
        public void WriteByteDirect(byte b)
        {
            __out.WriteByte(b);
        }

        private DeflateStream Deflate()
        {
            if (__deflate != null) return __deflate;
            // FLEVEL: 0 fastest, 1 fast, 2 default, 3 best; FCHECK makes the header a multiple of 31.
            int flevel = (__level < 0 || __level == 6) ? 2 : __level < 2 ? 0 : __level < 6 ? 1 : 3;
            int flg = flevel << 6;
            flg += 31 - ((0x78 << 8) + flg) % 31;
            __out.WriteByte(0x78);
            __out.WriteByte((byte)flg);
            CompressionLevel cl = __level == 0 ? CompressionLevel.NoCompression
                : (__level > 0 && __level < 6) ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            __deflate = new DeflateStream(__out, cl, true);
            return __deflate;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            Deflate().Write(buffer, offset, count);
            __adler = new Adler32().adler32(__adler, buffer, offset, count);
        }

        public override void Flush()
        {
            if (__deflate != null) __deflate.Flush();
            if (__out != null) __out.Flush();
        }

        public override void Close()
        {
            if (__out == null) return;
            Deflate().Close();
            __out.WriteByte((byte)(__adler >> 24));
            __out.WriteByte((byte)(__adler >> 16));
            __out.WriteByte((byte)(__adler >> 8));
            __out.WriteByte((byte)__adler);
            __out.Close();
            __out = null;
            base.Close();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return __out != null; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
