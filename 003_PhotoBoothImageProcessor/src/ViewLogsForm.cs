/*
 * Shows an agent's queued log messages and toggles whether logs are saved to file. Load and
 * Refresh copy the queue into the text box while holding a lock on it, and the checkbox writes
 * straight to the shared config.
 */
using System;
using System.Windows.Forms;

namespace PhotoBooth.ImageProcessor
{
    public partial class ViewLogsForm : Form
    {

        protected LocalConfig _config { get; set; }
        protected AgentDetails _agent { get; set; }

        public ViewLogsForm()
        {
            InitializeComponent();
        }

        public ViewLogsForm(AgentDetails agent, LocalConfig config) : this()
        {
            _agent = agent;
            _config = config;
            // Setting Checked to true here raises CheckedChanged, which saves the config at once.
            chkSaveLogs.Checked = config.SaveLogs;
        }

        private void ViewLogsForm_Load(object sender, EventArgs e)
        {
            txtLogs.Text = "";
            lock (_agent.MessageQueue)
            {
                foreach(var m in _agent.MessageQueue)
                {
                    txtLogs.AppendText(m + "\n");
                }
            }
            txtLogs.ScrollToCaret();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            ViewLogsForm_Load(null, null);
        }

        private void chkSaveLogs_CheckedChanged(object sender, EventArgs e)
        {
            _config.SaveLogs = chkSaveLogs.Checked;
            _config.Save();
        }
    }
}
