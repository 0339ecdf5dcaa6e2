/*
 * Holds one process-wide audio engine, wave bank and sound bank and plays cues by name. Each
 * started cue is kept in a name-keyed list so it can be stopped later. Initialize must run before
 * anything plays, and Play, Stop and StopAll do nothing while the sound bank is unset. Update
 * should be called every frame to drive the engine. A name stays in the active list until Stop or
 * StopAll removes it, so only one cue per name is tracked at a time.
 */
using System.Collections.Generic;
using Bespoke.Common;
using Microsoft.Xna.Framework.Audio;

namespace Bespoke.Games.Framework
{
    public static class SoundManager
    {
        #region Fields

        private static AudioEngine mAudioEngine;
        private static WaveBank mWaveBank;
        private static SoundBank mSoundBank;
        private static AudioCategory mDefaultCategory;
        private static AudioCategory mMusicCategory;
        /// <summary>
        /// Keyed by cue name, so there is at most one entry per name.
        /// </summary>
        private static SortedList<string, Cue> sActiveCues;
        private static bool sIsInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// Returns a value that indicates whether or not the SoundManager is
        /// in an initialized state.
        /// </summary>
        public static bool IsInitialized
        {
            get { return sIsInitialized; }
        }

        #endregion

        /// <summary>
        /// Represents the static Constructor
        /// </summary>
        static SoundManager()
        {
            // Created here so Play, Stop and StopAll find a list even if Initialize never ran or
            // failed.
            sActiveCues = new SortedList<string, Cue>();
        }

        public static void Initialize(string audioEngineSettingsFile, string waveBankFile, string soundBankFile)
        {
            try
            {
                mAudioEngine = new AudioEngine(audioEngineSettingsFile);
                mWaveBank = new WaveBank(mAudioEngine, waveBankFile);

                if (mWaveBank != null)
                {
                    mSoundBank = new SoundBank(mAudioEngine, soundBankFile);
                }

                // These category names must exist in the engine settings; SetVolumes drives
                // effects through Default and music through Music.
                mDefaultCategory = mAudioEngine.GetCategory("Default");
                mMusicCategory = mAudioEngine.GetCategory("Music");

                sIsInitialized = true;
            }
            catch (NoAudioHardwareException ex)
            {
                // Only missing audio hardware is caught; it is logged, and the methods that check
                // the sound bank then do nothing because it stays unset.
                sIsInitialized = false;

                LogManager.Write("Error initializing SoundManager: " + ex.ToString());
            }
        }

        public static void Play(string soundName, bool stopIfPlaying)
        {
            if (stopIfPlaying)
            {
                // Stopping first removes the name from the active list, which lets the following
                // Play start a fresh cue.
                Stop(soundName);
            }

            Play(soundName);
        }

        public static void Play(string soundName)
        {
            if (mSoundBank != null && soundName != string.Empty && soundName != null)
            {
                // A name already tracked is ignored, even if its cue has since finished playing,
                // until Stop or StopAll removes it.
                if (!sActiveCues.ContainsKey(soundName))
                {
                    Cue cue = mSoundBank.GetCue(soundName);
                    cue.Play();

                    sActiveCues.Add(soundName, cue);
                }
            }
        }

        public static void Stop(string soundName)
        {
            if (mSoundBank != null && soundName != string.Empty && soundName != null)
            {
                if (sActiveCues.ContainsKey(soundName))
                {
                    Cue cue = sActiveCues[soundName];
                    // An immediate stop cuts the sound without any release or fade.
                    cue.Stop(AudioStopOptions.Immediate);

                    sActiveCues.Remove(soundName);
                }
            }
        }

        public static void StopAll()
        {
            if (mSoundBank != null)
            {
                foreach (Cue cue in sActiveCues.Values)
                {
                    cue.Stop(AudioStopOptions.Immediate);
                }

                // Cleared after the loop, since removing entries while enumerating Values would
                // throw.
                sActiveCues.Clear();
            }
        }

        public static void Update()
        {
            if (sIsInitialized && mAudioEngine != null)
            {
                mAudioEngine.Update();
            }
        }

        public static void SetVolumes(float soundVolume, float musicVolume)
        {
            if (mAudioEngine != null)
            {
                // Effects and music are set separately, so lowering one leaves the other
                // unchanged.
                mDefaultCategory.SetVolume(soundVolume);
                mMusicCategory.SetVolume(musicVolume);
            }
        }
    }
}
