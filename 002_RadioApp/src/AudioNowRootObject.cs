/*
 * The same shape as AudioNowRoot without its images and localizations properties. It is a
 * property-only record holding the station list.
 */
using System.Collections.Generic;

public class AudioNowRootObject
    {
        public string name { get; set; }
        public string analytics { get; set; }
        public string latestVersion { get; set; }
        public string appStoreUrl { get; set; }
        public string playStoreUrl { get; set; }
        public string stationSelector { get; set; }
        public List<StationInfo> stations { get; set; }

    }
