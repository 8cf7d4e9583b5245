/*
 * Checks audio playback through an AppSession: the controls and seeking, the now-playing row,
 * history and the notification, a notification tap with no app running, resuming after a restart,
 * and a stream that cannot be opened. Positions are read from the screen, and seeks are confirmed
 * by "[audio]" log lines. Each step therefore waits for text to appear instead of relying on
 * timing alone.
 */
using System.Text.RegularExpressions;
using Phone;
using RadioApp.Forms.Host;
using Xunit;

namespace RadioApp.Tests
{
	public class PlayTests
	{
		[Fact]
		public void Play_pause_skip_slide_then_the_now_playing_bar_history_and_the_notification ()
		{
			using var session = new AppSession ();
			session.OpenPodcast ();
			session.Do ("tap 2");
			// This waits until playback reaches 2 seconds, so the player is running before its
			// screen is read.
			session.WaitForPosition (2);
			var screen = session.WaitFor ("00:00:40");
			Assert.Contains ("[button pause.png]", screen);
			session.WaitForLog ("[notification] now playing: MORNING TALK (Amharic Radio)");

			session.Do ("tap pause.png");
			screen = session.WaitFor ("[button play.png]");
			var paused = session.Position (screen);
			// After the pause, 1.5 seconds pass and the position must stay the same.
			session.Do ("wait 1.5");
			Assert.Equal (paused, session.Position ());
			// Forward seeks 15 seconds past the paused position and rewind returns to it. For
			// example, a pause at 3 gives a seek to 18 and then a seek to 3.
			session.Do ("tap forward.png");
			session.WaitForLog ("[audio] seek to " + (paused + 15) + " s");
			session.Do ("tap rewind.png");
			session.WaitForLog ("[audio] seek to " + paused + " s");
			session.Do ("tap play.png");
			session.WaitFor ("[button pause.png]");
			session.Do ("slide 30");
			session.WaitForLog ("[audio] seek to 30 s");
			session.WaitForPosition (30);
			session.WaitForLog ("[ad] interstitial ad interstitial-amharic-1");

			session.Do ("back");
			screen = session.WaitFor ("== WEEKLY PODCAST ==");
			Assert.Contains ("[image morning.png]  MORNING TALK  [image download.png]  [image share.png]", screen);
			session.Do ("tap morning.png");
			session.WaitFor ("== MORNING TALK ==");
			session.Do ("back");
			session.Do ("menu");
			session.Do ("tap 3");
			screen = session.WaitFor ("== HISTORY ==");
			// Either "min left" or "Completed" is accepted, because the played position at this
			// point is not fixed.
			Assert.Matches (@"1\. MORNING TALK  (\d+ min left|Completed)  ✓", screen);

			// Tapping the notification must reopen the player page for the episode that is still
			// playing.
			session.Do ("notification");
			screen = session.WaitFor ("== MORNING TALK ==");
			Assert.Contains ("[button pause.png]", screen);
		}

		[Fact]
		public void The_notification_after_the_app_was_closed_opens_the_player_with_nothing_to_play ()
		{
			// PhoneHead is started and disposed first, and then the handset starts as if the
			// notification had been tapped. The app therefore opens from the notification with
			// nothing to play. The test passes if the banner shows and no crash is logged.
			using var session = new AppSession (start: () => {
				PhoneHead.Start ().Dispose ();
				return Handset.Start (DeviceServices.NotificationTapped);
			});
			session.WaitFor ("[BannerAdControl]");
			session.Do ("wait 1");
			Assert.DoesNotContain ("[crash]", session.Log);
		}

		[Fact]
		public void Playing_again_resumes_at_the_saved_position_after_a_restart ()
		{
			using var session = new AppSession ();
			session.OpenPodcast ();
			session.Do ("tap 1");
			session.WaitForPosition (3);
			session.Do ("back");
			session.Restart ();
			session.OpenPodcast ();
			session.Do ("tap 1");
			// The saved position was at least 3 seconds. The pattern accepts a seek to any single
			// digit from 3 to 9 because the exact saved second depends on timing.
			session.WaitUntil (() => Regex.IsMatch (session.Log, @"\[audio\] seek to [3-9] s"), "the seek to the saved position");
			session.WaitForPosition (4);
		}

		[Fact]
		public void A_stream_that_cannot_be_opened_gives_the_error_alert ()
		{
			using var session = new AppSession ();
			session.OpenPodcast ();
			// Item 3 is a stream the audio layer cannot open, which the "[audio] cannot open" log
			// line confirms.
			session.Do ("tap 3");
			session.WaitFor ("[dialog] Error: Error occured when trying to play media. Please try again latter. [OK]");
			Assert.Contains ("[audio] cannot open", session.Log);
		}
	}
}
