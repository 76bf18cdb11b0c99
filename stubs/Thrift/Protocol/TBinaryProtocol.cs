// Stand-in for the Thrift runtime's TBinaryProtocol(TTransport), as ENConnect uses it: the strict binary
// encoding (big-endian integers, length-prefixed strings, versioned message headers).
using System.IO;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TBinaryProtocol : TProtocol
    {
        private const uint Version1 = 0x80010000;
        private readonly byte[] _buf = new byte[8];

        public TBinaryProtocol(TTransport transport) : base(transport)
        {
        }

        public override void WriteMessageBegin(string name, TMessageType type, int seqid)
        {
            WriteI32(unchecked((int)(Version1 | (uint)type)));
            WriteString(name);
            WriteI32(seqid);
        }

        public override void WriteFieldBegin(TType type, short id)
        {
            WriteBig((byte)type, 1);
            WriteI16(id);
        }

        public override void WriteFieldStop()
        {
            WriteBig((byte)TType.Stop, 1);
        }

        public override void WriteListBegin(TType elementType, int count)
        {
            WriteBig((byte)elementType, 1);
            WriteI32(count);
        }

        public override void WriteBool(bool value) { WriteBig(value ? 1 : 0, 1); }
        public override void WriteI16(short value) { WriteBig(value, 2); }
        public override void WriteI32(int value) { WriteBig(value, 4); }
        public override void WriteI64(long value) { WriteBig(value, 8); }

        public override void WriteBinary(byte[] value)
        {
            WriteI32(value.Length);
            Transport.Write(value, 0, value.Length);
        }

        private void WriteBig(long value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                _buf[i] = (byte)(value >> (8 * (size - 1 - i)));
            }
            Transport.Write(_buf, 0, size);
        }

        /// <summary>
        /// This stub accepts only a versioned header and throws IOException otherwise. The Thrift
        /// runtime's TBinaryProtocol(TTransport) reads without strictRead, so it also accepts the
        /// older unversioned header, and it throws TProtocolException.
        /// </summary>
        public override TMessageType ReadMessageBegin(out string name, out int seqid)
        {
            int header = ReadI32();
            if ((header & 0xffff0000) != Version1)
                throw new IOException("Not a Thrift binary protocol message.");
            name = ReadString();
            seqid = ReadI32();
            return (TMessageType)(header & 0xff);
        }

        public override bool ReadFieldBegin(out TType type, out short id)
        {
            type = (TType)ReadBig(1);
            id = type == TType.Stop ? (short)0 : ReadI16();
            return type != TType.Stop;
        }

        public override int ReadListBegin(out TType elementType)
        {
            elementType = (TType)ReadBig(1);
            return ReadI32();
        }

        public override bool ReadBool() { return ReadBig(1) != 0; }
        public override short ReadI16() { return (short)ReadBig(2); }
        public override int ReadI32() { return (int)ReadBig(4); }
        public override long ReadI64() { return ReadBig(8); }

        /// <summary>
        /// A negative length throws IOException here, where the Thrift runtime throws
        /// TProtocolException.
        /// </summary>
        public override byte[] ReadBinary()
        {
            int size = ReadI32();
            if (size < 0)
                throw new IOException("Negative Thrift string length.");
            byte[] value = new byte[size];
            Transport.ReadAll(value, 0, size);
            return value;
        }

        private long ReadBig(int size)
        {
            Transport.ReadAll(_buf, 0, size);
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | _buf[i];
            }
            // Sign-extend the shorter integers.
            int shift = 64 - 8 * size;
            return size == 1 ? value : (value << shift) >> shift;
        }

        public override void Skip(TType type)
        {
            TType inner;
            switch (type)
            {
                case TType.Bool:
                case TType.Byte: ReadBig(1); break;
                case TType.I16: ReadBig(2); break;
                case TType.I32: ReadBig(4); break;
                case TType.I64:
                case TType.Double: ReadBig(8); break;
                case TType.String: ReadBinary(); break;
                case TType.Struct:
                    short id;
                    while (ReadFieldBegin(out inner, out id)) Skip(inner);
                    break;
                case TType.List:
                case TType.Set:
                    for (int n = ReadListBegin(out inner); n > 0; n--) Skip(inner);
                    break;
                case TType.Map:
                    TType key = (TType)ReadBig(1), value = (TType)ReadBig(1);
                    for (int n = ReadI32(); n > 0; n--) { Skip(key); Skip(value); }
                    break;
                default:
                    throw new IOException("Unknown Thrift type " + (int)type + ".");
            }
        }
    }
}
