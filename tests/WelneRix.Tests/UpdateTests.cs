/*
 * Checks the jobs run at start against canned responses registered with Serve, by reading the
 * saved configuration, the files under the application data folder and the requests in HostLog.
 * The tests cover the channel menu, the client version check with its installer download, the
 * local web files and the ad configuration. A saved menu, web version or ad configuration must
 * only be replaced by a well-formed answer. Where no completion callback exists, the tests wait a
 * fixed time before checking that nothing changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WelneRix.elleria;
using WelneRix.models;
using Xunit;

namespace WelneRix.Tests
{
    /// <summary>
    /// The jobs that run at start: the menu, the client update, the web-file update and the ad
    /// configuration.
    /// </summary>
    public class UpdateTests : Fixture
    {
        private const string MenuUrl = "http://menu.example/api/mac/menu.json";

        /// <summary>
        /// Returns the texts of the channel panel's direct child controls in their order, which is
        /// how each menu test reads the menu that was built.
        /// </summary>
        private static string[] MenuTitles(MainForm form)
        {
            Control panel = form.Controls.Find("channelPanel", true).Single();
            return panel.Controls.Cast<Control>().Select(c => c.Text).ToArray();
        }

        [Fact]
        public void TheServedMenuIsSavedAndShownOnTheNextStartAndABrokenOneFallsBackToTheBuiltIn()
        {
            string menu = "{\"status\":\"success\",\"data\":[{\"title\":\"新闻\",\"type\":\"menu\",\"url\":\"#channel/news\"}]}";
            Serve(MenuUrl, menu);
            MainForm first = new MainForm();
            first.Show();
            // The first start still shows the built-in menu: the served one is only saved in the
            // background and is used from the next start on.
            Assert.Contains("电影", MenuTitles(first));
            Assert.True(WaitFor(() => Config.GetValue("main_form_menu_key") == menu));

            MainForm second = new MainForm();
            second.Show();
            Assert.Equal(new[] { "新闻" }, MenuTitles(second));
            int x = 0, y = 0, w = 0, h = 0;
            // The second form must return true for a javascript:void(0) popup target.
            Assert.True(second.OnBeforePopup(null, "javascript:void(0)", ref x, ref y, ref w, ref h));

            // A saved value that does not parse makes the next form build the built-in menu. The
            // saved value is then overwritten by the served success response, even though this
            // form is never shown.
            Config.SetValue("main_form_menu_key", "{broken");
            MainForm third = new MainForm();
            Assert.Contains("电视剧", MenuTitles(third));
            Assert.StartsWith("{\"status\":\"success\"", Config.GetValue("main_form_menu_key"));
        }

        [Theory]
        [InlineData("1.0.0.10", true)]
        [InlineData("1.0.0.9", false)]
        public void AClientUpdateIsOfferedOnlyForAHigherVersionAndItsFileDownloads(string version, bool offered)
        {
            Client.Client_Version = "1.0.0.9";
            // 300000 zero bytes stand in for the installer, so both the byte counter and the
            // reported size can be checked exactly.
            Serve("http://updates.example/WelneRixSetup.exe", new byte[300000]);
            Serve("http://config.example/api/configurations/yingshi_windows_version.json",
                "{\"version\":\"" + version + "\",\"whatisnew\":\"new\",\"downurl\":\"http://updates.example/WelneRixSetup.exe\"}");
            JObject offer = null;
            new ClientUpgrade().CheckVersion(info => offer = info);
            Thread.Sleep(1500);
            Assert.Equal(offered, WaitFor(() => offer != null, 3000));
            if (!offered)
                return;

            HttpDownload download = new HttpDownload();
            string path = Path.Combine(Root, "setup.exe");
            download.DownloadAsync(Convert.ToString(offer["downurl"]), path);
            Assert.True(WaitFor(() => download.totalDownloadedByte == 300000));
            Assert.Equal(300000, download.fileSize);
        }

        [Fact]
        public void TheDownloadOfTheInstallerEndsOnlyOnceEveryByteIsIn()
        {
            // The download address is never served. The test drives progress itself by setting the
            // private download's counters through reflection, while the form's private timer keeps
            // polling them.
            UpgradeForm form = new UpgradeForm(JObject.Parse("{\"whatisnew\":\"new\",\"downurl\":\"http://updates.example/none.exe\"}"));
            form.Show();
            ((Button)form.Controls.Find("updateBtn", true).Single()).PerformClick();
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            HttpDownload download = (HttpDownload)typeof(UpgradeForm).GetField("download", flags).GetValue(form);
            System.Timers.Timer timer = (System.Timers.Timer)typeof(UpgradeForm).GetField("timer", flags).GetValue(form);
            Thread.Sleep(500);

            // 4.77 MB of 4.77 MB, with 2000 bytes still to come: the installer is not started yet.
            download.fileSize = 5000000;
            download.totalDownloadedByte = 4998000;
            Assert.True(WaitFor(() => form.Controls.Find("progressLabel", true).Single().Text == "4.77M/4.77M"));
            Thread.Sleep(1500);
            // After a further 1.5 seconds the timer must still run, because the bytes are still
            // short of the size even though the label looks complete.
            Assert.True(timer.Enabled);

            download.totalDownloadedByte = 5000000;
            // Once the counter equals the size, the timer is stopped.
            Assert.True(WaitFor(() => !timer.Enabled, 5000));
        }

        [Fact]
        public void ALocallyKeptPageIsAnsweredWithTheWholeFile()
        {
            MainForm form = new MainForm();
            // The page is written under the src folder of the application data, which is where a
            // request for the web root is expected to be answered from.
            File.WriteAllText(Path.Combine(Util.ApplicationDataPath, "src", "index.html"), "<html>local</html>");
            LocalAnswer answer = new LocalAnswer();
            form.OnBeforeResourceLoad(null, answer);
            Assert.Equal("<html>local</html>", new StreamReader(answer.Stream).ReadToEnd());
        }

        /// <summary>
        /// Serves as both the response and its request, with Request returning itself, so that a
        /// single object can answer a request for the web root and capture the stream the form
        /// responds with.
        /// </summary>
        private class LocalAnswer : CefSharp.IRequestResponse, CefSharp.IRequest
        {
            public Stream Stream;
            public CefSharp.IRequest Request { get { return this; } }
            public string Url { get { return Util.WEB_ROOT; } }

            public void RespondWith(Stream stream, string mimeType)
            {
                Stream = stream;
            }
        }

        [Fact]
        public void TheManualDownloadLinkOpensTheDownloadAddressInTheBrowser()
        {
            string opened = Path.Combine(Root, "opened.txt"), browser = Path.Combine(Root, "browser.sh");
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> \"" + opened + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
            Environment.SetEnvironmentVariable("BROWSER", browser);
            UpgradeForm form = new UpgradeForm(JObject.Parse("{\"whatisnew\":\"new\",\"downurl\":\"http://updates.example/setup.exe\"}"));
            form.Show();
            ((Button)form.Controls.Find("manualUpdateBtn", true).Single()).PerformClick();
            Assert.True(WaitFor(() => File.Exists(opened) && File.ReadAllText(opened) == "http://updates.example/setup.exe\n"));
        }

        [Fact]
        public void WebFilesAreUpdatedVersionByVersionAndAMissingDiffOrAnEscapingEntryKeepsTheOldOnes()
        {
            string src = Path.Combine(Util.ApplicationDataPath, "src");
            // Copying the bundled files records web version 37, the base from which the update
            // steps one version at a time.
            new Upgrade().copyFilesToApplicationData();
            Assert.Equal("37", Config.GetValue("web_version"));

            Serve("http://updates.example/mac-releases/version.txt", "38");
            // The diff lists one path per line, relative to src; each path is fetched from under
            // the version's src folder.
            Serve("http://updates.example/mac-releases/38/diff.txt", "/index.html\n/js/app.js\n");
            Serve("http://updates.example/mac-releases/38/src/index.html", "<html>38</html>");
            Serve("http://updates.example/mac-releases/38/src/js/app.js", "var v = 38;");
            // The js folder must exist beforehand: the 39 step shows that a file whose folder is
            // new cannot be written.
            Directory.CreateDirectory(src + "/js");
            bool completed = false;
            // Two connections to a host, as the program has until the download manager starts:
            // the files fetched must give theirs back for the next request to get through.
            System.Net.ServicePoint connections = System.Net.ServicePointManager.FindServicePoint(new Uri("http://updates.example/"), System.Net.WebRequest.DefaultWebProxy);
            connections.ConnectionLimit = 2;
            try
            {
                new Upgrade().doCheckVersion(() => completed = true);
                Assert.True(WaitFor(() => completed));
                // With the limit at two, this extra request only gets through if the update's own
                // requests have released their connections.
                Assert.Equal("38", HttpRequest.DoGet("http://updates.example/mac-releases/version.txt").Content);
            }
            finally
            {
                // Restored in finally so that later tests are not held to two connections.
                connections.ConnectionLimit = System.Net.ServicePointManager.DefaultConnectionLimit;
            }
            Assert.Equal("<html>38</html>", File.ReadAllText(src + "/index.html"));
            Assert.Equal("var v = 38;", File.ReadAllText(src + "/js/app.js"));
            Assert.Equal("38", Config.GetValue("web_version"));

            // A file that cannot be written (its folder is new) fails the version.
            Serve("http://updates.example/mac-releases/version.txt", "39");
            Serve("http://updates.example/mac-releases/39/diff.txt", "/index.html\n/fonts/a.woff\n");
            Serve("http://updates.example/mac-releases/39/src/index.html", "<html>39</html>");
            Serve("http://updates.example/mac-releases/39/src/fonts/a.woff", "font");
            new Upgrade().doCheckVersion(() => { });
            // Waits until the font file has been requested, then until the run has removed its
            // src_temporary folder. Only then are the version and the old index.html checked to be
            // unchanged.
            Assert.True(WaitFor(() => HostLog.Contains("39/src/fonts/a.woff")));
            Assert.True(WaitFor(() => !Directory.Exists(src + "_temporary")));
            Assert.Equal("38", Config.GetValue("web_version"));
            Assert.Equal("<html>38</html>", File.ReadAllText(src + "/index.html"));

            // The entry climbs out of src, so nothing may be written beside it in the application
            // data folder.
            Serve("http://updates.example/mac-releases/39/diff.txt", "/../escaped.html\n");
            Serve("http://updates.example/mac-releases/39/src/../escaped.html", "no");
            new Upgrade().doCheckVersion(() => { });
            // Version 40 has no diff served, so this step must fail as well and leave version 38
            // in place.
            Serve("http://updates.example/mac-releases/version.txt", "40");
            new Upgrade().doCheckVersion(() => { });
            // Neither run reports completion here, so the test waits a fixed time before checking
            // that nothing changed.
            Thread.Sleep(2000);
            Assert.Equal("38", Config.GetValue("web_version"));
            Assert.False(File.Exists(Path.Combine(Util.ApplicationDataPath, "escaped.html")));
            Assert.Equal("<html>38</html>", File.ReadAllText(src + "/index.html"));
        }

        [Fact]
        public void TheAdConfigurationIsSavedAndAMalformedOneKeepsTheSavedOne()
        {
            string configuration = "{\"vendors\":{\"interstitial\":[{\"vendor\":\"pixelmedia-pre\",\"weight\":1,\"key\":\"5,false,http://ads.example/vast\"}]}}";
            Serve("http://ads.example/api/sites", configuration);
            new ADCommon().loadSiteConfiguration();
            Assert.True(WaitFor(() => Config.GetValue("ad_configuration_key") == configuration));
            // The request sent to the ad server must carry YOUR_API_KEY as its key field.
            Assert.Contains("\"key\":\"YOUR_API_KEY\"", HostLog);

            Serve("http://ads.example/api/sites", "{malformed");
            new ADCommon().loadSiteConfiguration();
            // No callback signals the end of the load, so the test waits before checking that the
            // malformed answer left the saved configuration as it was.
            Thread.Sleep(1500);
            Assert.Equal(configuration, Config.GetValue("ad_configuration_key"));
        }
    }
}
