/*
 * Drives two forms the way a user would and checks where their input ends up. Choosing a download
 * folder must reach the form's text box and the saved configuration, and a fresh download manager
 * must read it back. Sending feedback must post only non-blank text and show a message either way.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WelneRix.downloader;
using Xunit;

namespace WelneRix.Tests
{
    public class FormTests : Fixture
    {
        [Fact]
        public void ChangingTheDownloadFolderSavesItAndTheNextManagerReadsIt()
        {
            string folder = Path.Combine(Root, "downloads");
            ConfigForm form = new ConfigForm();
            form.Show();
            form.ChangeDownloadFolder(folder);
            Assert.Equal(folder, form.Controls.Find("folderBox", true).Single().Text);
            Assert.Equal(folder, models.Config.GetValue("download_folder_root_path"));
            // Clears the cached shared manager so that SharedManager() builds a new one, which
            // must then take its root folder from the saved configuration rather than from the
            // earlier instance.
            SetStatic(typeof(DownloadTaskManager), "_sharedManager", null);
            Assert.Equal(folder, DownloadTaskManager.SharedManager().DownloadFolderRootPath);
        }

        [Fact]
        public void FeedbackPostsTheTextAndAnEmptyTextPostsNothing()
        {
            UseUiThreadContext();
            Serve("http://jp.videoapi.example/api/feedbacks", "{}");
            FeedbackForm form = new FeedbackForm();
            form.Show();
            System.Text.StringBuilder shown = CloseMessageBoxes();
            Button send = (Button)form.Controls.Find("sendBtn", true).Single();
            TextBox content = (TextBox)form.Controls.Find("contentBox", true).Single();

            // Whitespace-only text counts as empty: the click should only show the prompt asking
            // for content.
            content.Text = "   ";
            send.PerformClick();
            Assert.Contains("请输入反馈内容", shown.ToString());

            content.Text = "画面卡顿";
            send.PerformClick();
            Assert.True(WaitFor(() => shown.ToString().Contains("感谢您的反馈")));
            Assert.Contains("POST http://jp.videoapi.example/api/feedbacks HTTP/1.1", HostLog);
            Assert.Contains("\"content\":\"画面卡顿\"", HostLog);
            // Exactly one POST line in the host log shows that the blank click before it sent
            // nothing.
            Assert.Single(HostLog.Split('\n'), line => line.StartsWith("POST http://jp.videoapi.example/api/feedbacks"));
            // A successful send clears the text box.
            Assert.Equal("", content.Text);
        }
    }
}
