/*
 * Tests the updater, startup registration and version query against canned responses from a local
 * HttpListener. Network tests wrap their calls in a Serve using block, so each listener is
 * disposed and its fixed port freed before the next test starts. xUnit runs one class's tests one
 * after another, so the static Updater.currentVersionNo is never changed by two tests at once.
 * File tests use a fresh temp folder and delete it at the end.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using EltaNia.Services;
using Microsoft.Win32;
using Xunit;

namespace EltaNia.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// The text 2.0 appears only in the version field, so Replace on it changes the version and
        /// nothing else; the id is sent as a quoted string.
        /// </summary>
        const string Published = "{\"error\":false,\"result\":[{\"id\":\"7\",\"date\":\"2026-12-01T00:00:00+00:00\",\"version\":\"2.0\"}],\"description\":\"published\"}";

        // Serves each path's bytes from 127.0.0.1:8765, where the test App.config points the settings,
        // and lists the paths asked for in requests.
        static HttpListener Serve(Dictionary<string, byte[]> files, List<string> requests = null)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8765/");
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // GetContext throws once the caller's using block disposes the listener, and
                    // returning then ends the background loop.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    byte[] body;
                    // The path is recorded before the lookup, so requests that get a 404 are
                    // counted too.
                    requests?.Add(context.Request.Url.AbsolutePath);
                    if (files.TryGetValue(context.Request.Url.AbsolutePath, out body))
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            });
            return listener;
        }

        static byte[] Zip(Dictionary<string, string> entries)
        {
            var memory = new MemoryStream();
            // The archive must be disposed before ToArray because the zip's central directory is
            // written on dispose; ToArray still works on the MemoryStream it closes.
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create))
                foreach (var entry in entries)
                    using (var writer = new StreamWriter(zip.CreateEntry(entry.Key).Open()))
                        writer.Write(entry.Value);
            return memory.ToArray();
        }

        [Fact]
        public void SetStartupRegistersBradatroAtLogOn()
        {
            const string run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            // Makes sure the Run key exists, so OpenSubKey below cannot return null; this writes
            // to the real current-user registry.
            Registry.CurrentUser.CreateSubKey(run).Close();
            Constants.SetStartup();
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + "Bradatro.exe", Registry.CurrentUser.OpenSubKey(run).GetValue("Bradatro"));
        }

        [Fact]
        public void UpdateCheckPingsAndReadsTheServedVersion()
        {
            using (Serve(new Dictionary<string, byte[]> { { "/version.php", Encoding.UTF8.GetBytes(Published) } }))
            {
                Assert.True(Constants.CheckForInternetConnection());
                var version = ServerQueries.GetVersion();
                Assert.Equal("2.0", version.Result[0].Version);
                // The id is served as the string 7 and read back as the number 7.
                Assert.Equal(7, version.Result[0].Id);
            }
        }

        [Fact]
        public void UpdateRunsOnlyWhenTheServedVersionIsHigherThanAKnownCurrentOne()
        {
            var requests = new List<string>();
            var files = new Dictionary<string, byte[]> { { "/version.php", Encoding.UTF8.GetBytes(Published.Replace("2.0", "1.9")) } };
            var updater = new Updater();
            using (Serve(files, requests))
            {
                // Version compares its parts as integers, so minor 10 beats 9 and 1.10 is higher
                // than the served 1.9; the first run must not update.
                Updater.currentVersionNo = new System.Version(1, 10);
                updater.runUpdate();
                // No version.json stands beside the test host, so the current version is unknown.
                updater.readCurrentVersion();
                // Serve looks up this same dictionary on each request, so the swap changes what
                // the next request gets.
                files["/version.php"] = Encoding.UTF8.GetBytes(Published);
                updater.runUpdate();
            }
            // Two version queries and no package request show that neither run downloaded: the
            // first saw a lower version, the second had no known current one.
            Assert.Equal(new[] { "/version.php", "/version.php" }, requests);
        }

        [Fact]
        public void DownloadFileUnzipsOverTheProgramFolderAndCleansUp()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "temp"));
            Directory.CreateDirectory(Path.Combine(folder, "plugins"));
            File.WriteAllText(Path.Combine(folder, "version.json"), "old");
            File.WriteAllText(Path.Combine(folder, "temp", "stale.txt"), "left by an earlier run");
            // The package replaces version.json, adds a file and a nested file, and holds a
            // plugins entry that clashes with an existing folder.
            var package = Zip(new Dictionary<string, string> { { "version.json", "new" }, { "notes.txt", "added" }, { "data/readme.txt", "in a folder" }, { "plugins", "cannot replace a folder" } });
            using (Serve(new Dictionary<string, byte[]> { { "/Bradatro.zip", package } }))
                Updater.downloadFile(ConfigurationManager.AppSettings["UpdateFile"], folder, "\\TestFile.zip");

            Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "version.json")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(folder, "notes.txt")));
            Assert.Equal("in a folder", File.ReadAllText(Path.Combine(folder, "data", "readme.txt")));
            Assert.True(Directory.Exists(Path.Combine(folder, "plugins")));
            // Files left in temp are not copied into the program folder, and both the downloaded
            // zip and temp itself are removed.
            Assert.False(File.Exists(Path.Combine(folder, "stale.txt")));
            Assert.False(File.Exists(Path.Combine(folder, "TestFile.zip")));
            Assert.False(Directory.Exists(Path.Combine(folder, "temp")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DownloadFileLeavesTheProgramAsItWasWhenThePackageIsMissing()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "version.json"), "old");
            using (Serve(new Dictionary<string, byte[]>()))
                Updater.downloadFile(ConfigurationManager.AppSettings["UpdateFile"], folder, "\\TestFile.zip");

            // When the package request gets a 404, nothing is added: no zip and no temp folder,
            // only the original file.
            Assert.Equal(new[] { Path.Combine(folder, "version.json") }, Directory.GetFileSystemEntries(folder));
            Assert.Equal("old", File.ReadAllText(Path.Combine(folder, "version.json")));
            Directory.Delete(folder, true);
        }
    }
}
