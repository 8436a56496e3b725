// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Audio): silent. Each player runs a real-time clock
// over the real length of its file (MP3 length decoded by NLayer, WAV length from its header), so the game's
// music clock, the end of a track and the end of a sound happen as on the device.
using System;
using System.Diagnostics;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
	// A clock that runs while playing, freezes on pause and ends at the duration unless it loops
	internal class PlaybackClock
	{
		static readonly Stopwatch s_time = Stopwatch.StartNew();
		readonly TimeSpan m_duration;
		TimeSpan m_position;
		TimeSpan m_startedAt;
		bool m_playing;

		public PlaybackClock(TimeSpan duration) { m_duration = duration; }

		public bool Loop { get; set; }

		public bool Playing { get { Advance(); return m_playing; } }

		public TimeSpan Position { get { Advance(); return m_position; } }

		void Advance()
		{
			if (!m_playing)
				return;
			TimeSpan now = s_time.Elapsed;
			m_position += now - m_startedAt;
			m_startedAt = now;
			if (m_position >= m_duration)
			{
				if (Loop && m_duration > TimeSpan.Zero)
					m_position = TimeSpan.FromTicks(m_position.Ticks % m_duration.Ticks);
				else
				{
					m_position = m_duration;
					m_playing = false;
				}
			}
		}

		public void Play()
		{
			if (Playing)
				return;
			if (m_position >= m_duration)
				m_position = TimeSpan.Zero;
			m_startedAt = s_time.Elapsed;
			m_playing = true;
		}

		public void Pause() { Advance(); m_playing = false; }

		public void Stop() { m_playing = false; m_position = TimeSpan.Zero; }
	}

	public enum SoundStatus { Stopped, Playing }

	public class Sound : IDisposable
	{
		internal TimeSpan Duration { get; private set; }

		// Reads the length from the WAV header: the data chunk's size over the format's bytes per second
		public Sound(string fileName)
		{
			using (var reader = new BinaryReader(File.OpenRead(fileName)))
			{
				if (new string(reader.ReadChars(4)) != "RIFF")
					throw new ArgumentException("Not a WAV file: " + fileName);
				reader.ReadBytes(8);
				int bytesPerSecond = 0;
				while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
				{
					string chunk = new string(reader.ReadChars(4));
					int size = reader.ReadInt32();
					if (chunk == "fmt ")
					{
						reader.ReadBytes(8);
						bytesPerSecond = reader.ReadInt32();
						reader.ReadBytes(size - 12);
					}
					else if (chunk == "data")
					{
						Duration = TimeSpan.FromSeconds(bytesPerSecond > 0 ? (double)size / bytesPerSecond : 0);
						return;
					}
					else
						reader.ReadBytes(size);
				}
				throw new ArgumentException("No sound data in " + fileName);
			}
		}

		public SoundPlayer CreatePlayer() { return new SoundPlayer(this); }

		public void Dispose() { }
	}

	public class SoundPlayer : IDisposable
	{
		readonly PlaybackClock m_clock;

		internal SoundPlayer(Sound sound) { m_clock = new PlaybackClock(sound.Duration); }

		public SoundStatus Status { get { return m_clock.Playing ? SoundStatus.Playing : SoundStatus.Stopped; } }
		public float Volume { get; set; }
		public bool Loop { get { return m_clock.Loop; } set { m_clock.Loop = value; } }

		// Plays the sound from its start
		public void Play() { m_clock.Stop(); m_clock.Play(); }
		public void Stop() { m_clock.Stop(); }
		public void Dispose() { m_clock.Stop(); }
	}

	public enum BgmStatus { Stopped, Playing, Paused }

	public class Bgm : IDisposable
	{
		internal TimeSpan Duration { get; private set; }

		public Bgm(string fileName)
		{
			using (var mp3 = new NLayer.MpegFile(fileName))
				Duration = mp3.Duration;
		}

		public BgmPlayer CreatePlayer() { return new BgmPlayer(this); }

		public void Dispose() { }
	}

	public class BgmPlayer : IDisposable
	{
		readonly PlaybackClock m_clock;
		bool m_paused;

		internal BgmPlayer(Bgm bgm) { m_clock = new PlaybackClock(bgm.Duration); }

		public BgmStatus Status
		{
			get { return m_clock.Playing ? BgmStatus.Playing : m_paused ? BgmStatus.Paused : BgmStatus.Stopped; }
		}

		public float Volume { get; set; }
		public bool Loop { get { return m_clock.Loop; } set { m_clock.Loop = value; } }
		public TimeSpan Position { get { return m_clock.Position; } }

		// Resumes after Pause, starts from 0 after Stop or the end, does nothing while playing
		public void Play() { m_paused = false; m_clock.Play(); }

		public void Pause()
		{
			if (m_clock.Playing)
				m_paused = true;
			m_clock.Pause();
		}

		public void Stop() { m_paused = false; m_clock.Stop(); }
		public void Dispose() { Stop(); }
	}
}
