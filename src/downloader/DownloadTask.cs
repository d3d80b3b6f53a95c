/*
 * Downloads the segments of one video described by a remote script. The script URL is fetched as
 * XML, the text of its mp4 node is run by LuaScript, and the resulting segment URLs, durations and
 * byte limits drive the download. StartInNewThread starts a coordinator thread that launches one
 * worker thread per segment, at most ConcurrenceDownloadThreadCount at a time, and a worker
 * resumes with an HTTP Range request when a file for its segment is already on disk. The
 * per-segment lists fileSizes and fileSizesDownloaded, indexed by segment number, are shared by
 * the coordinator, the workers and the Progress, Speed and DiskSpaceUsedInBytes getters. Stop and
 * Remove change Status, which the coordinator polls to abort workers and, on Clearing, to delete
 * the folder and call back on the UI thread.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using System.Threading;
using System.Text.RegularExpressions;
using System.Xml;
using WelneRix.models;

namespace WelneRix.downloader
{
    /// <summary>
    /// Only members marked [JsonProperty] go into task.ds; lua, the thread lists, headers,
    /// fileSizesDownloaded and the speed samples are rebuilt on each load or run.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DownloadTask
    {
        /// <summary>
        /// Stored by Remove when a coordinator is running; the coordinator invokes it on the UI
        /// thread after deleting the files, then sets it to null so it fires at most once.
        /// </summary>
        public delegate void TaskRemoveCompletedDelegate(DownloadTask task);
        private TaskRemoveCompletedDelegate taskRemoveCompletedDelegate;

        [JsonProperty]
        public DownloadTaskStatus Status;

        [JsonProperty]
        private string mp4ScriptUrl;
        public string Mp4ScriptUrl
        {
            get
            {
                return mp4ScriptUrl;
            }
        }

        /// <summary>
        /// Inner text of the mp4 node; when empty, ExecuteMp4Script does nothing and the urls
        /// restored from task.ds are used as they are.
        /// </summary>
        private string scriptEncrypted;

        /// <summary>
        /// Set by ExecuteMp4Script and also used by workers to resolve segment URLs that are still
        /// pending.
        /// </summary>
        private LuaScript lua;

        [JsonProperty]
        public string SourceName;
        [JsonProperty]
        public string SourceLogo;
        [JsonProperty]
        private List<string> urls = new List<string>();
        [JsonProperty]
        private List<int> durations = new List<int>();

        public List<int> Durations
        {
            get
            {
                return durations;
            }
        }
        /// <summary>
        /// Returns 0 for an index past the end of the list.
        /// </summary>
        public int GetDurationOfSegmentAt(int i)
        {
            if (durations.Count > i)
                return durations[i];
            return 0;
        }
        [JsonProperty]
        private List<int> videoBytes = new List<int>();
        public int GetVideoByteOfSegmentAt(int i)
        {
            // A null list and an out-of-range index both give 0.
            if (videoBytes == null)
                return 0;
            if (videoBytes.Count > i)
                return videoBytes[i];
            return 0;
        }

        [JsonProperty]
        private List<long> fileSizes = new List<long>();
        /// <summary>
        /// Bytes of each segment on disk so far; not serialized, so LoadTaskFromDownloadFolder
        /// rebuilds it from the file lengths.
        /// </summary>
        private List<long> fileSizesDownloaded = new List<long>();
        /// <summary>
        /// Segments already handed to a worker during this run, so each segment is tried at most
        /// once per StartInNewThread; a segment whose worker failed waits for the next start.
        /// </summary>
        private List<int> segmentIndexesTried = new List<int>();
        /// <summary>
        /// Live worker threads; also the lock object for that list. Each worker removes itself
        /// through RemoveCurrentDownloadingThread.
        /// </summary>
        private List<Thread> downloadingThreads = new List<Thread>();

        /// <summary>
        /// Default User-Agent; replaced by the script's downloadUserAgent global when that is
        /// non-empty.
        /// </summary>
        private String downloadUserAgent = "AppleCoreMedia/1.0.0.9A405 (iPhone; U; CPU OS 5_0_1 like Mac OS X; zh_cn)";
        /// <summary>
        /// File extension for newly created segment files; replaced by the script's downloadSuffix
        /// global when that is non-empty.
        /// </summary>
        private String downloadSuffix = "mp4";
        /// <summary>
        /// Becomes null when reading the script's downloadHeader global throws.
        /// </summary>
        private Dictionary<String, String> httpHeaders = new Dictionary<string, string>();

        /// <summary>
        /// Upper limit on worker threads running at the same time.
        /// </summary>
        [JsonProperty]
        public int ConcurrenceDownloadThreadCount = 5;	// 同时下载多少个

        /// <summary>
        /// The coordinator thread, or null when none is running.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Cached folder name, serialized so that the folder stays fixed across reloads.
        /// </summary>
        [JsonProperty]
        private string _saveFolderName;

        private static DateTime dateStartTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// The speed samples are a queue of the last 50 reads; both lists are changed together
        /// under the lock on lastDataReceivedLength so their indexes stay paired.
        /// </summary>
        private List<long> lastDataReceivedLength = new List<long>(50); //每次下载的700bytes左右大小之类的
        private List<long> lastDataReceivedTime = new List<long>(50);	//在什么时候下载的，这是一个毫秒数，减去DateTime(1970)

        public int GetSegmentsCount()
        {
            return urls.Count;
        }

        /// <summary>
        /// Each segment adds 1/urls.Count scaled by its downloaded share, and a segment with an
        /// unknown size adds 0. With 4 segments, one complete and one half done: 0.25 + 0.125 =
        /// 0.375.
        /// </summary>
        public float Progress
        {
            get
            {
                if (Status == DownloadTaskStatus.Completed)
                    return 1.0f;

                var total = 0.0f;
                for (int index = 0; index < urls.Count; index++)
                {
                    if (fileSizesDownloaded.Count > index && fileSizesDownloaded[index] != 0
                        && fileSizes.Count > index && fileSizes[index] != 0)
                    {
                        var part = 1.0 / urls.Count * fileSizesDownloaded[index] / fileSizes[index];
                        total += (float)part;
                    }
                }
                return total;

            }
        }

        public long Speed
        {
            get
            {
                // Averages over the samples from the last 10 s; samples are appended in time
                // order, so the first recent one found is the oldest. Example: 500,000 bytes since
                // a sample 2,000 ms ago gives 250,000 bytes/s.
                lock (lastDataReceivedLength)
                {
                    long length = 0, firstTime = 0, nowTime;
                    long result = 0;

                    nowTime = (long)(DateTime.UtcNow - dateStartTime).TotalMilliseconds;
                    for (int index = 0; index < lastDataReceivedLength.Count; index++)
                    {
                        var dataTime = lastDataReceivedTime[index];
                        if (nowTime - dataTime > 10 * 1000)
                        {
                            continue;
                        }
                        if (firstTime == 0)
                        {
                            firstTime = dataTime;
                        }

                        length += lastDataReceivedLength[index];
                    }

                    // With no recent samples, length is 0, so the result is 0 whatever timeLength
                    // is.
                    var timeLength = nowTime - firstTime;
                    if (timeLength == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = length * 1000 / timeLength;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Sums the downloaded counts; an exception during the loop returns the sum reached so far.
        /// </summary>
        public long DiskSpaceUsedInBytes
        {
            get
            {
                long total = 0;
                try
                {
                    for (int index = 0; index < this.fileSizesDownloaded.Count; index++)
                    {
                        total += fileSizesDownloaded[index];
                    }

                }
                catch (Exception)
                {
                }
                return total;
            }
        }


        /// <summary>
        /// Only stores the URL; nothing is fetched or downloaded until StartInNewThread.
        /// </summary>
        public DownloadTask(string mp4ScriptUrl)
        {
            this.mp4ScriptUrl = mp4ScriptUrl;

        }

        /// <summary>
        /// The digits after "mp4script/" (case-sensitive), e.g. 123 for a URL containing
        /// mp4script/123; otherwise 0.
        /// </summary>
        public int VideoId
        {
            get
            {
                if (mp4ScriptUrl == null)
                    return 0;
                Match match = Regex.Match(mp4ScriptUrl, "mp4script/(\\d+)");
                if (match.Groups.Count == 2)
                {
                    return int.Parse(match.Groups[1].Value);
                }
                return 0;
            }
        }

        /// <summary>
        /// The digits of the episode_id parameter, e.g. 4 for episode_id=4; otherwise 0.
        /// </summary>
        public int EpisodeId
        {
            get
            {
                if (mp4ScriptUrl == null)
                    return 0;
                Match match = Regex.Match(mp4ScriptUrl, "episode_id=(\\d+)");
                if (match.Groups.Count == 2)
                {
                    return int.Parse(match.Groups[1].Value);
                }
                return 0;
            }
        }

        /// <summary>
        /// Text after "type=" up to the next '&amp;', or null; it stays null until
        /// LoadMp4ScriptFromServer appends a type to a URL that had none.
        /// </summary>
        public string SourceType
        {
            get
            {
                if (mp4ScriptUrl == null)
                    return null;
                Match match = Regex.Match(mp4ScriptUrl, "type=([^&]+)");
                if (match.Groups.Count == 2)
                {
                    return match.Groups[1].Value;
                }
                return null;
            }
        }

        /// <summary>
        /// The path part just before "/mp4Script", matched ignoring case; a path ending in
        /// movie/mp4script/1 gives "movie".
        /// </summary>
        public string VideoType
        {
            get
            {
                if (mp4ScriptUrl == null)
                    return null;
                Match match = Regex.Match(mp4ScriptUrl, "([^/]+)/mp4Script", RegexOptions.IgnoreCase);
                if (match.Groups.Count == 2)
                {
                    return match.Groups[1].Value;
                }
                return null;
            }
        }

        /// <summary>
        /// Cached on first use and kept in task.ds, so a type added to the URL later does not change
        /// the folder, also after a reload; before that, SourceType renders as an empty part.
        /// </summary>
        public string SaveFolderName
        {
            get
            {
                if (mp4ScriptUrl == null)
                    return null;
                if (_saveFolderName == null)
                {
                    // For example, movie, 12, 3 and type hd give movie-12-3-hd; characters that
                    // are invalid in file names become underscores.
                    _saveFolderName = ToFileName(VideoType + "-" + VideoId + "-" + EpisodeId + "-" + SourceType);
                }
                return _saveFolderName;
            }
        }

        /// <summary>
        /// Replaces each character that is invalid in a file name with '_', so parts taken from the
        /// URL cannot form subfolders.
        /// </summary>
        private static string ToFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        /// <summary>
        /// Creates the task folder if needed, then prefers any existing file named
        /// "&lt;index&gt;.&lt;ext&gt;", so a segment saved under an earlier suffix keeps its file.
        /// The pattern "1.*" matches 1.mp4 but not 10.mp4; otherwise the name is
        /// index.downloadSuffix.
        /// </summary>
        public string GetSaveFilePathForSegment(int index)
        {
            string folderPath = DownloadTaskManager.SharedManager().DownloadFolderRootPath;
            folderPath = Path.Combine(folderPath, this.SaveFolderName);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            string[] files = Directory.GetFiles(folderPath, index + ".*");
            if (files.Length > 0)
            {
                return files[0];
            }

            return Path.Combine(folderPath, ToFileName(index + "." + downloadSuffix));
        }

        /// <summary>
        /// Returns null for a Completed or Clearing task. Aborts any earlier coordinator, whose
        /// catch then aborts its workers, and sets Downloading before the new thread starts so its
        /// loop does not see a Stopped status.
        /// </summary>
        public Thread StartInNewThread()
        {
            if (this.Status == DownloadTaskStatus.Completed)
                return null;
            if (this.Status == DownloadTaskStatus.Clearing)
                return null;
            if (thread != null)
            {
                thread.Abort();
            }
            this.Status = DownloadTaskStatus.Downloading;
            thread = new Thread(new ThreadStart(_StartInNewThread));
            thread.IsBackground = true;
            thread.Name = SaveFolderName;
            thread.Start();
            return thread;
        }
        /// <summary>
        /// Coordinator. The script is fetched and run on every start, so the URLs come fresh; if
        /// that fails, the URLs restored from task.ds are used, and having none makes the task
        /// Failed.
        /// </summary>
        private void _StartInNewThread()
        {
            LoadMp4ScriptFromServer();
            ExecuteMp4Script();

            if (urls.Count == 0)
            {
                this.Status = DownloadTaskStatus.Failed;
                return;
            }

            // Clearing the tried set lets segments that failed in an earlier run be tried again.
            segmentIndexesTried.Clear();
            try
            {
                while (true)
                {
                    // While Stopped or Clearing, keeps aborting workers every 10 ms and leaves the
                    // loop only once all of them have removed themselves.
                    if (this.Status == DownloadTaskStatus.Stopped || this.Status == DownloadTaskStatus.Clearing)
                    {
                        if (downloadingThreads.Count == 0)
                            break;
                        lock (downloadingThreads)
                        {
                            foreach (Thread thread in downloadingThreads)
                            {
                                thread.Abort();
                            }
                        }
                        Thread.Sleep(10);
                        continue;
                    }
                    // At the thread limit; checks again in 100 ms.
                    if (downloadingThreads.Count >= ConcurrenceDownloadThreadCount)
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    // 一次启动一段
                    // The list stays locked until the new thread is in it, so a thread that ends
                    // at once still finds itself there to remove.
                    Thread newThread;
                    lock (downloadingThreads)
                    {
                        newThread = CreateThreadAndStartDownloadASegment();
                        if (newThread != null)
                            downloadingThreads.Add(newThread);
                    }

                    // No worker running and none to start means every segment is finished or
                    // already tried. The check then sets Failed if any segment is under 100 KiB
                    // (102,400 bytes) or differs from its expected size, and the state is saved
                    // either way.
                    if (downloadingThreads.Count == 0 && newThread == null) // 没有新线程要启动，也没有正在下载的线程，说明已经全部都下好了
                    {
                        this.Status = DownloadTaskStatus.Completed;
                        for (int index = 0; index < fileSizesDownloaded.Count; index++)
                        {
                            if (fileSizesDownloaded[index] < 100 * 1024)
                            {
                                this.Status = DownloadTaskStatus.Failed;
                                break;
                            }

                            if (fileSizesDownloaded[index] != fileSizes[index])
                            {
                                this.Status = DownloadTaskStatus.Failed;
                                break;
                            }
                        }
                        SaveDescription();
                        break;
                    }

                    Thread.Sleep(100);
                }
            }
            catch (ThreadAbortException)
            {
                //kill downloading threads
                if (downloadingThreads.Count > 0)
                {
                    // Reached when the coordinator is aborted by Stop or a new StartInNewThread.
                    // Its workers are aborted and forgotten. The runtime rethrows
                    // ThreadAbortException when this catch ends, so the Clearing step below runs
                    // only after the loop breaks normally.
                    lock (downloadingThreads)
                    {
                        foreach (Thread thread in downloadingThreads)
                        {
                            thread.Abort();
                        }
                        downloadingThreads.Clear();
                    }
                }
            }

            // Deletes the folder, then runs the callback through Invoke on the first open form,
            // which blocks until the UI thread has run it; with no open forms the callback is
            // skipped.
            if (this.Status == DownloadTaskStatus.Clearing)
            {
                RemoveDownloadFiles();
                if (taskRemoveCompletedDelegate != null)
                {
                    if (Application.OpenForms.Count > 0)
                    {
                        Form mainForm = Application.OpenForms[0];
                        MethodInvoker method = new MethodInvoker(delegate()
                        {
                            taskRemoveCompletedDelegate.Invoke(this);
                        });
                        mainForm.Invoke(method);
                    }
                }
                taskRemoveCompletedDelegate = null;
            }
            // Null lets a later Remove take its direct path without a coordinator.
            thread = null;
        }

        /// <summary>
        /// Picks the lowest segment not yet tried in this run whose size is unknown or not yet
        /// fully downloaded; returns null when there is none. Only indexes present in fileSizes
        /// count, so ExecuteMp4Script must have padded that list first.
        /// </summary>
        private Thread CreateThreadAndStartDownloadASegment()
        {
            for (int index = 0; index < urls.Count; index++)
            {
                if (fileSizes.Count > index &&
                    (fileSizes[index] <= 0 || fileSizes[index] != fileSizesDownloaded[index]))
                {
                    if (!segmentIndexesTried.Contains(index))
                    {
                        segmentIndexesTried.Add(index);
                        return CreateThreadAndStartDownloadSegment(index);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The index is passed boxed through ParameterizedThreadStart; the thread name is
        /// "&lt;folder&gt;:&lt;index&gt;".
        /// </summary>
        private Thread CreateThreadAndStartDownloadSegment(int index)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(_StartDownloadSegment));
            thread.IsBackground = true;
            thread.Name = SaveFolderName + ":" + index;
            thread.Start(index);
            return thread;
        }

        private void _StartDownloadSegment(object o)
        {
            int index = 0;
            // A value that does not parse leaves index 0.
            int.TryParse(o.ToString(), out index);
            // An index out of range only deregisters the worker.
            if (index >= urls.Count)
            {
                RemoveCurrentDownloadingThread();
                return;
            }
            
            HttpWebRequest request = null;
            FileStream fileStream = null;
            try
            {
                string saveFilePath = GetSaveFilePathForSegment(index);

                FileInfo fileInfo = new FileInfo(saveFilePath);

                // A placeholder URL is resolved by the script on first use and stored, so later
                // attempts reuse it.
                if ("{{PENDING}}".Equals(urls[index]))
                {
                    urls[index] = lua.GetUrlOfSegmentAt(index);
                }

                request = WebRequest.Create(urls[index]) as HttpWebRequest;
                request.AllowAutoRedirect = true;
                request.Method = "GET";

                request = setHttpHeader(request);

                // Resume: requests from the current file length up to the segment's byte limit
                // when it has one, and resets the downloaded count to the file length.
                if (fileInfo.Exists && fileInfo.Length > 0)
                {
                    if (GetVideoByteOfSegmentAt(index) > 0)
                    {
                        request.AddRange((int)fileInfo.Length, GetVideoByteOfSegmentAt(index));
                    }
                    else
                    {
                        request.AddRange((int)fileInfo.Length);
                    }
                    this.fileSizesDownloaded[index] = fileInfo.Length;
                }
                else
                {
                    // A new file asks for bytes 0 to the limit only when a limit is set; otherwise
                    // it is a plain GET.
                    if (GetVideoByteOfSegmentAt(index) > 0)
                    {
                        request.AddRange(0, GetVideoByteOfSegmentAt(index));
                    }
                }

                HttpWebResponse response = null;
                try
                {
                    response = request.GetResponse() as HttpWebResponse;
                }
                catch (WebException ex)
                {
                    // An error status is retried once without the resume offset. A retry reply
                    // under 100 KiB with no Content-Range abandons the segment; an error on the
                    // retry falls to the outer catch.
                    response = (HttpWebResponse)ex.Response;
                    if (response != null)
                    {
                        // 这个range可能无效，比如range的最后一个值比实际上的文件大了。
                        // fix: 107010-icntvv-22-26000-501010761.ts
                        // fix: 107010-icntvv-38-39000-45008023.ts
                        // fix: 106912-icntv-12-13000-50101019.ts
                        // fix: 107009-icntvv-24-25000-450995001.ts
                        // fix: 107009-icntvv-34-35000-450995001.ts
                        // fix: 107009-icntvv-30-31000-50100903.ts
                        
                        request.Abort();
                        // 我们重新获取不带range的请求
                        request = WebRequest.Create(urls[index]) as HttpWebRequest;
                        request.AllowAutoRedirect = true;
                        request.Method = "GET";
                        request = setHttpHeader(request);
                        if (GetVideoByteOfSegmentAt(index) > 0)
                        {
                            request.AddRange(0, GetVideoByteOfSegmentAt(index));
                        }
                        response = request.GetResponse() as HttpWebResponse;

                        if (response.ContentLength < 100 * 1024
                            && String.IsNullOrEmpty(response.GetResponseHeader("Content-Range")))
                        {
                            request.Abort();
                            RemoveCurrentDownloadingThread();
                            SaveDescription();
                            return;
                        }
                        // check if we have already downloaded this task.
                        if (response.ContentLength == fileInfo.Length)
                        {
                            fileSizes[index] = fileInfo.Length;
                            request.Abort();
                            RemoveCurrentDownloadingThread();
                            SaveDescription();
                            return;
                        }
                        // content_range: -, contentLength:xxx, current length:xxx, file not really completed.
                        // delete file, and redownload it.
                        fileInfo.Delete();
                        fileSizesDownloaded[index] = 0;
                        _StartDownloadSegment(o);
                        return;                        
                    }
                    else
                    {
                        // No response at all (for example a network failure) ends the worker
                        // without retrying.
                        RemoveCurrentDownloadingThread();
                        return;
                    }
                }

                // A known size that differs from the server's total means the remote file changed.
                // Example: stored 5,000,000 and Content-Range .../5200000 deletes the file and
                // starts over.
                if (response != null && response.ContentLength > 0)
                {
                    long fileSize = GetFileSizeFromHttpWebResponse(response);
                    if (fileSizes[index] > 0 && fileSize != fileSizes[index])
                    {
                        response.Close();
                        fileInfo.Delete();
                        fileSizes[index] = 0;
                        fileSizesDownloaded[index] = 0;
                        _StartDownloadSegment(o);
                        return;
                    }
                    // Saved at once so that a reload knows the target size of the segment.
                    fileSizes[index] = fileSize;
                    SaveDescription();
                }

                // Only 200 and 206 write data; any other status ends the worker with nothing
                // written.
                if ((response != null && response.StatusCode == HttpStatusCode.OK)
                    || response.StatusCode == HttpStatusCode.PartialContent)
                {
                    // Opened for append because any resume offset was already requested in the
                    // Range header; a full 200 reply ignored that range, so it starts the file over.
                    bool startsOver = response.StatusCode == HttpStatusCode.OK;
                    if (startsOver)
                        fileSizesDownloaded[index] = 0;
                    fileStream = fileInfo.Open(startsOver ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

                    Stream stream = response.GetResponseStream();
                    var buffer = new byte[8192];
                    while (true)
                    {
                        // Every read, including the final 0-byte read, is recorded as a speed
                        // sample; at 50 samples the oldest pair is dropped.
                        int recLen = stream.Read(buffer, 0, buffer.Length);
                        fileSizesDownloaded[index] += recLen;
                        lock (lastDataReceivedLength)
                        {
                            if (lastDataReceivedLength.Count >= 50)
                            {
                                lastDataReceivedLength.RemoveAt(0);
                                lastDataReceivedTime.RemoveAt(0);
                            }
                            lastDataReceivedLength.Add(recLen);
                            lastDataReceivedTime.Add((long)(DateTime.UtcNow - dateStartTime).TotalMilliseconds);
                        }

                        if (recLen <= 0)
                            break;
                        fileStream.Write(buffer, 0, recLen);
                    }
                    // The streams are closed here only on a normal end; the catch below handles
                    // errors.
                    fileStream.Close();
                    response.Close();
                }
            }
            catch (Exception)
            {
                // Any error aborts the request, closes the file and deregisters the worker; the
                // partial file stays on disk, so the next run resumes from its length.
                if (request != null)
                    request.Abort();
                if (fileStream != null)
                    fileStream.Close();
                RemoveCurrentDownloadingThread();
                return;
            }
            // Normal end: the worker leaves the list, which the coordinator polls.
            RemoveCurrentDownloadingThread();
        }

        //set all the headers
        private HttpWebRequest setHttpHeader(HttpWebRequest request)
        {
            // The script's User-Agent header, if any, replaces downloadUserAgent. An invalid or
            // restricted header throws and is left unset; the headers after it are still set.
            request.UserAgent = downloadUserAgent;
            // With httpHeaders null, only the User-Agent is set.
            if (httpHeaders != null)
            {
                foreach (KeyValuePair<String, String> header in httpHeaders)
                {
                    try
                    {
                        if (header.Key == "User-Agent")
                        {
                            request.UserAgent = header.Value;
                        }
                        else if (header.Key == "Referer")
                        {
                            request.Referer = header.Value;
                        }
                        else
                        {
                            request.Headers.Add(header.Key, header.Value);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return request;
        }

        /// <summary>
        /// Returns the full size: for a Content-Range of the form "bytes 1000-4999/5000" it is
        /// 5000. When the header is absent or its total is not a number, ContentLength is used,
        /// which for a range reply is only the part sent.
        /// </summary>
        private long GetFileSizeFromHttpWebResponse(HttpWebResponse response)
        {
            if (response == null)
                return 0;
            long responseContentLength = response.ContentLength;
            // if this is http 206 response, got target content length by Content-Range
            String contentRange = response.GetResponseHeader("Content-Range");
            if (!String.IsNullOrEmpty(contentRange))
            {
                Match match = Regex.Match(contentRange, "\\d+-\\d+/(\\d+)");
                if (match.Groups.Count == 2)
                {
                    return long.Parse(match.Groups[1].Value);
                }
            }
            return responseContentLength;
        }

        /// <summary>
        /// Removes the calling thread, so only the worker itself may call it; the coordinator
        /// counts the list to know when all workers are done.
        /// </summary>
        private void RemoveCurrentDownloadingThread()
        {
            lock (downloadingThreads)
            {
                Console.WriteLine("about to remove thread with name: " + Thread.CurrentThread.Name);
                downloadingThreads.Remove(Thread.CurrentThread);
            }
        }

        /// <summary>
        /// Fetches the script URL and takes the first mp4 element anywhere in the XML. XmlResolver
        /// is null, so no external entities or DTDs are fetched. Any parse error or missing
        /// attribute is swallowed, keeping the fields already set before it.
        /// </summary>
        private void LoadMp4ScriptFromServer()
        {
            HttpResponse response = HttpRequest.DoGet(mp4ScriptUrl);
            if (response != null && !String.IsNullOrEmpty(response.Content))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                try
                {
                    xmlDocument.LoadXml(response.Content);
                    XmlNode mp4 = xmlDocument.SelectSingleNode("//mp4");
                    if (mp4 != null)
                    {
                        scriptEncrypted = mp4.InnerText;
                        // Adds the server's type to a URL that had none, which SourceType and
                        // FindTaskByMp4ScriptUrl then read.
                        if (String.IsNullOrEmpty(SourceType))
                        {
                            if (mp4ScriptUrl.Contains("?"))
                            {
                                mp4ScriptUrl = mp4ScriptUrl + "&type=" + mp4.Attributes["type"].Value;
                            }
                            else
                            {
                                mp4ScriptUrl = mp4ScriptUrl + "?type=" + mp4.Attributes["type"].Value;
                            }
                        }
                        SourceLogo = mp4.Attributes["logo"].Value;
                        SourceName = mp4.Attributes["name"].Value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// Runs the script with the clarity setting from Config (an unparsable value leaves 0;
        /// DefinitionCall gets true only for 1), then replaces durations, urls and videoBytes with
        /// the script's lists.
        /// </summary>
        private void ExecuteMp4Script()
        {
            if (!String.IsNullOrEmpty(scriptEncrypted))
            {
                lua = new LuaScript();
                int.TryParse(Config.GetValue(Config.CLARITY_KEY), out lua.clarity);
                lua.ExecuteEncrypted(scriptEncrypted);
                lua.DefinitionCall(lua.clarity == 1);

                durations = lua.Durations;
                urls = lua.UrlSegments;
                videoBytes = lua.VideoBytes;
                // http headers
                try
                {
                    httpHeaders = lua.ReadGlobal("downloadHeader") as Dictionary<string, string>;
                }
                catch (Exception)
                {
                    httpHeaders = null;
                }

                // 初始化文件大小
                if (fileSizes.Count <= 0 || urls.Count != fileSizes.Count)
                {
                    for (int i = fileSizes.Count; i < urls.Count; i++)
                    {
                        fileSizes.Add(0);
                        fileSizesDownloaded.Add(0);
                    }
                }
                // HttpWebRequest.UserAgent
                String userAgent = lua.ReadGlobal("downloadUserAgent") as String;
                if (!String.IsNullOrEmpty(userAgent))
                {
                    downloadUserAgent = userAgent;
                }
                String suffix = lua.ReadGlobal("downloadSuffix") as String;
                if (!String.IsNullOrEmpty(suffix))
                {
                    downloadSuffix = suffix;
                }
            }
        }


        /// <summary>
        /// Serializes and writes under lock(this), so that workers saving at the same time do not
        /// overwrite task.ds with interleaved writes; the file is replaced whole each time.
        /// </summary>
        private void SaveDescription()
        {
            String ds = GetDescriptionFilePath();
            String content;
            lock (this)
            {
                content = JsonConvert.SerializeObject(this);
                File.WriteAllText(ds, content);
            }
        }

        /// <summary>
        /// Path of task.ds inside the task folder, creating the folder if needed.
        /// </summary>
        private string GetDescriptionFilePath()
        {
            string folderPath = DownloadTaskManager.SharedManager().DownloadFolderRootPath;
            folderPath = Path.Combine(folderPath, this.SaveFolderName);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            folderPath = Path.Combine(folderPath, "task.ds");
            return folderPath;
        }

        /// <summary>
        /// Returns null when the folder has no task.ds. Status comes back from the JSON, so a task
        /// saved as Downloading or Stopped is started again by the manager. fileSizesDownloaded is
        /// rebuilt with one entry per fileSizes entry, from the file length or 0 when the file is
        /// missing.
        /// </summary>
        public static DownloadTask LoadTaskFromDownloadFolder(string folder)
        {
            string path = Path.Combine(folder, "task.ds");
            if (!File.Exists(path))
            {
                return null;
            }
            string content = File.ReadAllText(path);
            var task = JsonConvert.DeserializeObject<DownloadTask>(content);
            if (task != null && task.fileSizes.Count > 0)
            {
                for (int i = 0; i < task.fileSizes.Count; i++)
                {
                    string saveFilePath = task.GetSaveFilePathForSegment(i);
                    if (String.IsNullOrEmpty(saveFilePath))
                    {
                        task.fileSizesDownloaded.Add(0);
                    }
                    else
                    {
                        FileInfo fileInfo = new FileInfo(saveFilePath);
                        if (fileInfo.Exists)
                        {
                            task.fileSizesDownloaded.Add(fileInfo.Length);
                        }
                        else
                        {
                            task.fileSizesDownloaded.Add(0);
                        }
                    }
                }
            }

            return task;
        }

        /// <summary>
        /// Does nothing for Completed or Clearing tasks. Aborting the coordinator makes its catch
        /// abort the workers; the task is then saved as Stopped.
        /// </summary>
        public void Stop()
        {
            if (this.Status == DownloadTaskStatus.Completed)
                return;
            if (this.Status == DownloadTaskStatus.Clearing)
                return;
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
            this.Status = DownloadTaskStatus.Stopped;
            SaveDescription();
        }

        /// <summary>
        /// Does nothing if the task is already Clearing. With no coordinator, the folder is deleted
        /// on a background thread and the callback runs on the UI thread; otherwise the status
        /// becomes Clearing and the coordinator aborts the workers, deletes the folder and calls
        /// back. It does not take the task out of the manager's list.
        /// </summary>
        public void Remove(TaskRemoveCompletedDelegate callback)
        {
            if (this.Status == DownloadTaskStatus.Clearing)
            {
                return;
            }
            if (thread == null)
            {
                Thread asyncThread = new Thread(delegate()
                {
                    RemoveDownloadFiles();
                    if (callback != null)
                    {
                        if (Application.OpenForms.Count > 0)
                        {
                            Form mainForm = Application.OpenForms[0];
                            MethodInvoker method = new MethodInvoker(delegate()
                            {
                                callback.Invoke(this);
                            });
                            mainForm.Invoke(method);
                        }
                    }
                });
                asyncThread.IsBackground = true;
                asyncThread.Start();
                return;
            }
            this.taskRemoveCompletedDelegate = callback;
            this.Status = DownloadTaskStatus.Clearing;

        }

        /// <summary>
        /// Deletes the whole task folder, task.ds included; any error, such as a file still open,
        /// is ignored.
        /// </summary>
        private void RemoveDownloadFiles()
        {
            try
            {
                string folderPath = DownloadTaskManager.SharedManager().DownloadFolderRootPath;
                folderPath = Path.Combine(folderPath, this.SaveFolderName);
                Directory.Delete(folderPath, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
