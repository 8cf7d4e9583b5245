/// <summary>
/// Two image strings, logo and background, used by StationInfo.images.
/// </summary>
public class StationImages
    {
        public string logo { get; set; }
        public string background { get; set; }
    }
