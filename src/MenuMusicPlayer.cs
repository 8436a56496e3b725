/*
 * Keeps looping menu music running only while the game is in a menu. Update, called repeatedly,
 * pauses the music during certain sounds and otherwise plays it while raising the volume a little.
 * Outside menus it stops and releases the music, and Play recreates the player on demand.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace SamuraiBeatdown
{
    public class MenuMusicPlayer
    {
        public static MenuMusicPlayer Instance;
        Bgm bgm;
        BgmPlayer bgmPlayer;
        bool m_firstTime;

        public MenuMusicPlayer()
        {
            m_firstTime = true;
        }

        public void Update()
        {
            if(ScreenManager.Instance.IsInMenu)
            {
                if(SoundEffectManager.Instance.IsPlayingTestSound || UISoundEffectManager.Instance.IsPlaying("LevelSelectOK.wav") || LevelSelectScene.Instance.wasPlayingOKSound)
                {
                    Pause();
                    return;
                }
                Play();
                if(bgmPlayer != null)
                {
                    // Volume rises by 0.0003 per call up to 0.3 times MusicVolume. With
                    // MusicVolume 1.0, a fade from 0 takes 1000 calls.
                    bgmPlayer.Volume = Math.Min(bgmPlayer.Volume + 0.0003f,Game.Instance.MusicVolume*0.3f);
                }
            }
            else
            {
                Stop();
            }
        }

        public void Play()
        {
            if(bgm == null || bgmPlayer == null)
            {
                Stop();//for good measure
                bgm = new Bgm("/Application/Content/MenuMusic.mp3");
                bgmPlayer = bgm.CreatePlayer();
                bgmPlayer.Loop = true;

                // Only the first player starts silent so Update fades it in, while players made
                // after a Stop start at the cap.
                if(m_firstTime)
                {
                    bgmPlayer.Volume = 0.0f;
                    m_firstTime = false;
                }
                else
                {
                    bgmPlayer.Volume = Game.Instance.MusicVolume*0.3f;
                }
            }
            bgmPlayer.Play();
        }

        public void Pause()
        {
            if(bgm != null && bgmPlayer != null)
            {
                bgmPlayer.Pause();
            }
        }

        /// <summary>
        /// Each object is disposed only if present, so repeated calls do nothing beyond GC.Collect.
        /// </summary>
        public void Stop()
        {
            if(bgm != null)
            {
                bgm.Dispose ();
                bgm = null;
            }

            if(bgmPlayer != null)
            {
                bgmPlayer.Stop();
                bgmPlayer.Dispose();
                bgmPlayer = null;
            }

            GC.Collect();
        }
    }
}
