// Stand-in for DirectX's Microsoft.DirectX.AudioVideoPlayback.Audio, a sound device that is not
// on this machine. It measures a file for real (NAudio.Core) and plays it silently on a clock:
// only the members personal.media.MP3Player uses are here.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NAudio.Wave;

namespace Microsoft.DirectX.AudioVideoPlayback
{
	public class Audio : IDisposable
	{
		private readonly double _duration;
		private readonly Stopwatch _clock = new Stopwatch();
		private double _startPosition;
		private bool _ended;
		private Timer _timer;

		public event EventHandler Ending;

		private Audio(double duration)
		{
			_duration = duration;
		}

		/// <summary>
		/// Reads the whole file; throws when it is neither a readable WAV nor holds an MP3 frame.
		/// </summary>
		public static Audio FromFile(string fileName)
		{
			if (Path.GetExtension(fileName).Equals(".wav", StringComparison.OrdinalIgnoreCase))
			{
				using (WaveFileReader reader = new WaveFileReader(fileName))
				{
					return new Audio(reader.TotalTime.TotalSeconds);
				}
			}
			using (FileStream stream = File.OpenRead(fileName))
			{
				Id3v2Tag.ReadTag(stream);
				double seconds = 0;
				Mp3Frame frame;
				while ((frame = Mp3Frame.LoadFromStream(stream)) != null)
				{
					seconds += (double) frame.SampleCount / frame.SampleRate;
				}
				if (seconds == 0)
				{
					throw new InvalidDataException("No MP3 frame in " + fileName);
				}
				return new Audio(seconds);
			}
		}

		public double Duration
		{
			get { return _duration; }
		}

		public int Volume { get; set; }

		public int Balance { get; set; }

		public bool Disposed { get; private set; }

		public double CurrentPosition
		{
			get { return Math.Min(_duration, _startPosition + _clock.Elapsed.TotalSeconds); }
			set
			{
				lock (_clock)
				{
					_startPosition = Math.Max(0, Math.Min(_duration, value));
					_ended = false;
					if (_clock.IsRunning)
					{
						_clock.Restart();
					}
					else
					{
						_clock.Reset();
					}
				}
			}
		}

		public void Play()
		{
			lock (_clock)
			{
				if (_timer == null)
				{
					_timer = new Timer(tick, null, 50, 50);
				}
				_clock.Start();
			}
		}

		public void Pause()
		{
			lock (_clock)
			{
				_startPosition = CurrentPosition;
				_clock.Reset();
			}
		}

		public void Stop()
		{
			lock (_clock)
			{
				_clock.Reset();
				_startPosition = 0;
				_ended = false;
			}
		}

		public void Dispose()
		{
			Stop();
			if (_timer != null)
			{
				_timer.Dispose();
			}
			Disposed = true;
		}

		private void tick(object state)
		{
			lock (_clock)
			{
				if (_ended || !_clock.IsRunning || CurrentPosition < _duration)
				{
					return;
				}
				_ended = true;
				_startPosition = _duration;
				_clock.Reset();
			}
			EventHandler handler = Ending;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
