using System.Collections.Generic;

namespace MHUtils.MHE
{
    /// <summary>
    /// One analytics event as EventStack keeps it on disk and posts it.
    /// </summary>
    public class MHEvent
    {
        public string Type { get; set; }
        public string Description { get; set; }
        public IEnumerable<EventValue> Values { get; set; }
    }

    /// <summary>
    /// A named value attached to an event.
    /// </summary>
    public class EventValue
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public EventValue() { }
        public EventValue(string key, object value)
        {
            Key = key;
            Value = System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The events not yet accepted by the server, in the order they were added.
    /// </summary>
    public class SavedEvents
    {
        public List<MHEvent> savedEvents = new List<MHEvent>();
    }
}
