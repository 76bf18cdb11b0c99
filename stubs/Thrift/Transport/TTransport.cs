// Stand-in for the Thrift runtime's TTransport, as ENConnect uses it through TBinaryProtocol: a byte
// channel that a protocol writes one message into, flushes, and then reads the answer from.
using System.IO;

namespace Thrift.Transport
{
    public abstract class TTransport
    {
        public abstract int Read(byte[] buf, int off, int len);

        public abstract void Write(byte[] buf, int off, int len);

        /// <summary>Sends what was written since the last flush.</summary>
        public abstract void Flush();

        public void ReadAll(byte[] buf, int off, int len)
        {
            while (len > 0)
            {
                int n = Read(buf, off, len);
                if (n <= 0)
                    throw new EndOfStreamException("The Thrift message ended early.");
                off += n;
                len -= n;
            }
        }
    }
}
