/*
 * Wraps one background music track and its player: LoadTrack disposes any previous track and loads
 * the new one paused, Play and Restart start it at the game's music volume, and Status and
 * Position report Stopped and zero when nothing is loaded.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

namespace SamuraiBeatdown
{
	public class MusicPlayer {
		public static MusicPlayer Instance;
		
		private Bgm bgm;
		private BgmPlayer bgmPlayer;
		public MusicPlayer ()
		{
		}
		
		public void Play()
		{
			if(bgm != null && bgmPlayer != null)
			{
				// Volume is read on each Play, so changes to MusicVolume apply at the next Play or
				// Restart.
				bgmPlayer.Volume = Game.Instance.MusicVolume;
				bgmPlayer.Play();
			}
		}
		
		public void Restart()
		{
			if(bgmPlayer != null)
				bgmPlayer.Stop();
			Play();
		}
		
		public void LoadTrack(string trackFullPath)
		{
			// If there already is a track playing, kill it
			Stop();
			
			bgm = new Bgm(trackFullPath);
			bgmPlayer = bgm.CreatePlayer();
			// Paused straight away so the new track stays silent until Play is called.
			bgmPlayer.Pause();
		}
		
		public void Pause()
		{
			if(bgm != null && bgmPlayer != null)
				bgmPlayer.Pause();
		}
		
		public void Stop()
		{
			if(bgm != null)
			{
				bgm.Dispose();
				bgm = null;
			}
			if(bgmPlayer != null)
			{
				bgmPlayer.Stop(); 
				bgmPlayer.Dispose();
				bgmPlayer = null;
			}
			System.GC.Collect();
		}
		
		public BgmStatus Status()
		{
			if(bgmPlayer != null)
				return bgmPlayer.Status;
			return BgmStatus.Stopped;
		}
		
		public System.TimeSpan Position()
		{
			if(bgmPlayer != null)
				return bgmPlayer.Position;
			return TimeSpan.Zero;
		}
	}
}
