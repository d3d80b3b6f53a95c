namespace WelneRix
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.webPanel = new System.Windows.Forms.Panel();
			this.configLabel = new System.Windows.Forms.Label();
			this.feedbackLabel = new System.Windows.Forms.Label();
			this.searchMenuPanel = new System.Windows.Forms.Panel();
			this.searchMenuLabel = new System.Windows.Forms.Label();
			this.searchMenuPic = new System.Windows.Forms.PictureBox();
			this.searchInputPanel = new System.Windows.Forms.Panel();
			this.searchContent = new System.Windows.Forms.TextBox();
			this.channelPanel = new System.Windows.Forms.Panel();
			this.searchCancelBtn = new WelneRix.OpacityPictureBox();
			this.searchMenuPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.searchMenuPic)).BeginInit();
			this.searchInputPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// webPanel
			// 
			this.webPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.webPanel.Location = new System.Drawing.Point(120, -1);
			this.webPanel.Name = "webPanel";
			this.webPanel.Size = new System.Drawing.Size(859, 575);
			this.webPanel.TabIndex = 2;
			// 
			// configLabel
			// 
			this.configLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.configLabel.AutoSize = true;
			this.configLabel.Location = new System.Drawing.Point(10, 553);
			this.configLabel.Name = "configLabel";
			this.configLabel.Size = new System.Drawing.Size(29, 12);
			this.configLabel.TabIndex = 13;
			this.configLabel.Text = "设置";
			this.configLabel.Click += new System.EventHandler(this.configLabel_Click);
			// 
			// feedbackLabel
			// 
			this.feedbackLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.feedbackLabel.AutoSize = true;
			this.feedbackLabel.Location = new System.Drawing.Point(61, 553);
			this.feedbackLabel.Name = "feedbackLabel";
			this.feedbackLabel.Size = new System.Drawing.Size(53, 12);
			this.feedbackLabel.TabIndex = 14;
			this.feedbackLabel.Text = "意见反馈";
			this.feedbackLabel.Click += new System.EventHandler(this.feedbackLabel_Click);
			// 
			// searchMenuPanel
			// 
			this.searchMenuPanel.BackColor = System.Drawing.Color.Silver;
			this.searchMenuPanel.Controls.Add(this.searchMenuLabel);
			this.searchMenuPanel.Controls.Add(this.searchMenuPic);
			this.searchMenuPanel.Location = new System.Drawing.Point(0, 0);
			this.searchMenuPanel.Name = "searchMenuPanel";
			this.searchMenuPanel.Size = new System.Drawing.Size(120, 25);
			this.searchMenuPanel.TabIndex = 15;
			this.searchMenuPanel.Click += new System.EventHandler(this.searchMenu_Click);
			// 
			// searchMenuLabel
			// 
			this.searchMenuLabel.AutoSize = true;
			this.searchMenuLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.searchMenuLabel.Location = new System.Drawing.Point(50, 7);
			this.searchMenuLabel.Name = "searchMenuLabel";
			this.searchMenuLabel.Size = new System.Drawing.Size(29, 12);
			this.searchMenuLabel.TabIndex = 17;
			this.searchMenuLabel.Text = "搜索";
			this.searchMenuLabel.Click += new System.EventHandler(this.searchMenu_Click);
			// 
			// searchMenuPic
			// 
			this.searchMenuPic.BackgroundImage = global::WelneRix.Properties.Resources.search_btn;
			this.searchMenuPic.Location = new System.Drawing.Point(30, 5);
			this.searchMenuPic.Name = "searchMenuPic";
			this.searchMenuPic.Size = new System.Drawing.Size(15, 16);
			this.searchMenuPic.TabIndex = 16;
			this.searchMenuPic.TabStop = false;
			this.searchMenuPic.Click += new System.EventHandler(this.searchMenu_Click);
			// 
			// searchInputPanel
			// 
			this.searchInputPanel.BackColor = System.Drawing.SystemColors.Control;
			this.searchInputPanel.BackgroundImage = global::WelneRix.Properties.Resources.search_text_bg_2;
			this.searchInputPanel.Controls.Add(this.searchContent);
			this.searchInputPanel.Controls.Add(this.searchCancelBtn);
			this.searchInputPanel.Location = new System.Drawing.Point(0, -1);
			this.searchInputPanel.Name = "searchInputPanel";
			this.searchInputPanel.Size = new System.Drawing.Size(426, 50);
			this.searchInputPanel.TabIndex = 18;
			this.searchInputPanel.Visible = false;
			// 
			// searchContent
			// 
			this.searchContent.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.searchContent.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.searchContent.Location = new System.Drawing.Point(30, 14);
			this.searchContent.Name = "searchContent";
			this.searchContent.Size = new System.Drawing.Size(334, 19);
			this.searchContent.TabIndex = 2;
			this.searchContent.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.searchContent_KeyPress);
			// 
			// channelPanel
			// 
			this.channelPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.channelPanel.Location = new System.Drawing.Point(0, 27);
			this.channelPanel.Name = "channelPanel";
			this.channelPanel.Size = new System.Drawing.Size(120, 480);
			this.channelPanel.TabIndex = 19;
			// 
			// searchCancelBtn
			// 
			this.searchCancelBtn.BackgroundImage = global::WelneRix.Properties.Resources.search_cancel;
			this.searchCancelBtn.BorderColor = System.Drawing.Color.Empty;
			this.searchCancelBtn.Location = new System.Drawing.Point(370, 11);
			this.searchCancelBtn.Name = "searchCancelBtn";
			this.searchCancelBtn.Opacity = 0;
			this.searchCancelBtn.Size = new System.Drawing.Size(24, 24);
			this.searchCancelBtn.TabIndex = 1;
			this.searchCancelBtn.Text = "opacityPictureBox1";
			this.searchCancelBtn.Click += new System.EventHandler(this.searchCancelBtn_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(978, 574);
			this.Controls.Add(this.channelPanel);
			this.Controls.Add(this.searchInputPanel);
			this.Controls.Add(this.searchMenuPanel);
			this.Controls.Add(this.feedbackLabel);
			this.Controls.Add(this.configLabel);
			this.Controls.Add(this.webPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(766, 439);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "千寻影视";
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.mainForm_FormClosed);
			this.searchMenuPanel.ResumeLayout(false);
			this.searchMenuPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.searchMenuPic)).EndInit();
			this.searchInputPanel.ResumeLayout(false);
			this.searchInputPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Panel webPanel;
		private System.Windows.Forms.Label configLabel;
		private System.Windows.Forms.Label feedbackLabel;
		private System.Windows.Forms.Panel searchMenuPanel;
		private System.Windows.Forms.PictureBox searchMenuPic;
		private System.Windows.Forms.Label searchMenuLabel;
		private System.Windows.Forms.Panel searchInputPanel;
		private OpacityPictureBox searchCancelBtn;
		private System.Windows.Forms.TextBox searchContent;
		private System.Windows.Forms.Panel channelPanel;
	}
}
