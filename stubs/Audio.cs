// Stand-in for the handheld's audio device (Sce.PlayStation.Core.Audio): sounds and music load
// from the game's files, and their players play nothing.
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.Core.Audio
{
	public class Sound
	{
		public Sound(string fileName)
		{
			HostFiles.Open(fileName);
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer();
		}
	}

	public class SoundPlayer
	{
		public void Play() { }
	}

	public class Bgm
	{
		public Bgm(string fileName)
		{
			HostFiles.Open(fileName);
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer();
		}
	}

	public class BgmPlayer
	{
		public bool Loop;

		public void Play() { }
		public void Stop() { }
	}
}
