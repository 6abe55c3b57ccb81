// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.DirectSound and AudioVideoPlayback): reads the sound files and keeps play state in real time, plays nothing.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound {
	public enum CooperativeLevel { Normal, Priority }

	[Flags]
	public enum BufferPlayFlags { Default = 0, Looping = 1 }

	public struct WaveFormat {
		public int SamplesPerSecond;
	}

	public class BufferDescription {
		public bool ControlVolume, ControlPan, ControlFrequency, GlobalFocus;
	}

	public class BufferStatus {
		private bool playing, looping;

		internal BufferStatus(bool playing, bool looping) {
			this.playing = playing;
			this.looping = looping;
		}

		public bool Playing {
			get { return playing; }
		}

		public bool Looping {
			get { return looping; }
		}
	}

	public class Device : IDisposable {
		private Control owner;
		private CooperativeLevel level;

		public Device() {
		}

		public void SetCooperativeLevel(Control owner, CooperativeLevel level) {
			this.owner = owner;
			this.level = level;
		}

		public void Dispose() {
			owner = null;
		}
	}

	/// <summary>
	/// Sound buffer of a WAV file: playing until its length has passed, or looping until stopped.
	/// </summary>
	public class SecondaryBuffer : IDisposable {
		private string fileName;
		private WaveFormat format;
		private int dataLength, bytesPerSecond;
		private int volume = 0, pan = 0, frequency;
		private bool playing, looping;
		private int startPosition;
		private System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();

		public SecondaryBuffer(string fileName, BufferDescription desc, Device parent) {
			if (File.Exists(fileName) == false)
				throw new FileNotFoundException("Sound file not found", fileName);
			this.fileName = Path.GetFileName(fileName);
			// Only the header is read and no sample data. The description and the parent device
			// are ignored.
			ReadWaveHeader(fileName);
			frequency = format.SamplesPerSecond;
		}

		/// <summary>
		/// RIFF/WAVE: sample rate and bytes per second from "fmt ", length from "data".
		/// </summary>
		private void ReadWaveHeader(string path) {
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path))) {
				Stream stream = reader.BaseStream;
				if (stream.Length < 12 || new string(reader.ReadChars(4)) != "RIFF")
					throw new InvalidDataException("Not a WAV file: " + path);
				reader.ReadInt32();
				if (new string(reader.ReadChars(4)) != "WAVE")
					throw new InvalidDataException("Not a WAV file: " + path);
				bool foundFormat = false, foundData = false;
				while (stream.Position + 8 <= stream.Length && (foundFormat == false || foundData == false)) {
					string chunkId = new string(reader.ReadChars(4));
					int chunkSize = reader.ReadInt32();
					long next = stream.Position + chunkSize + (chunkSize & 1);
					if (chunkId == "fmt " && chunkSize >= 16) {
						reader.ReadInt16();
						reader.ReadInt16();
						format.SamplesPerSecond = reader.ReadInt32();
						bytesPerSecond = reader.ReadInt32();
						foundFormat = true;
					} else if (chunkId == "data") {
						dataLength = chunkSize;
						foundData = true;
					}
					stream.Position = next;
				}
				if (foundFormat == false || foundData == false || bytesPerSecond <= 0)
					throw new InvalidDataException("No fmt or data chunk in WAV file: " + path);
			}
		}

		/// <summary>
		/// Play position in bytes; a finished sound is back at 0.
		/// </summary>
		private int CurrentPosition() {
			if (playing == false)
				return startPosition;
			long position = startPosition + clock.ElapsedMilliseconds * bytesPerSecond / 1000;
			if (looping)
				return dataLength > 0 ? (int)(position % dataLength) : 0;
			if (position >= dataLength) {
				playing = false;
				clock.Reset();
				startPosition = 0;
				return 0;
			}
			return (int)position;
		}

		public void Play(int priority, BufferPlayFlags flags) {
			Trace.Write("sound: " + fileName);
			looping = (flags & BufferPlayFlags.Looping) != 0;
			if (playing == false) {
				playing = true;
				clock.Reset();
				clock.Start();
			}
		}

		public void Stop() {
			startPosition = CurrentPosition();
			playing = false;
			clock.Reset();
		}

		public void SetCurrentPosition(int newPosition) {
			startPosition = Math.Max(0, Math.Min(dataLength, newPosition));
			if (playing) {
				clock.Reset();
				clock.Start();
			}
		}

		/// <summary>
		/// Hundredths of a decibel, -10000 (silent) to 0.
		/// </summary>
		public int Volume {
			get { return volume; }
			// Out-of-range values are clamped here, where DirectSound rejects them; the same holds
			// for Pan.
			set { volume = Math.Max(-10000, Math.Min(0, value)); }
		}

		public int Pan {
			get { return pan; }
			set { pan = Math.Max(-10000, Math.Min(10000, value)); }
		}

		public int Frequency {
			get { return frequency; }
			// Any value is stored here. Pitch also never changes how fast the play position
			// advances, which still follows the file's bytes per second, unlike real playback.
			set { frequency = value; }
		}

		public WaveFormat Format {
			get { return format; }
		}

		public BufferStatus Status {
			get {
				CurrentPosition();
				return new BufferStatus(playing, playing && looping);
			}
		}

		public void Dispose() {
			playing = false;
			clock.Reset();
		}
	}
}

namespace Microsoft.DirectX.AudioVideoPlayback {
	/// <summary>
	/// Music file: keeps play state and volume, plays nothing.
	/// </summary>
	public class Audio : IDisposable {
		private string fileName;
		private bool playing;
		private int volume = 0;

		public Audio(string fileName) {
			if (File.Exists(fileName) == false)
				throw new FileNotFoundException("Music file not found", fileName);
			this.fileName = Path.GetFileName(fileName);
		}

		public void Play() {
			Trace.Write("music: " + fileName);
			playing = true;
		}

		public void Stop() {
			playing = false;
		}

		public bool Playing {
			get { return playing; }
		}

		public int Volume {
			get { return volume; }
			set { volume = value; }
		}

		public void Dispose() {
			playing = false;
		}
	}
}
