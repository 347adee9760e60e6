/*
 * Defines a stored log entry that can be created and deleted through BaseItem but not updated.
 * Constructors taking an id or GUID load the entry immediately. Save refuses an entry that already
 * exists. Its own saves are never logged.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Utils;
using System;

namespace PhotoBooth.Base.Models
{
    public class EventLog : BaseItem
    {
        [FieldSize(50)]
        public EventType EventType { get; set; }
        [FieldSize(256)]
        public string Summary { get; set; }
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string Details { get; set; }
        public Guid? UserGUID { get; set; }
        [FieldSize(40)]
        public string IPAddress { get; set; }
        public Guid? ReferenceGUID { get; set; }
        public Guid? ContextGUID { get; set; }

        public string EventTypeName => BaseUtil.ConvertCapLettersToWords(EventType.ToString());

        public EventLog() : base()
        {
        }

        /// <summary>
        /// Loads the stored row into this instance through Load and Recast.
        /// </summary>
        public EventLog(long id) : base(id)
        {
            Load<EventLog>(id);
        }

        public EventLog(Guid guid) : base(guid)
        {
            Load<EventLog>(guid);
        }

        public override void Delete(User user)
        {
            Delete<EventLog>(this, user);
        }

        /// <summary>
        /// Only inserts: an entry with both an ID and a GUID throws BadDataException instead of
        /// being saved again.
        /// </summary>
        public override void Save(User user)
        {
            if(!Exists)
                Save<EventLog>(this, user);
            else
            {
                throw new BadDataException("You cannot update logs");
            }
        }

        /// <summary>
        /// Left empty so that saving a log entry does not write a further "Save Succeeded" log.
        /// </summary>
        public override void LogSaveMessage(bool success, string message = null)
        {
            // do not log save messages for the log
        }
    }
}
