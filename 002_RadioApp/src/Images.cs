/// <summary>
/// Holds two strings, logo and poster, used by AudioNowRoot.images.
/// </summary>
public class Images
    {
        public string logo { get; set; }
        public string poster { get; set; }
    }
