using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// Plays sounds from a file or a stream through the native sound API.
	/// </summary>
	public class Sound
	{
		/// <summary>
		/// Flag values passed to the native play call; they may be combined.
		/// </summary>
		public enum Flags
		{
			Synchronous = 0,
			Asynchronous = 1,
			NoDefault = 2,
			Memory = 4,
			Loop = 8,
			NoStop = 16,
			NoWait = 0x00002000,
			Alias = 0x00010000,
			AliasID = 0x00110000,
			Filename = 0x00020000,
			Resource = 0x00040004,
		}

		Flags _flags;
		byte[] _soundBytes = null;
		GCHandle _soundBytesHandle;
		string _filename = null;

		public Sound(string filename)
		{
			_filename = filename;
			// File playback is asynchronous by default, so Play returns before the sound ends.
			_flags = Flags.Filename | Flags.Asynchronous;
		}

		public Sound(Stream stream)
		{
			// Reads the rest of the stream from its current position; the stream must support Length.
			_soundBytes = new byte[stream.Length - stream.Position];
			int read = 0, n;
			while (read < _soundBytes.Length && (n = stream.Read(_soundBytes, read, _soundBytes.Length - read)) > 0)
				read += n;
			// The bytes stay pinned for the life of the object: asynchronous playing reads them after
			// Play returns.
			_soundBytesHandle = GCHandle.Alloc(_soundBytes, GCHandleType.Pinned);
			_flags = Flags.Memory | Flags.Asynchronous;
		}

		~Sound()
		{
			if (_soundBytesHandle.IsAllocated)
				_soundBytesHandle.Free();
		}

		public Flags FlagsForPlaying
		{
			get { return _flags; }
			set { _flags = value; }
		}

		public int Play()
		{
			// A file name takes precedence; otherwise the in-memory bytes are played.
			if (_filename != null)
				return NativeMethods.WcePlaySound(_filename, IntPtr.Zero, (int)_flags);
			else
				return NativeMethods.WcePlaySoundBytes(_soundBytesHandle.AddrOfPinnedObject(), IntPtr.Zero, (int)_flags);
		}
	}
}
