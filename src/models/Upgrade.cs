/*
 * Keeps a per-user copy of web files under the application data folder and updates it from a
 * version server. copyFilesToApplicationData seeds that copy from the working directory.
 * doCheckVersion reads the stored version and starts a background thread. That thread fetches the
 * latest number, copies the current files into a temporary folder, and downloads each intermediate
 * version's changed files into it. On success it swaps the folder into place and records the new
 * version, and the callback, when reached, runs on that thread.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace WelneRix.models
{
    class Upgrade
    {
        private int latest_version = 0;
        private int current_version = Config.WEB_VERSION_DEFAULT;   // 当前应程序打包的版本号
        private string source_path;
        private string target_path;   // 存放升级文件的目录，升级成功之后会复制到source_path里到，
        private Upgrade.UpgradeCompletedDelegate upgradeCompletedDelegate;
        /// <summary>
        /// Starts true and is cleared by any failed request, out-of-folder path or failed write; it
        /// stops the version loop and decides whether the temporary folder replaces the source
        /// folder.
        /// </summary>
        private bool isUpgradeSuccess = true;   // 整个升级过程是否成功

        public Upgrade()
        {
            source_path = Util.ApplicationDataPath + "\\src";
            target_path = Util.ApplicationDataPath + "\\src_temporary";
        }

        public void copyFilesToApplicationData() {
            string dst = Util.ApplicationDataPath + "\\src";
            string src = Directory.GetCurrentDirectory() + "\\src";

            if (Directory.Exists(dst))
            {
                //检查版本
                string web_version = Config.GetValue(Config.WEB_VERSION_KEY);
                // Recopies when the bundled version is newer than the stored one or index.html is
                // missing; a missing stored value converts to 0, so any positive bundled version
                // triggers a recopy.
                if (current_version > Convert.ToInt32(web_version) || !File.Exists(dst + "\\" + "index.html"))
                {
                    Directory.Delete(dst, true);
                    Util.CopyFiles(src, dst);
                    Config.SetValue(Config.WEB_VERSION_KEY, Convert.ToString(current_version));
                }
            }
            else
            {
                Util.CopyFiles(src, dst);
                Config.SetValue(Config.WEB_VERSION_KEY, Convert.ToString(Config.WEB_VERSION_DEFAULT));
            }
        }
        //检查版本
        public void doCheckVersion(Upgrade.UpgradeCompletedDelegate callback) {
            this.upgradeCompletedDelegate = callback;

            string web_version = Config.GetValue(Config.WEB_VERSION_KEY);
            if (web_version != null) {
                current_version = Convert.ToInt32(web_version);
            }

            Thread versionThread = new Thread(checkVersionFromServer);
            versionThread.IsBackground = true;
            versionThread.Start(); 
        }

        //从服务器检查版本
        private void checkVersionFromServer() {
            string getVersionUrl = "http://updates.example/mac-releases/version.txt";
            HttpResponse response = HttpRequest.DoGet(getVersionUrl);

            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                latest_version = Convert.ToInt32(response.Content);
                // Nothing is copied or downloaded unless the server is ahead; an equal or older
                // version returns here without reaching checkUpgradeSuccess, so the callback does
                // not run.
                if (latest_version > current_version) {
                    //复制原目录到临时目录
                    Util.CopyFiles(source_path, target_path);
                }
                else {
                    return;
                }
                // Each skipped version is applied in order: a stored 3 and a latest 5 fetch the
                // diffs for 4 and then 5, all into the same temporary folder, stopping at the
                // first failure.
                for (int i = current_version + 1; i <= latest_version; i++)
                {
                    //如果其中一个升级版出错了就返回不再继续执行
                    if (!this.isUpgradeSuccess) {
                        break;
                    }

                    //获取每个版本的差异文件列表
                    getVersionUrl = String.Format("http://updates.example/mac-releases/{0}/diff.txt", i);
                    response = HttpRequest.DoGet(getVersionUrl);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        //开始根据差异进行文件下载
                        this.upgradeCurrentVersionFiles(i, response);
                        
                    }
                    else {
                        this.isUpgradeSuccess = false;
                    }
                }
            }
            else {
                this.isUpgradeSuccess = false;
            }
            this.checkUpgradeSuccess();
            
        }

       /// <summary>
       /// 升级当前文件
       /// </summary>
       /// <param name="version">版本号</param>
       /// <param name="response">version目录下 diff.txt的HttpResponse</param>
        private void upgradeCurrentVersionFiles(int version, HttpResponse response) {
            // Each line of diff.txt is one path, which is appended to both the temporary folder
            // and the download URL, so a line such as /js/app.js is written to
            // src_temporary/js/app.js.
            string[] files = response.Content.Split('\n');
            string file;
            string url;
            HttpWebResponse binaryResponse;
            Stream stream;

            foreach (string line in files)
            {
                file = line.Trim();

                if (String.IsNullOrEmpty(file))
                {
                    continue;
                }
                // Rejects any line that resolves outside the temporary folder, such as one that
                // climbs out with .., and abandons the whole upgrade.
                if (!isInsideTargetPath(target_path + file))
                {
                    this.isUpgradeSuccess = false;
                    break;
                }
                url = String.Format("http://updates.example/mac-releases/{0}/src{1}", version, file);
                binaryResponse = HttpRequest.DoGetBinary(url);
                using (binaryResponse) //关闭响应，连接才会释放
                {
                    if (binaryResponse != null && binaryResponse.StatusCode == HttpStatusCode.OK)
                    {
                        //返回的是流，需要写到文件里
                        stream = binaryResponse.GetResponseStream();
                        if (!Util.WriteBinaryFile(stream, target_path + file))
                        {
                            this.isUpgradeSuccess = false;
                            break;
                        }
                    }
                    else
                    {
                        this.isUpgradeSuccess = false;
                        break;   //跳出循环
                    }
                }
            }
        }
        //判断路径是否位于临时目录之内
        private bool isInsideTargetPath(string path) {
            try
            {
                // The trailing separator stops a sibling folder that shares the prefix from
                // passing: with target C:\data\src_temporary, C:\data\src_temporary2\a.js fails
                // while C:\data\src_temporary\a.js passes.
                string basePath = Path.GetFullPath(target_path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        //删除源文件，临时文件改名为原名
        private void checkUpgradeSuccess() {
            // With no temporary folder nothing was copied, so there is nothing to swap or remove,
            // and the method returns before the callback.
            if (!Directory.Exists(target_path)) {
                return;
            }

            if (!this.isUpgradeSuccess)
            {
                // A failed upgrade discards the temporary folder and returns before the callback,
                // leaving the current files and the stored version unchanged.
                Directory.Delete(target_path, true);
                return;
            }
            else 
            {
                try //如果文件被占用无法替换，不记录新版本，还是返回成功
                {
                    // The old folder is deleted before the move because Directory.Move throws when
                    // the destination already exists.
                    Directory.Delete(source_path, true);
                    Directory.Move(target_path, source_path); //改名
                    if (latest_version > 0)
                    {
                        Config.SetValue(Config.WEB_VERSION_KEY, Convert.ToString(latest_version));
                    }
                }
                catch (Exception e) { }
            }
            upgradeCompletedDelegate();
        }

        public delegate void UpgradeCompletedDelegate();
    }
}
