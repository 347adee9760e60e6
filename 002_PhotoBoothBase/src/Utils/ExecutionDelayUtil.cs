/*
 * Runs callbacks later from one shared, self-restarting timer. AddDelay stores an ExecutionDelay
 * under its GUID. About every 15 seconds, Run removes finished items and executes those that are
 * due, logging their exceptions. Timing is therefore only as fine as that 15-second tick.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace PhotoBooth.Base.Utils;

public class ExecutionDelay {
    public Func<bool> ToExecute { get; private set; }
    public DateTime ExecuteAt { get; private set; }
    public bool IsComplete { get; private set; }
    public bool Recurring { get; private set; }
    public long Interval { get; private set; }
    public Guid GUID { get; private set; } = Guid.NewGuid();

    /// <summary>
    /// Turns an absolute UTC time into a one-shot interval from now. For example, a time 90 seconds
    /// ahead gives about 90000 ms. A past time gives a negative interval, so the delay runs on the
    /// next tick.
    /// </summary>
    public ExecutionDelay(Func<bool> toExecute, DateTime executeAt) : this(toExecute, (long)executeAt.Subtract(DateTime.UtcNow).TotalMilliseconds, false) { }

    public ExecutionDelay(Func<bool> toExecute, long intervalMS, bool recurring) {
        ToExecute = toExecute;
        ExecuteAt = DateTime.UtcNow.AddMilliseconds(intervalMS);
        Interval = intervalMS;
        Recurring = recurring;
    }

    /// <summary>
    /// The finally block runs even when the callback throws. A one-shot delay is still marked
    /// complete, and a recurring one is rescheduled Interval ms after this run rather than after
    /// its previous due time.
    /// </summary>
    public bool Execute() {
        try {
            return ToExecute();
        } finally {
            if (!Recurring) {
                IsComplete = true;
            } else {
                ExecuteAt = DateTime.UtcNow.AddMilliseconds(Interval);
            }
        }
    }
}

public static class ExecutionDelayUtil {
    private static readonly ConcurrentDictionary<Guid, ExecutionDelay> _delays;
    private static readonly System.Timers.Timer _timer;

    static ExecutionDelayUtil() {
        _delays = new ConcurrentDictionary<Guid, ExecutionDelay>();
        // AutoReset is false and Run restarts the timer in its finally block, so passes never
        // overlap. Each pass begins 15 seconds after the previous one ends.
        _timer = new System.Timers.Timer(15000);
        _timer.AutoReset = false;
        _timer.Elapsed += Run;
        _timer.Start();
    }

    public static ExecutionDelay AddDelay(Func<bool> toExecute, int waitHowLongMS = 30000, bool recurringItem = false) {
        var newDelay = new ExecutionDelay(toExecute, waitHowLongMS, recurringItem);
        _ = _delays.TryAdd(newDelay.GUID, newDelay);
        return newDelay;
    }

    private static void Run(object sender, EventArgs e) {
        try {
            _timer.Stop();

            if (_delays.Any()) {
                // Items marked complete in one pass are removed at the start of the next. A
                // one-shot delay therefore runs once and stays stored for one more tick.
                foreach (var delay in _delays.Where(d => d.Value.IsComplete).Select(d => d.Key)) {
                    ExecutionDelay delayRemoved;
                    _delays.TryRemove(delay, out delayRemoved);
                }

                // Checks the due time against the clock during the loop, and one failing callback
                // is logged without stopping the others.
                var toRun = _delays.Where(d => d.Value.ExecuteAt <= DateTime.UtcNow);
                foreach (var run in toRun) {
                    try {
                        _ = run.Value.Execute();
                    } catch (Exception ex) {
                        LogUtil.LogException(ex, EventType.Error, null);
                    }
                }
            }
        } finally {
            _timer.Start();
        }
    }
}
