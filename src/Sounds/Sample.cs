using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using RocketRacer.Helpers;

namespace RocketRacer.Sounds
{
	/// <summary>
	/// A .wav file from the Sounds folder in several DirectSound buffers, so it can play
	/// several times at once. A file that can't be loaded leaves the sample silent.
	/// </summary>
	public class Sample
	{
		static Device soundDevice = null;

		SecondaryBuffer[] buffers = null;
		int lastPlayedBuffer = -1;
		int originalFrequency = 0;
		float volume = 1.0f;

		/// <summary>
		/// Creates the shared sound device for the game window.
		/// </summary>
		public static void CreateSoundDevice(Control owner)
		{
			if (soundDevice == null)
				soundDevice = new Device();
			soundDevice.SetCooperativeLevel(owner, CooperativeLevel.Priority);
		}

		public Sample(string filename)
			: this(filename, 3)
		{
		}

		public Sample(string filename, int numberOfSimultaneousSounds)
		{
			if (soundDevice == null)
				CreateSoundDevice(null);

			BufferDescription description = new BufferDescription();
			description.ControlVolume = true;
			description.ControlPan = true;
			description.ControlFrequency = true;
			description.GlobalFocus = true;
			try
			{
				string path = Path.Combine(Directories.SoundsDirectory, filename);
				SecondaryBuffer[] newBuffers = new SecondaryBuffer[numberOfSimultaneousSounds];
				for (int num = 0; num < newBuffers.Length; num++)
					newBuffers[num] = new SecondaryBuffer(path, description, soundDevice);
				originalFrequency = newBuffers[0].Format.SamplesPerSecond;
				buffers = newBuffers;
			}
			catch (Exception ex)
			{
				Log.Write("Failed to load sound " + filename + ": " + ex.Message);
			}
		}

		/// <summary>
		/// 0 to 1 into hundredths of dB (-10000 to 0).
		/// </summary>
		static int ToDirectSoundVolume(float setVolume)
		{
			if (setVolume <= 0.0001f)
				return -10000;
			if (setVolume >= 1.0f)
				return 0;
			return (int)(2000 * Math.Log10(setVolume));
		}

		/// <summary>
		/// Next buffer that is not playing, or the oldest one when all are.
		/// </summary>
		SecondaryBuffer GetNextBuffer()
		{
			for (int i = 1; i <= buffers.Length; i++)
			{
				int num = (lastPlayedBuffer + i) % buffers.Length;
				if (!buffers[num].Status.Playing)
				{
					lastPlayedBuffer = num;
					return buffers[num];
				}
			}
			lastPlayedBuffer = (lastPlayedBuffer + 1) % buffers.Length;
			return buffers[lastPlayedBuffer];
		}

		public void Play()
		{
			Play(volume, 0, false);
		}

		public void Play(float setVolume)
		{
			Play(setVolume, 0, false);
		}

		/// <summary>
		/// Volume 0 to 1, pan -1 (left) to 1 (right); for 3D sounds the caller
		/// already worked both out from the position.
		/// </summary>
		public void Play(float setVolume, float pan, bool is3D)
		{
			if (buffers == null)
				return;
			pan = Math.Max(-1.0f, Math.Min(1.0f, pan));
			SecondaryBuffer buffer = GetNextBuffer();
			buffer.Volume = ToDirectSoundVolume(setVolume);
			buffer.Pan = (int)(pan * 10000);
			buffer.SetCurrentPosition(0);
			buffer.Play(0, BufferPlayFlags.Default);
		}

		/// <summary>
		/// Loops the first buffer until Stop.
		/// </summary>
		public void PlayLooped()
		{
			if (buffers == null)
				return;
			buffers[0].Volume = ToDirectSoundVolume(volume);
			buffers[0].Pan = 0;
			buffers[0].SetCurrentPosition(0);
			buffers[0].Play(0, BufferPlayFlags.Looping);
		}

		public bool IsPlayingLooped
		{
			get
			{
				return buffers != null && buffers[0].Status.Playing && buffers[0].Status.Looping;
			}
		}

		public void Stop()
		{
			if (buffers == null)
				return;
			foreach (SecondaryBuffer buffer in buffers)
				buffer.Stop();
		}

		/// <summary>
		/// 0 to 1, for all buffers.
		/// </summary>
		public float Volume
		{
			set
			{
				volume = value;
				if (buffers == null)
					return;
				foreach (SecondaryBuffer buffer in buffers)
					buffer.Volume = ToDirectSoundVolume(volume);
			}
		}

		/// <summary>
		/// 1 plays at the original rate, 0.5 an octave lower.
		/// </summary>
		public float PitchFactor
		{
			set
			{
				if (buffers == null)
					return;
				foreach (SecondaryBuffer buffer in buffers)
					buffer.Frequency = (int)(originalFrequency * value);
			}
		}

		public void Dispose()
		{
			if (buffers == null)
				return;
			foreach (SecondaryBuffer buffer in buffers)
				buffer.Dispose();
			buffers = null;
		}
	}
}
