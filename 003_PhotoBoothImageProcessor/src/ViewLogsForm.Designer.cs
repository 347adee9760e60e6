namespace PhotoBooth.ImageProcessor
{
    partial class ViewLogsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewLogsForm));
            this.txtLogs = new System.Windows.Forms.RichTextBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.chkSaveLogs = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // txtLogs
            // 
            this.txtLogs.Location = new System.Drawing.Point(12, 12);
            this.txtLogs.Name = "txtLogs";
            this.txtLogs.Size = new System.Drawing.Size(776, 383);
            this.txtLogs.TabIndex = 0;
            this.txtLogs.Text = "";
            // 
            // btnRefresh
            // 
            this.btnRefresh.BackColor = System.Drawing.Color.DarkOrange;
            this.btnRefresh.Location = new System.Drawing.Point(356, 415);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 1;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = false;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // chkSaveLogs
            // 
            this.chkSaveLogs.AutoSize = true;
            this.chkSaveLogs.Location = new System.Drawing.Point(13, 415);
            this.chkSaveLogs.Name = "chkSaveLogs";
            this.chkSaveLogs.Size = new System.Drawing.Size(114, 17);
            this.chkSaveLogs.TabIndex = 2;
            this.chkSaveLogs.Text = "Save Logs to File?";
            this.chkSaveLogs.UseVisualStyleBackColor = true;
            this.chkSaveLogs.CheckedChanged += new System.EventHandler(this.chkSaveLogs_CheckedChanged);
            // 
            // ViewLogsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.chkSaveLogs);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.txtLogs);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ViewLogsForm";
            this.Text = "View Logs";
            this.Load += new System.EventHandler(this.ViewLogsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RichTextBox txtLogs;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.CheckBox chkSaveLogs;
    }
}
