/*
 * Starts the account server as a python3 process for the test classes that share this fixture and
 * gives them a ServerCommunicateManager pointed at it. The fixture finds the repository root,
 * takes a free port, starts the server, waits for it to accept connections, and kills it on
 * Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TorlaVex.ServerCommunicate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the stub account server with the shipped data on a free port of 127.0.0.1.
/// </summary>
public class ServerFixture : IDisposable
{
    readonly Process server;

    internal ServerCommunicateManager Scm { get; }

    public ServerFixture()
    {
        var root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries' folder, one parent at a time, until a folder holding
        // stubs/account_server.py is found.
        while (!File.Exists(Path.Combine(root, "stubs", "account_server.py")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        // Binding to port 0 lets the OS choose a free port; the listener is stopped at once so the
        // server can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = Process.Start(new ProcessStartInfo("python3", $"stubs/account_server.py {port}")
        {
            WorkingDirectory = root,
            UseShellExecute = false,
            RedirectStandardError = true
        });
        // Standard error is read and discarded so the pipe never fills up and blocks the server.
        server.ErrorDataReceived += (s, e) => { };
        server.BeginErrorReadLine();
        // Polls up to 50 times, 100 ms apart, so the fixture waits about 5 seconds at most; if the
        // server never answers, the fixture goes on anyway.
        for (int i = 0; i < 50 && !Answers(port); i++)
            Thread.Sleep(100);
        Scm = new ServerCommunicateManager($"http://127.0.0.1:{port}/");
    }

    static bool Answers(int port)
    {
        try
        {
            using (new TcpClient("127.0.0.1", port))
                return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        // Kill ends the server process without a clean shutdown.
        server.Kill();
    }
}
