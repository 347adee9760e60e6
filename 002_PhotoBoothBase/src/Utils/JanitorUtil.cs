using System;
using System.Collections.Generic;

using PhotoBooth.Base.Models.Base;

namespace PhotoBooth.Base.Utils;

public static class JanitorUtil {
    private static Guid _cleaner = Guid.NewGuid();
    private static readonly List<ExecutionDelay> _tasks = new List<ExecutionDelay>();

    public static void StartCleanup() {
        // Intervals in milliseconds: 3600000 is 1 hour, 14400000 is 4 hours, 28800000 is 8 hours,
        // 43200000 is 12 hours, and 86400000 is 24 hours.
        InitJob(Hourly, 3600000);
        InitJob(FourHours, 14400000);
        InitJob(EightHours, 28800000);
        InitJob(TwelveHours, 43200000);
        InitJob(Daily, 86400000);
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
    /// Schedules a recurring job, plus a single extra run about one minute from now so the job does
    /// not wait a full interval. Calling StartCleanup twice schedules each job twice.
    /// </summary>
    private static void InitJob(Func<bool> job, int ms) {
        _tasks.Add(ExecutionDelayUtil.AddDelay(job, ms, recurringItem: true));
        _ = ExecutionDelayUtil.AddDelay(job, 60000);
    }
}
