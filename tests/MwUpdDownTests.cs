using System.Diagnostics;
using Xunit;

namespace Tests;

public class MwUpdDownTests
{
    [Fact]
    public void Downloads_the_named_file_and_nothing_with_one_argument()
    {
        string served = Directory.CreateTempSubdirectory().FullName;
        string target = Directory.CreateTempSubdirectory().FullName;
        byte[] bytes = new byte[5000];
        // A fixed seed gives the same 5000 bytes on every run.
        new Random(7).NextBytes(bytes);
        File.WriteAllBytes(Path.Combine(served, "update.zip"), bytes);

        int port = Run.FreePort();
        using Process server = Run.Start(served, "python3", "-m", "http.server", "--bind", "127.0.0.1", port.ToString());
        try
        {
            // The download must not start before the server accepts connections.
            Run.WaitForPort(port);
            Run.WriteConfig("MwUpdDown", ("url", $"http://127.0.0.1:{port}/"));

            // The third argument is the target folder, given with a trailing slash.
            Run.Dotnet("MwUpdDown", target, "update.zip", target + "/");
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(target, "update.zip")));

            File.Delete(Path.Combine(target, "update.zip"));
            // With only the file name, nothing is downloaded.
            Run.Dotnet("MwUpdDown", target, "update.zip");
            Assert.Empty(Directory.GetFiles(target));
        }
        finally
        {
            // Disposing a Process does not end it, so the server is killed even when an assertion
            // fails.
            server.Kill();
        }
    }
}
