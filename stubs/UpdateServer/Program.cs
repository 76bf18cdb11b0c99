/*
 * Stand-in for the update server that UpdateChecker (001 and 002) asks at start: it answers every
 * GET on 127.0.0.1:<port> with the text of a file (the lines version=, date=, url= or
 * Invalid_License_Key), read anew for each request. Runs point the registry value UpdateURL here.
 *   UpdateServer.exe <port> <file>
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace UpdateServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: UpdateServer.exe <port> <file>");
                Environment.Exit(2);
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[0])));
            listener.Start();
            Console.WriteLine("UpdateServer: http://127.0.0.1:{0}/ serves {1}", args[0], args[1]);

            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    byte[] body = Encoding.UTF8.GetBytes(File.ReadAllText(args[1]));
                    ctx.Response.ContentType = "text/plain; charset=utf-8";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception e)
                {
                    ctx.Response.StatusCode = 500;
                    Console.Error.WriteLine(e.Message);
                }
                ctx.Response.Close();
            }
        }
    }
}
