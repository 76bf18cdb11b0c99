// Stand-in for the Evernote SDK's Evernote.EDAM.Type structs, with the fields that ElriVia's ENConnect
// and FennoTo's settings dialog use, under their EDAM field numbers.
using System.Collections.Generic;
using Thrift.Protocol;

namespace Evernote.EDAM.Type
{
    /// <summary>
    /// User keeps only the username, name and shard id; the real User also has id, email, timezone,
    /// privilege and more.
    /// </summary>
    public class User
    {
        public string Username { get; set; }
        public string Name { get; set; }
        public string ShardId { get; set; }

        internal void Write(TProtocol p)
        {
            Wire.String(p, 2, Username);
            Wire.String(p, 4, Name);
            Wire.String(p, 14, ShardId);
            p.WriteFieldStop();
        }

        internal static User Read(TProtocol p)
        {
            User u = new User();
            Wire.ReadStruct(p, (id, t) =>
            {
                if (id == 2 && t == TType.String) u.Username = p.ReadString();
                else if (id == 4 && t == TType.String) u.Name = p.ReadString();
                else if (id == 14 && t == TType.String) u.ShardId = p.ReadString();
                else return false;
                return true;
            });
            return u;
        }
    }

    public class Notebook
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public bool DefaultNotebook { get; set; }

        internal void Write(TProtocol p)
        {
            Wire.String(p, 1, Guid);
            Wire.String(p, 2, Name);
            Wire.Bool(p, 6, DefaultNotebook);
            p.WriteFieldStop();
        }

        internal static Notebook Read(TProtocol p)
        {
            Notebook n = new Notebook();
            Wire.ReadStruct(p, (id, t) =>
            {
                if (id == 1 && t == TType.String) n.Guid = p.ReadString();
                else if (id == 2 && t == TType.String) n.Name = p.ReadString();
                else if (id == 6 && t == TType.Bool) n.DefaultNotebook = p.ReadBool();
                else return false;
                return true;
            });
            return n;
        }
    }

    /// <summary>
    /// Note has no Guid here, so the note that createNote reads back carries no GUID, unlike the
    /// real Note; fields such as tagNames and tagGuids are missing as well.
    /// </summary>
    public class Note
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public long Created { get; set; }
        public long Updated { get; set; }
        public bool Active { get; set; }
        public string NotebookGuid { get; set; }
        public List<Resource> Resources { get; set; }
        public NoteAttributes Attributes { get; set; }

        internal void Write(TProtocol p)
        {
            Wire.String(p, 2, Title);
            Wire.String(p, 3, Content);
            Wire.I64(p, 6, Created);
            Wire.I64(p, 7, Updated);
            Wire.Bool(p, 9, Active);
            Wire.String(p, 11, NotebookGuid);
            if (Resources != null)
            {
                p.WriteFieldBegin(TType.List, 13);
                p.WriteListBegin(TType.Struct, Resources.Count);
                foreach (Resource r in Resources) r.Write(p);
            }
            if (Attributes != null)
            {
                p.WriteFieldBegin(TType.Struct, 14);
                Attributes.Write(p);
            }
            p.WriteFieldStop();
        }

        internal static Note Read(TProtocol p)
        {
            Note n = new Note();
            Wire.ReadStruct(p, (id, t) =>
            {
                if (id == 2 && t == TType.String) n.Title = p.ReadString();
                else if (id == 3 && t == TType.String) n.Content = p.ReadString();
                else if (id == 6 && t == TType.I64) n.Created = p.ReadI64();
                else if (id == 7 && t == TType.I64) n.Updated = p.ReadI64();
                else if (id == 9 && t == TType.Bool) n.Active = p.ReadBool();
                else if (id == 11 && t == TType.String) n.NotebookGuid = p.ReadString();
                else if (id == 14 && t == TType.Struct) n.Attributes = NoteAttributes.Read(p);
                else if (id == 13 && t == TType.List)
                {
                    TType element;
                    n.Resources = new List<Resource>();
                    for (int count = p.ReadListBegin(out element); count > 0; count--)
                    {
                        if (element == TType.Struct) n.Resources.Add(Resource.Read(p));
                        else p.Skip(element);
                    }
                }
                else return false;
                return true;
            });
            return n;
        }
    }

    /// <summary>
    /// Only the source URL and source application are kept; the real NoteAttributes has others,
    /// such as author, source and the location fields.
    /// </summary>
    public class NoteAttributes
    {
        public string SourceURL { get; set; }
        public string SourceApplication { get; set; }

        internal void Write(TProtocol p)
        {
            Wire.String(p, 15, SourceURL);
            Wire.String(p, 16, SourceApplication);
            p.WriteFieldStop();
        }

        internal static NoteAttributes Read(TProtocol p)
        {
            NoteAttributes a = new NoteAttributes();
            Wire.ReadStruct(p, (id, t) =>
            {
                if (id == 15 && t == TType.String) a.SourceURL = p.ReadString();
                else if (id == 16 && t == TType.String) a.SourceApplication = p.ReadString();
                else return false;
                return true;
            });
            return a;
        }
    }

    /// <summary>
    /// Resource keeps only its data and MIME type; the real one also has guid, noteGuid, width,
    /// height and attributes.
    /// </summary>
    public class Resource
    {
        public Data Data { get; set; }
        public string Mime { get; set; }

        internal void Write(TProtocol p)
        {
            if (Data != null)
            {
                p.WriteFieldBegin(TType.Struct, 3);
                Data.Write(p);
            }
            Wire.String(p, 4, Mime);
            p.WriteFieldStop();
        }

        internal static Resource Read(TProtocol p)
        {
            Resource r = new Resource();
            Wire.ReadStruct(p, (id, t) =>
            {
                if (id == 3 && t == TType.Struct) r.Data = Data.Read(p);
                else if (id == 4 && t == TType.String) r.Mime = p.ReadString();
                else return false;
                return true;
            });
            return r;
        }
    }

    public class Data
    {
        public byte[] BodyHash { get; set; }
        public int Size { get; set; }
        public byte[] Body { get; set; }

        internal void Write(TProtocol p)
        {
            Wire.Binary(p, 1, BodyHash);
            Wire.I32(p, 2, Size);
            Wire.Binary(p, 3, Body);
            p.WriteFieldStop();
        }

        internal static Data Read(TProtocol p)
        {
            Data d = new Data();
            Wire.ReadStruct(p, (id, t) =>
            {
                if (id == 1 && t == TType.String) d.BodyHash = p.ReadBinary();
                else if (id == 2 && t == TType.I32) d.Size = p.ReadI32();
                else if (id == 3 && t == TType.String) d.Body = p.ReadBinary();
                else return false;
                return true;
            });
            return d;
        }
    }
}
