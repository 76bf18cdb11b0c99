// Stand-in for the Thrift runtime's THttpClient(Uri), as ENConnect uses it: what the protocol writes is
// collected, Flush POSTs it to the URL as application/x-thrift, and the answer's body is what Read gives.
using System;
using System.IO;
using System.Net;

namespace Thrift.Transport
{
    public class THttpClient : TTransport
    {
        private readonly Uri _uri;
        private MemoryStream _output = new MemoryStream();
        private Stream _input = Stream.Null;

        public THttpClient(Uri uri)
        {
            _uri = uri;
        }

        public override int Read(byte[] buf, int off, int len)
        {
            return _input.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            _output.Write(buf, off, len);
        }

        public override void Flush()
        {
            byte[] body = _output.ToArray();
            _output = new MemoryStream();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_uri);
            request.Method = "POST";
            request.ContentType = "application/x-thrift";
            request.Accept = "application/x-thrift";
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }

            // An HTTP error status throws a WebException here, before anything is read.
            MemoryStream answer = new MemoryStream();
            using (WebResponse response = request.GetResponse())
            using (Stream s = response.GetResponseStream())
            {
                s.CopyTo(answer);
            }
            answer.Position = 0;
            _input = answer;
        }
    }
}
