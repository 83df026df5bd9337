/*
 * Maps five 0–100 volume sliders onto audio mixer parameters and keeps each level in PlayerPrefs
 * under a "settings:…Audio" key. Show binds each slider to its Update method and then calls Load,
 * which sets the sliders from the saved levels and applies those levels again; Init applies the
 * saved levels without touching the sliders. Every Update method saves its value first and then
 * converts it to decibels. The car level is multiplied by the master level and written to both car
 * mixers, so the master and car updates each read the other's saved value.
 */
using DRIVE.Managers;
using static DRIVE.PhotoMode.Utils.TextSlider;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Options
{
    public class AudioSettingsContent : SettingsContent
    {
        /// <summary>
        /// Main mixer; it takes the master, music, sfx and voice-over parameters, named after the
        /// matching objects on SoundManager.Get.
        /// </summary>
        [SerializeField]
        private AudioMixer mixer;
        /// <summary>
        /// Both car mixers always receive the same value: the saved car level multiplied by the
        /// master level.
        /// </summary>
        [SerializeField]
        private AudioMixer carMixer;

        [SerializeField]
        private AudioMixer carWindMixer;

        [SerializeField]
        private OptionValueSlider masterSlider;
        [SerializeField]
        private OptionValueSlider carSlider;

        [SerializeField]
        private OptionValueSlider musicSlider;
        [SerializeField]
        private OptionValueSlider sfxSlider;
        [SerializeField]
        private OptionValueSlider voiceOverSlider;

        public override void Show()
        {
            base.Show();

            // Listeners are cleared before adding, so showing the page again leaves exactly one
            // handler per slider.
            masterSlider.RemoveAllListeners();
            masterSlider.AddListener(UpdateMasterAudio);

            carSlider.RemoveAllListeners();
            carSlider.AddListener(UpdateCarAudio);

            musicSlider.RemoveAllListeners();
            musicSlider.AddListener(UpdateMusicAudio);

            sfxSlider.RemoveAllListeners();
            sfxSlider.AddListener(UpdateSfxAudio);

            voiceOverSlider.RemoveAllListeners();
            voiceOverSlider.AddListener(UpdateVoAudio);

            Load();
        }

        

        public override void Load()
        {
            // 100 is the default when the key is absent, and the decibel conversion maps it to 0
            // dB.
            float masterValue = PlayerPrefs.GetFloat("settings:masterAudio", 100);
            masterSlider.Init(masterValue);
            // Calling the Update method sets the mixer as well as the slider, and writes the same
            // value back to PlayerPrefs.
            UpdateMasterAudio(masterValue);
            
            float carValue = PlayerPrefs.GetFloat("settings:carAudio", 100);
            carSlider.Init(carValue);
            UpdateCarAudio(carValue);
            
            float musicValue = PlayerPrefs.GetFloat("settings:musicAudio", 100);
            musicSlider.Init(musicValue);
            UpdateMusicAudio(musicValue);

            float sfxValue = PlayerPrefs.GetFloat("settings:sfxAudio", 100);
            sfxSlider.Init(sfxValue);
            UpdateSfxAudio(sfxValue);

            float voiceOverValue = PlayerPrefs.GetFloat("settings:voiceOverAudio", 100);
            voiceOverSlider.Init(voiceOverValue);
            UpdateVoAudio(voiceOverValue);
        }

        /// <summary>
        /// Applies the saved levels to the mixers without using the sliders. Master runs before
        /// car, but the order doesn't change the result, because both calls compute car × master
        /// from saved values.
        /// </summary>
        public override void Init()
        {
            float masterValue = PlayerPrefs.GetFloat("settings:masterAudio", 100);
            UpdateMasterAudio(masterValue);
            float carValue = PlayerPrefs.GetFloat("settings:carAudio", 100);
            UpdateCarAudio(carValue);
            float sfxValue = PlayerPrefs.GetFloat("settings:sfxAudio", 100);
            UpdateSfxAudio(sfxValue);
            float musicValue = PlayerPrefs.GetFloat("settings:musicAudio", 100);
            UpdateMusicAudio(musicValue);
            float voiceOverValue = PlayerPrefs.GetFloat("settings:voiceOverAudio", 100);
            UpdateVoAudio(voiceOverValue);
            
        }

        public override Selectable GetSelectableElement()
        {
            return masterSlider.Selectable;
        }

        public void UpdateMasterAudio(float value)
        {
            PlayerPrefs.SetFloat("settings:masterAudio", value);



            // Example: 50 becomes 0.5, which is about -6 dB.
            mixer.SetFloat(SoundManager.Get.masterMixer.name, ConvertToDecibel(value / 100));



            //Dont forget that master volume is affecting other volumes too
            float masterValue = value / 100;
            // The car level comes from PlayerPrefs rather than carSlider, so the stored level is
            // used even before the slider is set. Example: master 50 and car 80 give 40, then 0.4,
            // which is about -7.96 dB.
            float carValue = PlayerPrefs.GetFloat("settings:carAudio", 100);
            float multipliedCarValue = carValue * masterValue;
            carMixer.SetFloat(SoundManager.Get.carMixer.name, ConvertToDecibel(multipliedCarValue / 100));
            carWindMixer.SetFloat(SoundManager.Get.carWindMixer.name, ConvertToDecibel(multipliedCarValue / 100));
        }

        public void UpdateCarAudio(float value)
        {
            PlayerPrefs.SetFloat("settings:carAudio", value);

            // Master is read back from PlayerPrefs; a missing key counts as 100, so the car level
            // is used as it is.
            float masterValue = PlayerPrefs.GetFloat("settings:masterAudio", 100) / 100;
            float multipliedCarValue = value * masterValue;
            carMixer.SetFloat(SoundManager.Get.carMixer.name, ConvertToDecibel(multipliedCarValue / 100));
            carWindMixer.SetFloat(SoundManager.Get.carWindMixer.name, ConvertToDecibel(multipliedCarValue / 100));

        }

        public void UpdateSfxAudio(float value)
        {
            PlayerPrefs.SetFloat("settings:sfxAudio", value);

            mixer.SetFloat(SoundManager.Get.sfxMixer.name, ConvertToDecibel(value / 100));
        }

        public void UpdateMusicAudio(float value)
        {
            PlayerPrefs.SetFloat("settings:musicAudio", value);

            mixer.SetFloat(SoundManager.Get.musicMixer.name, ConvertToDecibel(value / 100));
        }

        public void UpdateVoAudio(float value)
        {
            PlayerPrefs.SetFloat("settings:voiceOverAudio", value);

            mixer.SetFloat(SoundManager.Get.voiceOversMixer.name, ConvertToDecibel(value / 100));
        }

        /// <summary>
        /// Turns a linear gain into decibels (20·log10). Values at or below 0.0001 are held at
        /// 0.0001, so 0 gives -80 dB rather than negative infinity. 1 gives 0 dB, and inputs above
        /// 1 give positive dB.
        /// </summary>
        private static float ConvertToDecibel(float value)
        {
            return Mathf.Log10(Mathf.Max(value, 0.0001f)) * 20.0f;
        }


    }
}
