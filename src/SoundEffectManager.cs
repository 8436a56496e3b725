/*
 * Loads every .wav file in the Sounds content folder into one SoundPlayer each, keyed by file
 * name, and plays them at volumes derived from Game.Instance.SoundEffectVolume. Update keeps the
 * frenzy loop running while the player is in frenzy and the level is not paused. It also drives a
 * looping music sample while the options scene asks for a music test. Every name-based method
 * indexes the dictionary directly, so a name with no loaded file throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;
using System.IO;

namespace SamuraiBeatdown
{
    public class SoundEffectManager
    {
        public static SoundEffectManager Instance;

        private List<Sound> m_sounds = new List<Sound>();
        private Dictionary<string, SoundPlayer> m_soundPlayers = new Dictionary<string, SoundPlayer>();

        public bool IsPlayingTestSound
        {
            get
            {
                if (m_testSound != null && m_testSound.Status == Sce.PlayStation.Core.Audio.SoundStatus.Playing)
                {
                    return true;
                }
                if (m_musicTestSound != null && m_musicTestSound.Status == Sce.PlayStation.Core.Audio.SoundStatus.Playing)
                {
                    return true;
                }
                return false;
            }
        }
        private SoundPlayer m_testSound;
        private SoundPlayer m_musicTestSound;

        public SoundEffectManager()
        {
            DirectoryInfo directory = new DirectoryInfo(@"/Application/Content/Sounds");
            foreach (var file in directory.GetFiles("*.wav"))
            {
                Sound sound = new Sound(file.FullName);
                SoundPlayer soundPlayer = sound.CreatePlayer();
                
                m_sounds.Add(sound);
                m_soundPlayers[file.Name] = soundPlayer;
            }

            // The constructor throws KeyNotFoundException if either of these two files is absent.
            // The music sample is set to loop for as long as the test runs.
            m_testSound = m_soundPlayers["FrenzyIN.wav"];
            m_musicTestSound = m_soundPlayers["MusicSample.wav"];
            m_musicTestSound.Loop = true;
        }

        public void Update()
        {
            // Level.Instance, Player.Instance and OptionsScene.Instance must all be set before the
            // first Update.
            if (Level.Instance.Paused)
            {
                StopSound("FrenzyLOOP.wav");
            }
            else
            {
                // The loop is started only when it is not already playing, so calling this on
                // every update does not restart it.
                if ( Player.Instance.InFrenzy && !IsPlayingSound("FrenzyLOOP.wav") )
                {
                    PlaySound("FrenzyLOOP.wav");
                }   
            }

            // Music test!!!
            if (OptionsScene.Instance.PlayMusicTest())
            {
                PlayMusicTestSound(OptionsScene.Instance.MusicTestVolume());                
            }
            else
            {
                m_musicTestSound.Stop();
            }
        }

        public bool IsPlayingSound(string name)
        {
            if (m_soundPlayers[name].Status == Sce.PlayStation.Core.Audio.SoundStatus.Playing)
            {
                return true;
            }
            return false;
        }

        public void StopSound(string name)
        {
            m_soundPlayers[name].Stop();
        }

        /// <summary>
        /// The final volume is the global effect volume times a per-file factor, e.g. Death.wav at
        /// a global 0.8 plays at 0.8 × 0.35 = 0.28. Files not listed use 0.25.
        /// </summary>
        public void PlaySound(string name)
        {
            // This sound file is quite quiet, so turn it up a little
            if (name == "Death.wav")
            {
                m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * 0.35f;
            }
            // These are too loud, so turn them down
            else if (name == "SwipeMiss01.wav" || name == "SwipeMiss02.wav" || name == "SwipeMiss03.wav" || 
                name == "Kill0.wav" || name == "Kill1.wav" || name == "Kill2.wav" || name == "Kill3.wav")
            {
                m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * 0.12f;
            }
            else if (name == "EnemySmash01.wav" || name == "EnemySmash02.wav" || name == "EnemySmash03.wav")
            {
                m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * 0.22f;
            }
            // Similarly the combo sounds need to be a bit louder for some reason
            else if (name == "Combo_x2.wav" || name == "Combo_x3.wav" || name == "Combo_x4.wav")
            {
                m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * 0.35f;
            }
            else if (name == "FrenzyIN.wav" || name == "FrenzyOUT.wav" || name == "LoseCombo.wav")
            {
                m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * 0.45f;
            }
            else if (name == "FrenzyLOOP.wav")
            {
                m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * 0.25f;
                m_soundPlayers[name].Loop = true;
            }
            else
            {
                m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * 0.25f;
            }
            // Stopping first makes each call restart the sound from its start.
            m_soundPlayers[name].Stop();
            m_soundPlayers[name].Play();
        }

        /// <summary>
        /// The caller's factor replaces the per-file table, and looping is left as previously set.
        /// </summary>
        public void PlaySound(string name, float volume)
        {
            m_soundPlayers[name].Volume = Game.Instance.SoundEffectVolume * volume;
            m_soundPlayers[name].Stop();
            m_soundPlayers[name].Play();
        }

        /// <summary>
        /// Pauses the menu music on every call. The volume is used as given, not scaled by the
        /// global effect volume, and playback starts only if it is not already running.
        /// </summary>
        public void PlayMusicTestSound(float volume)
        {
            MenuMusicPlayer.Instance.Pause();

            m_musicTestSound.Volume = volume;
            if (m_musicTestSound.Status != Sce.PlayStation.Core.Audio.SoundStatus.Playing)
            {
                m_musicTestSound.Play();
            }
        }

        public void PlayTestSound(float volume)
        {
            MenuMusicPlayer.Instance.Pause();

            // Unlike the music test, this volume is quartered, e.g. 0.8 becomes 0.2.
            m_testSound.Volume = volume*0.25f;
            if (m_testSound.Status != Sce.PlayStation.Core.Audio.SoundStatus.Playing)
            {
                m_testSound.Play();
            }
        }
    }
}
