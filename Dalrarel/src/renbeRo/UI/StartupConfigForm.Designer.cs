namespace Dalrarel.renbeRo.UI
{
    partial class StartupConfigForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.hintLabel = new System.Windows.Forms.Label();
            this.peerNameLabel = new System.Windows.Forms.Label();
            this.peerNameText = new System.Windows.Forms.TextBox();
            this.shareFolderLabel = new System.Windows.Forms.Label();
            this.shareFolderText = new System.Windows.Forms.TextBox();
            this.shareFolderButton = new System.Windows.Forms.Button();
            this.downloadFolderLabel = new System.Windows.Forms.Label();
            this.downloadFolderText = new System.Windows.Forms.TextBox();
            this.downloadFolderButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            this.hintLabel.Location = new System.Drawing.Point(12, 9);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Size = new System.Drawing.Size(440, 30);
            this.hintLabel.TabIndex = 0;
            this.hintLabel.Text = "欢迎使用！第一次运行请设置您的用户名、共享文件的目录和下载文件的目录。";
            // 
            // peerNameLabel
            // 
            this.peerNameLabel.AutoSize = true;
            this.peerNameLabel.Location = new System.Drawing.Point(12, 50);
            this.peerNameLabel.Name = "peerNameLabel";
            this.peerNameLabel.Size = new System.Drawing.Size(53, 12);
            this.peerNameLabel.TabIndex = 1;
            this.peerNameLabel.Text = "用户名：";
            // 
            // peerNameText
            // 
            this.peerNameText.Location = new System.Drawing.Point(90, 46);
            this.peerNameText.MaxLength = 20;
            this.peerNameText.Name = "peerNameText";
            this.peerNameText.Size = new System.Drawing.Size(200, 21);
            this.peerNameText.TabIndex = 2;
            // 
            // shareFolderLabel
            // 
            this.shareFolderLabel.AutoSize = true;
            this.shareFolderLabel.Location = new System.Drawing.Point(12, 84);
            this.shareFolderLabel.Name = "shareFolderLabel";
            this.shareFolderLabel.Size = new System.Drawing.Size(65, 12);
            this.shareFolderLabel.TabIndex = 3;
            this.shareFolderLabel.Text = "共享目录：";
            // 
            // shareFolderText
            // 
            this.shareFolderText.Location = new System.Drawing.Point(90, 80);
            this.shareFolderText.Name = "shareFolderText";
            this.shareFolderText.Size = new System.Drawing.Size(280, 21);
            this.shareFolderText.TabIndex = 4;
            // 
            // shareFolderButton
            // 
            this.shareFolderButton.Location = new System.Drawing.Point(377, 78);
            this.shareFolderButton.Name = "shareFolderButton";
            this.shareFolderButton.Size = new System.Drawing.Size(75, 25);
            this.shareFolderButton.TabIndex = 5;
            this.shareFolderButton.Text = "浏览...";
            this.shareFolderButton.UseVisualStyleBackColor = true;
            this.shareFolderButton.Click += new System.EventHandler(this.shareFolderButton_Click);
            // 
            // downloadFolderLabel
            // 
            this.downloadFolderLabel.AutoSize = true;
            this.downloadFolderLabel.Location = new System.Drawing.Point(12, 118);
            this.downloadFolderLabel.Name = "downloadFolderLabel";
            this.downloadFolderLabel.Size = new System.Drawing.Size(65, 12);
            this.downloadFolderLabel.TabIndex = 6;
            this.downloadFolderLabel.Text = "下载目录：";
            // 
            // downloadFolderText
            // 
            this.downloadFolderText.Location = new System.Drawing.Point(90, 114);
            this.downloadFolderText.Name = "downloadFolderText";
            this.downloadFolderText.Size = new System.Drawing.Size(280, 21);
            this.downloadFolderText.TabIndex = 7;
            // 
            // downloadFolderButton
            // 
            this.downloadFolderButton.Location = new System.Drawing.Point(377, 112);
            this.downloadFolderButton.Name = "downloadFolderButton";
            this.downloadFolderButton.Size = new System.Drawing.Size(75, 25);
            this.downloadFolderButton.TabIndex = 8;
            this.downloadFolderButton.Text = "浏览...";
            this.downloadFolderButton.UseVisualStyleBackColor = true;
            this.downloadFolderButton.Click += new System.EventHandler(this.downloadFolderButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(296, 156);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 25);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "确定";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(377, 156);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "取消";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // StartupConfigForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(464, 193);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.downloadFolderButton);
            this.Controls.Add(this.downloadFolderText);
            this.Controls.Add(this.downloadFolderLabel);
            this.Controls.Add(this.shareFolderButton);
            this.Controls.Add(this.shareFolderText);
            this.Controls.Add(this.shareFolderLabel);
            this.Controls.Add(this.peerNameText);
            this.Controls.Add(this.peerNameLabel);
            this.Controls.Add(this.hintLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartupConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "renbeRo - 初始设置";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Label peerNameLabel;
        private System.Windows.Forms.TextBox peerNameText;
        private System.Windows.Forms.Label shareFolderLabel;
        private System.Windows.Forms.TextBox shareFolderText;
        private System.Windows.Forms.Button shareFolderButton;
        private System.Windows.Forms.Label downloadFolderLabel;
        private System.Windows.Forms.TextBox downloadFolderText;
        private System.Windows.Forms.Button downloadFolderButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
