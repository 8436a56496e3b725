/*
 * Loads every .wav file in the UISounds content folder into one SoundPlayer each, keyed by file
 * name, and plays menu sounds by that name at a fixed volume.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;
using System.IO;

namespace SamuraiBeatdown
{
    public class UISoundEffectManager
    {
        public static UISoundEffectManager Instance;

        private List<Sound> m_sounds;
        private Dictionary<string, SoundPlayer> m_soundPlayers;

        public UISoundEffectManager()
        {
            m_sounds = new List<Sce.PlayStation.Core.Audio.Sound>();
            m_soundPlayers = new Dictionary<string, Sce.PlayStation.Core.Audio.SoundPlayer>();

            // Load in all sound files and create sound players for each
            DirectoryInfo directory = new DirectoryInfo(@"/Application/Content/UISounds");
            foreach (var file in directory.GetFiles("*.wav"))
            {
                Sound sound = new Sound(file.FullName);
                SoundPlayer soundPlayer = sound.CreatePlayer();
                
                m_sounds.Add(sound);
                m_soundPlayers[file.Name] = soundPlayer;
            }
        }

        public void PlayClick()
        {
            PlaySound("OKButton.wav");
        }

        public void PlayBackClick()
        {
            PlaySound("BackButton.wav");
        }

        public void PlaySound(string name)
        {

            // Volume is fixed at 0.1 whatever the game's effect volume is, and an unknown name
            // throws KeyNotFoundException.
            m_soundPlayers[name].Volume = 0.1f;
            m_soundPlayers[name].Play();
        }

        public bool IsPlaying(string name)
        {
            // Only the Playing status counts, so paused or stopped players report false.
            return m_soundPlayers[name].Status == Sce.PlayStation.Core.Audio.SoundStatus.Playing;
        }

    }
   
}
