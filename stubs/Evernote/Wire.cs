// Stand-in Evernote SDK, shared part: how a call and the EDAM structs go over a Thrift protocol. The
// stand-in Evernote server (stubs/EvernoteServer) reads and writes the same structs, hence its access.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Thrift.Protocol;

[assembly: InternalsVisibleTo("EvernoteServer")]

namespace Evernote
{
    internal static class Wire
    {
        internal static void String(TProtocol p, short id, string value)
        {
            if (value == null) return;
            p.WriteFieldBegin(TType.String, id);
            p.WriteString(value);
        }

        internal static void Binary(TProtocol p, short id, byte[] value)
        {
            if (value == null) return;
            p.WriteFieldBegin(TType.String, id);
            p.WriteBinary(value);
        }

        internal static void I16(TProtocol p, short id, short value)
        {
            p.WriteFieldBegin(TType.I16, id);
            p.WriteI16(value);
        }

        internal static void I32(TProtocol p, short id, int value)
        {
            p.WriteFieldBegin(TType.I32, id);
            p.WriteI32(value);
        }

        internal static void I64(TProtocol p, short id, long value)
        {
            p.WriteFieldBegin(TType.I64, id);
            p.WriteI64(value);
        }

        internal static void Bool(TProtocol p, short id, bool value)
        {
            p.WriteFieldBegin(TType.Bool, id);
            p.WriteBool(value);
        }

        /// <summary>Reads a struct's fields up to its end; <paramref name="field"/> reads those it knows
        /// and returns false for the others, which are skipped.</summary>
        internal static void ReadStruct(TProtocol p, Func<short, TType, bool> field)
        {
            TType type;
            short id;
            while (p.ReadFieldBegin(out type, out id))
            {
                if (!field(id, type))
                    p.Skip(type);
            }
        }

        /// <summary>One call: the arguments struct out, then the result struct back, whose field 0 is the
        /// return value. A Thrift exception message from the server (a wrong token, say) is thrown.</summary>
        internal static void Call(TProtocol p, string name, Action writeArgs, Func<short, TType, bool> readResult)
        {
            p.WriteMessageBegin(name, TMessageType.Call, 0);
            writeArgs();
            p.WriteFieldStop();
            p.Transport.Flush();

            string replyName;
            int seqid;
            TMessageType type = p.ReadMessageBegin(out replyName, out seqid);
            if (type == TMessageType.Exception)
            {
                string message = null;
                ReadStruct(p, (id, t) =>
                {
                    if (id != 1 || t != TType.String) return false;
                    message = p.ReadString();
                    return true;
                });
                throw new InvalidOperationException(message);
            }
            if (type != TMessageType.Reply || replyName != name)
                throw new IOException("Wrong answer to " + name + ": " + replyName);

            bool returned = false;
            ReadStruct(p, (id, t) =>
            {
                bool read = readResult(id, t);
                returned |= read;
                return read;
            });
            if (!returned)
                throw new IOException(name + " returned nothing.");
        }
    }
}
