/// <summary>
/// Logo and background image strings for one StationInfo.
/// </summary>
public class Images2
    {
        public string logo { get; set; }
        public string background { get; set; }
    }
