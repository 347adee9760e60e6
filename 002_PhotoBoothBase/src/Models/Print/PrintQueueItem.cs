/*
 * Describes one entry in a PrintQueue's Items list: each new item gets its own GUID, and every
 * public property, the Exception object included, is serialized with the queue.
 */
using System;

namespace PhotoBooth.Base.Models.Print
{
    public class PrintQueueItem
    {
        public Guid GUID { get; set; } = Guid.NewGuid();
        public Guid RenderedTemplateGUID { get; set; }
        public string URL { get; set; }
        public PrintOrientation Orientation { get; set; }
        public bool IsComplete { get; set; }
        public Exception Exception { get; set; }
        public PrintQueueItem()
        {
        }
    }
}
