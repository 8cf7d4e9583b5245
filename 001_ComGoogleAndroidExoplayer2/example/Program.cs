// Example: makes a Java-side timeline of the given windows and periods (default 2 and 5), wraps
// it through the binding and prints its counts.
using System;
using Android.Runtime;
using Com.Google.Android.Exoplayer2;

var windows = args.Length > 0 ? int.Parse (args [0]) : 2;
var periods = args.Length > 1 ? int.Parse (args [1]) : 5;

var handle = JavaSide.NewTimeline (windows, periods);
var timeline = Java.Lang.Object.GetObject<Timeline> (handle, JniHandleOwnership.TransferLocalRef);

Console.WriteLine ("WindowCount: " + timeline.WindowCount);
Console.WriteLine ("PeriodCount: " + timeline.PeriodCount);
