/*
 * Prepares the program's environment once for every test class in the "Program" collection: xunit
 * creates one fixture before the first of those tests and disposes it after the last. The
 * constructor publishes the service URL and imager input file through environment variables,
 * copies the scanner libraries into the folder the program loads them from, removes the
 * registration key and the local database, then starts Server.exe under mono and waits until it
 * answers. StartServer and StopServer are public so a test can stop and restart the server;
 * Dispose stops it only if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using AllaRia.ScanLib;
using AllaRia2;
using Microsoft.Win32;
using Xunit;

namespace AllaRia.Tests
{
    /// <summary>
    /// The program as it starts on a fresh terminal: the service stand-in on this machine (its own working folder),
    /// the scanner plug-in in \Windows\Scanner, no registration in the registry and no database yet.
    /// Needs MONO_IOMAP=all (the program's backslash paths) and a display for the screens.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        /// <summary>
        /// Static, so every fixture and test in the process uses the same port, chosen once when
        /// the type is first used.
        /// </summary>
        public static readonly string ServiceUrl = "http://127.0.0.1:" + FreePort();
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A new GUID per run keeps the server's files from earlier runs out of this one.
        /// </summary>
        public readonly string ServerDir = Path.Combine(Path.GetTempPath(), "allaria-server-" + Guid.NewGuid().ToString("N"));
        public readonly string ImagerInput = Path.GetTempFileName();
        private Process server;

        public ProgramFixture()
        {
            Environment.SetEnvironmentVariable("ALLARIA_SERVICE_URL", ServiceUrl);
            Environment.SetEnvironmentVariable("IMAGER_INPUT", ImagerInput);
            // A relative backslash path, resolved from the working directory; the copies overwrite
            // any from an earlier run.
            Directory.CreateDirectory("\\Windows\\Scanner");
            foreach (string lib in new[] { "Scanner.dll", "M3Sdk.dll" })
                File.Copy(Path.Combine(Bin, lib), "\\Windows\\Scanner\\" + lib, true);
            // The false argument makes a missing key no error, so a first run on a clean machine
            // works.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\AllaRia2", false);
            File.Delete(Path.Combine(Bin, "local.sdf"));
            Directory.CreateDirectory(ServerDir);
            StartServer();
        }

        public void StartServer()
        {
            // The server gets the URL with a trailing slash as its only argument and runs in
            // ServerDir, where its files are written.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "Server.exe") + "\" " + ServiceUrl + "/")
            {
                WorkingDirectory = ServerDir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Stdout is redirected, so it is read asynchronously to keep the pipe from filling and
            // stalling the server.
            server.BeginOutputReadLine();
            // Up to 100 tries 100 ms apart, about 10 s: the first answered /speedtest request
            // returns, a WebException means not listening yet, any other exception ends the start.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new WebClient().OpenRead(ServiceUrl + "/speedtest")) return;
                }
                catch (WebException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new Exception("the service stand-in did not start");
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the server can
            // bind it.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void StopServer()
        {
            // Waiting for exit after the kill makes sure the process is gone before a restart
            // binds the same port.
            server.Kill();
            server.WaitForExit();
        }

        public void Dispose()
        {
            // A test may have stopped the server itself; Kill on an exited process is avoided.
            if (!server.HasExited)
                StopServer();
            File.Delete(ImagerInput);
        }
    }

    /// <summary>
    /// Tests marked [Collection("Program")] share one ProgramFixture and do not run in parallel
    /// with each other.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
