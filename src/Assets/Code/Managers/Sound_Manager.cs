/*
 * Routes one-shot effects and background themes through Unity AudioSources: a main effects source,
 * a pool of backup effects sources used when the main one is busy, and a single music source.
 * Every effect request goes through PlaySound, which picks an idle source and hands it to
 * PlaySoundFromSource, where the previous clip's audio data is released before the new clip is
 * assigned. The theme methods share _latestTheme and _savedTheme, so a theme can be remembered
 * while muted, or swapped out and later restored. The General.MUTE flag gates playback and some of
 * the volume and stop calls, but not pausing, resuming or StopAllSounds.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using UnityEngine;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class Sound_Manager : Mono_Singleton<Sound_Manager>
    {
        [SerializeField] private AudioSource efxSource;
        [SerializeField] private AudioSource[] efxSourceBackups;
        [SerializeField] private AudioSource musicSource;

        private AudioClip _latestTheme;
        private AudioClip _savedTheme;
        [SerializeField] private AudioClip _clickSound;
        [SerializeField] private AudioClip _hoverSound;
        [SerializeField] private AudioClip _wooshInSound;
        [SerializeField] private AudioClip _wooshOutSound;
        [SerializeField] private float _pitchTest;
        [SerializeField] private float _volumeTest;

        private float _currentThemeVolume;

        /// <summary>
        /// Returns true only for clip names that split on '_' into exactly two parts with a1, a2,
        /// a3, a4 or q as the second part. For example "intro_q" passes, while "intro_q_2" (three
        /// parts) and "click" (no underscore) fail.
        /// </summary>
        private bool isGameQuestionAnswer(AudioClip clip)
        {
            if (!clip.name.Contains("_"))
            {
                return false;
            }

            var dataArray = clip.name.Split('_');
            if (dataArray.Length != 2)
            {
                return false;
            }

            return dataArray[1].Equals("a1") || dataArray[1].Equals("a2") || dataArray[1].Equals("a3") || dataArray[1].Equals("a4") || dataArray[1].Equals("q");
        }

        #region Private

        /// <summary>
        /// The unloadData argument is accepted but not read here; the outgoing clip's name alone
        /// decides unloading. A 2D sound plays without spatial blend.
        /// </summary>
        private void PlaySoundFromSource(AudioSource source, AudioClip clip, float volume = 1f, float delay = 0f,
            float pitch = 1f, bool unloadData = true, bool loop = false, bool is2d = false)
        {
            // The outgoing clip's sample data is released before the swap unless
            // isGameQuestionAnswer matches its name, in which case that clip stays loaded.
            if (source.clip != null && !isGameQuestionAnswer(source.clip))
            {
                source.clip.UnloadAudioData();
            }

            source.clip = clip;

            source.volume = volume;
            source.pitch = pitch;
            source.loop = loop;
            // When is2d is false the source keeps whatever spatialBlend it already had; it is not
            // reset.
            if (is2d)
            {
                source.spatialBlend = 0f;
            }

            // A positive delay uses PlayDelayed, while zero or a negative value plays at once.
            if (delay > 0)
            {
                source.PlayDelayed(delay);
            }
            else
            {
                source.Play();
            }
        }

        #endregion

        #region Public

        public void PlaySound(AudioClip clip, float volume = 1f, float delay = 0f, float pitch = 1f,
            bool unloadData = true, bool loop = false, bool is2d = false)
        {
            // Without a main effects source nothing plays, and the backups are not tried.
            if (efxSource == null)
            {
                return;
            }

            // Avoid playing the sound when the player is muted
            if (!General.MUTE)
            {
                // Check if the main source is playing
                if (efxSource.isPlaying)
                {
                    // Iterate through the backup sources
                    foreach (var backupSource in efxSourceBackups)
                    {
                        // If the backup source is not playing then play the sound
                        if (!backupSource.isPlaying)
                        {
                            // If every backup is also busy the loop ends without a match, so the
                            // new sound is dropped and no playing sound is interrupted.
                            PlaySoundFromSource(backupSource, clip, volume, delay, pitch, unloadData, loop, is2d);

                            // Exit the foreach loop
                            break;
                        }
                    }
                }
                else
                {
                    // Play the sound at the main source if it is not playing
                    PlaySoundFromSource(efxSource, clip, volume, delay, pitch, unloadData, loop, is2d);
                }
            }
        }

        public void PlayTheme(AudioClip clip, float volume = 0.2f)
        {
            // While muted, the clip is only remembered so PlayCurrentTheme can start it later;
            // when not muted, _latestTheme is left unchanged.
            if (General.MUTE)
            {
                _latestTheme = clip;
            }

            if (!General.MUTE)
            {
                // Unlike the effects path, the previous theme is always unloaded, including clips
                // whose names match isGameQuestionAnswer.
                if (musicSource.clip != null)
                {
                    musicSource.clip.UnloadAudioData();
                }

                musicSource.clip = clip;
                musicSource.volume = volume;
                musicSource.Play();
            }
        }

        public void PlayCurrentTheme()
        {
            // The UnityEngine.Object bool test also treats destroyed clips as missing. A
            // remembered theme goes back through PlayTheme at 0.2 volume, so while still muted it
            // is only stored again; otherwise the clip already on the music source is started with
            // Play.
            if (!_latestTheme && !musicSource.clip)
            {
                return;
            }

            if (_latestTheme != null)
            {
                PlayTheme(_latestTheme);
            }
            else
            {
                musicSource.Play();
            }
        }

        public void LowerThemeVolume(float volume = 0.05f)
        {
            // The earlier volume is saved even while muted, but the lowered volume is applied only
            // when not muted.
            _currentThemeVolume = musicSource.volume;

            if (!General.MUTE)
            {
                musicSource.volume = volume;
            }
        }

        public void ReturnThemeVolume()
        {
            // Sets the fixed value 0.15 whatever volume was in effect before LowerThemeVolume.
            musicSource.volume = 0.15f;
        }

        public void StopAllSoundsEffects()
        {
            // Returns early when there is no backup array; when muted, nothing is stopped at all.
            if (efxSourceBackups == null)
            {
                return;
            }

            // Avoid handling the sounds when the player is muted
            if (!General.MUTE)
            {
                foreach (var backupSource in efxSourceBackups)
                {
                    backupSource.Stop();
                    // Clearing the clip after unloading it means the next PlaySoundFromSource call
                    // on this source finds no old clip to unload.
                    if (backupSource.clip != null)
                    {
                        backupSource.clip.UnloadAudioData();
                        backupSource.clip = null;
                    }
                }

                // Stop the main one
                efxSource.Stop();

                // Handle main clips
                if (efxSource.clip != null)
                {
                    efxSource.clip.UnloadAudioData();
                    efxSource.clip = null;
                }
            }
        }

        public void StopTheme()
        {
            if (musicSource != null)
            {
                musicSource.Stop();
                if (musicSource.clip != null)
                {
                    musicSource.clip.UnloadAudioData();
                    musicSource.clip = null;
                }
            }
        }

        public void PauseTheme()
        {
            // Pause and resume act only when the music source has a clip, and they ignore the mute
            // flag.
            if (musicSource.clip != null)
            {
                musicSource.Pause();
            }
        }

        public void ResumeTheme()
        {
            if (musicSource.clip != null)
            {
                musicSource.UnPause();
            }
        }

        /// <summary>
        /// Unlike StopAllSoundsEffects, this runs whether or not the player is muted, and it also
        /// stops and unloads the theme.
        /// </summary>
        public void StopAllSounds()
        {
            // Stop all backups
            foreach (var backupSource in efxSourceBackups)
            {
                backupSource.Stop();
                if (backupSource.clip != null)
                {
                    backupSource.clip.UnloadAudioData();
                    backupSource.clip = null;
                }
            }

            // Stop the main one
            efxSource.Stop();
            musicSource.Stop();

            // Handle main clips
            if (efxSource.clip != null)
            {
                efxSource.clip.UnloadAudioData();
                efxSource.clip = null;
            }

            if (musicSource.clip != null)
            {
                musicSource.clip.UnloadAudioData();
                musicSource.clip = null;
            }
        }

        public void PlayClickSound()
        {
            PlaySound(_clickSound);
        }

        public void PlayHoverSound()
        {
            // Hover plays at 0.2 volume and is skipped when no clip is assigned.
            if (_hoverSound != null)
            {
                PlaySound(_hoverSound, .2f);
            }
        }

        public void PlayWooshInSound()
        {
            if (_wooshInSound != null)
            {
                PlaySound(_wooshInSound);
            }
        }

        public void PlayWooshOutSound()
        {
            if (_wooshOutSound != null)
            {
                PlaySound(_wooshOutSound);
            }
        }

        public void SaveThemeAndStartNewOne(AudioClip theme)
        {
            // Saves the clip currently on the music source, which is not a theme that was only
            // remembered while muted. PlayTheme then unloads that clip's audio data, while
            // _savedTheme keeps the reference.
            _savedTheme = musicSource.clip;

            PlayTheme(theme, .2f);
        }

        public void ReturnToLastTheme()
        {
            // Restores the saved theme at 0.2 volume. The saved reference is not cleared, so the
            // same theme can be restored again.
            if (_savedTheme != null)
            {
                PlayTheme(_savedTheme, .2f);
            }
        }

        #endregion
    }
}
