/// <summary>
/// A station record with contact strings, an images pair and a downloadsDisabled flag. GetHashCode
/// uses id alone, so stations with equal ids get equal hash codes.
/// </summary>
public class StationInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string analytics { get; set; }
        public StationImages images { get; set; }
        public bool downloadsDisabled { get; set; }
        public override int GetHashCode()
        {
            return id.GetHashCode();

        }
    }
