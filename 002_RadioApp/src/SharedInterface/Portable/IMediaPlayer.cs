/*
 * Playback contract: async transport calls on a MediaItem, a volume setter, and read-only
 * position, length, buffered and state properties.
 */
using System.Threading.Tasks;
using RadioApp.Forms.Portable;

namespace SharedInterface.Portable
{
	public interface IMediaPlayer
	{
		Task Play (MediaItem item, string appName);
		/// <summary>
		/// byUser defaults to true when the caller omits it.
		/// </summary>
		Task Pause (bool byUser=true);
		Task Resume ();
		/// <summary>
		/// Rewind and Forward each default to 15 when no amount is passed.
		/// </summary>
		Task Rewind (double rewindTo = 15);
		Task Forward (double forwardTo = 15);
		Task Stop ();
		Task Seek(double seekTo);
		void SetVolume (float volume);
		double Position {get;}
		double Length {get;}
		double Buffered { get; }
		bool IsBuffering { get; }
		bool IsPlaying { get; }
		bool IsPaused { get; }
		bool IsPrepared { get; }
		void UpdateNowPlaying();
	}
}
