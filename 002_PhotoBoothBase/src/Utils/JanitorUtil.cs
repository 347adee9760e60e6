/*
 * Schedules five recurring jobs through ExecutionDelayUtil, at one, four, eight and twelve
 * PropsUtil.Hour and one PropsUtil.Day. Each job only writes a SystemCleanup log entry tagged with
 * this class's _cleaner Guid.
 */
using System;
using System.Collections.Generic;

using PhotoBooth.Base.Models.Base;

namespace PhotoBooth.Base.Utils;

public static class JanitorUtil {
    /// <summary>
    /// A new Guid is made once per process, so every log entry from one run shares the same tag.
    /// </summary>
    private static Guid _cleaner = Guid.NewGuid();
    private static readonly List<ExecutionDelay> _tasks = new List<ExecutionDelay>();

    /// <summary>
    /// Each call registers another full set of jobs, so calling it twice makes every job run twice
    /// as often.
    /// </summary>
    public static void StartCleanup() {
        InitJob(Hourly, PropsUtil.Hour);
        InitJob(FourHours, 4 * PropsUtil.Hour);
        InitJob(EightHours, 8 * PropsUtil.Hour);
        InitJob(TwelveHours, 12 * PropsUtil.Hour);
        InitJob(Daily, PropsUtil.Day);
    }

    private static bool Hourly() {
        LogUtil.Log("Cleaned up hourly data", "JanitorUtil.Hourly has run successfully", EventType.SystemCleanup, _cleaner);
        return true;
    }

    private static bool FourHours() {
        LogUtil.Log("Cleaned up 4-hour data", "JanitorUtil.FourHours has run successfully", EventType.SystemCleanup, _cleaner);
        return true;
    }

    private static bool EightHours() {
        LogUtil.Log("Cleaned up 8-hour data", "JanitorUtil.EightHours has run successfully", EventType.SystemCleanup, _cleaner);
        return true;
    }

    private static bool TwelveHours() {
        LogUtil.Log("Cleaned up 12-hour data", "JanitorUtil.TwelveHours has run successfully", EventType.SystemCleanup, _cleaner);
        return true;
    }

    private static bool Daily() {
        LogUtil.Log("Cleaned up daily data", "JanitorUtil.Daily has run successfully", EventType.SystemCleanup, _cleaner);
        return true;
    }

    /// <summary>
    /// Adds the recurring delay, whose first run is one interval away, and keeps it in _tasks. A
    /// second, one-shot delay runs the same job after PropsUtil.Minute ms, so each job also fires
    /// soon after startup.
    /// </summary>
    private static void InitJob(Func<bool> job, int ms) {
        _tasks.Add(ExecutionDelayUtil.AddDelay(job, ms, recurringItem: true));
        _ = ExecutionDelayUtil.AddDelay(job, PropsUtil.Minute);
    }
}
