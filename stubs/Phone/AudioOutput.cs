// Part of the stand-in phone: its audio output. It opens a URL or a file, reads the length from a
// WAV header (0 when unknown), and keeps the play position with a clock; it makes no sound.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Phone
{
	public sealed class AudioOutput
	{
		static readonly HttpClient http = new HttpClient ();
		readonly Stopwatch clock = new Stopwatch ();
		double offset;

		public string Source { get; private set; }

		public bool IsOpen => Source != null;

		/// <summary>Length in seconds, 0 when the source gives none.</summary>
		public double Duration { get; private set; }

		public double Position {
			get {
				var position = offset + clock.Elapsed.TotalSeconds;
				return Duration > 0 ? Math.Min (position, Duration) : position;
			}
		}

		public bool IsPlaying => clock.IsRunning && (Duration == 0 || Position < Duration);

		public float Volume { get; set; } = 1;

		/// <summary>False, with a line printed, when the source can't be read.</summary>
		public async Task<bool> OpenAsync (string source)
		{
			Close ();
			try {
				byte[] header = new byte [4096];
				int read;
				if (Uri.TryCreate (source, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")) {
					if (!Settings.Connected)
						throw new IOException ("no network");
					using var response = await http.GetAsync (uri, HttpCompletionOption.ResponseHeadersRead);
					response.EnsureSuccessStatusCode ();
					using var stream = await response.Content.ReadAsStreamAsync ();
					read = await stream.ReadAtLeastAsync (header, header.Length, false);
				} else {
					using var stream = File.OpenRead (uri != null && uri.IsFile ? uri.LocalPath : source);
					read = await stream.ReadAtLeastAsync (header, header.Length, false);
				}
				Duration = WavLength (header, read);
				Source = source;
				DeviceServices.Print ("[audio] opened " + source + " (" + Duration.ToString ("0") + " s)");
				return true;
			} catch (Exception ex) {
				DeviceServices.Print ("[audio] cannot open " + source + ": " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Lengths come only from a RIFF/WAVE header in the first 4096 bytes, so any other format
		/// plays with an unknown length of 0.
		/// </summary>
		static double WavLength (byte[] header, int length)
		{
			if (length < 12 || Encoding.ASCII.GetString (header, 0, 4) != "RIFF" || Encoding.ASCII.GetString (header, 8, 4) != "WAVE")
				return 0;
			int byteRate = 0;
			for (int at = 12; at + 8 <= length;) {
				var id = Encoding.ASCII.GetString (header, at, 4);
				var size = BitConverter.ToInt32 (header, at + 4);
				if (id == "fmt " && at + 16 <= length)
					byteRate = BitConverter.ToInt32 (header, at + 16);
				if (id == "data")
					return byteRate > 0 ? (double) size / byteRate : 0;
				at += 8 + size + (size & 1);
			}
			return 0;
		}

		public void Play ()
		{
			if (!IsOpen)
				return;
			if (Duration > 0 && Position >= Duration)
				Seek (0);
			clock.Start ();
			DeviceServices.Print ("[audio] play at " + Position.ToString ("0") + " s");
		}

		public void Pause ()
		{
			clock.Stop ();
			DeviceServices.Print ("[audio] pause at " + Position.ToString ("0") + " s");
		}

		public void Seek (double position)
		{
			offset = Math.Max (0, Duration > 0 ? Math.Min (position, Duration) : position);
			if (clock.IsRunning)
				clock.Restart ();
			else
				clock.Reset ();
			DeviceServices.Print ("[audio] seek to " + offset.ToString ("0") + " s");
		}

		public void Close ()
		{
			if (Source != null)
				DeviceServices.Print ("[audio] closed " + Source);
			clock.Reset ();
			offset = 0;
			Duration = 0;
			Source = null;
		}
	}
}
