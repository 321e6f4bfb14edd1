// Stand-in for the USB accessory bulk link: a duplex pipe that keeps write boundaries
using System;
using System.Collections.Concurrent;
using System.IO;

namespace GalsavoPrinter
{
    class Link : Stream
    {
        readonly BlockingCollection<byte[]> inbox = new BlockingCollection<byte[]>();
        Link peer;
        byte[] chunk = new byte[0];
        int pos;

        public static (Link, Link) Pair()
        {
            var a = new Link();
            a.peer = new Link { peer = a };
            return (a, a.peer);
        }

        // one Read never returns bytes of two writes; blocks until data; 0 after Close
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (pos == chunk.Length)
            {
                if (!inbox.TryTake(out var next, -1))
                {
                    return 0;
                }
                chunk = next;
                pos = 0;
            }
            int n = Math.Min(count, chunk.Length - pos);
            Array.Copy(chunk, pos, buffer, offset, n);
            pos += n;
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (peer.inbox.IsAddingCompleted)
            {
                throw new IOException("link closed");
            }
            if (count > 0)
            {
                peer.inbox.Add(buffer.AsSpan(offset, count).ToArray());
            }
        }

        protected override void Dispose(bool disposing)
        {
            inbox.CompleteAdding();
            peer.inbox.CompleteAdding();
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
