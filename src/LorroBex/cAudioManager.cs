/*
 * A single shared XACT audio manager. The first GetInstance call builds the audio engine from
 * Content/Audio/Audio.xgs, looks up four categories, and places a listener and six emitters.
 * GetCue works out the wave bank and sound bank files from the first three letters of a cue name
 * and loads each file once, caching it in a dictionary keyed by path. Every cue it hands out is
 * also stored in CList, so Release can stop and dispose them. Update must be called every frame so
 * the engine keeps processing sound.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace LorroBex
{
    /// <summary>
    /// The constructor is private, so GetInstance is the only way to obtain the instance.
    /// </summary>
    public class cAudioManager
    {
		private static cAudioManager Instance;

		//Holds all sound/music projects
		public AudioEngine ae;

        //Holds category styles
        AudioCategory acDef;
        AudioCategory acUlt;
        /// <summary>
        /// Holds Default, Ultimate, Music and SuddenDeath at indices 0 to 3. These are the
        /// categories the "All" methods pause, resume and stop.
        /// </summary>
        AudioCategory[] m_axAudioCat;
        AudioCategory m_xAudioCat;
        /// <summary>
        /// After Init this is the index of the last filled category slot (3), not a count; the
        /// "All" loops start from it and run down to 0.
        /// </summary>
        private int m_iACatCount;

		//Holds individual calls from project
		public Dictionary<string, SoundBank> SBDictionary;
		public Dictionary<string, WaveBank> WBDictionary;
		/// <summary>
		/// Every cue handed out by GetCue or recreated by LoopAudio, kept so Release can stop and
		/// dispose them.
		/// </summary>
		public List<Cue> CList;

		//Each might handle a BGM, SFX, Drone. Drone being a constant playback.
		public AudioListener m_alListener;
		public AudioEmitter m_front;
		/// <summary>
		/// The front pair faces +z and the surround pair faces -z, while both pairs sit at the same
		/// positions, x = ±5 and z = -5.
		/// </summary>
		public AudioEmitter m_leftSurround, m_rightSurround, m_leftFront, m_rightFront;
		public AudioEmitter m_back;

		private cAudioManager()
		{
		}

		/// <summary>
		/// Lazy creation: the first call builds the instance and runs Init, and later calls return
		/// the same object.
		/// </summary>
		public static cAudioManager GetInstance()
		{
			if ( Instance == null )
			{
				Instance = new cAudioManager();
				Instance.Init();
			}
			return Instance;
		}

		/// <summary>
		/// Creates the audio engine from the xgs and sets up the categories, listener and emitters.
		/// </summary>
		public void Init()
		{

			// Init reads the static Instance, so it depends on GetInstance having assigned it
			// first.
			Instance.ae = new AudioEngine("Content/Audio/Audio.xgs");

            acDef = new AudioCategory();
            acUlt = new AudioCategory();
            m_axAudioCat = new AudioCategory[4];
            m_iACatCount = 0;

            // The pre-increments fill slots 0, 1, 2 and 3 in order and leave m_iACatCount at 3.
            m_axAudioCat[m_iACatCount] = ae.GetCategory("Default");
            m_axAudioCat[++m_iACatCount] = ae.GetCategory("Ultimate");
            m_axAudioCat[++m_iACatCount] = ae.GetCategory("Music");
            m_axAudioCat[++m_iACatCount] = ae.GetCategory("SuddenDeath");

            //Sound Effects
            SBDictionary = new Dictionary<string, SoundBank>();
			WBDictionary = new Dictionary<string, WaveBank>();

			CList = new List<Cue>();

			m_alListener = new AudioListener();
			m_alListener.Forward = new Vector3(0, 0, -1);
			m_alListener.Up = new Vector3(0, 1, 0);
			m_alListener.Position = new Vector3(0, 0, 0);

			m_front = new AudioEmitter();
			m_front.Up = new Vector3(0, 1, 0);
			m_front.Forward = new Vector3(0, 0, 1);
			m_front.Position = new Vector3(0, 0, -5);
			m_leftFront = new AudioEmitter();
			m_leftFront.Up = new Vector3(0, 1, 0);
			m_leftFront.Forward = new Vector3(0, 0, 1);
			m_leftFront.Position = new Vector3(-5, 0, -5);
			m_rightFront = new AudioEmitter();
			m_rightFront.Up = new Vector3(0, 1, 0);
			m_rightFront.Forward = new Vector3(0, 0, 1);
			m_rightFront.Position = new Vector3(5, 0, -5);
			m_leftSurround = new AudioEmitter();
			m_leftSurround.Up = new Vector3(0, 1, 0);
			m_leftSurround.Forward = new Vector3(0, 0, -1);
			m_leftSurround.Position = new Vector3(-5, 0, -5);
			m_rightSurround = new AudioEmitter();
			m_rightSurround.Up = new Vector3(0, 1, 0);
			m_rightSurround.Forward = new Vector3(0, 0, -1);
			m_rightSurround.Position = new Vector3(5, 0, -5);
			m_back = new AudioEmitter();
			m_back.Up = new Vector3(0, 1, 0);
			m_back.Forward = new Vector3(0, 0, 1);
			m_back.Position = new Vector3(0, 0, 5);
		}

		/// <summary>
		/// Audio engine needs to update per frame even if nothing playing.
		/// </summary>
		public void Update()
		{
			ae.Update();
		}

        public Cue GetCue(string audioName)
        {
            // The bank files are chosen from the first three characters of the cue name: "BGMLoop"
            // maps to Content/Audio/BGM.xwb and BGM.xsb. The name must therefore be at least three
            // characters long.
            string filename = "Content/Audio/" + audioName[0] + audioName[1] + audioName[2] + ".xwb";
            string bankname = "Content/Audio/" + audioName[0] + audioName[1] + audioName[2] + ".xsb";
            // The wave bank is loaded before the sound bank. The ContainsKey checks keep
            // Dictionary.Add from throwing on a path that is already loaded.
            if(!WBDictionary.ContainsKey(filename))
            {
                LoadWaveBank(filename);
            }
            if(!SBDictionary.ContainsKey(bankname))
            {
                LoadSoundBank(bankname);
            }
            SoundBank sb;
            SBDictionary.TryGetValue(bankname, out sb);
            // Each call returns a new cue and records it in CList, even when a cue with the same
            // name was handed out before.
            Cue c = sb.GetCue(audioName);
            CList.Add(c);
            return c;
        }

        //Con: Not much control.
        public void LoopAudio(ref Cue cue)
        {
            // Finds the sound bank with the same three-letter rule as GetCue, so the cue must have
            // come from a bank that is already loaded.
            string bankname = "Content/Audio/" + cue.Name[0] + cue.Name[1] + cue.Name[2] + ".xsb";
            SoundBank sb;
            SBDictionary.TryGetValue(bankname, out sb);
            // An XACT cue cannot be played again once stopped. This disposes the stopped cue and
            // writes a fresh cue with the same name into the caller's variable through ref, swaps
            // it into CList and plays it. A cue that is still playing is left alone.
            if(cue.IsStopped)
            {
                string name = cue.Name;
                CList.Remove(cue);
                cue.Dispose();
                cue = sb.GetCue(name);
                CList.Add(cue);
                cue.Play();
            }
        }
        #region Audio Categorization Methods
        #region Pause Methods
        public void Pause(string p_sAudioCategory)
        {
            // Looks the category up by name on every call and keeps the result in the shared
            // m_xAudioCat field. The single-category resume and stop methods do the same.
            m_xAudioCat = ae.GetCategory(p_sAudioCategory);
            m_xAudioCat.Pause();
        }

        public void PauseAll()
        {
            // Works on the four categories cached by Init, from the last slot down to slot 0.
            for (int i = m_iACatCount; i >= 0; i--)
            {
                m_axAudioCat[i].Pause();
            }
        }
        #endregion Pause Methods
        #region Resume Methods
        public void Resume(string p_sAudioCategory)
        {
            m_xAudioCat = ae.GetCategory(p_sAudioCategory);
            m_xAudioCat.Resume();
        }

        public void ResumeAll()
        {
            for (int i = m_iACatCount; i >= 0; i--)
            {
                m_axAudioCat[i].Resume();
            }
        }
        #endregion Resume Methods
        #region Stop Methods
        #region Hard stop (no fade)
        public void StopImmediate(string p_sAudioCategory)
        {
            m_xAudioCat = ae.GetCategory(p_sAudioCategory);
            m_xAudioCat.Stop(AudioStopOptions.Immediate);
        }

        public void StopAllImmediate()
        {
            for (int i = m_iACatCount; i >= 0; i--)
            {
                m_axAudioCat[i].Stop(AudioStopOptions.Immediate);
            }
        }
        #endregion Hard stop (no fade)

        #region Authored/as-designated fade out
        public void StopAsAuthored(string p_sAudioCategory)
        {
            m_xAudioCat = ae.GetCategory(p_sAudioCategory);
            m_xAudioCat.Stop(AudioStopOptions.AsAuthored);
        }

        public void StopAllAsAuthored()
        {
            for (int i = m_iACatCount; i >= 0; i--)
            {
                m_axAudioCat[i].Stop(AudioStopOptions.AsAuthored);
            }
        }
        #endregion Authored/as-designated fade out
        #region SHUTTTHEFUCKUP
        /// <summary>
        /// Mutes only the Default and Ultimate categories by setting their volume to zero. Their
        /// sounds keep playing, and Music and SuddenDeath are left as they are.
        /// </summary>
        public void STFU()
        {
            acDef = ae.GetCategory("Default");
            acUlt = ae.GetCategory("Ultimate");
            acDef.SetVolume(0.0f);
            acUlt.SetVolume(0.0f);

        }
        #endregion
        #endregion Stop Methods
        #endregion Audio Categorization Methods
        /// <summary>
        /// Gets a sound bank, loading it first if it is not loaded yet.
        /// </summary>
        /// <param name="soundBank">The path of the SoundBank.</param>
        /// <param name="audioName">The cue name.</param>
        /// <returns></returns>
        public SoundBank GetSoundBank(string soundBank, string audioName)
        {
            // Loads the sound bank only on first use and returns the cached instance after that.
            if (!SBDictionary.ContainsKey(soundBank))
            {
                LoadSoundBank(soundBank);
            }
            SoundBank s;
            SBDictionary.TryGetValue(soundBank, out s);
            return s;
        }

		public void LoadWaveBank(string waveBank)
		{
			// The path is used both as the dictionary key and as the file to load; Dictionary.Add
			// throws if the path is already present.
			WBDictionary.Add(waveBank, new WaveBank(ae, waveBank));
		}

		public void LoadSoundBank(string soundBank)
		{
			SBDictionary.Add(soundBank, new SoundBank(ae, soundBank));
		}

		/// <summary>
		/// Stops and disposes every cue still held, then drops the list.
		/// </summary>
		public void Release()
		{
			if (CList != null)
			{
				// The loop runs backwards, so RemoveAt does not shift the entries that still have
				// to be visited.
				for (int i = CList.Count - 1; i >= 0; i--)
				{
					if (!CList[i].IsDisposed)
					{
						CList[i].Stop(AudioStopOptions.Immediate);
						CList[i].Dispose();
						CList.RemoveAt(i);
					}
				}
				CList = null;
			}
		}
	}
}
