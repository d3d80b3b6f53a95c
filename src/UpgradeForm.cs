/*
 * Shows the release notes from an upgrade JSON object and offers two paths: download the installer
 * inside the app, or open the download URL externally. The update button swaps the info panel for
 * the progress panel and starts an HttpDownload into an "upgrade" folder under the application
 * data path. It then polls the download's byte counters once a second. When the download's byte
 * count reaches a positive file size, the installer is launched and processes named "WelneRix" are
 * killed. Cancel uses the download and timer fields, which only the update handler sets; its
 * button sits on the panel that handler makes visible.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Timer = System.Timers.Timer;

namespace WelneRix
{
    public partial class UpgradeForm : Form
    {
        public JObject upgradeInfo;
        private HttpDownload download;
        private String filePath;
        private Timer timer;

        public UpgradeForm(JObject upgradeInfo)
        {
            InitializeComponent();
            this.upgradeInfo = upgradeInfo;
            String content = Convert.ToString(upgradeInfo["whatisnew"]);
            // Turns literal backslash sequences into real line breaks; "\\r\\n" is replaced first,
            // otherwise the "\\n" pass would leave a literal "\\r" behind.
            content = content.Replace("\\r\\n", "\r\n");
            content = content.Replace("\\n", "\n");
            this.contentBox.Text = content;
            this.contentBox.Select(0,0);
        }

        private void updateBtn_Click(object sender, EventArgs e)
        {
            this.TopMost = false;
            this.downloadStatusPanel.Visible = true;
            this.upgradeInfoPanel.Visible = false;

            //开始下载
            String downUrl = Convert.ToString(this.upgradeInfo["downurl"]);
            this.filePath = Util.ApplicationDataPath + "\\upgrade";
            if (!Directory.Exists(this.filePath))
            {
                Directory.CreateDirectory(this.filePath);
            }
            this.filePath = Path.Combine(this.filePath, "fenverelSetup.exe");
            this.download = new HttpDownload();
            this.download.DownloadAsync(downUrl, filePath);

            //监听下载状态
            timer = new Timer(1000);
            timer.Enabled = true;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the control updates
            // below go through Invoke.
            timer.Elapsed += delegate(object timerSender, System.Timers.ElapsedEventArgs timerEvent) {
                // Bytes to megabytes, rounded to two places: 5,242,880 bytes gives 5.00.
                decimal file_size = Math.Round(this.download.fileSize / 1048576m, 2);
                decimal downloaded_size = Math.Round(this.download.totalDownloadedByte / 1048576m, 2);
                if (downloaded_size > file_size)
                {
                    downloaded_size = file_size;
                }

                //更新UI
                if (this.progressLabel.InvokeRequired)
                {
                    this.progressLabel.Invoke((MethodInvoker)delegate {
                        this.progressLabel.Text = downloaded_size + "M/" + file_size + "M";
                    });
                }

                if (this.progressBar.InvokeRequired)
                {
                    this.progressBar.Invoke((MethodInvoker)delegate {
                        // Megabyte values are scaled by 100 to get integers for the bar, so 12.34
                        // MB gives a Maximum of 1234.
                        this.progressBar.Maximum = Convert.ToInt32(Math.Round(this.download.fileSize / 1048576m, 2) * 100);
                        this.progressBar.Value = Convert.ToInt32(Math.Round(this.download.totalDownloadedByte / 1048576m, 2) * 100);
                    });
                }

                // Requiring fileSize > 0 stops the zero-versus-zero state before the size is known
                // from counting as finished.
                if (this.download.fileSize > 0 && this.download.totalDownloadedByte >= this.download.fileSize)
                {
                    //下载完成
                    timer.Stop();
                    Process.Start(this.filePath);

                    //关闭进程
                    Process[] ps = Process.GetProcessesByName("WelneRix");
                    foreach (Process p in ps)
                    {
                        p.Kill();
                    }
                }
            };
            timer.AutoReset = true;
            timer.Start();
        }

        private void manualUpdateBtn_Click(object sender, EventArgs e)
        {
            ProcessStartInfo psi = new ProcessStartInfo(Convert.ToString(this.upgradeInfo["downurl"]));
            Util.OpenUrl(psi.FileName, psi);
            // Disposing the form also closes it.
            this.Dispose();
        }

        private void cancelUpdateBtn_Click(object sender, EventArgs e)
        {
            this.download.stopDownload();
            this.timer.Dispose();
            this.Dispose();
        }
    }
}
