// Stand-in for the Evernote SDK's Evernote.EDAM.NoteStore: the NoteStore client calls that ElriVia's
// ENConnect makes (listNotebooks, createNote), sent over the given Thrift protocol.
using System.Collections.Generic;
using Evernote.EDAM.Type;
using Thrift.Protocol;

namespace Evernote.EDAM.NoteStore
{
    public static class NoteStore
    {
        public class Client
        {
            private readonly TProtocol _p;

            public Client(TProtocol protocol)
            {
                _p = protocol;
            }

            public List<Notebook> listNotebooks(string authenticationToken)
            {
                List<Notebook> notebooks = null;
                Wire.Call(_p, "listNotebooks", () => Wire.String(_p, 1, authenticationToken), (id, t) =>
                {
                    // Only the success field 0 is read; the real client turns the reply's EDAM
                    // exception fields into a thrown EDAMUserException or EDAMSystemException.
                    if (id != 0 || t != TType.List) return false;
                    TType element;
                    notebooks = new List<Notebook>();
                    for (int count = _p.ReadListBegin(out element); count > 0; count--)
                    {
                        notebooks.Add(Notebook.Read(_p));
                    }
                    return true;
                });
                return notebooks;
            }

            public Note createNote(string authenticationToken, Note note)
            {
                Note created = null;
                Wire.Call(_p, "createNote", () =>
                {
                    Wire.String(_p, 1, authenticationToken);
                    _p.WriteFieldBegin(TType.Struct, 2);
                    note.Write(_p);
                }, (id, t) =>
                {
                    if (id != 0 || t != TType.Struct) return false;
                    created = Note.Read(_p);
                    return true;
                });
                return created;
            }
        }
    }
}
