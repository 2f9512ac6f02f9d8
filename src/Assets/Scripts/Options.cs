using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace Lorlara
{
    public class Options : Panel
    {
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
            float fwd = Mathf.Lerp(minMusicVol, maxMusicVol, musicVol);
            float strafe = Mathf.Lerp(minFxVol, maxFxVol, FxVol);

            if (fwd > minMusicVol)
            {
                mixer.SetFloat("MusicVol", fwd);
            }
            else
            {
                mixer.SetFloat("MusicVol", -80);
            }

            if (strafe > minFxVol)
            {
                mixer.SetFloat("FxVol", strafe);
            }
            else
            {
                mixer.SetFloat("FxVol", -80);
            }
        }

        public void LoadOptions()
        {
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

        public void UpdateMusic(Slider value)
        {
            musicVol = value.value;
        }

        public void UpdateFx(Slider value)
        {
            FxVol = value.value;
        }
    }
}
