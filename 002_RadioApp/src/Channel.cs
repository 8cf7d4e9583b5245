/*
 * A property-only record for a channel, with a numeric priority, a quality string and its list of
 * Stream entries. GetHashCode simply defers to the object default.
 */
using System.Collections.Generic;

public class Channel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int priority { get; set; }
        public string quality { get; set; }
        public List<Stream> streams { get; set; }

        public override int GetHashCode()
        {
            return  base.GetHashCode();
        }
    }
