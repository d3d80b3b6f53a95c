/*
 * Static helpers shared across the program: fixed server roots, a clock in Unix seconds, a
 * per-user data folder created on demand, small file and folder routines, a URL launcher that
 * picks a method by platform, and lookups that turn a video source-type key into an icon or a
 * display name. The two lookups use the same string keys, so a caller usually passes one key to
 * both. A key known to one lookup but not the other gets the default icon or a null name. The only
 * shared state is the sourceTypes dictionary, built on first use, and no call has to come before
 * another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Media;
using System.Drawing;

namespace WelneRix
{
    class Util
    {
        /// <summary>
        /// A read-only property, unlike the API_ROOT constant below. Const strings are copied into
        /// code that uses them at compile time, while this getter is read each time it is called.
        /// </summary>
        public static String WEB_ROOT
        {
            get
            {
                return "http://ad.videoportal.example/mac";
            }
        }

        public const String API_ROOT = "http://jp.videoapi.example/";

        public static long CurrentTimeStamp
        {
            get
            {
                DateTime currentTime = DateTime.Now;
                // 621355968000000000 is the DateTime tick count at the Unix epoch, and a tick is
                // 100 ns, so subtracting it and dividing by 10,000,000 gives whole seconds since
                // the epoch. For example, a UTC time 90 seconds after the epoch has Ticks
                // 621355968900000000, which gives (900000000) / 10000000 = 90. Integer division
                // drops any fraction of a second.
                long timeStamp = (currentTime.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
                return timeStamp;
            }
        }

        public static String ApplicationDataPath
        {
            get
            {
                var data_path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // If the roaming application-data folder is missing, the folder falls back to the
                // drive root, giving "C:\fenverel".
                if (!Directory.Exists(data_path))
                {
                    data_path = "C:";
                }
                data_path += "\\fenverel";
                // The folder is created the first time it is found missing, so callers can write
                // into the returned path at once. Errors from CreateDirectory, such as a denied
                // access, reach the caller.
                if (!Directory.Exists(data_path))
                {
                    Directory.CreateDirectory(data_path);
                }
                return data_path;
            }
        }

        public static String ReadFile(String file_path)
        {
            // A missing file gives an empty string instead of an exception, so a caller cannot
            // tell a missing file from an empty one.
            if (!File.Exists(file_path))
            {
                return "";
            }
            String str = File.ReadAllText(file_path, Encoding.UTF8);
            return str;
        }

        public static void WriteFile(String text, String file_path, bool append)
        {
            // With append false an existing file is overwritten, and with append true the text is
            // added to its end; in both cases a missing file is created. An exception from the
            // constructor or Write reaches the caller.
            StreamWriter fw = new StreamWriter(file_path, append, Encoding.UTF8);
            fw.Write(text);
            fw.Flush();
            fw.Close();
        }

        /// <summary>
        /// Copies the stream from its current position to its end into file_path, replacing any
        /// existing file. The stream itself is left open. Returns false when the copy failed.
        /// </summary>
        public static bool WriteBinaryFile(Stream stream, String file_path)
        {
            byte[] buffer = new byte[4096];
            Stream output = null;
            try
            {
                if (File.Exists(file_path))
                {
                    File.Delete(file_path);
                }
                output = File.Create(file_path);
                int bytesread;
                do
                {
                    // Read can return fewer bytes than the buffer holds, so only bytesread bytes
                    // are written each pass. A return of 0 marks the end of the stream and ends
                    // the loop.
                    bytesread = stream.Read(buffer, 0, buffer.Length);
                    if (bytesread > 0)
                    {
                        output.Write(buffer, 0, bytesread);
                    }
                } while (bytesread > 0);
                output.Close();
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                if (output != null)
                {
                    output.Close();
                }
            }
            return true;
        }

        public static void CopyFiles(string varFromDirectory, string varToDirectory)
        {
            // The destination is always deleted and recreated before the source is checked. If
            // varFromDirectory does not exist, the call leaves an empty destination folder and
            // returns.
            if (Directory.Exists(varToDirectory))
            {
                Directory.Delete(varToDirectory, true);
            }
            Directory.CreateDirectory(varToDirectory);
            if (!Directory.Exists(varFromDirectory))
            {
                return;
            }
            string[] directories = Directory.GetDirectories(varFromDirectory);
            if (directories.Length > 0)
            {
                foreach (string dir in directories)
                {
                    // The child's own name, including its leading separator, is taken from the
                    // last "\" or "/" in the path and appended to the destination. Subfolders are
                    // copied before the files at this level.
                    CopyFiles(dir, varToDirectory + dir.Substring(dir.LastIndexOfAny(new[] { '\\', '/' })));
                }
            }
            string[] files = Directory.GetFiles(varFromDirectory);
            if (files.Length > 0)
            {
                foreach (string file in files)
                {
                    // For file "D:\src\a.txt" and destination "E:\dst", the substring from the
                    // last separator is "\a.txt", giving "E:\dst\a.txt". A copy already there is
                    // deleted first because File.Copy without overwrite throws if the target
                    // exists.
                    string destfile = varToDirectory + file.Substring(file.LastIndexOfAny(new[] { '\\', '/' }));
                    if (File.Exists(destfile))
                    {
                        File.Delete(destfile);
                    }
                    File.Copy(file, destfile);
                }
            }
        }

        /// <summary>
        /// Opens url: on Windows as onWindows says, elsewhere with xdg-open, which hands it to
        /// $BROWSER or the desktop's browser.
        /// </summary>
        public static Process OpenUrl(String url, ProcessStartInfo onWindows)
        {
            // On any platform other than Win32NT, onWindows is ignored and may be null. The URL is
            // wrapped in double quotes so xdg-open receives it as a single argument even if it
            // contains spaces. Process.Start can return null when no new process is started, so
            // callers should check the result.
            return Process.Start(Environment.OSVersion.Platform == PlatformID.Win32NT ? onWindows
                : new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false });
        }

        /// <summary>
        /// Returns the total length in bytes of every file under d, found by adding this folder's
        /// files and then recursing into each subfolder. An empty folder gives 0. Errors from
        /// GetFiles or GetDirectories, such as a denied access, are not caught.
        /// </summary>
        public static long DirSize(DirectoryInfo d)
        {
            long size = 0;
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                size += fi.Length;
            }
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                size += DirSize(di);
            }
            return size;
        }

        /// <summary>
        /// is_big selects the _2x resource and false selects the normal one. Matching is exact and
        /// case-sensitive, so "Youku" or an unlisted key falls to the default case.
        /// </summary>
        public static Image ImageBySourceType(String type, bool is_big)
        {
            Image img = null;
            switch (type)
            {
                case "56":
                    img = is_big ? Properties.Resources._56_2x : Properties.Resources._56;
                    break;
                case "58dm":
                    img = is_big ? Properties.Resources._58dm_2x : Properties.Resources._58dm;
                    break;
                case "acfun":
                    img = is_big ? Properties.Resources.acfun_2x : Properties.Resources.acfun;
                    break;
                case "bestv":
                    img = is_big ? Properties.Resources.bestv_2x : Properties.Resources.bestv;
                    break;
                case "bilibili":
                    img = is_big ? Properties.Resources.bilibili_2x : Properties.Resources.bilibili;
                    break;
                case "cntv":
                    img = is_big ? Properties.Resources.cntv_2x : Properties.Resources.cntv;
                    break;
                case "dailymotion":
                    img = is_big ? Properties.Resources.dailymotion_2x : Properties.Resources.dailymotion;
                    break;
                case "funshion":
                    img = is_big ? Properties.Resources.funshion_2x : Properties.Resources.funshion;
                    break;
                case "ifeng":
                    img = is_big ? Properties.Resources.ifeng_2x : Properties.Resources.ifeng;
                    break;
                case "imgo":
                    img = is_big ? Properties.Resources.imgo_2x : Properties.Resources.imgo;
                    break;
                case "ku6":
                    img = is_big ? Properties.Resources.ku6_2x : Properties.Resources.ku6;
                    break;
                case "kuaikan":
                    img = is_big ? Properties.Resources.kuaikan_2x : Properties.Resources.kuaikan;
                    break;
                case "kumi":
                    img = is_big ? Properties.Resources.kumi_2x : Properties.Resources.kumi;
                    break;
                case "kuwo":
                    img = is_big ? Properties.Resources.kuwo_2x : Properties.Resources.kuwo;
                    break;
                case "letv":
                    img = is_big ? Properties.Resources.letv_2x : Properties.Resources.letv;
                    break;
                case "m1905":
                    img = is_big ? Properties.Resources.m1905_2x : Properties.Resources.m1905;
                    break;
                case "pps":
                    img = is_big ? Properties.Resources.pps_2x : Properties.Resources.pps;
                    break;
                case "pptv":
                    img = is_big ? Properties.Resources.pptv_2x : Properties.Resources.pptv;
                    break;
                case "qiyi":
                    img = is_big ? Properties.Resources.qiyi_2x : Properties.Resources.qiyi;
                    break;
                case "qqlive":
                    img = is_big ? Properties.Resources.qqlive_2x : Properties.Resources.qqlive;
                    break;
                case "sina":
                    img = is_big ? Properties.Resources.sina_2x : Properties.Resources.sina;
                    break;
                case "sohu":
                    img = is_big ? Properties.Resources.sohu_2x : Properties.Resources.sohu;
                    break;
                case "tucao":
                    img = is_big ? Properties.Resources.tucao_2x : Properties.Resources.tucao;
                    break;
                case "tudou":
                    img = is_big ? Properties.Resources.tudou_2x : Properties.Resources.tudou;
                    break;
                case "wasu":
                    img = is_big ? Properties.Resources.wasu_2x : Properties.Resources.wasu;
                    break;
                case "yingshidaquan":
                    img = is_big ? Properties.Resources.yingshidaquan_2x : Properties.Resources.yingshidaquan;
                    break;
                case "youku":
                    img = is_big ? Properties.Resources.youku_2x : Properties.Resources.youku;
                    break;
                case "youtube":
                    img = is_big ? Properties.Resources.youtube_2x : Properties.Resources.youtube;
                    break;
                case "zybus":
                    img = is_big ? Properties.Resources.zybus_2x : Properties.Resources.zybus;
                    break;
                // Also reached for a null type, because a switch on a null string matches no case.
                // "dilidili" has a name in nameBySourceType but no icon here, so it gets the
                // default image.
                default:
                    img = is_big ? Properties.Resources.default_2x : Properties.Resources._default;
                    break;
            }
            return img;
        }

        /// <summary>
        /// Stays null until nameBySourceType first runs, and is filled only then. Because it is
        /// public, other code can replace or change it, and a non-null value set elsewhere is used
        /// as it is.
        /// </summary>
        public static Dictionary<String, String> sourceTypes = null;

        /// <summary>
        /// Returns the display name for a source key, or null for an unknown key. Keys are compared
        /// exactly and are case-sensitive. A null type makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public static String nameBySourceType(String type)
        {
            if (sourceTypes == null)
            {
                sourceTypes = new Dictionary<String, String>();
                sourceTypes.Add("56", "我乐");
                sourceTypes.Add("58dm", "乐乐动漫");
                sourceTypes.Add("acfun", "acfun");
                sourceTypes.Add("bestv", "百事通");
                sourceTypes.Add("bilibili", "Bilibili");
                sourceTypes.Add("cntv", "CNTV");
                sourceTypes.Add("dailymotion", "DailyMotion");
                sourceTypes.Add("dilidili", "Dilidili");
                sourceTypes.Add("funshion", "风行");
                sourceTypes.Add("ifeng", "凤凰");
                sourceTypes.Add("imgo", "芒果");
                sourceTypes.Add("ku6", "酷6");
                sourceTypes.Add("kuaikan", "快看");
                sourceTypes.Add("kumi", "酷米");
                sourceTypes.Add("kuwo", "酷我");
                sourceTypes.Add("letv", "乐视");
                sourceTypes.Add("m1905", "电影网");
                sourceTypes.Add("pps", "PPS");
                sourceTypes.Add("pptv", "PPTV");
                sourceTypes.Add("qiyi", "奇艺");
                sourceTypes.Add("qqlive", "腾讯");
                sourceTypes.Add("sina", "新浪");
                sourceTypes.Add("sohu", "搜狐");
                sourceTypes.Add("tucao", "吐槽网");
                sourceTypes.Add("tudou", "土豆");
                sourceTypes.Add("wasu", "华数");
                sourceTypes.Add("yingshidaquan", "影视大全");
                sourceTypes.Add("youku", "优酷");
                sourceTypes.Add("youtube", "Youtube");
                sourceTypes.Add("zybus", "综艺巴士");
            }
            // ContainsKey is checked first because the indexer throws KeyNotFoundException for a
            // missing key.
            return sourceTypes.ContainsKey(type) ? sourceTypes[type] : null;
        }

        public static Dictionary<String, String> LocalFiles
        {
            get
            {
                // Keys are request paths using forward slashes. Each value is a relative Windows
                // path starting with a backslash, so appending it to a folder path with no
                // trailing separator gives a full path. The key "/mac" maps to the folder's
                // index.html, not to a file with the same name.
                Dictionary<String, String> local_files = new Dictionary<String, String>()
                {
                    {"/mac", "\\index.html"},
                    {"/css/mac.css", "\\css\\mac.css"},
                    {"/js/jquery-1.8.3.min.js", "\\js\\jquery-1.8.3.min.js"},
                    {"/js/underscore-min.js", "\\js\\underscore-min.js"},
                    {"/js/backbone-min.js", "\\js\\backbone-min.js"},
                    {"/js/application-mac.js", "\\js\\application-mac.js"},
                    {"/js/application-mac-templates.js", "\\js\\application-mac-templates.js"},
                    {"/js/application-mac-additions.js", "\\js\\application-mac-additions.js"},
                    {"/js/elleria.banner.js", "\\js\\elleria.banner.js"},
                    {"/images/mac/ad_close_btn.png", "\\images\\mac\\ad_close_btn.png"},
                    {"/images/mac/back.png", "\\images\\mac\\back.png"},
                    {"/images/mac/btn-downloads-new-2.png", "\\images\\mac\\btn-downloads-new-2.png"},
                    {"/images/mac/btn-downloads-new.png", "\\images\\mac\\btn-downloads-new.png"},
                    {"/images/mac/current_menu.png", "\\images\\mac\\current_menu.png"},
                    {"/images/mac/delete.png", "\\images\\mac\\delete.png"},
                    {"/images/mac/episodes.png", "\\images\\mac\\episodes.png"},
                    {"/images/mac/episodes_other.png", "\\images\\mac\\episodes_other.png"},
                    {"/images/mac/filter_bg.png", "\\images\\mac\\filter_bg.png"},
                    {"/images/mac/ic_in_detail.png", "\\images\\mac\\ic_in_detail.png"},
                    {"/images/mac/ic_stars.png", "\\images\\mac\\ic_stars.png"},
                    {"/images/mac/icons.png", "\\images\\mac\\icons.png"},
                    {"/images/mac/loading-16.gif", "\\images\\mac\\loading-16.gif"},
                    {"/images/mac/loading-64.gif", "\\images\\mac\\loading-64.gif"},
                    {"/images/mac/menu_delete.png", "\\images\\mac\\menu_delete.png"},
                    {"/images/mac/menu_edit.png", "\\images\\mac\\menu_edit.png"},
                    {"/images/mac/menu_filter.png", "\\images\\mac\\menu_filter.png"},
                    {"/images/mac/more_episodes.png", "\\images\\mac\\more_episodes.png"},
                    {"/images/mac/more_filters.png", "\\images\\mac\\more_filters.png"},
                    {"/images/mac/percent.png", "\\images\\mac\\percent.png"},
                    {"/images/mac/video-cover-loading.png", "\\images\\mac\\video-cover-loading.png"}
                };
                // A new dictionary is built on every read, so changes a caller makes to it are not
                // seen by later reads.
                return local_files;
            }
        }
    }
}
