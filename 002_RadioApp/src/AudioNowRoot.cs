/*
 * A plain property record for a root object: app-level strings, an Images pair, and lists of
 * Localization and StationInfo entries. It has no logic of its own.
 */
using System.Collections.Generic;

public class AudioNowRoot
    {
        public string name { get; set; }
        public string analytics { get; set; }
        public string latestVersion { get; set; }
        public string appStoreUrl { get; set; }
        public string playStoreUrl { get; set; }
        public Images images { get; set; }
        public string stationSelector { get; set; }
        public List<Localization> localizations { get; set; }
        public List<StationInfo> stations { get; set; }
    }
