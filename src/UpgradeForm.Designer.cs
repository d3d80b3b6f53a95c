namespace WelneRix
{
    partial class UpgradeForm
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

        private void InitializeComponent()
        {
            this.updateBtn = new System.Windows.Forms.Button();
            this.downloadStatusPanel = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cancelUpdateBtn = new System.Windows.Forms.Button();
            this.progressLabel = new System.Windows.Forms.Label();
            this.upgradeInfoPanel = new System.Windows.Forms.Panel();
            this.contentBox = new System.Windows.Forms.RichTextBox();
            this.manualUpdateBtn = new System.Windows.Forms.Button();
            this.downloadStatusPanel.SuspendLayout();
            this.upgradeInfoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // updateBtn
            // 
            this.updateBtn.Location = new System.Drawing.Point(64, 83);
            this.updateBtn.Name = "updateBtn";
            this.updateBtn.Size = new System.Drawing.Size(111, 23);
            this.updateBtn.TabIndex = 2;
            this.updateBtn.Text = "立即更新";
            this.updateBtn.UseVisualStyleBackColor = true;
            this.updateBtn.Click += new System.EventHandler(this.updateBtn_Click);
            // 
            // downloadStatusPanel
            // 
            this.downloadStatusPanel.Controls.Add(this.progressBar);
            this.downloadStatusPanel.Controls.Add(this.cancelUpdateBtn);
            this.downloadStatusPanel.Controls.Add(this.progressLabel);
            this.downloadStatusPanel.Location = new System.Drawing.Point(10, 12);
            this.downloadStatusPanel.Name = "downloadStatusPanel";
            this.downloadStatusPanel.Size = new System.Drawing.Size(402, 106);
            this.downloadStatusPanel.TabIndex = 3;
            this.downloadStatusPanel.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(3, 27);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(273, 23);
            this.progressBar.TabIndex = 6;
            // 
            // cancelUpdateBtn
            // 
            this.cancelUpdateBtn.Location = new System.Drawing.Point(131, 62);
            this.cancelUpdateBtn.Name = "cancelUpdateBtn";
            this.cancelUpdateBtn.Size = new System.Drawing.Size(118, 23);
            this.cancelUpdateBtn.TabIndex = 5;
            this.cancelUpdateBtn.Text = "取消更新";
            this.cancelUpdateBtn.UseVisualStyleBackColor = true;
            this.cancelUpdateBtn.Click += new System.EventHandler(this.cancelUpdateBtn_Click);
            // 
            // progressLabel
            // 
            this.progressLabel.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.progressLabel.ForeColor = System.Drawing.Color.Black;
            this.progressLabel.Location = new System.Drawing.Point(282, 27);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(117, 23);
            this.progressLabel.TabIndex = 1;
            this.progressLabel.Text = "0M/0M";
            this.progressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // upgradeInfoPanel
            // 
            this.upgradeInfoPanel.Controls.Add(this.contentBox);
            this.upgradeInfoPanel.Controls.Add(this.manualUpdateBtn);
            this.upgradeInfoPanel.Controls.Add(this.updateBtn);
            this.upgradeInfoPanel.Location = new System.Drawing.Point(10, 12);
            this.upgradeInfoPanel.Name = "upgradeInfoPanel";
            this.upgradeInfoPanel.Size = new System.Drawing.Size(402, 113);
            this.upgradeInfoPanel.TabIndex = 4;
            // 
            // contentBox
            // 
            this.contentBox.Location = new System.Drawing.Point(2, 0);
            this.contentBox.Name = "contentBox";
            this.contentBox.ReadOnly = true;
            this.contentBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.contentBox.Size = new System.Drawing.Size(400, 72);
            this.contentBox.TabIndex = 5;
            this.contentBox.Text = "";
            // 
            // manualUpdateBtn
            // 
            this.manualUpdateBtn.Location = new System.Drawing.Point(223, 83);
            this.manualUpdateBtn.Name = "manualUpdateBtn";
            this.manualUpdateBtn.Size = new System.Drawing.Size(111, 23);
            this.manualUpdateBtn.TabIndex = 4;
            this.manualUpdateBtn.Text = "前往下载";
            this.manualUpdateBtn.UseVisualStyleBackColor = true;
            this.manualUpdateBtn.Click += new System.EventHandler(this.manualUpdateBtn_Click);
            // 
            // UpgradeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 130);
            this.Controls.Add(this.downloadStatusPanel);
            this.Controls.Add(this.upgradeInfoPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "更新";
            this.TopMost = true;
            this.downloadStatusPanel.ResumeLayout(false);
            this.upgradeInfoPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button updateBtn;
        private System.Windows.Forms.Panel downloadStatusPanel;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.Panel upgradeInfoPanel;
        private System.Windows.Forms.Button manualUpdateBtn;
        private System.Windows.Forms.Button cancelUpdateBtn;
        private System.Windows.Forms.RichTextBox contentBox;
        private System.Windows.Forms.ProgressBar progressBar;
    }
}
