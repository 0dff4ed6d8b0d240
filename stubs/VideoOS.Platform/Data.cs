// Stand-in for the VMS plug-in SDK (VideoOS.Platform.Data): the event definitions a plug-in
// publishes and the analytics events it sends. Plain data.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class EventGroup
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }

    public class EventType
    {
        public Guid GroupID { get; set; }
        public Guid ID { get; set; }
        public string Message { get; set; }
        public Guid DefaultSourceKind { get; set; }
        public List<Guid> SourceKinds { get; set; }
    }

    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Class { get; set; }
        public string Type { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public EventSource Source { get; set; }
        public string CustomTag { get; set; }
    }

    public class Reference
    {
        public FQID FQID { get; set; }
    }

    public class ReferenceList : List<Reference>
    {
    }

    public class AnalyticsEvent
    {
        public EventHeader EventHeader { get; set; }
        public string Description { get; set; }
        public ReferenceList ReferenceList { get; set; }
    }
}
