/*
 * Shows the download folder with its used and free space, lets the user pick another folder, and
 * empties all downloads on request. Each figure is read fresh from
 * DownloadTaskManager.SharedManager(), so every action that changes the manager ends by calling
 * showFolderInfo. The figures are recomputed each time the window is shown again.
 */
using System;
using System.IO;
using System.Windows.Forms;
using WelneRix.downloader;

namespace WelneRix
{
    /// <summary>
    /// The download folder and its space. MainForm keeps one instance and shows it again, so
    /// closing only hides it.
    /// </summary>
    public partial class ConfigForm : Form
    {
        public ConfigForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// VisibleChanged also fires when the window hides, and only a show needs fresh figures.
        /// </summary>
        private void ConfigForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.showFolderInfo();
            }
        }

        private void showFolderInfo()
        {
            DownloadTaskManager manager = DownloadTaskManager.SharedManager();
            this.folderBox.Text = manager.DownloadFolderRootPath;
            long used = 0;
            // A folder that does not exist yet leaves used at zero, so DirSize is only given a
            // folder that exists.
            if (Directory.Exists(manager.DownloadFolderRootPath))
            {
                used = Util.DirSize(new DirectoryInfo(manager.DownloadFolderRootPath));
            }
            // Dividing the bytes by the decimal 1048576 (1024 × 1024) gives megabytes rounded to
            // two places: 5,767,168 bytes shows as 5.5M.
            this.spaceLabel.Text = "已用空间：" + Math.Round(used / 1048576m, 2) + "M    可用空间：" + Math.Round(manager.GetFreeSpace() / 1048576m, 2) + "M";
        }

        private void changeFolderBtn_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The dialog opens at the folder currently in use.
            dialog.SelectedPath = this.folderBox.Text;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                this.ChangeDownloadFolder(dialog.SelectedPath);
            }
        }

        /// <summary>
        /// The path is saved to config; the manager's timer then loads the tasks of the new folder.
        /// </summary>
        public void ChangeDownloadFolder(string path)
        {
            DownloadTaskManager manager = DownloadTaskManager.SharedManager();
            manager.DownloadFolderRootPath = path;
            manager.clearSharedManager();
            // The refresh comes last, so the label reports the new folder rather than the old one.
            this.showFolderInfo();
        }

        private void clearBtn_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确定清除所有缓存吗？", "清除缓存", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // Runs only after the user answers OK; Cancel leaves every task in place.
                DownloadTaskManager.SharedManager().RemoveAllDownloadTasks();
                this.showFolderInfo();
            }
        }

        private void ConfigForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user becomes a hide; other reasons, such as application exit or
            // Windows shutdown, still close and dispose the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
