/*
 * Ties three background agents (upload, print and move) to rows of controls, keeps the shared
 * config's list of agents in step with each row's check box, and polls every agent's status and
 * message on a timer. Only the constructor that takes a config builds agents; the parameterless
 * one only creates the controls, leaving _agents empty and _uploadAgent null. On load the user
 * must be signed in, or choose to go on without a login. The checked agents may then start at
 * once, and the labels refresh before the timer begins. Closing the form stops the timer and then
 * every agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PhotoBooth.ImageProcessor
{
    /// <summary>
    /// The main window: one row per agent (run choice, Start/Stop, status, message, logs), and the
    /// sign-in, folder setup and bulk upload commands.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Replaced by the constructor's config; this default instance only remains when the
        /// parameterless constructor is used.
        /// </summary>
        private readonly LocalConfig _config = new LocalConfig();
        private readonly UploadAgent _uploadAgent;
        private readonly List<AgentDetails> _agents = new List<AgentDetails>();

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// this() runs InitializeComponent first, so the check boxes, buttons and labels handed to
        /// AddAgent already exist.
        /// </summary>
        public MainForm(LocalConfig config) : this()
        {
            _config = config;
            // Kept in its own field as well as in _agents because the bulk upload button needs the
            // upload agent itself.
            _uploadAgent = new UploadAgent(config);
            AddAgent(_uploadAgent, chkUpload, btnStartUpload, btnStopUpload, lblUploadStatus, lblUploadMessage, btnLogsUpload);
            AddAgent(new PrintAgent(config), chkPrint, btnStartPrint, btnStopPrint, lblPrintStatus, lblPrintMessage, btnLogsPrint);
            AddAgent(new MoveAgent(config), chkMove, btnStartMove, btnStopMove, lblMoveStatus, lblMoveMessage, btnLogsMove);
        }

        /// <summary>
        /// The agent runs when the config lists it. Each control of its row carries the agent in
        /// Tag, so the row's handlers are shared.
        /// </summary>
        private void AddAgent(AgentDetails agent, CheckBox check, params Control[] row)
        {
            agent.DoRun = _config.Agents.Contains(agent.Agent);
            agent.SetAutoRestart(_config.AutoRestartOnLoad[agent.Agent]);
            // The box is set before its handler is attached, so loading the saved choice does not
            // fire chkAgent_CheckedChanged and rewrite the config.
            check.Checked = agent.DoRun;
            check.Tag = agent;
            check.CheckedChanged += chkAgent_CheckedChanged;
            foreach (var control in row)
            {
                control.Tag = agent;
            }
            _agents.Add(agent);
        }

        private static AgentDetails AgentOf(object control)
        {
            // Works only for controls registered through AddAgent, whose Tag holds the agent; any
            // other sender fails the cast or has no agent.
            return (AgentDetails)((Control)control).Tag;
        }

        /// <summary>
        /// Without a sign-in the login dialog opens first. Closing it neither signed in nor with
        /// "I Don't Have a Login" ends the program.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // A sign-in that expires soon also reopens the dialog, not only a missing one.
            if (!_config.AppLoggedIn || _config.ExpiresSoon)
            {
                using (var login = new LoginForm(_config))
                {
                    login.ShowDialog(this);
                    if (!_config.AppLoggedIn && !login.HasNoLogin)
                    {
                        Close();
                        return;
                    }
                }
            }
            ShowSignIn();

            if (_config.AutoStartOnLoad)
            {
                // Only agents whose box is checked start, and only when the config asks for auto
                // start.
                _agents.Where(a => a.DoRun).ToList().ForEach(a => a.Start(_config));
            }
            // One manual tick fills the labels straight away instead of waiting for the first
            // timer interval.
            refreshTimer_Tick(null, null);
            refreshTimer.Start();
        }

        private void ShowSignIn()
        {
            lblAccount.Text = "Account: " + _config.AccountName;
            lblLocation.Text = "Location: " + _config.LocationName;
            lblUser.Text = "User: " + _config.UserEmail;
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            foreach (var label in new[] { lblUploadStatus, lblPrintStatus, lblMoveStatus })
            {
                label.Text = AgentOf(label).Status.ToString();
            }
            foreach (var label in new[] { lblUploadMessage, lblPrintMessage, lblMoveMessage })
            {
                label.Text = AgentOf(label).Message;
            }
        }

        private void chkAgent_CheckedChanged(object sender, EventArgs e)
        {
            var check = (CheckBox)sender;
            var agent = AgentOf(check);
            // Removing first means a checked box adds the agent only after any existing entry has
            // been dropped, while an unchecked box just drops it.
            _config.Agents.Remove(agent.Agent);
            if (check.Checked)
            {
                _config.Agents.Add(agent.Agent);
            }
            // The box only changes the saved list and DoRun; it neither starts nor stops the
            // agent.
            _config.Save();
            agent.DoRun = check.Checked;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            AgentOf(sender).Start(_config);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            AgentOf(sender).Stop(_config);
        }

        private void btnLogs_Click(object sender, EventArgs e)
        {
            // Non-modal and owned by this form, so several log windows can stay open while agents
            // keep running.
            new ViewLogsForm(AgentOf(sender), _config).Show(this);
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            using (var login = new LoginForm(_config))
            {
                login.ShowDialog(this);
            }
            // The labels are redrawn whatever the dialog's outcome, since the dialog works on the
            // same config.
            ShowSignIn();
        }

        private void btnSetup_Click(object sender, EventArgs e)
        {
            using (var setup = new MoveAgentSetupForm(_config))
            {
                setup.ShowDialog(this);
            }
        }

        /// <summary>
        /// The Bulk strategy parks photos in the bulk folder until this runs; it runs off the UI
        /// thread.
        /// </summary>
        private void btnUploadBulk_Click(object sender, EventArgs e)
        {
            // The task is not awaited, so the click returns at once and the form is not told when
            // the bulk upload ends.
            Task.Run(() => UploadAgent.ProcessBulkFiles(_uploadAgent, _config));
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer stops first so no tick reads agents while they are stopping; Stop is then
            // called on every agent, checked or not.
            refreshTimer.Stop();
            _agents.ForEach(a => a.Stop(_config));
        }
    }
}
