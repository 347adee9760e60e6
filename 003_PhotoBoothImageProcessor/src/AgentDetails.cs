/*
 * Runs a background agent and reports what happens to it: a status, a status message, and a list
 * of recent messages capped at 100. Start checks DoRun and IsConfigured, then calls the subclass's
 * AttemptStart on a worker thread. Stop calls AttemptStop the same way, and only when the agent is
 * Running. Every status change goes through SetStatus, which queues a message, cancels a pending
 * restart on Stopped, Stopping or NotRunning, and calls RestartOnError on Error. When AutoRestart
 * is set, RestartOnError schedules one call to Start with the last stored config.
 */
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;

namespace PhotoBooth.ImageProcessor
{
    public abstract class AgentDetails
    {
        /// <summary>
        /// Set by the constructor and replaced each time Start passes its checks; the restart timer
        /// and the SaveLogs check in AddQueueMessage both read it.
        /// </summary>
        private LocalConfig _config;
        /// <summary>
        /// Holds at most 100 messages, dropping the oldest first; any other code reading the list
        /// should lock on it as AddQueueMessage does.
        /// </summary>
        public List<string> MessageQueue { get; set; } = new List<string>();

        public abstract AgentType Agent { get; }

        public abstract bool AttemptStart(LocalConfig config);
        public abstract bool AttemptStop(LocalConfig config);
        public abstract bool IsConfigured(LocalConfig config);

        public AgentStatus Status { get; set; }
        public string Message { get; set; }
        public bool DoRun { get; set; }
        public abstract int SecondsTillRestart { get; }
        /// <summary>
        /// Subclasses set this on their first AttemptStart so that their timer handler is attached
        /// only once, even across restarts.
        /// </summary>
        protected bool IsInitialized { get; set; }
        public bool AutoRestart { get; private set; }
        /// <summary>
        /// True from the moment a restart is scheduled until its timer fires, which stops a second
        /// error from scheduling a second timer.
        /// </summary>
        public bool IsRestarting { get; private set; }

        /// <summary>
        /// RestartOnError replaces this timer for each restart it schedules; SetStatus stops it so
        /// that stopping the agent cancels a restart that is still waiting.
        /// </summary>
        private Timer _restartTimer = new Timer();

        public AgentDetails(LocalConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Failing either check does not throw to the caller: both cases become a ConfigError
        /// status. If AttemptStart returns false, the status stays Starting.
        /// </summary>
        public void Start(LocalConfig config)
        {
            try
            {

                if (DoRun)
                {
                    if (IsConfigured(config))
                    {
                        // Stored before the worker runs so that an automatic restart later reuses
                        // this config.
                        _config = config;
                        SetStatus(AgentStatus.Starting);
                        Task.Run(() =>
                        {
                            // Starting happens on a worker thread, so Start returns before the
                            // status becomes Running, or Error if starting throws.
                            try
                            {
                                if (AttemptStart(config))
                                {
                                    SetStatus(AgentStatus.Running);
                                }
                            }
                            catch (Exception ex)
                            {
                                SetStatus(AgentStatus.Error, ex.Message);
                            }
                        });
                    }
                    else
                    {
                        throw new ConfigurationException("Setup incomplete/bad");
                    }
                }
                else
                {
                    throw new ConfigurationException("Service is not configured to run");
                }
            }
            catch (ConfigurationException ex)
            {
                SetStatus(AgentStatus.ConfigError, ex.Message);
            }
            catch (Exception ex)
            {
                SetStatus(AgentStatus.Error, ex.Message);
            }
        }

        public void Stop(LocalConfig config)
        {
            try
            {
                // Only a Running agent is stopped. A Starting agent is left alone so a start still
                // in progress is not reported as NotRunning. Stop returns before AttemptStop
                // finishes.
                if (Status == AgentStatus.Running)
                {
                    SetStatus(Status = AgentStatus.Stopping);
                    Task.Run(() =>
                    {
                        if (AttemptStop(config))
                        {
                            SetStatus(AgentStatus.Stopped);
                        }
                    });
                }
                else if (Status != AgentStatus.Starting)
                {
                    SetStatus(AgentStatus.NotRunning, "Service cannot be stopped");
                }
            }
            catch (ConfigurationException ex)
            {
                SetStatus(AgentStatus.ConfigError, ex.Message);
            }
            catch (Exception ex)
            {
                SetStatus(AgentStatus.Error, ex.Message);
            }
        }

        public void SetStatus(AgentStatus status, string message = null)
        {
            Status = status;
            // Message falls back to the status name, but the queued line uses the raw argument, so
            // a call without a message logs "Status updated to: Running []".
            Message = message ?? status.ToString();
            AddQueueMessage(string.Format("Status updated to: {0} [{1}]", status.ToString(), message));

            // A stop cancels any automatic restart that is still waiting.
            if (new List<AgentStatus>() { AgentStatus.Stopped, AgentStatus.Stopping, AgentStatus.NotRunning }.Contains(status))
            {
                if (_restartTimer?.Enabled == true)
                {
                    _restartTimer.Stop();
                }
            }
            if (status == AgentStatus.Error)
            {
                RestartOnError();
            }
        }

        protected bool ShouldStop()
        {
            // Subclass loops poll this to quit early. Error and ConfigError count as stop states
            // too; Starting, Running and NotRunning do not.
            return new List<AgentStatus>() { AgentStatus.ConfigError, AgentStatus.Error, AgentStatus.Stopping, AgentStatus.Stopped }.Contains(Status);
        }

        public void SetAutoRestart(bool doRestart)
        {
            AutoRestart = doRestart;
        }

        protected void RestartOnError()
        {
            var time = DateTime.Now;
            // The error time is always logged, but a restart is scheduled only when AutoRestart is
            // on and none is pending. For example, with 300 seconds, an error at 10:00:00 gives a
            // retry at 10:05:00.
            AddQueueMessage("Restarting due to error: " + time.ToLongTimeString());
            if (AutoRestart && !IsRestarting)
            {
                IsRestarting = true;
                _restartTimer = new Timer(SecondsTillRestart * PropsUtil.Second);
                AddQueueMessage("Retrying at " + time.AddSeconds(SecondsTillRestart).ToLongTimeString());
                _restartTimer.Elapsed += (object sender, ElapsedEventArgs e) =>
                {
                    AddQueueMessage("Attempting start now (" + DateTime.Now.ToLongTimeString() + ")");
                    // Cleared before calling Start so that an Error during this attempt can
                    // schedule the next restart.
                    IsRestarting = false;
                    // The restart starts the agent as Start does, so it ends Running or Error.
                    Start(_config);
                };
                _restartTimer.AutoReset = false;
                _restartTimer.Start();
            }
        }

        public void AddQueueMessage(string message)
        {
            // Agents' threads and the restart timer add at once, and the logs window reads; all
            // take the list's lock.
            lock (MessageQueue)
            {
                // Once the count reaches 100, one item is removed before each add, so the count
                // stays at 100.
                if (MessageQueue.Count > 99)
                {
                    MessageQueue.RemoveAt(0); //Keep the display to ~100 items
                }
                MessageQueue.Add(message);
            }
            // The file write happens outside the lock; LogFile keeps the message until its next
            // flush.
            if(_config.SaveLogs) LogFile.SaveMessageToFile(Agent, message);
        }

        public void AddQueueMessage(string format, params object[] items)
        {
            AddQueueMessage(string.Format(format, items));
        }
    }
}
