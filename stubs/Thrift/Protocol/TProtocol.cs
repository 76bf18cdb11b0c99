// Stand-in for the Thrift runtime's TProtocol, the type ENConnect hands to the Evernote clients: the
// operations a Thrift call needs (message, struct fields, lists and the base types) over a TTransport.
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>Thrift type codes, as they travel on the wire.</summary>
    public enum TType : byte
    {
        Stop = 0, Bool = 2, Byte = 3, Double = 4, I16 = 6, I32 = 8, I64 = 10,
        String = 11, Struct = 12, Map = 13, Set = 14, List = 15
    }

    public enum TMessageType : byte
    {
        Call = 1, Reply = 2, Exception = 3, Oneway = 4
    }

    public abstract class TProtocol
    {
        protected TProtocol(TTransport transport)
        {
            Transport = transport;
        }

        public TTransport Transport { get; private set; }

        public abstract void WriteMessageBegin(string name, TMessageType type, int seqid);
        public abstract void WriteFieldBegin(TType type, short id);
        /// <summary>Ends a struct (the argument and result structs too).</summary>
        public abstract void WriteFieldStop();
        public abstract void WriteListBegin(TType elementType, int count);
        public abstract void WriteBool(bool value);
        public abstract void WriteI16(short value);
        public abstract void WriteI32(int value);
        public abstract void WriteI64(long value);
        public abstract void WriteBinary(byte[] value);

        public void WriteString(string value)
        {
            WriteBinary(Encoding.UTF8.GetBytes(value));
        }

        public abstract TMessageType ReadMessageBegin(out string name, out int seqid);
        /// <summary>Reads a field header; false at the end of the struct.</summary>
        public abstract bool ReadFieldBegin(out TType type, out short id);
        public abstract int ReadListBegin(out TType elementType);
        public abstract bool ReadBool();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract byte[] ReadBinary();
        /// <summary>Reads past a value of the given type (a field the reader does not know).</summary>
        public abstract void Skip(TType type);

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBinary());
        }
    }
}
