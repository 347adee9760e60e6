/*
 * Measures named spans of UTC wall-clock time and rolls them up into a parent timer. A timer
 * starts when it is constructed and stops on Dispose. If it has a parent, disposing copies its own
 * Start/End pair, plus every pair its children handed to it, into the parent's dictionary under
 * their names, so a using block nested in another feeds the outer timer. Rundowns turn each name's
 * list of alternating start and end times into min, max, average and count in milliseconds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PhotoBooth.Base
{
    public class Timer : IDisposable
    {
        Timer _parentTimer;
        public string Name { get; set; }
        public DateTime Start { get; private set; } = DateTime.UtcNow;
        public DateTime End { get; private set; } = DateTime.UtcNow;

        /// <summary>
        /// Key: The name of the Timer
        /// Value: The start and end times of the timer
        /// </summary>
        readonly ConcurrentDictionary<string, List<DateTime>> _timers = new ConcurrentDictionary<string, List<DateTime>>();

        /// <summary>
        /// The initializers stamp both Start and End with the creation time, so timing begins here.
        /// The parent is null for a top-level timer.
        /// </summary>
        public Timer(string name, Timer parent = default)
        {
            this.Name = name;
            this._parentTimer = parent;
        }

        public void Dispose()
        {
            // Children must be disposed before their parent, because a child disposed later writes
            // into a dictionary the parent has already passed upward.
            this.End = DateTime.UtcNow;
            if (_parentTimer is object)
            {
                this.TransmitToParent();
            }
            GC.SuppressFinalize(this);
        }
        private void TransmitToParent()
        {
            // The lists are plain Lists, so children hand over one at a time under the parent's
            // dictionary.
            var parentDict = _parentTimer._timers;
            var list = new List<DateTime>() { Start, End };
            lock (parentDict)
            {
                if (parentDict.ContainsKey(Name))
                {
                    // A repeated name appends another pair: three timers named "load" leave six
                    // entries, which later yield three durations.
                    parentDict[Name].AddRange(list);
                }
                else
                {
                    parentDict.TryAdd(Name, list);
                }
                foreach (var kvp in _timers)
                {
                    if (parentDict.ContainsKey(kvp.Key))
                    {
                        parentDict[kvp.Key].AddRange(kvp.Value);
                    }
                    else
                    {
                        // The child's own list instance is handed to the parent here, not a copy
                        // of it.
                        parentDict.TryAdd(kvp.Key, kvp.Value);
                    }
                }
            }
        }
        public string GetAllRundowns()
        {
            var sb = new StringBuilder();
            foreach (var key in _timers.Keys.OrderBy(k => k))
            {
                sb.AppendLine(this.GetRundown(key));
            }
            // This timer's own span is appended last, measured by GetThisRundown rather than read
            // from _timers.
            sb.AppendLine(this.GetThisRundown());
            return sb.ToString();
        }

        public string GetThisRundown()
        {
            // Uses the current time rather than End, so the figure is the time elapsed so far and
            // the count is always 1.
            return this.GetRundown(this.Name, new List<double>() { DateTime.UtcNow.Subtract(Start).TotalMilliseconds });
        }

        private string GetRundown(string name, List<double> diffs)
        {
            var max = diffs.Max();
            var min = diffs.Min();
            var avg = diffs.Average();
            var count = diffs.Count;
            var delim = "-------------";
            var sb = new StringBuilder();
            sb.AppendLine(delim);
            sb.AppendLine(name + ":");
            sb.AppendFormat("Min: {0:n2}ms\r\n", min);
            sb.AppendFormat("Max: {0:n2}ms\r\n", max);
            sb.AppendFormat("Avg: {0:n2}ms\r\n", avg);
            sb.AppendFormat("Cnt: {0}\r\n", count);
            sb.AppendLine(delim);
            return sb.ToString();
        }
        public string GetRundown(string name)
        {
            if (!_timers.ContainsKey(name))
            {
                throw new Exception($"Key '{name}' not found");
            }
            var list = _timers[name];
            // Entries are read as (start, end) pairs, and an odd count drops the last, unmatched
            // entry. For [s1, e1, s2, e2] the durations are e1-s1 and e2-s2.
            var len = list.Count % 2 == 1 ? list.Count - 1 : list.Count;
            var diffs = new List<double>();
            for (int i = 0; i < len; i++, i++)
            {
                var start = list[i];
                var end = list[i + 1];
                var diff = end.Subtract(start).TotalMilliseconds;
                diffs.Add(diff);
            }
            return this.GetRundown(name, diffs);
        }
    }
}
