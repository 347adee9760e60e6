/*
 * Moves image files from the configured monitor directories, including their subfolders, into the
 * processing directory, running every 5 seconds. AttemptStart attaches RunMover to a one-shot
 * static timer on first use and starts it. RunMover stops the timer, moves each existing
 * directory's files, logs each file's error or "Success", and starts the timer again unless the
 * agent should stop. A static LockedCard flag is set when every file in a batch fails; while it is
 * set, the next single failure throws at once. Any throw becomes an Error status, which drives the
 * base class's automatic restart.
 */
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Timers;

namespace PhotoBooth.ImageProcessor
{
    public class MoveAgent : AgentDetails
    {
        public override AgentType Agent => AgentType.Move;
        public override int SecondsTillRestart => 300;

        public static bool LockedCard { get; set; }

        /// <summary>
        /// Static, so all MoveAgent instances share it; with AutoReset off, every run has to
        /// restart it.
        /// </summary>
        private static Timer _timer = new Timer(5000) { AutoReset = false };

        public MoveAgent(LocalConfig config) : base(config)
        {

        }

        public override bool IsConfigured(LocalConfig config)
        {
            // Tries to create a missing processing directory and ignores any failure. Returns true
            // only if the directory then exists and at least one monitor directory is listed,
            // whether or not those exist.
            var processDir = config.ProcessingDirectory;
            var validInputs = GetValidMonitorDirectories(config, allowThemToBeMissing: true);
            if (!Directory.Exists(processDir))
            {
                try { Directory.CreateDirectory(processDir); } catch { }
            }
            return Directory.Exists(processDir) && validInputs.Any();
        }

        public override bool AttemptStart(LocalConfig config)
        {
            _timer.Stop();
            if (!IsInitialized)
            {
                IsInitialized = true;
                // The handler keeps the config from the first start; later starts with another
                // config still move files using this first one.
                _timer.Elapsed += (sender, e) => { RunMover(config); };
            }
            _timer.Start();
            return true;
        }

        public override bool AttemptStop(LocalConfig config)
        {
            _timer.Stop();
            return true;
        }

        protected static List<string> GetValidMonitorDirectories(LocalConfig config, bool allowThemToBeMissing)
        {
            var validDirectories = new List<string>();
            foreach (var dir in config.MonitorDirectories)
            {
                if (allowThemToBeMissing || Directory.Exists(dir)) validDirectories.Add(dir);
            }
            return validDirectories;
        }

        public static List<Exception> MoveDirectoryFiles(LocalConfig config, string dir, Func<bool> ShouldStop = null)
        {
            var allFiles = FileUtil.GetImageFiles(dir, SearchOption.AllDirectories);
            return MoveDirectoryFiles(config, allFiles, ShouldStop);
        }

        /// <summary>
        /// Files land directly in the processing directory under their own names, so subfolder
        /// structure is lost, and a name that already exists there makes File.Move throw, which is
        /// recorded as an error.
        /// </summary>
        public static List<Exception> MoveDirectoryFiles(LocalConfig config, string[] allFiles, Func<bool> ShouldStop = null)
        {
            var errors = new List<Exception>();

            foreach (var file in allFiles)
            {
                try
                {
                    var fileName = Path.GetFileName(file);
                    File.Move(file, Path.Combine(config.ProcessingDirectory, fileName)); //This is significantly faster than copying and deleting
                    // Any successful move clears the locked state that an earlier batch set.
                    LockedCard = false;
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                    // After a batch in which every file failed, the first failure in a later batch
                    // aborts the whole run.
                    if (LockedCard)
                    {
                        throw new Exception("The memory card is locked");
                    }
                }
                if (ShouldStop != null && ShouldStop()) break;
            }
            //This should only throw an error if _every_ file fails, because they're probably locked
            if (errors.Count > 0 && allFiles.Length == errors.Count)
            {
                LockedCard = true;
                throw new Exception("The memory card is locked");
            }

            return errors;
        }

        private void RunMover(LocalConfig config)
        {
            _timer.Stop();
            try
            {
                var dirs = GetValidMonitorDirectories(config, allowThemToBeMissing: false);

                foreach (var dir in dirs)
                {
                    if (ShouldStop()) break;
                    var errors = MoveDirectoryFiles(config, dir, ShouldStop);
                    if (ShouldStop()) break;
                    if (errors.Any())
                    {
                        errors.ForEach((ex) => {
                            AddQueueMessage(ex.Message);
                        });
                    }
                    else
                    {
                        AddQueueMessage("Success");
                    }
                }
            }
            catch (Exception ex)
            {
                this.SetStatus(AgentStatus.Error, ex.Message);
                AddQueueMessage(string.Format("Exception: {0}", ex.Message));
            }
            finally
            {
                // Error counts as a stop state here, so after a failure the next run comes only
                // from the base class's automatic restart.
                if (!ShouldStop()) _timer.Start();
            }
        }
    }
}
