namespace WelneRix
{
    partial class ConfigForm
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
            this.folderTitleLabel = new System.Windows.Forms.Label();
            this.folderBox = new System.Windows.Forms.TextBox();
            this.changeFolderBtn = new System.Windows.Forms.Button();
            this.spaceLabel = new System.Windows.Forms.Label();
            this.clearBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // folderTitleLabel
            // 
            this.folderTitleLabel.AutoSize = true;
            this.folderTitleLabel.Location = new System.Drawing.Point(12, 15);
            this.folderTitleLabel.Name = "folderTitleLabel";
            this.folderTitleLabel.Size = new System.Drawing.Size(65, 12);
            this.folderTitleLabel.TabIndex = 0;
            this.folderTitleLabel.Text = "缓存目录：";
            // 
            // folderBox
            // 
            this.folderBox.Location = new System.Drawing.Point(14, 35);
            this.folderBox.Name = "folderBox";
            this.folderBox.ReadOnly = true;
            this.folderBox.Size = new System.Drawing.Size(300, 21);
            this.folderBox.TabIndex = 1;
            // 
            // changeFolderBtn
            // 
            this.changeFolderBtn.Location = new System.Drawing.Point(320, 34);
            this.changeFolderBtn.Name = "changeFolderBtn";
            this.changeFolderBtn.Size = new System.Drawing.Size(90, 23);
            this.changeFolderBtn.TabIndex = 2;
            this.changeFolderBtn.Text = "更改目录";
            this.changeFolderBtn.UseVisualStyleBackColor = true;
            this.changeFolderBtn.Click += new System.EventHandler(this.changeFolderBtn_Click);
            // 
            // spaceLabel
            // 
            this.spaceLabel.Location = new System.Drawing.Point(12, 70);
            this.spaceLabel.Name = "spaceLabel";
            this.spaceLabel.Size = new System.Drawing.Size(398, 20);
            this.spaceLabel.TabIndex = 3;
            this.spaceLabel.Text = "已用空间：0M    可用空间：0M";
            // 
            // clearBtn
            // 
            this.clearBtn.Location = new System.Drawing.Point(14, 98);
            this.clearBtn.Name = "clearBtn";
            this.clearBtn.Size = new System.Drawing.Size(111, 23);
            this.clearBtn.TabIndex = 4;
            this.clearBtn.Text = "清除所有缓存";
            this.clearBtn.UseVisualStyleBackColor = true;
            this.clearBtn.Click += new System.EventHandler(this.clearBtn_Click);
            // 
            // ConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 135);
            this.Controls.Add(this.folderTitleLabel);
            this.Controls.Add(this.folderBox);
            this.Controls.Add(this.changeFolderBtn);
            this.Controls.Add(this.spaceLabel);
            this.Controls.Add(this.clearBtn);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设置";
            this.VisibleChanged += new System.EventHandler(this.ConfigForm_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label folderTitleLabel;
        private System.Windows.Forms.TextBox folderBox;
        private System.Windows.Forms.Button changeFolderBtn;
        private System.Windows.Forms.Label spaceLabel;
        private System.Windows.Forms.Button clearBtn;
    }
}
