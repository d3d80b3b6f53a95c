/*
 * Checks the typed text, posts it as JSON together with the fields from ADCommon.RequestData()
 * under a content key, and reports the result in a message box. The send button stays disabled
 * from the post until sendCompleted runs, so a second request cannot start while one is pending.
 */
using System;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelneRix.elleria;

namespace WelneRix
{
    /// <summary>
    /// Sends the typed text with the device description to the feedback API. MainForm keeps one
    /// instance and shows it again, so closing only hides it.
    /// </summary>
    public partial class FeedbackForm : Form
    {
        public FeedbackForm()
        {
            InitializeComponent();
        }

        private void sendBtn_Click(object sender, EventArgs e)
        {
            string content = this.contentBox.Text.Trim();
            // Text that is empty after trimming whitespace is rejected before any request is made.
            if (content == "")
            {
                MessageBox.Show("请输入反馈内容");
                return;
            }
            JObject reqData = ADCommon.RequestData();
            reqData["content"] = content;
            this.sendBtn.Enabled = false;
            // false sends the body as JSON; the callback gets null when no reply arrives at all.
            HttpRequest.DoPostDirectAsync(Util.API_ROOT + "api/feedbacks", JsonConvert.SerializeObject(reqData), false, this.sendCompleted);
        }

        private void sendCompleted(HttpResponse response)
        {
            this.sendBtn.Enabled = true;
            // No reply or any status other than 200 counts as failure, and the text is kept so it
            // can be sent again.
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                this.contentBox.Text = "";
                MessageBox.Show("感谢您的反馈");
            }
            else
            {
                MessageBox.Show("发送失败，请稍后再试");
            }
        }

        private void FeedbackForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
