using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelneRix.downloader;
using WelneRix.models;
using Xunit;

namespace WelneRix.Tests
{
    /// <summary>
    /// The page bridge: messages go through ViewRequest.handleFetchQueue with the browser stand-in,
    /// and the replies are read back from what it evaluated.
    /// </summary>
    public class BridgeTests : Fixture
    {
        private readonly WebView webView = new WebView("about:blank", new BrowserSettings());

        /// <summary>
        /// Runs one queue and returns what was evaluated, captured by pointing Console.Out at a
        /// buffer. The finally restores the console even when the handler throws, and the UI thread
        /// context lets work the handler posts run while WaitFor pumps.
        /// </summary>
        private string Evaluated(string queue)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            UseUiThreadContext();
            try
            {
                new ViewRequest().handleFetchQueue(queue, webView);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private JToken Send(string handlerName, object data)
        {
            JObject message = new JObject { ["handlerName"] = handlerName, ["data"] = JToken.FromObject(data), ["callbackId"] = "cb_1" };
            string evaluated = Evaluated(new JArray(message).ToString());
            // The reply is a call to _handleMessageFromObjC whose argument is a JSON string
            // literal holding the JSON message, so it is decoded to a string first and then
            // parsed. The evaluated text serves as the failure message.
            Match reply = Regex.Match(evaluated, @"WebViewJavascriptBridge\._handleMessageFromObjC\((.*)\)");
            Assert.True(reply.Success, evaluated);
            JObject response = JObject.Parse(JsonConvert.DeserializeObject<string>(reply.Groups[1].Value));
            Assert.Equal("cb_1", (string)response["responseId"]);
            return response["responseData"];
        }

        private static Control Find(Form form, string name)
        {
            // Searches nested controls too; Single throws unless exactly one control has the name.
            return form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void PlayOpensThePlayerWhichPlaysEverySegmentThenAnotherVideoAfterItsAdAndSavesTheHistoryOnClose()
        {
            Serve("http://api.videoservice.example/api/videos/3.json", "{\"title\":\"短片\",\"image\":\"http://img.example/3.png\",\"episodes_count\":1}");
            // Two sources are offered and play asks for sohu, so its two segments play and the
            // youku segment is never fetched.
            Serve("http://api.videoservice.example/api/tvs/mp4script/3",
                "<mp4s><mp4 type=\"youku\" name=\"优酷\" logo=\"l\" web_address=\"http://youku.example/3\">" +
                "function definition(hd) return { {url='http://media.example/other.wav', duration=1} } end</mp4>" +
                "<mp4 type=\"sohu\" name=\"搜狐\" logo=\"l\" web_address=\"http://sohu.example/3\">" +
                "function definition(hd) return { {url='http://media.example/a.wav', duration=1}, {url='http://media.example/b.wav', duration=1} } end</mp4></mp4s>");
            Serve("http://media.example/a.wav", Wav(1));
            Serve("http://media.example/b.wav", Wav(1));

            Assert.True((bool)Send("play", new { video_id = 3, episode_id = 0, offset = 0, type = "tv", source_type = "sohu" }));
            PlayForm player = MainForm.playForm;
            Assert.True(player.Visible);
            // A hidden connectTitle marks the player as connected; its text is the failure
            // message.
            Assert.True(WaitFor(() => !Find(player, "connectTitle").Visible, 20000), Find(player, "connectTitle").Text);
            // The label reads 2/2 once the second of the two segments plays.
            Assert.True(WaitFor(() => Find(player, "segmentLabel").Text == "2/2", 20000));
            // Episode id 0 is shown as episode 1 after the title.
            Assert.Equal("短片-第1集", player.Text);
            Assert.DoesNotContain("other.wav", HostLog);

            // Another play while the player is open, with an ad due: the ad runs as an ad, then
            // the video asked for plays in the same player.
            Config.SetValue(Config.AD_CONFIGURATION_KEY, "{\"intervals\":{\"interstitial\":600},\"vendors\":{\"interstitial\":[{\"vendor\":\"pixelmedia-pre\",\"weight\":1,\"key\":\"1,false,http://ads.example/vast\"}]}}");
            // The cached ad configuration is cleared so that the one just stored is read.
            SetStatic(typeof(elleria.ADCommon), "configuration", null);
            Serve("http://ads.example/vast", "<VAST><Ad id=\"ad-2\"><InLine><Impression>http://ads.example/imp</Impression><Creatives><Creative><Linear>" +
                "<MediaFiles><MediaFile type=\"video/mp4\" delivery=\"progressive\" width=\"1\" height=\"1\">http://media.example/ad.wav</MediaFile></MediaFiles></Linear></Creative></Creatives></InLine></Ad></VAST>");
            Serve("http://media.example/ad.wav", Wav(1));
            Serve("http://api.videoservice.example/api/videos/4.json", "{\"title\":\"新片\",\"image\":\"http://img.example/4.png\",\"episodes_count\":1}");
            Serve("http://api.videoservice.example/api/tvs/mp4script/4",
                "<mp4s><mp4 type=\"sohu\" name=\"搜狐\" logo=\"l\" web_address=\"http://sohu.example/4\">" +
                "function definition(hd) return { {url='http://media.example/c.wav', duration=1} } end</mp4></mp4s>");
            Serve("http://media.example/c.wav", Wav(1));
            Assert.True((bool)Send("play", new { video_id = 4, episode_id = 0, offset = 0, type = "tv", source_type = "sohu" }));
            // The second play reuses the open player instead of opening another.
            Assert.Same(player, MainForm.playForm);
            Assert.True(WaitFor(() => HostLog.Contains("GET http://media.example/c.wav"), 20000), HostLog);
            Assert.True(WaitFor(() => player.Text == "新片-第1集"));
            // The impression ping and a completed post to the pixel media tracking path show the
            // ad ran to its end.
            Assert.Contains("GET http://ads.example/imp ", HostLog);
            Assert.Contains("POST http://ads.example/api/pixel/media/video/completed ", HostLog);

            // Closing clears the open player and saves the history, and the test expects just one
            // entry, for video 4.
            player.Close();
            Assert.Null(MainForm.playForm);
            JArray histories = (JArray)Send("histories", new { });
            Assert.Equal(4, (int)histories.Single()["video_id"]);
            Assert.Equal("sohu", (string)histories[0]["source_type"]);
            Assert.Equal(new[] { 0 }, Send("watchedEpisodes", new { video_id = 4 }).Select(e => (int)e));
        }

        [Fact]
        public void HistoriesComeNewestFirstAndWatchedEpisodesOnlyForTheVideoAsked()
        {
            // updated_at 200 against 100 puts new ahead of old; new also carries offset 9.
            Sqlite.ExecuteBySql("insert into watch_histories (video_id,episode_id,title,offset,updated_at) values (1,0,'old',5,100)");
            Sqlite.ExecuteBySql("insert into watch_histories (video_id,episode_id,title,offset,updated_at) values (2,4,'new',9,200)");
            Sqlite.ExecuteBySql("insert into watched_episodes (video_id,episode_id) values (2,4)");
            // The watched episode of video 5 must not show up when video 2 is asked.
            Sqlite.ExecuteBySql("insert into watched_episodes (video_id,episode_id) values (5,1)");

            Assert.Equal(new[] { "new", "old" }, Send("histories", new { }).Select(h => (string)h["title"]));
            Assert.Equal(9, (int)Send("histories", new { })[0]["offset"]);
            Assert.Equal(new[] { 4 }, Send("watchedEpisodes", new { video_id = 2 }).Select(e => (int)e));
        }

        private DownloadTask DownloadThroughTheBridge()
        {
            // One qiyi source whose single segment is 200000 zero bytes.
            Serve("http://api.videoservice.example/api/movies/mp4script/8",
                "<mp4s><mp4 type=\"qiyi\" name=\"奇艺\" logo=\"http://img.example/q.png\" web_address=\"w\">" +
                "function definition(hd) return { {url='http://media.example/m.mp4', duration=10} } end</mp4></mp4s>");
            Serve("http://media.example/m.mp4", new byte[200000]);
            // The reply carries video id 8, matching the script URL.
            Assert.Equal(8, (int)Send("download", new { url = "http://api.videoservice.example/api/movies/mp4script/8?type=qiyi" })["video_id"]);
            DownloadTask task = DownloadTaskManager.SharedManager().FindTask(8, 0);
            Assert.True(WaitFor(() => task.Status == DownloadTaskStatus.Completed));
            return task;
        }

        [Fact]
        public void DownloadStartsATaskThatDownloadsLists()
        {
            DownloadThroughTheBridge();
            JObject listed = (JObject)((JArray)Send("downloads", new { })).Single();
            // The listing takes its name from the source's name attribute and its byte count from
            // the served segment; progress 1.0 means done.
            Assert.Equal("Completed", (string)listed["status"]);
            Assert.Equal("奇艺", (string)listed["name"]);
            Assert.Equal(200000, (long)listed["bytes"]);
            Assert.Equal(1.0, (double)listed["progress"]);
        }

        [Fact]
        public void StopAndResumeActOnTheTaskAsked()
        {
            DownloadTask task = DownloadThroughTheBridge();
            // Marking the finished task Failed gives stopDownload an unfinished task, which the
            // test expects to turn Stopped.
            task.Status = DownloadTaskStatus.Failed;
            Assert.True((bool)Send("stopDownload", new { video_id = 8, episode_id = 0 }));
            Assert.Equal(DownloadTaskStatus.Stopped, task.Status);
            Assert.True((bool)Send("resumeDownload", new { video_id = 8, episode_id = 0 }));
            Assert.True(WaitFor(() => task.Status == DownloadTaskStatus.Completed));
            // A video with no task answers false.
            Assert.False((bool)Send("stopDownload", new { video_id = 9, episode_id = 0 }));
        }

        [Fact]
        public void RemoveTakesTheTaskOffTheListAndDeletesItsFolder()
        {
            DownloadTask task = DownloadThroughTheBridge();
            // The folder path is taken while the task is still listed.
            string folder = Path.Combine(DownloadTaskManager.SharedManager().DownloadFolderRootPath, task.SaveFolderName);
            Assert.True((bool)Send("removeDownload", new { video_id = 8, episode_id = 0 }));
            Assert.Empty((JArray)Send("downloads", new { }));
            // Polled rather than checked once, since the folder may be deleted after the reply.
            Assert.True(WaitFor(() => !Directory.Exists(folder)));
        }

        [Fact]
        public void AnEmptyOrMalformedQueueAndAnUnknownHandlerDoNothing()
        {
            // An empty string, an empty array, truncated JSON and an unknown handler each evaluate
            // nothing, so no reply is sent.
            Assert.Equal("", Evaluated(""));
            Assert.Equal("", Evaluated("[]"));
            Assert.Equal("", Evaluated("[{\"handlerName\":"));
            Assert.Equal("", Evaluated("[{\"handlerName\":\"nothing\",\"data\":{},\"callbackId\":\"cb_2\"}]"));
        }
    }
}
