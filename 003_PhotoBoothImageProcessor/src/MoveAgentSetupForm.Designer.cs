namespace PhotoBooth.ImageProcessor
{
    partial class MoveAgentSetupForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveAgentSetupForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.newFolder = new System.Windows.Forms.TextBox();
            this.addDir = new System.Windows.Forms.Button();
            this.deleteDir = new System.Windows.Forms.Button();
            this.toMonitor = new System.Windows.Forms.ListBox();
            this.processingDirDlg = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.strategy = new System.Windows.Forms.ListBox();
            this.processDir = new System.Windows.Forms.TextBox();
            this.saveProcessing = new System.Windows.Forms.Button();
            this.monitorDirDlg = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.newFolder);
            this.groupBox1.Controls.Add(this.addDir);
            this.groupBox1.Controls.Add(this.deleteDir);
            this.groupBox1.Controls.Add(this.toMonitor);
            this.groupBox1.Location = new System.Drawing.Point(12, 139);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(346, 174);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Folders to Monitor";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "New Folder";
            // 
            // newFolder
            // 
            this.newFolder.Location = new System.Drawing.Point(6, 36);
            this.newFolder.Name = "newFolder";
            this.newFolder.Size = new System.Drawing.Size(251, 20);
            this.newFolder.TabIndex = 5;
            this.newFolder.TextChanged += new System.EventHandler(this.newFolder_TextChanged);
            // 
            // addDir
            // 
            this.addDir.BackColor = System.Drawing.Color.SkyBlue;
            this.addDir.Location = new System.Drawing.Point(263, 35);
            this.addDir.Name = "addDir";
            this.addDir.Size = new System.Drawing.Size(75, 22);
            this.addDir.TabIndex = 4;
            this.addDir.Text = "Add";
            this.addDir.UseVisualStyleBackColor = false;
            this.addDir.Click += new System.EventHandler(this.addDir_Click);
            // 
            // deleteDir
            // 
            this.deleteDir.BackColor = System.Drawing.Color.LightCoral;
            this.deleteDir.Location = new System.Drawing.Point(263, 106);
            this.deleteDir.Name = "deleteDir";
            this.deleteDir.Size = new System.Drawing.Size(75, 23);
            this.deleteDir.TabIndex = 1;
            this.deleteDir.Text = "Delete";
            this.deleteDir.UseVisualStyleBackColor = false;
            this.deleteDir.Click += new System.EventHandler(this.deleteDir_Click);
            // 
            // toMonitor
            // 
            this.toMonitor.FormattingEnabled = true;
            this.toMonitor.Location = new System.Drawing.Point(6, 68);
            this.toMonitor.Name = "toMonitor";
            this.toMonitor.Size = new System.Drawing.Size(251, 95);
            this.toMonitor.TabIndex = 0;
            this.toMonitor.SelectedIndexChanged += new System.EventHandler(this.toMonitor_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.strategy);
            this.groupBox2.Controls.Add(this.processDir);
            this.groupBox2.Location = new System.Drawing.Point(12, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(346, 130);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Processing Directory";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(152, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Original Photo Upload Strategy";
            // 
            // strategy
            // 
            this.strategy.FormattingEnabled = true;
            this.strategy.Location = new System.Drawing.Point(9, 68);
            this.strategy.Name = "strategy";
            this.strategy.Size = new System.Drawing.Size(329, 56);
            this.strategy.TabIndex = 5;
            this.strategy.SelectedIndexChanged += new System.EventHandler(this.strategy_SelectedIndexChanged);
            // 
            // processDir
            // 
            this.processDir.Location = new System.Drawing.Point(6, 19);
            this.processDir.Name = "processDir";
            this.processDir.Size = new System.Drawing.Size(332, 20);
            this.processDir.TabIndex = 3;
            this.processDir.TextChanged += new System.EventHandler(this.processDir_TextChanged);
            // 
            // saveProcessing
            // 
            this.saveProcessing.BackColor = System.Drawing.Color.LightGreen;
            this.saveProcessing.Location = new System.Drawing.Point(145, 319);
            this.saveProcessing.Name = "saveProcessing";
            this.saveProcessing.Size = new System.Drawing.Size(75, 32);
            this.saveProcessing.TabIndex = 4;
            this.saveProcessing.Text = "Save";
            this.saveProcessing.UseVisualStyleBackColor = false;
            this.saveProcessing.Click += new System.EventHandler(this.selectProcessing_Click);
            // 
            // MoveAgentSetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(373, 360);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.saveProcessing);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MoveAgentSetupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configure File Services";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PromptForSave);
            this.Load += new System.EventHandler(this.MoveAgentSetupForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox toMonitor;
        private System.Windows.Forms.FolderBrowserDialog processingDirDlg;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox newFolder;
        private System.Windows.Forms.Button addDir;
        private System.Windows.Forms.Button deleteDir;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button saveProcessing;
        private System.Windows.Forms.TextBox processDir;
        private System.Windows.Forms.FolderBrowserDialog monitorDirDlg;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox strategy;
    }
}
