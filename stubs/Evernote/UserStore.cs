// Stand-in for the Evernote SDK's Evernote.EDAM.UserStore: the version constants and the UserStore client
// calls that ElriVia's ENConnect makes (checkVersion, getUser), sent over the given Thrift protocol.
using Evernote.EDAM.Type;
using Thrift.Protocol;

namespace Evernote.EDAM.UserStore
{
    public static class Constants
    {
        public const short EDAM_VERSION_MAJOR = 1;
        public const short EDAM_VERSION_MINOR = 25;
    }

    public static class UserStore
    {
        public class Client
        {
            private readonly TProtocol _p;

            public Client(TProtocol protocol)
            {
                _p = protocol;
            }

            public bool checkVersion(string clientName, short edamVersionMajor, short edamVersionMinor)
            {
                bool ok = false;
                Wire.Call(_p, "checkVersion", () =>
                {
                    Wire.String(_p, 1, clientName);
                    Wire.I16(_p, 2, edamVersionMajor);
                    Wire.I16(_p, 3, edamVersionMinor);
                }, (id, t) =>
                {
                    if (id != 0 || t != TType.Bool) return false;
                    ok = _p.ReadBool();
                    return true;
                });
                return ok;
            }

            public User getUser(string authenticationToken)
            {
                User user = null;
                Wire.Call(_p, "getUser", () => Wire.String(_p, 1, authenticationToken), (id, t) =>
                {
                    // Only field 0 is read; the real getUser throws EDAMUserException or
                    // EDAMSystemException from the reply's exception fields.
                    if (id != 0 || t != TType.Struct) return false;
                    user = User.Read(_p);
                    return true;
                });
                return user;
            }
        }
    }
}
