/// <summary>
/// Record for one stream: url, type, live flag, duration, priority, optional size, and a creation
/// time kept as text. GetHashCode uses id alone.
/// </summary>
public class Stream
    {
        public string id { get; set; }
        public string name { get; set; }
        public bool live { get; set; }
        public int duration { get; set; }
        public int priority { get; set; }
        public string url { get; set; }
        public string type { get; set; }
        public int? size { get; set; }
        public string creationTime { get; set; }
        public override int GetHashCode()
        {
            return id.GetHashCode();

        }

        
    }
