/*
 * Options panel that maps two sliders to AudioMixer volumes and keeps them in PlayerPrefs.
 * LoadOptions reads the saved values in Start and moves the sliders to them. The slider callbacks
 * update the stored 0 to 1 values, and each Update turns them into mixer levels. SaveOptions
 * writes both values back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace Lorlara
{
    public class Options : Panel
    {
        /// <summary>
        /// Slider positions from 0 to 1, used as lerp factors between the min and max levels.
        /// </summary>
        public float musicVol = 1, FxVol = 1;
        public float minMusicVol, minFxVol;
        public float maxMusicVol = 1, maxFxVol = 1;

        private string musicVolName = "LorlaRa_MusicVolume", fxVolName = "LorlaRa_FXVolume";

        public Slider musicSlider, fxSlider;
        public AudioMixer mixer;

        private float musicVoloume, fxVoloume;

        void Start()
        {
            LoadOptions();
        }

        void Update()
        {
            // Example: with minMusicVol -40, maxMusicVol 0 and musicVol 0.5 the level is -20.
            float musicLevel = Mathf.Lerp(minMusicVol, maxMusicVol, musicVol);
            float fxLevel = Mathf.Lerp(minFxVol, maxFxVol, FxVol);

            // A level at or below the minimum is replaced by -80, the lowest level an AudioMixer
            // accepts, so the group is silent.
            if (musicLevel > minMusicVol)
            {
                mixer.SetFloat("MusicVol", musicLevel);
            }
            else
            {
                mixer.SetFloat("MusicVol", -80);
            }

            if (fxLevel > minFxVol)
            {
                mixer.SetFloat("FxVol", fxLevel);
            }
            else
            {
                mixer.SetFloat("FxVol", -80);
            }
        }

        public void LoadOptions()
        {
            // Only the music key is checked, and both values are read when it exists; otherwise
            // the field defaults are kept.
            if (PlayerPrefs.HasKey(musicVolName))
            {
                musicVol = PlayerPrefs.GetFloat(musicVolName);
                FxVol = PlayerPrefs.GetFloat(fxVolName);
            }

            musicSlider.value = musicVol;
            fxSlider.value = FxVol;
        }

        public void SaveOptions()
        {
            PlayerPrefs.SetFloat(musicVolName, musicVol);
            PlayerPrefs.SetFloat(fxVolName, FxVol);
        }

        public void UpdateMusic(Slider slider)
        {
            musicVol = slider.value;
        }

        public void UpdateFx(Slider slider)
        {
            FxVol = slider.value;
        }
    }
}
