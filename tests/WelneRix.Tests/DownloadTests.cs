/*
 * Tests downloads driven by a Lua script. The tests read segments from the script and run a full
 * download that is saved, then loaded back after the manager is cleared. They resume a partial
 * segment with a Range request, or from the start when a proxy strips the header. A last test
 * restarts a download in which one segment has changed size and another answers a short page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using HostStandIn;
using WelneRix.downloader;
using Xunit;

namespace WelneRix.Tests
{
    public class DownloadTests : Fixture
    {
        /// <summary>
        /// Video 7, episode 2 of a tv entry; the download folder comes out as tvs-7-2-.
        /// </summary>
        private const string ScriptUrl = "http://api.videoservice.example/api/tvs/mp4script/7?episode_id=2";

        /// <summary>
        /// With hd the script lists two segments, and the test expects the second one's {{PENDING}}
        /// placeholder to be filled from segmentUrl(1). Without hd it lists one 50-second segment.
        /// It also sets a download header and a suffix as globals.
        /// </summary>
        private static readonly string Script = @"
downloadHeader = { [""User-Agent""] = ""ScriptAgent/2"" }
downloadSuffix = ""ts""
function definition(hd)
  if hd then
    return { {url=""http://media.example/hd0.ts"", duration=30, bytes=0}, {url=""{{PENDING}}"", duration=20, bytes=0} }
  end
  return { {url=""http://media.example/sd0.ts"", duration=50, bytes=0} }
end
function segmentUrl(i) return ""http://media.example/hd"" .. i .. "".ts"" end
";

        /// <summary>
        /// Deterministic bytes: byte i is i*7+seed cut to 8 bits, so seed 1 gives 1, 8, 15, and
        /// different seeds give files that can be told apart.
        /// </summary>
        private static byte[] Segment(int size, byte seed)
        {
            return Enumerable.Range(0, size).Select(i => (byte)(i * 7 + seed)).ToArray();
        }

        private void ServeVideo()
        {
            // The script sits in CDATA so its quotes and brackets pass through the XML unchanged.
            Serve("http://api.videoservice.example/api/tvs/mp4script/7", "<mp4s><mp4 type=\"youku\" name=\"优酷\" logo=\"http://img.example/y.png\" web_address=\"http://y.example\"><![CDATA[" + Script + "]]></mp4></mp4s>");
            Serve("http://media.example/hd0.ts", Segment(150000, 1));
            Serve("http://media.example/hd1.ts", Segment(120000, 2));
            // Clarity 1 makes the download take the hd branch.
            models.Config.SetValue("clarity", "1");
        }

        private static string Folder(DownloadTask task)
        {
            return Path.Combine(DownloadTaskManager.SharedManager().DownloadFolderRootPath, task.SaveFolderName);
        }

        [Fact]
        public void TheScriptGivesSegmentsPendingUrlsGlobalsAndTheDefinitionClarityChooses()
        {
            LuaScript lua = new LuaScript();
            // With clarity left at its default, the sd list is used.
            lua.ExecuteScriptEncrypted(Script);
            Assert.Equal(new List<string> { "http://media.example/sd0.ts" }, lua.UrlSegments);
            Assert.Equal(50, lua.GetDurationOfSegmentAt(0));

            lua.clarity = 1;
            lua.ExecuteScriptEncrypted(Script);
            Assert.Equal(2, lua.GetSegmentsCount());
            Assert.Equal("http://media.example/hd1.ts", lua.GetUrlOfSegmentAt(1));
            Assert.Equal(20, lua.GetDurationOfSegmentAt(1));
            // Index 5 lies past both segments and still gives 0.
            Assert.Equal(0, lua.GetVideoByteOfSegmentAt(5));
            Assert.Equal("ScriptAgent/2", lua.GetHttpHeaders());
            Assert.Equal("ts", lua.ReadGlobal("downloadSuffix"));
            Assert.Null(lua.ReadGlobal("definition"));

            LuaScript broken = new LuaScript();
            // Text that is not Lua leaves no segments instead of throwing.
            broken.ExecuteScriptEncrypted("this is not lua");
            Assert.Equal(0, broken.GetSegmentsCount());
        }

        [Fact]
        public void ADownloadEndsCompletedWithItsSegmentsAndDescriptionAndLoadsBackAfterARestart()
        {
            ServeVideo();
            // No type is given, so youku, the only source in the list, is used.
            DownloadTask task = DownloadTaskManager.SharedManager().StartTaskByMp4ScriptUrl(ScriptUrl);
            Assert.True(WaitFor(() => task.Status == DownloadTaskStatus.Completed, 30000), task.Status.ToString());
            string folder = Folder(task);
            Assert.Equal("tvs-7-2-", task.SaveFolderName);
            Assert.Equal(Segment(150000, 1), File.ReadAllBytes(Path.Combine(folder, "0.ts")));
            Assert.Equal(Segment(120000, 2), File.ReadAllBytes(Path.Combine(folder, "1.ts")));
            Assert.True(File.Exists(Path.Combine(folder, "task.ds")));

            // Clearing the manager makes the next SharedManager load the task back from disk.
            DownloadTaskManager.SharedManager().clearSharedManager();
            DownloadTask loaded = DownloadTaskManager.SharedManager().FindTask(7, 2);
            Assert.Equal(DownloadTaskStatus.Completed, loaded.Status);
            Assert.Equal("youku", loaded.SourceType);
            // The 150000 and 120000 bytes of the two segments.
            Assert.Equal(270000, loaded.DiskSpaceUsedInBytes);

            DownloadTaskManager.SharedManager().RemoveTask(7, 2);
            Assert.True(WaitFor(() => !Directory.Exists(folder)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AStoppedDownloadResumesEachPartialSegmentWithARangeRequestOrStartsItOverWhenTheServerIgnoresIt(bool rangeIgnored)
        {
            ServeVideo();
            // A probe task gives the folder name, so a 60000-byte partial 0.ts can be placed
            // before the real task starts.
            DownloadTask probe = new DownloadTask(ScriptUrl + "&type=youku");
            string folder = Path.Combine(DownloadTaskManager.SharedManager().DownloadFolderRootPath, probe.SaveFolderName);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "0.ts"), Segment(150000, 1).Take(60000).ToArray());

            // The previous proxy is kept and restored, and the listener stopped, even if the wait
            // fails.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            TcpListener listener = RangeIgnoringProxy();
            if (rangeIgnored)
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                DownloadTask task = DownloadTaskManager.SharedManager().StartTaskByMp4ScriptUrl(ScriptUrl + "&type=youku");
                Assert.True(WaitFor(() => task.Status == DownloadTaskStatus.Completed, 30000), task.Status.ToString());
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
            // The range starts at the partial length of 60000. When the proxy strips it, the
            // logged request line ends right after HTTP/1.1, and both runs end with all 150000
            // bytes.
            Assert.Contains("GET http://media.example/hd0.ts HTTP/1.1" + (rangeIgnored ? Environment.NewLine : " Range: bytes=60000-"), HostLog);
            Assert.Equal(Segment(150000, 1), File.ReadAllBytes(Path.Combine(folder, "0.ts")));
        }

        /// <summary>
        /// A proxy in front of the host stand-in that drops the Range header, as a server that
        /// ignores ranges answers.
        /// </summary>
        private static TcpListener RangeIgnoringProxy()
        {
            Uri host = new Uri(Environment.GetEnvironmentVariable("http_proxy"));
            // Port 0 lets the system choose a free port, read later from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        // Accept throws once the listener is stopped, which ends the thread.
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    using (client)
                    using (TcpClient upstream = new TcpClient(host.Host, host.Port))
                    {
                        NetworkStream stream = client.GetStream();
                        StringBuilder head = new StringBuilder();
                        // Header lines are copied up to the blank line that ends them, dropping
                        // any Range line whatever its letter case; no body is forwarded.
                        for (string line = HostServer.ReadLine(stream); !string.IsNullOrEmpty(line); line = HostServer.ReadLine(stream))
                        {
                            if (!line.StartsWith("Range:", StringComparison.OrdinalIgnoreCase))
                                head.Append(line).Append("\r\n");
                        }
                        byte[] bytes = Encoding.ASCII.GetBytes(head.Append("\r\n").ToString());
                        upstream.GetStream().Write(bytes, 0, bytes.Length);
                        // The answer is copied back as it arrives until the upstream closes.
                        upstream.GetStream().CopyTo(stream);
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void ARestartedSegmentIsFetchedWholeWhenItsSizeChangedAndKeptWhenTheRetryIsShort()
        {
            ServeVideo();
            DownloadTask task = DownloadTaskManager.SharedManager().StartTaskByMp4ScriptUrl(ScriptUrl);
            Assert.True(WaitFor(() => task.Status == DownloadTaskStatus.Completed, 30000), task.Status.ToString());
            string folder = Folder(task);
            // Marked Failed and stopped so the reload below has an unfinished task to restart.
            task.Status = DownloadTaskStatus.Failed;
            task.Stop();

            // Segment 0 has a new size on the server; segment 1 now answers with a short page.
            File.WriteAllBytes(Path.Combine(folder, "0.ts"), Segment(150000, 1).Take(60000).ToArray());
            File.WriteAllBytes(Path.Combine(folder, "1.ts"), Segment(120000, 2).Take(60000).ToArray());
            Serve("http://media.example/hd0.ts", Segment(140000, 3));
            Serve("http://media.example/hd1.ts", "<html>expired</html>");
            // On reload, segment 0's new size of 140000 no longer fits its 60000-byte partial, so
            // it is fetched whole. Segment 1's retry gets a short page, so its partial is kept and
            // the task ends Failed.
            DownloadTaskManager.SharedManager().clearSharedManager();
            DownloadTask loaded = DownloadTaskManager.SharedManager().FindTask(7, 2);
            Assert.True(WaitFor(() => loaded.Status == DownloadTaskStatus.Failed, 30000), loaded.Status.ToString());
            Assert.Equal(Segment(140000, 3), File.ReadAllBytes(Path.Combine(folder, "0.ts")));
            Assert.Equal(Segment(120000, 2).Take(60000), File.ReadAllBytes(Path.Combine(folder, "1.ts")));
        }
    }
}
