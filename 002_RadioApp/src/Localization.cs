/// <summary>
/// A record of an id, a name, a font and a numeric fontRatio.
/// </summary>
public class Localization
    {
        public string id { get; set; }
        public string name { get; set; }
        public string font { get; set; }
        public double fontRatio { get; set; }
    }
