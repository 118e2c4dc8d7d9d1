/*
 * Launches the solution's projects with dotnet run from the repository root, each under its own
 * HOME so documents, certificate stores and packages stay apart. Catalog runs the catalog server
 * on a loopback port and only returns once the server answers, exposing that address as Proxy for
 * Start's http_proxy.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

namespace NotWindowsStore.Tests
{
    // Starts a built program as the README does, with HOME in a new temporary folder unless one is given.
    public static class Programs
    {
        public static string NewHome() => Directory.CreateTempSubdirectory("home").FullName;

        public static Process Start(string project, string home, string proxy = null, string arguments = "")
        {
            // --no-build needs the projects built beforehand; four levels up from the test output
            // folder (tests/bin/Debug/<framework>) is the repository root, against which project
            // paths like stubs/CatalogServer resolve.
            var info = new ProcessStartInfo("dotnet", $"run --no-build --project {project} {arguments}")
            {
                WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "../../../.."),
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.Environment["HOME"] = home;
            info.Environment["http_proxy"] = proxy;
            return Process.Start(info);
        }

        // Types the input, closes standard input and returns all that the program printed.
        public static string Run(string project, string home, string input, string proxy = null)
        {
            using var process = Start(project, home, proxy);
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            // Standard error is drained in the background while standard output is read to the
            // end, so neither pipe can fill up and stall the child.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(60000));
            // Error text is appended after all of the output, whatever order the program actually
            // printed them in.
            return output + error.Result;
        }
    }

    // The catalog stand-in on a free loopback port, serving a catalog written here; Tiles' files are missing.
    public sealed class Catalog : IDisposable
    {
        public readonly string Proxy;
        private readonly Process _server;

        public Catalog()
        {
            var folder = Directory.CreateTempSubdirectory("catalog").FullName;
            object App(int id, string name, string category, string description) => new
            {
                AppId = id, AppName = name, Category = category, CategoryId = category.Length, Description = description,
                DownloadCount = id, UserName = "ann", UploadDate = "2011-10-01", Appx = name + ".appx", Cer = name + ".cer",
            };
            // CategoryId is the category name's length, so Tools and Games both get 5.
            var apps = new[] { App(1, "Calculator", "Tools", "Adds."), App(2, "Tiles", "Games", "Slides."), App(3, "Notes", "Tools", new string('n', 600)) };
            File.WriteAllText(Path.Combine(folder, "catalog.json"), JsonSerializer.Serialize(apps));
            // Only Calculator gets its .appx and .cer on disk, so the server answers NotFound for
            // the other apps' files.
            File.WriteAllBytes(Path.Combine(folder, "Calculator.appx"), [1, 2, 3]);
            File.WriteAllBytes(Path.Combine(folder, "Calculator.cer"), [4, 5]);
            // Port 0 lets the system pick a free port; the listener is stopped straight away so
            // the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Proxy = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Everything after -- goes to the server: the catalog folder becomes args[0], and
            // --urls with the address is left for the web host.
            _server = Programs.Start("stubs/CatalogServer", Programs.NewHome(), null, $"-- {folder} --urls {Proxy}");
            // Reading the server's output in the background keeps it from blocking on a full pipe.
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            using var http = new HttpClient();
            // Polls /App every 300 ms. Tries 0 through 199 are caught, so after about a minute of
            // failures the exception escapes and the constructor throws.
            for (var tries = 0; ; tries++)
            {
                try { http.GetStringAsync(Proxy + "/App").Wait(); break; }
                catch (AggregateException) when (tries < 200) { Thread.Sleep(300); }
            }
        }

        /// <summary>
        /// Killing the whole tree also ends the server that dotnet run started as a child process.
        /// </summary>
        public void Dispose() => _server.Kill(true);
    }
}
