/*
 * Checks that a Timeline built on the Java side and wrapped through the binding reports the window
 * and period counts it was given.
 */
using Android.Runtime;
using Com.Google.Android.Exoplayer2;
using Xunit;

namespace RadioApp.Tests
{
	public class TimelineTests
	{
		[Fact]
		public void A_Java_side_timeline_wrapped_by_the_binding_gives_its_counts ()
		{
			var timeline = Java.Lang.Object.GetObject<Timeline> (JavaSide.NewTimeline (2, 5), JniHandleOwnership.TransferLocalRef);
			Assert.Equal (2, timeline.WindowCount);
			Assert.Equal (5, timeline.PeriodCount);
		}
	}
}
