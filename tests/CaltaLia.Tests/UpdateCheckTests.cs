using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using FennoTo.License;
using Xunit;

namespace CaltaLia.Tests
{
    // The update check's request and its reading of the reply, against the update stand-in that
    // UpdateURL in the registry points at. UpdateCheck itself cannot run under Mono: its body calls
    // System.Windows.MessageBox (PresentationFramework), so Mono cannot compile it and the call
    // throws before its first line. Its request and reading run here as it makes them, through
    // UpdateChecker's GetHTMLFile and GetValueFromUpdateInfo; no box opens and no licence server is
    // called.
    [Collection("registry")]
    public class UpdateCheckTests : IDisposable
    {
        readonly string _oldUrl = Settings.PerMachine.UpdateURL;
        readonly string _file = Path.GetTempFileName();
        Process _server;

        public void Dispose()
        {
            if (_server != null)
            {
                _server.Kill();
                _server.Dispose();
            }
            File.Delete(_file);
            Settings.PerMachine.UpdateURL = _oldUrl;
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void StartUpdateServer(string reply)
        {
            File.WriteAllText(_file, reply);
            int port = FreePort();
            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(UpdateCheckTests).Assembly.CodeBase).LocalPath), "UpdateServer.exe");
            string args = port + " \"" + _file + "\"";
            var psi = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
                : new ProcessStartInfo(exe, args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            _server = Process.Start(psi);
            _server.StandardOutput.ReadLine(); // written once it listens
            Settings.PerMachine.UpdateURL = "http://127.0.0.1:" + port + "/update.txt?os={0}";
        }

        static object Call(string name, params object[] args)
        {
            return typeof(UpdateChecker).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        // As UpdateCheck asks: UpdateURL takes the OS information, the reply is read line by line.
        static List<string> FetchUpdateInfo()
        {
            string url = string.Format(Settings.PerMachine.UpdateURL, Uri.EscapeUriString("10.0.19045.0.0.1.9"));
            string reply = (string)Call("GetHTMLFile", "BrabeLia.MainUI", url);
            return new List<string>(reply.Replace("\r\n", "\n").Split('\n'));
        }

        [Fact]
        public void ReplyOfTheUpdateServerIsRead()
        {
            // This build's own version: not newer, so UpdateCheck would open no box.
            string version = typeof(UpdateChecker).Assembly.GetName().Version.ToString();
            StartUpdateServer("Version=" + version + "\r\ndate=2026/01/15\r\nurl=http://localhost/setup.exe\r\nversion=99.0\r\n");

            List<string> info = FetchUpdateInfo();

            // Keys match in any case and the first line wins.
            Assert.Equal(version, Call("GetValueFromUpdateInfo", info, "version"));
            Assert.Equal("2026/01/15", Call("GetValueFromUpdateInfo", info, "date"));
            Assert.Equal("http://localhost/setup.exe", Call("GetValueFromUpdateInfo", info, "url"));
        }

        [Fact]
        public void UnreachableUpdateServerFailsTheRequest()
        {
            // UpdateCheck drops this error and reports no update.
            Settings.PerMachine.UpdateURL = "http://127.0.0.1:" + FreePort() + "/update.txt?os={0}";

            var e = Assert.Throws<TargetInvocationException>(() => FetchUpdateInfo());
            Assert.IsType<WebException>(e.InnerException);
        }
    }
}
