using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Timers;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.ImageProcessor
{
    /// <summary>
    /// Buffers messages per agent and appends them to log files once a minute.
    /// </summary>
    public static class LogFile
    {
        private static object _locker { get; set; } = new object();
        private static ConcurrentDictionary<AgentType, List<string>> _pendingMessages { get; set; } =
            new ConcurrentDictionary<AgentType, List<string>>();

        private static Timer _timer;

        static LogFile()
        {
            // The first access to this class starts the one-minute flush timer.
            _timer = new Timer(PropsUtil.Minute);
            _timer.Elapsed += WriteMessagesToFiles;
            _timer.Start();
        }

        public static void WriteFinalLogs(object sender, EventArgs e)
        {
            WriteFinalLogs();
        }

        public static void WriteFinalLogs()
        {
            WriteMessagesToFiles(null, null);
        }

        public static void SaveMessageToFile(AgentType type, string message)
        {
            // List<string> is not thread-safe, so adding takes the lock the flush holds while it
            // writes and removes the lists.
            lock (_locker)
            {
                if (!_pendingMessages.ContainsKey(type))
                    _pendingMessages.TryAdd(type, new List<string>());
                _pendingMessages[type].Add(message);
            }
        }

        private static void WriteMessagesToFiles(object sender, EventArgs e)
        {
            // "HH" is a 24-hour clock, so each hour of a day has its own folder.
            var dirPath = Path.Combine(Directory.GetCurrentDirectory(), "logs", DateTime.Now.ToString("yyyy-MM-dd_HH"));
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            lock (_locker)
            {
                foreach (var key in _pendingMessages.Keys)
                {
                    var name = key.ToString();
                    var prevFiles = Directory.GetFiles(dirPath, name + "*");
                    var part = prevFiles.Length;
                    // Output continues in the last numbered part and moves to a new part once that
                    // file exceeds 5000 bytes; for example, three parts with part 3 at 6000 bytes
                    // lead to Move.4.txt.
                    if (part < 1) part = 1;
                    else
                    {
                        // Parts are numbered from 1, so the highest part is the one numbered by the
                        // count; GetFiles does not sort numerically.
                        var bytes = File.ReadAllBytes(Path.Combine(dirPath, string.Join(".", new object[] { name, part, "txt" })));
                        if (bytes.Length > 5000) //maximum file size
                        {
                            part++;
                        }
                    }
                    var fileName = string.Join(".", new object[] { name, part, "txt" });
                    var filePath = Path.Combine(dirPath, fileName);

                    List<string> pendings;
                    _pendingMessages.TryRemove(key, out pendings);
                    File.AppendAllLines(filePath, pendings);
                }
            }
        }
    }
}
