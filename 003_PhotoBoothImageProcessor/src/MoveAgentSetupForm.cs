/*
 * Lets the user pick a processing directory, an upload strategy and a list of folders to monitor.
 * It edits working copies and writes them into the shared LocalConfig only on save. The
 * constructor that takes a config fills the controls from it and sets _init last, so change
 * handlers that fire during that filling leave IsDirty false. The Save button runs SaveAll, which
 * chains three save steps that each call LocalConfig.Save and stops at the first failure. Closing
 * with unsaved changes asks whether to save, discard or cancel the close.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PhotoBooth.ImageProcessor
{
    public partial class MoveAgentSetupForm : Form
    {
        /// <summary>
        /// Replaced by the passed config in the other constructor. The parameterless constructor
        /// saves into this fresh instance.
        /// </summary>
        private readonly LocalConfig _config = new LocalConfig();
        /// <summary>
        /// Working copy of the monitored folders. Add and delete change only this list and the list
        /// box until SaveMonitorDirectories copies it into the config.
        /// </summary>
        private readonly List<string> _directories = new List<string>();
        private readonly Dictionary<UploadStrategy, string> _strategies = new Dictionary<UploadStrategy, string>
        {
            {UploadStrategy.RealTime, "Real-Time (slowest)"},
            { UploadStrategy.Bulk, "Manual Bulk Uploads (fastest processing)"},
            { UploadStrategy.DownTime, "Wait until lull (best)"}
        };

        /// <summary>
        /// False until the config constructor finishes. Handlers assign IsDirty = _init, so edits
        /// made during setup do not count as changes.
        /// </summary>
        private readonly bool _init;

        protected bool IsDirty { get; set; }
        public MoveAgentSetupForm()
        {
            InitializeComponent();
            processDir.Click += ProcessDir_Click;
            newFolder.Click += NewFolder_Click;
        }

        public MoveAgentSetupForm(LocalConfig config) : this() {
            _config = config;
            // ToList makes a new list, so unsaved additions and deletions leave the config's list
            // untouched.
            _directories = config.MonitorDirectories.ToList();

            saveProcessing.Enabled = !string.IsNullOrEmpty(config.ProcessingDirectory);
            deleteDir.Enabled = _directories.Any();
            processDir.Text = config.ProcessingDirectory;

            _directories.ForEach(d => toMonitor.Items.Add(d));

            var ix = -1;

            // ix takes the item count before the add, which is the index the matching label will
            // receive. For example, if the strategy is the second entry, ix becomes 1. No match
            // leaves -1, which selects nothing.
            foreach(var x in _strategies) {
                if(x.Key == config.Strategy) {
                    ix = strategy.Items.Count;
                }
                strategy.Items.Add(x.Value);
            }

            strategy.SelectedIndex = ix;

            _init = true;
        }

        private void MoveAgentSetupForm_Load(object sender, EventArgs e)
        {

        }

        private void NewFolder_Click(object sender, EventArgs e)
        {
            if (monitorDirDlg.ShowDialog() == DialogResult.OK)
            {
                newFolder.Text = monitorDirDlg.SelectedPath;
                IsDirty = _init;
            }
        }

        private void ProcessDir_Click(object sender, EventArgs e)
        {
            if (processingDirDlg.ShowDialog() == DialogResult.OK)
            {
                processDir.Text = processingDirDlg.SelectedPath;
                IsDirty = _init;
            }
        }

        private void selectProcessing_Click(object sender, EventArgs e)
        {
            SaveAll();
        }

        protected bool SaveProcessingDirectory()
        {
            var dir = processDir.Text;

            // Refuses to save while any monitored folder lies under the processing directory.
            if (!CheckForSafeParentDirectory()) return false;

            if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
            {
                _config.ProcessingDirectory = dir;
                _config.Save();
                IsDirty = false;
                
                return true;
            }

            MessageBox.Show("You must set a valid directory");

            return false;
        }

        protected bool CheckForSafeParentDirectory()
        {
            var parDir = processDir.Text;
            var matches = new List<string>();

            // An empty processing path or an empty folder list cannot conflict, so the check
            // passes.
            if (string.IsNullOrEmpty(parDir) || _directories.Count == 0) return true;

            _directories.ForEach(d =>
            {
                // Case-insensitive substring test. Processing C:\Photos matches monitored
                // c:\photos\in, as would any monitored path that merely contains the text.
                if (d.IndexOf(parDir, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    matches.Add(d);
                }
            });

            if (matches.Any())
            {

                var msg = new StringBuilder("The following directories are found under the processing directory and will result in an infinite loop:\r\n\r\n");

                matches.ForEach(m => msg.AppendLine($"\t{m}"));

                msg.AppendLine("\r\nChange the parent directory or do not monitor any subdirectories of the parent directory");

                MessageBox.Show(msg.ToString());
            }
            
            
            return !matches.Any();

        }

        private bool SaveStrategy()
        {
            // Maps the shown label back to its enum value. With no selection nothing is saved, and
            // the method returns true either way so SaveAll continues.
            if (strategy.SelectedIndex > -1)
            {
                foreach(var x in _strategies)
                {
                    if (x.Value == strategy.SelectedItem.ToString())
                    {
                        _config.Strategy = x.Key;
                        _config.Save();
                        IsDirty = false;
                        break;
                    }
                }
            }
            return true;
        }


        private void deleteDir_Click(object sender, EventArgs e)
        {
            var dir = toMonitor.SelectedItem;

            if(dir != null)
            {
                if (_directories.Contains(dir.ToString()))
                {
                    _directories.Remove(dir.ToString());
                }

                toMonitor.Items.Remove(dir);
                IsDirty = _init;
            }
        }

        private void addDir_Click(object sender, EventArgs e)
        {
            var dir = newFolder.Text;
            var valid = false;

            try
            {
                // GetFullPath throws on malformed paths. The exception only marks the input
                // invalid, and whether the folder exists is not checked here.
                Path.GetFullPath(dir);
                valid = true;
            }
            catch { }

            if (!string.IsNullOrEmpty(dir) & valid)
            {
                var exists = false;

                // The duplicate check ignores case, so C:\In and c:\in count as the same folder.
                _directories.ForEach(d =>
                {
                    exists |= d.Equals(dir, StringComparison.OrdinalIgnoreCase);
                });

                if (!exists)
                {
                    _directories.Add(dir);
                    toMonitor.Items.Add(dir);
                    IsDirty = _init;
                }
                else
                {
                    MessageBox.Show("Directory is already in the list");
                }
                
            }
            else
            {
                MessageBox.Show("You must set a valid directory");
            }
        }

        private void toMonitor_SelectedIndexChanged(object sender, EventArgs e)
        {
            deleteDir.Enabled = toMonitor.SelectedItem != null;
        }

        private void newFolder_TextChanged(object sender, EventArgs e)
        {
            addDir.Enabled = !string.IsNullOrEmpty(newFolder.Text);
        }

        private void processDir_TextChanged(object sender, EventArgs e)
        {
            saveProcessing.Enabled = !string.IsNullOrEmpty(processDir.Text);

            IsDirty = _init;
        }

        /// <summary>
        /// Checks the processing directory again rather than the monitored folders, then replaces
        /// the config list's contents with the working copy.
        /// </summary>
        private bool SaveMonitorDirectories(object sender, EventArgs e)
        {
            var dir = processDir.Text;

            if (!CheckForSafeParentDirectory()) return false;

            if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
            {
                _config.MonitorDirectories.Clear();
                _config.MonitorDirectories.AddRange(_directories);
                _config.Save();
                IsDirty = false;
                return true;
            }

            MessageBox.Show("You must set a valid directory to monitor. The supplied directory was not found");

            return false;
        }

        private void strategy_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Short-circuit order matters: a failed processing-directory check skips the strategy and
        /// folder saves. The form closes only when all three steps succeed and close is true.
        /// </summary>
        private void SaveAll(bool close = true)
        {
            if(SaveProcessingDirectory() && SaveStrategy() && SaveMonitorDirectories(null, null) && close)
            {
                Close();
            }
        }

        private void PromptForSave(object sender, FormClosingEventArgs e)
        {
            if (!IsDirty) return;

            // Yes saves without closing because the form is already closing, and the close goes
            // ahead even if a save step returned false. No closes without saving, and Cancel keeps
            // the form open.
            var result = MessageBox.Show("Do you wish to save your changes?", "Save Changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

            if(result == DialogResult.Yes)
            {
                SaveAll(close: false);
                IsDirty = false;
            }

            if(result == DialogResult.Cancel)
            {
                e.Cancel = true;
            }
        }
    }
}
