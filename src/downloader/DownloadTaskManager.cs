/*
 * Keeps the shared list of DownloadTask objects and the root folder they save into. SharedManager
 * creates the instance on first use, loads each task.ds under the root and starts the unfinished
 * tasks, raises the HTTP connection limit and starts a 5-second timer that recreates the instance
 * after clearSharedManager. Other code starts, finds and removes tasks by script URL or by video
 * and episode id. DownloadTask reads the root path back through SharedManager.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using WelneRix.models;

using System.Timers;

namespace WelneRix.downloader
{
    public class DownloadTaskManager
    {
        /// <summary>
        /// Not synchronized; it is changed only through the methods of this class.
        /// </summary>
        private List<DownloadTask> tasks = new List<DownloadTask>();
        public List<DownloadTask> Tasks
        {
            get
            {
                return tasks;
            }
        }

        private string _downloadFolderRootPath;
        /// <summary>
        /// Read from Config or set to video-caches under the application data path, then cached;
        /// the setter only stores the new path and writes it to Config.
        /// </summary>
        public string DownloadFolderRootPath
        {
            get
            {
                if (_downloadFolderRootPath == null)
                {
                    String path = Config.GetValue(Config.DOWNLOAD_FOLDER_ROOT_PATH_KEY);
                    if (path != null)
                    {
                        _downloadFolderRootPath = path;
                    }
                    else
                    {
                        _downloadFolderRootPath = System.IO.Path.Combine(Util.ApplicationDataPath, "video-caches");
                    }
                }
                return _downloadFolderRootPath;
            }

            set
            {
                _downloadFolderRootPath = value;
                Config.SetValue(Config.DOWNLOAD_FOLDER_ROOT_PATH_KEY, _downloadFolderRootPath);
            }
        }
        

        private static DownloadTaskManager _sharedManager = null;
        private static System.Timers.Timer timer;
        public static DownloadTaskManager SharedManager()
        {
            if (_sharedManager == null)
            {
                // Assigned before loading, so tasks that call SharedManager while loading get this
                // instance rather than starting another load.
                _sharedManager = new DownloadTaskManager();
                _sharedManager.InitTasksFromDownloadFolder();


                // 允许同时访问的链接数量默认是2，当下载任务过多时，磁盘空间上剩余的磁盘越来越小，原因目前不知道为什么
                // 2013-1-4，因之前搞的那个bug的原因就是限制了链接数，现在发现文件越来越小，但还在下载的问题就解决了，是api出了retina data为空的问题，不过和链接数无关
                ServicePointManager.DefaultConnectionLimit = 100;
                // Every 5 s the timer rebuilds the manager if it has been cleared. The tasks are
                // reloaded and restarted, and the old instance's threads are not stopped. One
                // timer serves every later instance.
                if (timer != null)
                    return _sharedManager;
                timer = new System.Timers.Timer(5000);
                timer.Enabled = true;
                timer.Elapsed += new System.Timers.ElapsedEventHandler((timerSender, timerEvent) =>
                {
                    // 暂时不知道为啥后台线程run的时候，Shared 是null
                    if (_sharedManager == null)
                    {
                        _sharedManager = new DownloadTaskManager();
                        _sharedManager.InitTasksFromDownloadFolder();
                    }
                });
                timer.AutoReset = true;
                timer.Start();
            }
            return _sharedManager;
        }

        /// <summary>
        /// Clears the list; a missing root is created and left empty. Each subfolder with a task.ds
        /// is loaded and started.
        /// </summary>
        private void InitTasksFromDownloadFolder()
        {
            this.tasks.Clear();
            string folderPath = DownloadFolderRootPath;
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
                return;
            }
            var folders = Directory.GetDirectories(folderPath);
            for (int i = 0; i < folders.Length; i++)
            {
                var folder = folders[i];

                // A folder whose path contains this text is deleted on a background thread and not
                // loaded.
                if (folder.IndexOf("System.Xml.XmlAttribute") != -1)
                {
                    Thread asyncThread = new Thread(delegate()
                    {
                        try
                        {
                            Directory.Delete(folder, true);
                        }
                        catch (Exception)
                        {
                        }
                    });
                    asyncThread.IsBackground = true;
                    asyncThread.Start();
                    continue;
                }
                DownloadTask task = DownloadTask.LoadTaskFromDownloadFolder(folder);
                if (task != null)
                    StartTask(task);
            }
        }

        /// <summary>
        /// Only nulls the static reference; loaded tasks keep running, and the timer builds a new
        /// instance within 5 s.
        /// </summary>
        public void clearSharedManager()
        {
            if (_sharedManager != null)
            {
                _sharedManager = null;
            }
        }

        /// <summary>
        /// Adds the task once (List.Contains compares by Equals, which DownloadTask does not
        /// override, so by reference) and starts it unless it is Completed or Clearing.
        /// </summary>
        private void StartTask(DownloadTask task)
        {
            if (!this.tasks.Contains(task))
                this.tasks.Add(task);
            if (task.Status == DownloadTaskStatus.Completed)
                return;
            if (task.Status == DownloadTaskStatus.Clearing)
                return;
            task.StartInNewThread();
        }

        /// <summary>
        /// Free space of the first ready drive whose name starts the root path; 0 if none matches.
        /// </summary>
        public long GetFreeSpace()
        {
            var drives = DriveInfo.GetDrives();
            foreach (var driveInfo in drives)
            {
                if (driveInfo.IsReady && DownloadFolderRootPath.StartsWith(driveInfo.Name))
                    return driveInfo.TotalFreeSpace;
            }
            return 0;
        }

        /// <summary>
        /// Parses the URL through a temporary task that is never started. Video and episode ids
        /// must match; the type is compared only when the URL has one, so a URL without a type
        /// matches any source of that episode.
        /// </summary>
        public DownloadTask FindTaskByMp4ScriptUrl(string mp4ScriptUrl)
        {
            DownloadTask compareTask = new DownloadTask(mp4ScriptUrl);
            foreach (DownloadTask task in tasks)
            {
                if (task.VideoId == compareTask.VideoId && task.EpisodeId == compareTask.EpisodeId)
                {
                    if (compareTask.SourceType == null || compareTask.SourceType.Equals(task.SourceType))
                    {

                        return task;

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// First task with these ids, whatever its source type.
        /// </summary>
        public DownloadTask FindTask(int videoId, int episodeId)
        {
            foreach (DownloadTask task in tasks)
            {
                if (task.VideoId == videoId && task.EpisodeId == episodeId)
                {
                    return task;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the task without a callback and drops it from the list at once, even while its
        /// coordinator is still clearing the files.
        /// </summary>
        public void RemoveTask(int videoId, int episodeId)
        {
            DownloadTask task = this.FindTask(videoId, episodeId);
            if (task != null)
            {
                task.Remove(null);
                this.tasks.Remove(task);
            }
        }

        /// <summary>
        /// Every task removes itself without a callback; the list is emptied at once.
        /// </summary>
        public void RemoveAllDownloadTasks()
        {
            foreach (DownloadTask task in tasks)
            {
                task.Remove(null);
            }
            this.tasks.Clear();
        }

        /// <summary>
        /// Returns an existing matching task rather than starting a second download for the same
        /// episode.
        /// </summary>
        public DownloadTask StartTaskByMp4ScriptUrl(string mp4ScriptUrl)
        {

            DownloadTask task = FindTaskByMp4ScriptUrl(mp4ScriptUrl);
            if (task != null)
                return task;
            task = new DownloadTask(mp4ScriptUrl);
            StartTask(task);
            return task;
        }
    }
}
