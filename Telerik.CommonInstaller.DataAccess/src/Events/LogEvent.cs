/*
 * Envelope posted for each logged telemetry event: it pairs the event data with the session id and
 * source, and takes its Type from the event's GetLogType at construction.
 */
using System;

namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class LogEvent<TEvent> where TEvent : ILogEvent
    {
        public LogEvent(Guid sessionId, TEvent data, string source)
        {
            SessionId = sessionId;
            Type = data.GetLogType();
            Data = data;
            Source = source;
        }

        public string Type { get; set; }
        public Guid SessionId { get; set; }
        public string Source { get; set; }
        public TEvent Data { get; set; }
    }
}
