using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Motoblast
{

    #region AudioManager

    /// <summary>
    /// Plays the cues of the game's XACT banks: cues by name, 3D cues that follow their emitters,
    /// a play list of music cues, and the volumes of the sound categories.
    /// </summary>
    public sealed class AudioManager : GameComponent, IAudioManager
    {
        #region Fields

        private AudioEngine engine;
        private WaveBank waveBank;
        private SoundBank soundBank;
        // The cue last started with Play, by name.
        private Dictionary<string, Cue> cues = new Dictionary<string, Cue>();
        // The 3D cues still playing and the emitters they follow.
        private List<Cue> cues3D = new List<Cue>();
        private List<IAudioEmitter> emitters3D = new List<IAudioEmitter>();
        private AudioEmitter emitter = new AudioEmitter();
        private string[] playList;
        private int playListIndex;
        private Cue playListCue;

        /// <summary>
        /// Where the 3D cues are heard from.
        /// </summary>
        public AudioListener Listener = new AudioListener();

        #endregion

        #region Initialization

        /// <summary>
        /// Opens the XACT settings, wave bank and sound bank and registers the manager as the IAudioManager service.
        /// </summary>
        /// <param name="contentPath">The folder of the banks, ending in a separator (TitleContainer accepts '\').</param>
        public AudioManager(Game game, string xactProjectName, string xactFileName, string contentPath)
            : base(game)
        {
            // The engine is created first because both banks take it in their constructors.
            engine = new AudioEngine(contentPath + xactProjectName + ".xgs");
            waveBank = new WaveBank(engine, contentPath + xactFileName + ".xwb");
            soundBank = new SoundBank(engine, contentPath + xactFileName + ".xsb");
            // Adding a second IAudioManager service to the same container throws, so only one
            // manager can exist per game.
            game.Services.AddService(typeof(IAudioManager), this);
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the engine, moves the play list on when its cue has ended and keeps the 3D cues positioned.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The XACT engine has to be updated every frame for its cues to progress.
            engine.Update();
            // playListCue is set whenever playList is non-null, so checking playList first guards
            // it. After the last cue ends, the list is cleared and nothing more plays.
            if (playList != null && playListCue.IsStopped)
            {
                if (++playListIndex < playList.Length)
                    PlayListCue();
                else
                    playList = null;
            }
            // This loop runs backwards so that RemoveAt does not skip an entry. cues3D and
            // emitters3D share indices, so both entries are removed together.
            for (int i = cues3D.Count - 1; i >= 0; i--)
            {
                if (cues3D[i].IsStopped)
                {
                    cues3D.RemoveAt(i);
                    emitters3D.RemoveAt(i);
                }
                else
                    Apply3D(cues3D[i], emitters3D[i]);
            }
            base.Update(gameTime);
        }

        #endregion

        #region Cues

        /// <summary>
        /// Plays a cue; IsPlaying, IsPaused, Pause, Resume and Stop then refer to it by its name.
        /// </summary>
        public void Play(string cueName)
        {
            // Playing the same name again replaces the entry. The earlier cue keeps playing, but
            // its name no longer reaches it.
            cues[cueName] = Play(cueName, null);
        }

        /// <summary>
        /// Plays a cue positioned at the emitter, and keeps it there while it plays.
        /// </summary>
        public Cue Play3DCue(string cueName, IAudioEmitter audioEmitter)
        {
            Cue cue = Play(cueName, audioEmitter);
            // The cue and its emitter are added at the same index so Update can pair them.
            cues3D.Add(cue);
            emitters3D.Add(audioEmitter);
            return cue;
        }

        private Cue Play(string cueName, IAudioEmitter audioEmitter)
        {
            Cue cue = soundBank.GetCue(cueName);
            // 3D settings are applied before Play, so the cue starts at the emitter's position.
            if (audioEmitter != null)
                Apply3D(cue, audioEmitter);
            cue.Play();
            return cue;
        }

        private void Apply3D(Cue cue, IAudioEmitter audioEmitter)
        {
            // One AudioEmitter is reused for every cue and is refilled from the IAudioEmitter on
            // each call.
            emitter.Position = audioEmitter.Location;
            emitter.Forward = audioEmitter.Forward;
            emitter.Up = audioEmitter.Up;
            emitter.Velocity = audioEmitter.Velocity;
            cue.Apply3D(Listener, emitter);
        }

        public bool IsPlaying(string cueName)
        {
            return cues.ContainsKey(cueName) && cues[cueName].IsPlaying;
        }

        public bool IsPaused(string cueName)
        {
            return cues.ContainsKey(cueName) && cues[cueName].IsPaused;
        }

        public void Pause(string cueName)
        {
            if (cues.ContainsKey(cueName))
                cues[cueName].Pause();
        }

        public void Resume(string cueName)
        {
            if (cues.ContainsKey(cueName))
                cues[cueName].Resume();
        }

        public void Stop(string cueName)
        {
            if (cues.ContainsKey(cueName))
                cues[cueName].Stop(AudioStopOptions.AsAuthored);
        }

        /// <summary>
        /// Stops the play list, the named cues and the 3D cues.
        /// </summary>
        public void StopAll()
        {
            StopPlayList();
            foreach (Cue cue in cues.Values)
                cue.Stop(AudioStopOptions.Immediate);
            foreach (Cue cue in cues3D)
                cue.Stop(AudioStopOptions.Immediate);
            // The cues are forgotten only after they have been stopped, so none is left playing
            // without a handle.
            cues.Clear();
            cues3D.Clear();
            emitters3D.Clear();
        }

        #endregion

        #region Play List

        /// <summary>
        /// Plays the cues one after another, replacing the current play list.
        /// </summary>
        public void StartPlayList(string[] cueNames)
        {
            StopPlayList();
            playList = cueNames;
            // cueNames must hold at least one name, because index 0 is played right away.
            playListIndex = 0;
            PlayListCue();
        }

        // Plays the play list's current cue, which then counts as played by name.
        private void PlayListCue()
        {
            // Play stores the cue under its name, so the lookup below always finds it.
            Play(playList[playListIndex]);
            playListCue = cues[playList[playListIndex]];
        }

        public void StopPlayList()
        {
            // playListCue may still hold a cue from an earlier list, so it is stopped only while a
            // list is running.
            if (playList != null)
                playListCue.Stop(AudioStopOptions.Immediate);
            playList = null;
        }

        #endregion

        #region Categories

        /// <summary>
        /// Sets the volume (0 to 1) of a sound category: Default, Music, MenuMusic or Dialog.
        /// </summary>
        public void SetVolume(string category, float volume)
        {
            engine.GetCategory(category).SetVolume(volume);
        }

        public void PauseCategory(string category)
        {
            engine.GetCategory(category).Pause();
        }

        #endregion
    }

    #endregion
}
