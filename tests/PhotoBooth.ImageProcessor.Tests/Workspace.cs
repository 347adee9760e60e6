using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The agents' timers and LocalConfig's file path are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoBooth.ImageProcessor.Tests
{
    /// <summary>
    /// One working folder for the whole run: LocalConfig fixes config.json's path from the working
    /// directory when the type is first used, as the program does at start.
    /// </summary>
    internal static class Workspace
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "pb-tests-" + Guid.NewGuid().ToString("N"));

        static Workspace()
        {
            Directory.CreateDirectory(Root);
            Directory.SetCurrentDirectory(Root);
        }

        /// <summary>
        /// A saved config with a new processing folder and one new monitored folder.
        /// </summary>
        public static LocalConfig NewConfig()
        {
            var dir = NewFolder();
            var config = new LocalConfig
            {
                ProcessingDirectory = Directory.CreateDirectory(Path.Combine(dir, "processing")).FullName,
                MonitorDirectories = { Directory.CreateDirectory(Path.Combine(dir, "card")).FullName },
                AutoStartOnLoad = false
            };
            config.Save();
            return config;
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Starts the agent, runs the action while it works, then stops it and waits until it has.
        /// </summary>
        public static void Run(AgentDetails agent, LocalConfig config, Action whileRunning)
        {
            agent.Start(config);
            try
            {
                whileRunning();
            }
            finally
            {
                WaitFor(() => agent.Status == AgentStatus.Running);
                agent.Stop(config);
                WaitFor(() => agent.Status == AgentStatus.Stopped);
            }
        }

        public static string[] Files(string dir, string pattern)
        {
            return Directory.Exists(dir) ? Directory.GetFiles(dir, pattern) : new string[0];
        }

        /// <summary>
        /// Pumps the UI thread's messages until the condition holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < until, "Timed out waiting");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs the action on the next form whose type name matches, once it is open; a modal
        /// dialog's own message loop runs it.
        /// </summary>
        public static void WhenOpen(string typeName, Action<Form> action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (form == null) return;
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }
    }
}
