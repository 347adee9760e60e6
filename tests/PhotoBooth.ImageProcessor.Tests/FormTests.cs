/*
 * Opens the setup, logs and main windows and drives them by filling in and clicking their named
 * controls through Workspace.Find. Each test then checks what LocalConfig.Load reads back from
 * config.json. Message boxes and the login dialog are handled by callbacks registered with
 * Workspace.WhenOpen before the click or Show that opens them. SignedIn gives a config a location
 * token valid for 30 days and saves it, which lets MainForm show without asking for a login.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PhotoBooth.ImageProcessor.Tests
{
    /// <summary>
    /// The program's windows, shown under an X display (xvfb-run) and driven through their own
    /// controls.
    /// </summary>
    public class FormTests
    {
        private static LocalConfig SignedIn(LocalConfig config)
        {
            config.Token = "location-token";
            config.TokenExpires = DateTime.UtcNow.AddDays(30);
            config.Save();
            return config;
        }

        [Fact]
        public void SetupSavesProcessingFolderStrategyAndMonitoredFolders()
        {
            var config = Workspace.NewConfig();
            var processing = Workspace.NewFolder();
            var card = Path.Combine(Workspace.NewFolder(), "card");
            var form = new MoveAgentSetupForm(config);
            form.Show();

            Workspace.Find<TextBox>(form, "processDir").Text = processing;
            // Index 1 of the strategy list is Bulk, as the saved config confirms.
            Workspace.Find<ListBox>(form, "strategy").SelectedIndex = 1;
            Workspace.Find<TextBox>(form, "newFolder").Text = card;
            Workspace.Find<Button>(form, "addDir").PerformClick();
            Workspace.Find<Button>(form, "saveProcessing").PerformClick();

            Assert.True(form.IsDisposed);
            var saved = LocalConfig.Load();
            Assert.Equal(processing, saved.ProcessingDirectory);
            Assert.Equal(UploadStrategy.Bulk, saved.Strategy);
            // The added folder comes after the one NewConfig set up, so the saved list keeps the
            // order of adding.
            Assert.Equal(new[] { config.MonitorDirectories[0], card }, saved.MonitorDirectories);
        }

        [Fact]
        public void SetupRefusesAMonitoredFolderInsideTheProcessingFolder()
        {
            var config = Workspace.NewConfig();
            // This snapshot of the saved config is compared after the form is disposed, to show
            // that the refused save wrote nothing.
            var before = File.ReadAllText("config.json");
            var warned = false;
            using (var form = new MoveAgentSetupForm(config))
            {
                form.Show();
                // The processing folder is set to the parent of the monitored card folder, which
                // puts the card folder inside it and triggers the warning.
                Workspace.Find<TextBox>(form, "processDir").Text = Path.GetDirectoryName(config.MonitorDirectories[0]);
                Workspace.WhenOpen("MessageBoxForm", box => { warned = true; box.Close(); });
                Workspace.Find<Button>(form, "saveProcessing").PerformClick();

                Assert.True(warned);
                Assert.True(form.Visible);
            }
            Assert.Equal(before, File.ReadAllText("config.json"));
        }

        [Fact]
        public void LogsWindowListsTheAgentsMessagesAndSavesTheSaveLogsChoice()
        {
            var config = Workspace.NewConfig();
            var agent = new UploadAgent(config);
            agent.AddQueueMessage("Uploaded file {0}", "IMG_1.jpg");
            using (var form = new ViewLogsForm(agent, config))
            {
                form.Show();
                agent.AddQueueMessage("Uploaded 1/1 successfully");
                Workspace.Find<Button>(form, "btnRefresh").PerformClick();
                // Refresh lists every queued message, both the one added before the form opened
                // and the one added after, each ending in a newline.
                Assert.Equal("Uploaded file IMG_1.jpg\nUploaded 1/1 successfully\n", Workspace.Find<RichTextBox>(form, "txtLogs").Text);

                // The choice is saved by the time the form is disposed, as the check after the
                // using block shows.
                Workspace.Find<CheckBox>(form, "chkSaveLogs").Checked = true;
            }
            Assert.True(LocalConfig.Load().SaveLogs);
        }

        [Fact]
        public void MainWindowRunsAnAgentFromItsRowAndSavesTheRunChoice()
        {
            var config = SignedIn(Workspace.NewConfig());
            using (var form = new MainForm(config))
            {
                form.Show();
                var status = Workspace.Find<Label>(form, "lblMoveStatus");
                Workspace.Find<CheckBox>(form, "chkMove").Checked = true;
                // Ticking the row's box immediately saves Move as the only chosen agent.
                Assert.Equal(AgentType.Move, Assert.Single(LocalConfig.Load().Agents));

                Workspace.Find<Button>(form, "btnStartMove").PerformClick();
                Workspace.WaitFor(() => status.Text == "Running");
                Workspace.Find<Button>(form, "btnStopMove").PerformClick();
                Workspace.WaitFor(() => status.Text == "Stopped");

                Workspace.Find<CheckBox>(form, "chkMove").Checked = false;
                // Unticking the box removes Move from the saved list.
                Assert.Empty(LocalConfig.Load().Agents);
            }
        }

        [Fact]
        public void MainWindowStartsChosenAgentsAtLoadAndStopsThemOnClose()
        {
            var config = SignedIn(Workspace.NewConfig());
            config.Agents.Add(AgentType.Move);
            // AutoStartOnLoad starts each chosen agent when the form loads, and SaveLogs makes the
            // agent's stop visible in the hourly log files.
            config.AutoStartOnLoad = true;
            config.SaveLogs = true;
            var form = new MainForm(config);
            form.Show();

            var status = Workspace.Find<Label>(form, "lblMoveStatus");
            Workspace.WaitFor(() => status.Text == "Running");
            // Upload was not chosen, so it stays NotRunning.
            Assert.Equal("NotRunning", Workspace.Find<Label>(form, "lblUploadStatus").Text);
            form.Close();

            var logs = Path.Combine(Workspace.Root, "logs", DateTime.Now.ToString("yyyy-MM-dd_HH"));
            // Closing the form stops the Move agent, and its status change to Stopping is written
            // to a Move log part under Workspace.Root.
            Assert.Contains(Directory.GetFiles(logs, "Move.*.txt"), f => File.ReadAllText(f).Contains("Status updated to: Stopping []"));
        }

        [Fact]
        public void WithoutSignInTheLoginDialogComesFirstAndOnlyNoLoginGoesOn()
        {
            var config = Workspace.NewConfig();

            var closed = new MainForm(config);
            // Closing the login dialog without signing in disposes the main window.
            Workspace.WhenOpen("LoginForm", login => login.Close());
            closed.Show();
            Workspace.WaitFor(() => closed.IsDisposed);

            using (var goesOn = new MainForm(config))
            {
                // btnNoLogin goes on without signing in, which leaves the account label with no
                // name.
                Workspace.WhenOpen("LoginForm", login => Workspace.Find<Button>(login, "btnNoLogin").PerformClick());
                goesOn.Show();
                Assert.True(goesOn.Visible);
                Assert.Equal("Account: ", Workspace.Find<Label>(goesOn, "lblAccount").Text);
            }
        }
    }
}
