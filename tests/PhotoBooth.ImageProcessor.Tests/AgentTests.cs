/*
 * Drives MoveAgent and LogFile against temporary folders from Workspace. The tests cover moving
 * files off a card folder, a card whose files cannot move, the checks Start makes before running,
 * and how queued messages are split across hourly log files. Agents are started through
 * Workspace.Run or Start, and the outcome is polled with Workspace.WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace PhotoBooth.ImageProcessor.Tests
{
    public class AgentTests
    {
        [Fact]
        public void MoveAgentMovesCardPhotosIntoTheProcessingFolder()
        {
            var config = Workspace.NewConfig();
            var card = config.MonitorDirectories[0];
            Directory.CreateDirectory(Path.Combine(card, "DCIM"));
            File.WriteAllText(Path.Combine(card, "DCIM", "IMG_0001.JPG"), "photo");
            File.WriteAllText(Path.Combine(card, "notes.txt"), "not a photo");
            var agent = new MoveAgent(config) { DoRun = true };

            // A photo in a card subfolder lands directly in the processing folder, while the text
            // file shows that a non-photo file is left where it is.
            Workspace.Run(agent, config, () => Workspace.WaitFor(() => File.Exists(Path.Combine(config.ProcessingDirectory, "IMG_0001.JPG"))));

            Assert.False(File.Exists(Path.Combine(card, "DCIM", "IMG_0001.JPG")));
            Assert.True(File.Exists(Path.Combine(card, "notes.txt")));
            Assert.Contains("Success", agent.MessageQueue);
        }

        [Fact]
        public void MoveAgentReportsALockedCardWhenNoFileMoves()
        {
            var config = Workspace.NewConfig();
            // A file of the same name in the processing folder makes each move fail.
            foreach (var name in new[] { "A.jpg", "B.jpg" })
            {
                File.WriteAllText(Path.Combine(config.MonitorDirectories[0], name), "card");
                File.WriteAllText(Path.Combine(config.ProcessingDirectory, name), "earlier");
            }
            var agent = new MoveAgent(config) { DoRun = true };

            agent.Start(config);
            // With no file moved, the agent reports Error and both card files remain.
            Workspace.WaitFor(() => agent.Status == AgentStatus.Error);

            Assert.Equal("The memory card is locked", agent.Message);
            Assert.Equal(2, Directory.GetFiles(config.MonitorDirectories[0]).Length);
        }

        [Fact]
        public void AgentStartNeedsRunChoiceAndSetup()
        {
            var config = Workspace.NewConfig();
            var agent = new MoveAgent(config);

            // DoRun is false on a new agent, so Start refuses first. Once DoRun is set, an empty
            // list of monitored folders is the next thing refused.
            agent.Start(config);
            Assert.Equal(AgentStatus.ConfigError, agent.Status);
            Assert.Equal("Service is not configured to run", agent.Message);

            agent.DoRun = true;
            config.MonitorDirectories.Clear();
            agent.Start(config);
            Assert.Equal("Setup incomplete/bad", agent.Message);
        }

        [Fact]
        public void LogFileWritesQueuedMessagesInPartsOfAboutFiveThousandBytes()
        {
            var config = Workspace.NewConfig();
            config.SaveLogs = true;
            var agent = new MoveAgent(config);
            var logs = Workspace.NewFolder();
            // Flushing here writes out any messages queued earlier, before the current directory
            // changes, so Move.1.txt later holds only this test's line.
            LogFile.WriteFinalLogs();
            try
            {
                Directory.SetCurrentDirectory(logs);
                // Log folders are named by the hour and resolved against the current directory,
                // which is why the current directory is switched to the new folder.
                var dir = Path.Combine(logs, "logs", DateTime.Now.ToString("yyyy-MM-dd_HH"));

                agent.AddQueueMessage("first {0}", 1);
                LogFile.WriteFinalLogs();
                Assert.Equal(new[] { "first 1" }, File.ReadAllLines(Path.Combine(dir, "Move.1.txt")));

                // Padding the first part past 5000 bytes makes the next write start Move.2.txt.
                File.AppendAllText(Path.Combine(dir, "Move.1.txt"), new string('x', 5000));
                agent.AddQueueMessage("second");
                LogFile.WriteFinalLogs();
                Assert.Equal(new[] { "second" }, File.ReadAllLines(Path.Combine(dir, "Move.2.txt")));
            }
            finally
            {
                // Other tests resolve config.json and logs against Workspace.Root, so the current
                // directory must be restored even when an assertion fails.
                Directory.SetCurrentDirectory(Workspace.Root);
            }
        }
    }
}
