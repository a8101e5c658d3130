using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using melnefen.graphics;

namespace rhodes.audio
{
    /// <summary>
    /// Plays music and sound effects by name. Each name is a PCM file
    /// "assets/audio/name.wav" under the content root; music loops.
    /// AudioManager is a singleton object.
    /// </summary>
    public class AudioManager
    {
        /// <summary>
        /// The lock object and volatile instance back the double-checked singleton below.
        /// </summary>
        private static object _syncRoot = new Object();
        private static volatile AudioManager _instance;

        private const string AUDIO_FOLDER = "assets/audio/";

        /// <summary>
        /// _music holds one looping instance per song; _soundFXs the effects, each played anew on
        /// every call.
        /// </summary>
        private Dictionary<string, SoundEffectInstance> _music;
        private Dictionary<string, SoundEffect> _soundFXs;

        private AudioManager()
        {
            _music = new Dictionary<string, SoundEffectInstance>();
            _soundFXs = new Dictionary<string, SoundEffect>();
        }

        /// <summary>
        /// Gets the reference of the AudioManager object. This is the only way to reference the
        /// AudioManager since it is a singleton object.
        /// </summary>
        public static AudioManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new AudioManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Starts the sound device. Calling it again keeps what is loaded and playing.
        /// </summary>
        public void initialize()
        {
            SoundEffect.Initialize();
        }

        /// <summary>
        /// Loads a song; a name already loaded is kept as it is.
        /// </summary>
        public void addMusic(string name)
        {
            if (!_music.ContainsKey(name))
            {
                SoundEffectInstance music = load(name).CreateInstance();
                music.IsLooped = true;
                _music.Add(name, music);
            }
        }

        /// <summary>
        /// Starts the song looping; a song already playing goes on.
        /// </summary>
        public void playMusic(string name)
        {
            if (_music[name].State != SoundState.Playing)
            {
                _music[name].Play();
            }
        }

        /// <summary>
        /// Loads a sound effect; a name already loaded is kept as it is.
        /// </summary>
        public void addSoundFX(string name)
        {
            if (!_soundFXs.ContainsKey(name))
            {
                _soundFXs.Add(name, load(name));
            }
        }

        /// <summary>
        /// Plays the sound effect once, over any others playing. Names not added are not played.
        /// </summary>
        public void playSoundFX(string name)
        {
            if (_soundFXs.ContainsKey(name))
            {
                _soundFXs[name].Play();
            }
        }

        /// <summary>
        /// Called once a frame. Sound effects need no per-frame work.
        /// </summary>
        public void update()
        {
        }

        /// <summary>
        /// Stops the music and releases every sound.
        /// </summary>
        public void shutdown()
        {
            foreach (SoundEffectInstance music in _music.Values)
            {
                music.Stop();
                music.Dispose();
            }
            foreach (SoundEffect soundFX in _soundFXs.Values)
            {
                soundFX.Dispose();
            }
            _music.Clear();
            _soundFXs.Clear();
        }

        /// <summary>
        /// Opens the file through TitleContainer, as the content manager does, so the content root
        /// is found beside the program whatever the working directory.
        /// </summary>
        private SoundEffect load(string name)
        {
            string path = Path.Combine(GraphicsCore.getSingleton.Content.RootDirectory, AUDIO_FOLDER + name + ".wav");
            using (Stream stream = TitleContainer.OpenStream(path))
            {
                return SoundEffect.FromStream(stream);
            }
        }
    }
}
