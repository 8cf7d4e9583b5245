/*
 * Wraps one AudioOutput. Play opens the item's URL, starts it only when it opened, and posts the
 * started or failed message. Pause state is kept here in m_paused, and IsPaused also needs the
 * output to be open. Rewind and Forward seek relative to the current Position.
 */
using System;
using System.Threading.Tasks;
using Phone;
using SharedInterface.Portable;
using Xamarin.Forms;

[assembly: Dependency (typeof (RadioApp.Forms.Portable.PlatformMediaPlayer))]

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// The platform head's IMediaPlayer over the phone's audio output. Play tells PlayPage on the
	/// main thread whether the media started or failed.
	/// </summary>
	public class PlatformMediaPlayer : IMediaPlayer
	{
		readonly AudioOutput m_output = new AudioOutput ();
		MediaItem m_item;
		string m_appName;
		/// <summary>
		/// Set by Pause and cleared by Play, Resume and Stop.
		/// </summary>
		bool m_paused;

		public async Task Play (MediaItem item, string appName)
		{
			m_item = item;
			m_appName = appName;
			m_paused = false;
			var opened = await m_output.OpenAsync (item.Url);
			if (opened)
				m_output.Play ();
			Device.BeginInvokeOnMainThread (() => {
				MessagingCenter.Send<IMediaPlayer> (this, opened ? AppMessages.MESSAGE_PLAYER_STARTED : AppMessages.MESSAGE_PLAYER_FAILED);
			});
		}

		public Task Pause (bool byUser = true)
		{
			m_output.Pause ();
			m_paused = true;
			return Task.CompletedTask;
		}

		public Task Resume ()
		{
			m_output.Play ();
			m_paused = false;
			return Task.CompletedTask;
		}

		/// <summary>
		/// From a Position of 40, the default 15 rewinds to 25; Forward goes to 55.
		/// </summary>
		public Task Rewind (double rewindTo = 15) => Seek (Position - rewindTo);

		public Task Forward (double forwardTo = 15) => Seek (Position + forwardTo);

		public Task Stop ()
		{
			m_output.Close ();
			m_paused = false;
			return Task.CompletedTask;
		}

		/// <summary>Kept within the stream by the audio output.</summary>
		public Task Seek (double seekTo)
		{
			m_output.Seek (seekTo);
			return Task.CompletedTask;
		}

		public void SetVolume (float volume) => m_output.Volume = volume;

		public double Position => m_output.Position;

		public double Length => m_output.Duration;

		/// <summary>
		/// Gives the full duration, so the whole stream counts as loaded.
		/// </summary>
		public double Buffered => m_output.Duration;

		public bool IsBuffering => false;

		public bool IsPlaying => m_output.IsPlaying;

		public bool IsPaused => m_output.IsOpen && m_paused;

		public bool IsPrepared => m_output.IsOpen;

		public void UpdateNowPlaying ()
		{
			// Nothing is shown until a Play has set the item.
			if (m_item != null)
				DeviceServices.ShowNowPlaying (m_item.Title, m_appName);
		}
	}
}
