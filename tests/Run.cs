using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Tests;

/// <summary>
/// Runs the programs from this test output folder as a user would, with `dotnet Program.dll`.
/// </summary>
static class Run
{
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void WaitForPort(int port)
    {
        for (int i = 0; i < 300; i++)
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", port);
                return;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new TimeoutException("nothing listens on port " + port);
    }

    /// <summary>
    /// Writes the program's appSettings into its .dll.config beside it.
    /// </summary>
    public static void WriteConfig(string program, params (string key, string value)[] settings)
    {
        string adds = string.Concat(settings.Select(s => $"<add key=\"{s.key}\" value=\"{s.value}\" />"));
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, program + ".dll.config"),
            $"<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>{adds}</appSettings></configuration>");
    }

    /// <summary>
    /// Starts a process in the folder, its output read and dropped.
    /// </summary>
    public static Process Start(string folder, string file, params string[] args)
    {
        var info = new ProcessStartInfo(file) { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string arg in args)
            info.ArgumentList.Add(arg);
        Process process = Process.Start(info)!;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    /// <summary>
    /// Runs the program of this output folder in the folder and waits for it to end.
    /// </summary>
    public static void Dotnet(string program, string folder, params string[] args)
    {
        using Process process = Start(folder, "dotnet", [Path.Combine(AppContext.BaseDirectory, program + ".dll"), .. args]);
        process.WaitForExit();
    }
}
