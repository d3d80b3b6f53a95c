/*
 * Takes the JSON text of the page's message queue, turns each message's handlerName into a closure
 * with FindHandler, runs that closure through RunOnUiThread and, when it finishes and a callbackId
 * came with it, writes the result back into the page with EvaluateScript. The handlers work on
 * state outside this class: the static MainForm.playForm, the manager from
 * DownloadTaskManager.SharedManager() and SQLite tables read through Sqlite.FindAllBySql. Replies
 * are built as JSON here: task fields by TaskInfo, table rows by Rows, and plain true or false
 * from Play and WithTask. Messages run in array order, each one finishing before the next starts.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using CefSharp.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelneRix.downloader;

namespace WelneRix
{
    /// <summary>
    /// The native side of the page bridge: each queued message {handlerName, data, callbackId} runs
    /// its handler on the UI thread, and a message with a callbackId gets
    /// {responseId, responseData} back through WebViewJavascriptBridge._handleMessageFromObjC.
    /// </summary>
    class ViewRequest
    {
        public void handleFetchQueue(string queueJson, WebView webView)
        {
            JArray messages;
            try
            {
                // Malformed JSON throws and is caught below; valid JSON that is an object or a
                // scalar gives null through the cast and is caught by the check after it.
                messages = JsonConvert.DeserializeObject(queueJson) as JArray;
            }
            catch (Exception)
            {
                return;
            }
            if (messages == null)
            {
                return;
            }
            foreach (JToken message in messages)
            {
                JObject item = message as JObject;
                if (item == null)
                {
                    continue;
                }
                string handlerName = Convert.ToString(item["handlerName"]);
                // With no data, or data that is not an object, handlers read missing keys;
                // Convert.ToInt32 turns those into 0.
                JObject data = item["data"] as JObject ?? new JObject();
                JToken responseData = null;
                // handled stays false when the name is unknown or the handler throws, and then no
                // reply is sent even though a callbackId was given.
                bool handled = false;
                try
                {
                    Func<JToken> handler = FindHandler(handlerName, data);
                    if (handler != null)
                    {
                        responseData = RunOnUiThread(handler);
                        handled = true;
                    }
                }
                catch (Exception)
                {
                }
                // A missing callbackId converts to an empty string, so the message runs but gets
                // no reply.
                string callbackId = Convert.ToString(item["callbackId"]);
                if (handled && !string.IsNullOrEmpty(callbackId))
                {
                    JObject response = new JObject();
                    response["responseId"] = callbackId;
                    response["responseData"] = responseData;
                    // The reply is first written as compact JSON, then quoted as a JavaScript
                    // string literal, so the page receives text to parse; for example
                    // {"responseId":"7","responseData":true} is passed as
                    // "{\"responseId\":\"7\",\"responseData\":true}".
                    webView.EvaluateScript("WebViewJavascriptBridge._handleMessageFromObjC(" + JsonConvert.ToString(response.ToString(Formatting.None)) + ")");
                }
            }
        }

        /// <summary>
        /// Only closures are built here; data is read when RunOnUiThread calls them, and an unknown
        /// name gives null.
        /// </summary>
        private Func<JToken> FindHandler(string handlerName, JObject data)
        {
            switch (handlerName)
            {
                case "play":
                    return () => Play(data);
                case "downloads":
                    return Downloads;
                case "download":
                    return () => TaskInfo(DownloadTaskManager.SharedManager().StartTaskByMp4ScriptUrl(Convert.ToString(data["url"])));
                case "stopDownload":
                    return () => WithTask(data, task => task.Stop());
                case "resumeDownload":
                    return () => WithTask(data, task => task.StartInNewThread());
                case "removeDownload":
                    // The task is found by video and episode id, then removed by the same two ids.
                    return () => WithTask(data, task => DownloadTaskManager.SharedManager().RemoveTask(task.VideoId, task.EpisodeId));
                case "histories":
                    // Every column of every row, newest updated_at first.
                    return () => Rows(Sqlite.FindAllBySql("select * from watch_histories order by updated_at desc"));
                case "watchedEpisodes":
                    return () => WatchedEpisodes(Convert.ToInt32(data["video_id"]));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Control.Invoke on the first open form blocks until the handler has run on that form's
        /// thread and hands back its result; exceptions come back to the caller. With no form open,
        /// the handler runs on the calling thread.
        /// </summary>
        private static JToken RunOnUiThread(Func<JToken> handler)
        {
            if (Application.OpenForms.Count == 0)
            {
                return handler();
            }
            return (JToken)Application.OpenForms[0].Invoke(handler);
        }

        /// <summary>
        /// An open player has its player stopped before it is set up again.
        /// </summary>
        private static JToken Play(JObject data)
        {
            if (MainForm.playForm == null)
            {
                MainForm.playForm = new PlayForm();
            }
            else
            {
                MainForm.playForm.PlayerStop();
            }
            MainForm.playForm.Show();
            MainForm.playForm.BringToFront();
            // A missing type converts to an empty string, but the (string) cast leaves a missing
            // source_type as null.
            MainForm.playForm.InitPlayForm(Convert.ToInt32(data["video_id"]), Convert.ToInt32(data["episode_id"]),
                Convert.ToInt32(data["offset"]), Convert.ToString(data["type"]), (string)data["source_type"]);
            // Converts implicitly, so the page receives true.
            return true;
        }

        private static JToken Downloads()
        {
            JArray tasks = new JArray();
            foreach (DownloadTask task in DownloadTaskManager.SharedManager().Tasks)
            {
                tasks.Add(TaskInfo(task));
            }
            return tasks;
        }

        private static JToken TaskInfo(DownloadTask task)
        {
            JObject info = new JObject();
            info["video_id"] = task.VideoId;
            info["episode_id"] = task.EpisodeId;
            info["video_type"] = task.VideoType;
            info["source_type"] = task.SourceType;
            info["name"] = task.SourceName;
            info["logo"] = task.SourceLogo;
            // The status goes out as its name, for example "Downloading", not as a number.
            info["status"] = task.Status.ToString();
            info["progress"] = task.Progress;
            info["speed"] = task.Speed;
            info["bytes"] = task.DiskSpaceUsedInBytes;
            return info;
        }

        /// <summary>
        /// Replies false when no task matches both ids, so the page can tell a missing task from a
        /// finished action.
        /// </summary>
        private static JToken WithTask(JObject data, Action<DownloadTask> action)
        {
            DownloadTask task = DownloadTaskManager.SharedManager().FindTask(Convert.ToInt32(data["video_id"]), Convert.ToInt32(data["episode_id"]));
            if (task == null)
            {
                return false;
            }
            action(task);
            return true;
        }

        private static JToken WatchedEpisodes(int videoId)
        {
            JArray episodes = new JArray();
            // For video 5 with watched rows for episodes 1 and 3 the reply is [1,3].
            foreach (DataRow row in Sqlite.FindAllBySql("select episode_id from watched_episodes where video_id=@video_id", new SQLiteParameter("@video_id", videoId)))
            {
                episodes.Add(Convert.ToInt32(row["episode_id"]));
            }
            return episodes;
        }

        private static JToken Rows(DataRowCollection rows)
        {
            JArray result = new JArray();
            foreach (DataRow row in rows)
            {
                JObject item = new JObject();
                foreach (DataColumn column in row.Table.Columns)
                {
                    // DBNull becomes a JSON null; every other value is converted by
                    // JToken.FromObject under its column name.
                    item[column.ColumnName] = row[column] == DBNull.Value ? null : JToken.FromObject(row[column]);
                }
                result.Add(item);
            }
            return result;
        }
    }
}
