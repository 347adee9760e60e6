namespace PhotoBooth.ImageProcessor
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblAccount = new System.Windows.Forms.Label();
            this.lblLocation = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            this.btnLogin = new System.Windows.Forms.Button();
            this.btnSetup = new System.Windows.Forms.Button();
            this.btnUploadBulk = new System.Windows.Forms.Button();
            this.chkUpload = new System.Windows.Forms.CheckBox();
            this.btnStartUpload = new System.Windows.Forms.Button();
            this.btnStopUpload = new System.Windows.Forms.Button();
            this.lblUploadStatus = new System.Windows.Forms.Label();
            this.lblUploadMessage = new System.Windows.Forms.Label();
            this.btnLogsUpload = new System.Windows.Forms.Button();
            this.chkPrint = new System.Windows.Forms.CheckBox();
            this.btnStartPrint = new System.Windows.Forms.Button();
            this.btnStopPrint = new System.Windows.Forms.Button();
            this.lblPrintStatus = new System.Windows.Forms.Label();
            this.lblPrintMessage = new System.Windows.Forms.Label();
            this.btnLogsPrint = new System.Windows.Forms.Button();
            this.chkMove = new System.Windows.Forms.CheckBox();
            this.btnStartMove = new System.Windows.Forms.Button();
            this.btnStopMove = new System.Windows.Forms.Button();
            this.lblMoveStatus = new System.Windows.Forms.Label();
            this.lblMoveMessage = new System.Windows.Forms.Label();
            this.btnLogsMove = new System.Windows.Forms.Button();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblAccount
            // 
            this.lblAccount.AutoSize = true;
            this.lblAccount.Location = new System.Drawing.Point(12, 12);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(50, 13);
            this.lblAccount.TabIndex = 0;
            // 
            // lblLocation
            // 
            this.lblLocation.AutoSize = true;
            this.lblLocation.Location = new System.Drawing.Point(12, 32);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(50, 13);
            this.lblLocation.TabIndex = 1;
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(12, 52);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(50, 13);
            this.lblUser.TabIndex = 2;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(464, 10);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(75, 23);
            this.btnLogin.TabIndex = 3;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // btnSetup
            // 
            this.btnSetup.Location = new System.Drawing.Point(545, 10);
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.Size = new System.Drawing.Size(75, 23);
            this.btnSetup.TabIndex = 4;
            this.btnSetup.Text = "Setup";
            this.btnSetup.UseVisualStyleBackColor = true;
            this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
            // 
            // btnUploadBulk
            // 
            this.btnUploadBulk.BackColor = System.Drawing.Color.SkyBlue;
            this.btnUploadBulk.Location = new System.Drawing.Point(626, 10);
            this.btnUploadBulk.Name = "btnUploadBulk";
            this.btnUploadBulk.Size = new System.Drawing.Size(78, 23);
            this.btnUploadBulk.TabIndex = 5;
            this.btnUploadBulk.Text = "Upload Bulk";
            this.btnUploadBulk.UseVisualStyleBackColor = false;
            this.btnUploadBulk.Click += new System.EventHandler(this.btnUploadBulk_Click);
            // 
            // chkUpload
            // 
            this.chkUpload.AutoSize = true;
            this.chkUpload.Location = new System.Drawing.Point(12, 100);
            this.chkUpload.Name = "chkUpload";
            this.chkUpload.Size = new System.Drawing.Size(90, 17);
            this.chkUpload.TabIndex = 5;
            this.chkUpload.Text = "Upload Agent";
            this.chkUpload.UseVisualStyleBackColor = true;
            // 
            // btnStartUpload
            // 
            this.btnStartUpload.BackColor = System.Drawing.Color.LightGreen;
            this.btnStartUpload.Location = new System.Drawing.Point(110, 96);
            this.btnStartUpload.Name = "btnStartUpload";
            this.btnStartUpload.Size = new System.Drawing.Size(60, 23);
            this.btnStartUpload.TabIndex = 6;
            this.btnStartUpload.Text = "Start";
            this.btnStartUpload.UseVisualStyleBackColor = false;
            this.btnStartUpload.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnStopUpload
            // 
            this.btnStopUpload.BackColor = System.Drawing.Color.LightCoral;
            this.btnStopUpload.Location = new System.Drawing.Point(176, 96);
            this.btnStopUpload.Name = "btnStopUpload";
            this.btnStopUpload.Size = new System.Drawing.Size(60, 23);
            this.btnStopUpload.TabIndex = 7;
            this.btnStopUpload.Text = "Stop";
            this.btnStopUpload.UseVisualStyleBackColor = false;
            this.btnStopUpload.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblUploadStatus
            // 
            this.lblUploadStatus.Location = new System.Drawing.Point(242, 101);
            this.lblUploadStatus.Name = "lblUploadStatus";
            this.lblUploadStatus.Size = new System.Drawing.Size(80, 13);
            this.lblUploadStatus.TabIndex = 8;
            // 
            // lblUploadMessage
            // 
            this.lblUploadMessage.AutoEllipsis = true;
            this.lblUploadMessage.Location = new System.Drawing.Point(328, 101);
            this.lblUploadMessage.Name = "lblUploadMessage";
            this.lblUploadMessage.Size = new System.Drawing.Size(310, 13);
            this.lblUploadMessage.TabIndex = 9;
            // 
            // btnLogsUpload
            // 
            this.btnLogsUpload.Location = new System.Drawing.Point(644, 96);
            this.btnLogsUpload.Name = "btnLogsUpload";
            this.btnLogsUpload.Size = new System.Drawing.Size(60, 23);
            this.btnLogsUpload.TabIndex = 10;
            this.btnLogsUpload.Text = "Logs";
            this.btnLogsUpload.UseVisualStyleBackColor = true;
            this.btnLogsUpload.Click += new System.EventHandler(this.btnLogs_Click);
            // 
            // chkPrint
            // 
            this.chkPrint.AutoSize = true;
            this.chkPrint.Location = new System.Drawing.Point(12, 130);
            this.chkPrint.Name = "chkPrint";
            this.chkPrint.Size = new System.Drawing.Size(90, 17);
            this.chkPrint.TabIndex = 11;
            this.chkPrint.Text = "Print Agent";
            this.chkPrint.UseVisualStyleBackColor = true;
            // 
            // btnStartPrint
            // 
            this.btnStartPrint.BackColor = System.Drawing.Color.LightGreen;
            this.btnStartPrint.Location = new System.Drawing.Point(110, 126);
            this.btnStartPrint.Name = "btnStartPrint";
            this.btnStartPrint.Size = new System.Drawing.Size(60, 23);
            this.btnStartPrint.TabIndex = 12;
            this.btnStartPrint.Text = "Start";
            this.btnStartPrint.UseVisualStyleBackColor = false;
            this.btnStartPrint.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnStopPrint
            // 
            this.btnStopPrint.BackColor = System.Drawing.Color.LightCoral;
            this.btnStopPrint.Location = new System.Drawing.Point(176, 126);
            this.btnStopPrint.Name = "btnStopPrint";
            this.btnStopPrint.Size = new System.Drawing.Size(60, 23);
            this.btnStopPrint.TabIndex = 13;
            this.btnStopPrint.Text = "Stop";
            this.btnStopPrint.UseVisualStyleBackColor = false;
            this.btnStopPrint.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblPrintStatus
            // 
            this.lblPrintStatus.Location = new System.Drawing.Point(242, 131);
            this.lblPrintStatus.Name = "lblPrintStatus";
            this.lblPrintStatus.Size = new System.Drawing.Size(80, 13);
            this.lblPrintStatus.TabIndex = 14;
            // 
            // lblPrintMessage
            // 
            this.lblPrintMessage.AutoEllipsis = true;
            this.lblPrintMessage.Location = new System.Drawing.Point(328, 131);
            this.lblPrintMessage.Name = "lblPrintMessage";
            this.lblPrintMessage.Size = new System.Drawing.Size(310, 13);
            this.lblPrintMessage.TabIndex = 15;
            // 
            // btnLogsPrint
            // 
            this.btnLogsPrint.Location = new System.Drawing.Point(644, 126);
            this.btnLogsPrint.Name = "btnLogsPrint";
            this.btnLogsPrint.Size = new System.Drawing.Size(60, 23);
            this.btnLogsPrint.TabIndex = 16;
            this.btnLogsPrint.Text = "Logs";
            this.btnLogsPrint.UseVisualStyleBackColor = true;
            this.btnLogsPrint.Click += new System.EventHandler(this.btnLogs_Click);
            // 
            // chkMove
            // 
            this.chkMove.AutoSize = true;
            this.chkMove.Location = new System.Drawing.Point(12, 160);
            this.chkMove.Name = "chkMove";
            this.chkMove.Size = new System.Drawing.Size(90, 17);
            this.chkMove.TabIndex = 17;
            this.chkMove.Text = "Move Agent";
            this.chkMove.UseVisualStyleBackColor = true;
            // 
            // btnStartMove
            // 
            this.btnStartMove.BackColor = System.Drawing.Color.LightGreen;
            this.btnStartMove.Location = new System.Drawing.Point(110, 156);
            this.btnStartMove.Name = "btnStartMove";
            this.btnStartMove.Size = new System.Drawing.Size(60, 23);
            this.btnStartMove.TabIndex = 18;
            this.btnStartMove.Text = "Start";
            this.btnStartMove.UseVisualStyleBackColor = false;
            this.btnStartMove.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnStopMove
            // 
            this.btnStopMove.BackColor = System.Drawing.Color.LightCoral;
            this.btnStopMove.Location = new System.Drawing.Point(176, 156);
            this.btnStopMove.Name = "btnStopMove";
            this.btnStopMove.Size = new System.Drawing.Size(60, 23);
            this.btnStopMove.TabIndex = 19;
            this.btnStopMove.Text = "Stop";
            this.btnStopMove.UseVisualStyleBackColor = false;
            this.btnStopMove.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblMoveStatus
            // 
            this.lblMoveStatus.Location = new System.Drawing.Point(242, 161);
            this.lblMoveStatus.Name = "lblMoveStatus";
            this.lblMoveStatus.Size = new System.Drawing.Size(80, 13);
            this.lblMoveStatus.TabIndex = 20;
            // 
            // lblMoveMessage
            // 
            this.lblMoveMessage.AutoEllipsis = true;
            this.lblMoveMessage.Location = new System.Drawing.Point(328, 161);
            this.lblMoveMessage.Name = "lblMoveMessage";
            this.lblMoveMessage.Size = new System.Drawing.Size(310, 13);
            this.lblMoveMessage.TabIndex = 21;
            // 
            // btnLogsMove
            // 
            this.btnLogsMove.Location = new System.Drawing.Point(644, 156);
            this.btnLogsMove.Name = "btnLogsMove";
            this.btnLogsMove.Size = new System.Drawing.Size(60, 23);
            this.btnLogsMove.TabIndex = 22;
            this.btnLogsMove.Text = "Logs";
            this.btnLogsMove.UseVisualStyleBackColor = true;
            this.btnLogsMove.Click += new System.EventHandler(this.btnLogs_Click);
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 1000;
            this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(716, 192);
            this.Controls.Add(this.lblAccount);
            this.Controls.Add(this.lblLocation);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.btnSetup);
            this.Controls.Add(this.btnUploadBulk);
            this.Controls.Add(this.chkUpload);
            this.Controls.Add(this.btnStartUpload);
            this.Controls.Add(this.btnStopUpload);
            this.Controls.Add(this.lblUploadStatus);
            this.Controls.Add(this.lblUploadMessage);
            this.Controls.Add(this.btnLogsUpload);
            this.Controls.Add(this.chkPrint);
            this.Controls.Add(this.btnStartPrint);
            this.Controls.Add(this.btnStopPrint);
            this.Controls.Add(this.lblPrintStatus);
            this.Controls.Add(this.lblPrintMessage);
            this.Controls.Add(this.btnLogsPrint);
            this.Controls.Add(this.chkMove);
            this.Controls.Add(this.btnStartMove);
            this.Controls.Add(this.btnStopMove);
            this.Controls.Add(this.lblMoveStatus);
            this.Controls.Add(this.lblMoveMessage);
            this.Controls.Add(this.btnLogsMove);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Photo Booth Image Processor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(LogFile.WriteFinalLogs);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblAccount;
        private System.Windows.Forms.Label lblLocation;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.Button btnLogin;
        private System.Windows.Forms.Button btnSetup;
        private System.Windows.Forms.Button btnUploadBulk;
        private System.Windows.Forms.CheckBox chkUpload;
        private System.Windows.Forms.Button btnStartUpload;
        private System.Windows.Forms.Button btnStopUpload;
        private System.Windows.Forms.Label lblUploadStatus;
        private System.Windows.Forms.Label lblUploadMessage;
        private System.Windows.Forms.Button btnLogsUpload;
        private System.Windows.Forms.CheckBox chkPrint;
        private System.Windows.Forms.Button btnStartPrint;
        private System.Windows.Forms.Button btnStopPrint;
        private System.Windows.Forms.Label lblPrintStatus;
        private System.Windows.Forms.Label lblPrintMessage;
        private System.Windows.Forms.Button btnLogsPrint;
        private System.Windows.Forms.CheckBox chkMove;
        private System.Windows.Forms.Button btnStartMove;
        private System.Windows.Forms.Button btnStopMove;
        private System.Windows.Forms.Label lblMoveStatus;
        private System.Windows.Forms.Label lblMoveMessage;
        private System.Windows.Forms.Button btnLogsMove;
        private System.Windows.Forms.Timer refreshTimer;
    }
}
